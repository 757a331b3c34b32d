/*
 * Renders one item cell and refreshes it every frame. The item shown is InstItem.Item when an
 * instance is set, otherwise baseItem. Each frame UpdateUI pushes that item's data into whichever
 * optional widgets are wired, and each widget is null-checked, so a prefab can use any subset.
 * Instance-only data such as level, experience and owner appears only in instance mode. Select,
 * Buy and Sale act on the cell's item, either by submitting through message singletons or by
 * recording the selection in static fields that all cells share.
 */
using UnityEngine;

///
/// 物品表现类
/// 此类表现两种类型的物品
/// 1、根据baseItem表现，不能操作
/// 2、根据InstItem表现，可操作
///
[AddComponentMenu("MM/ShareUI/Item")]
public class UIItem : MonoBehaviour 
{
    /// <summary>
    /// Shared by all cells: Select sets it to the most recently selected cell. UpdateUI reads it so
    /// that a cell of the three equipment types whose base item matches the selected one shows or
    /// hides itself according to its stock in EquipList.
    /// </summary>
    static public UIItem sCurInstItem;
    public UILabel LbName;
    public UILabel LbDescription;
    public UILabel LbLv;
    public UILabel LbWeaponType;
    public UILabel LbUseLv;
    public UILabel LbQuality;
    public UILabel LbProfession;
    public UILabel LbSalePrice;
    public UIGrid AttributeGrid;
    public UIItemAttribute AttributePrefab;
    public UISprite[] LbAttIcons;
    public UILabel[] LbAtts;
    public UILabel LbCount;
    public UILabel LbSpendHP;
    public UISprite SptIcon;
    public UISprite SptIconFragment;
    public UILabel LbExp;
    public UILabel LbExpMax;
    public UISlider SdExp;
    public UILabel LbHPNextLv;
    public UILabel LbATKNextLv;
    public UILabel LbOwnerName;
    public GameObject ObjOwner;
    public GameObject ObjNoneOwner;
    public UILabel LbLvUpMoney;
    public UILabel LbMaxLvCount;
    public UILabel LbSkillType;
    public UILabel LbSkillUnlcokLv;
    public GameObject ObjSkillUnlock;
    public Transform PrefabAnchor;
    public GameObject PrefabObject;
    public UIAtlas[] AlsWeapons;
    public GameObject AttsGroupObject;
    public GameObject NoneObject;
    public GameObject BtnSelect;

    /// <summary>
    /// Holds one slot per attribute type, indexed by the integer value of BaseCharacter.ATTI_TYPE
    /// from 0 to 8. It is filled only when UpdateUI builds the grid rows and is read on every later
    /// frame.
    /// </summary>
    UIItemAttribute[] ItemAttributes = new UIItemAttribute[9];

    /// <summary>
    /// Spawned copy of PrefabObject. Its name, "Prefab" plus the item name, is compared each frame
    /// to decide whether the model must be rebuilt for a different item.
    /// </summary>
    public GameObject mPrefab { get; set; }
    public BaseItem baseItem{get;set;}
    public InstItem InstItem { get; set; }
    private InstItem mNextItem { get; set; }

    void Start()
    {
        
        UpdateUI();
    }

    /// <summary>
    /// Because the cell refreshes every frame, assigning baseItem or InstItem is enough for it to
    /// update on the next frame, with no explicit refresh call.
    /// </summary>
    protected virtual void Update()
    {
        UpdateUI();
    }

    protected virtual void UpdateUI()
    {
        // An instance takes precedence: when InstItem is set, its Item replaces baseItem, so both
        // modes share the display code below.
        BaseItem tmpBaseItem = baseItem;
        if (InstItem != null)
        {
            tmpBaseItem = InstItem.Item;

            if(LbLv != null) { LbLv.text = InstItem.Lv.ToString(); };
            if(LbExp != null) { LbExp.text = InstItem.Exp.ToString(); };
            if(LbExpMax != null) { LbExpMax.text = InstItem.ExpMax.ToString(); };
            // Shows the fraction of the current level's experience; for example, Exp 30 and ExpMax
            // 120 give a slider value of 0.25.
            if(SdExp != null) { SdExp.sliderValue = (float)InstItem.Exp / (float)InstItem.ExpMax; };
            if(LbOwnerName != null) { LbOwnerName.text = InstItem.ownerName; };
            // ObjOwner and ObjNoneOwner are kept opposite, driven by whether ownerName is empty.
            // SetActive is called only when the state differs, so the per-frame refresh does not
            // toggle objects needlessly.
            if (ObjOwner != null)
            {
                if (string.IsNullOrEmpty(InstItem.ownerName) && ObjOwner.activeInHierarchy)
                {
                    ObjOwner.SetActive(false);
                }
                else if (!string.IsNullOrEmpty(InstItem.ownerName) && !ObjOwner.activeInHierarchy)
                {
                    ObjOwner.SetActive(true);
                }
            };
            if (ObjNoneOwner != null) 
            {
                if (!string.IsNullOrEmpty(InstItem.ownerName) && ObjNoneOwner.activeInHierarchy)
                {
                    ObjNoneOwner.SetActive(false);
                }
                else if(string.IsNullOrEmpty(InstItem.ownerName) && !ObjNoneOwner.activeInHierarchy)
                {
                    ObjNoneOwner.SetActive(true);
                }
            };
            
            // Defaults to ExpMax. For the three equipment types below it is overwritten with the
            // cost of reaching the next level, computed from Lv + 1 and the item's useLv.
            if(LbLvUpMoney != null) { LbLvUpMoney.text = InstItem.ExpMax.ToString(); };
            if (LbMaxLvCount != null) { LbMaxLvCount.text = InstItem.GetMaxLvLimit().ToString(); };

            if (tmpBaseItem.itemType == BaseItem.ITEM_TYPE.护符 ||
                tmpBaseItem.itemType == BaseItem.ITEM_TYPE.饰品 ||
                tmpBaseItem.itemType == BaseItem.ITEM_TYPE.靴子)
            {
                if (LbLvUpMoney != null) { LbLvUpMoney.text = BaseItem.GetEquipLvUpMoney(InstItem.Lv + 1, InstItem.Item.useLv).ToString() ; };
            }
        }

        if (tmpBaseItem != null)
        {
            if (AttributeGrid != null && AttributePrefab != null)
            {
                // Rows are built once, when the grid has no children; later frames only toggle the
                // existing rows.
                if(AttributeGrid.transform.childCount <= 0)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        GameObject obj = Instantiate(AttributePrefab.gameObject) as GameObject;
                        // Prefixing the index keeps the sorted grid in attribute enum order; for
                        // example, row 2 is named "2" followed by the enum name of value 2.
                        obj.name = i.ToString() + ((BaseCharacter.ATTI_TYPE)i).ToString();
                        obj.transform.parent = AttributeGrid.transform;
                        obj.transform.localPosition = new Vector3(0, 0, 0);
                        obj.transform.localScale = new Vector3(1, 1, 1);
                        ItemAttributes[i] = obj.GetComponent<UIItemAttribute>();
                    }

                    AttributeGrid.sorted = true;
                    AttributeGrid.Reposition();
                }

                for (int i = 0; i < 9; i++)
                {
                    UIItemAttribute tmp = ItemAttributes[i];
                    BaseCharacter.ATTI_TYPE att = (BaseCharacter.ATTI_TYPE)i;
                    // A row is visible only when the item has a parameter for that attribute type.
                    // repositionNow is raised only when visibility actually changes, so the grid
                    // re-lays out once per change rather than every frame.
                    if (!tmpBaseItem.attributeParams.ContainsKey(att))
                    {
                        if (tmp.gameObject.activeInHierarchy)
                        {
                            tmp.gameObject.SetActive(false);
                            AttributeGrid.repositionNow = true;
                        }
                    }
                    else
                    {
                        // Passing the instance lets the row show the instance's computed value
                        // instead of the base parameter value; for a base-only cell this is null.
                        tmp.OwnerItem = this.InstItem;
                        tmp.Attribute = tmpBaseItem.attributeParams[att];
                        if (!tmp.gameObject.activeInHierarchy)
                        {
                            tmp.gameObject.SetActive(true);
                            AttributeGrid.repositionNow = true;
                        }
                    }
                }
            }

            // Showing the attribute group and hiding NoneObject here mirrors the opposite toggles
            // in the empty branch below.
            if (AttsGroupObject != null && !AttsGroupObject.activeInHierarchy)
            {
                AttsGroupObject.SetActive(true);
            }

            if (NoneObject != null && NoneObject.activeInHierarchy)
            {
                NoneObject.SetActive(false);
            }

            if (PrefabAnchor != null &&
                 PrefabObject != null)
            {
                // The name acts as the cache key. A missing model, or one built for another item
                // name, is destroyed and replaced; otherwise the existing model is kept.
                if(mPrefab == null || !mPrefab.name.Equals("Prefab" + tmpBaseItem.name))
                {
                    if(mPrefab != null)
                    {
                        DestroyObject(mPrefab);
                    }
                    mPrefab = Instantiate(PrefabObject) as GameObject;
                    if (mPrefab != null)
                    {
                        mPrefab.transform.parent = PrefabAnchor;
                        mPrefab.transform.localPosition = new Vector3(0, 0, 0);
                        mPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
                        mPrefab.name = "Prefab" + tmpBaseItem.name;

                        if(tmpBaseItem.itemType == BaseItem.ITEM_TYPE.将魂)
                        {
                            // For the 将魂 type, the model's child named Sprite shows a sprite whose
                            // name is the item name with 将魂 removed.
                            UISprite JHSpt = mPrefab.transform.FindChild("Sprite").GetComponent<UISprite>();
                            if(JHSpt != null)
                            {
                                string spriteName = tmpBaseItem.name.Replace("将魂", string.Empty);
                                JHSpt.spriteName = spriteName;
                                JHSpt.MakePixelPerfect();
                            }
                        }
                        
                    }
                }
            }

            if (LbName != null)
            {
                // Items of type 碎片 display their name with 碎片 removed.
                if(tmpBaseItem.itemType == BaseItem.ITEM_TYPE.碎片)
                {
                    LbName.text = tmpBaseItem.name.Replace("碎片", string.Empty);
                }
                else
                {
                    LbName.text = tmpBaseItem.name;
                }
                
                if (tmpBaseItem.itemType == BaseItem.ITEM_TYPE.护符 ||
                    tmpBaseItem.itemType == BaseItem.ITEM_TYPE.靴子 ||
                    tmpBaseItem.itemType == BaseItem.ITEM_TYPE.饰品 ||
                    tmpBaseItem.itemType == BaseItem.ITEM_TYPE.装备 ||
                    tmpBaseItem.itemType == BaseItem.ITEM_TYPE.碎片)
                {
                    // QualityColor is indexed by grade minus one, so grade 1 uses entry 0 and
                    // grade 5 uses entry 4. Other item types keep the label's existing colour.
                    LbName.color = UIPrepareGame.Instance.QualityColor[tmpBaseItem.qualityGrade-1];
                }
                
            }

            if (LbDescription != null)
            {
                LbDescription.text = tmpBaseItem.GetFormateDescription();
            }

            if(tmpBaseItem.itemType == BaseItem.ITEM_TYPE.护符 ||
                tmpBaseItem.itemType == BaseItem.ITEM_TYPE.靴子 ||
                tmpBaseItem.itemType == BaseItem.ITEM_TYPE.饰品)
            {
                string equipCount = string.Empty;
                // Stock comes from EquipList, keyed by item name; a missing entry shows a count of
                // 0.
                if(Mansion.Main.EquipList.TryGetValue(tmpBaseItem.name,out equipCount))
                {
                    // Only the cell whose base item is the same object as the selected cell's is
                    // shown or hidden here, following whether the item is still in EquipList.
                    if(sCurInstItem != null && object.ReferenceEquals(sCurInstItem.baseItem, tmpBaseItem) && !this.gameObject.activeInHierarchy)
                    {
                        this.gameObject.SetActive(true);
                    }
                    if(LbCount != null) { LbCount.text = equipCount; }
                }
                else
                {
                    if(sCurInstItem != null && object.ReferenceEquals(sCurInstItem.baseItem, tmpBaseItem) && this.gameObject.activeInHierarchy)
                    {
                        this.gameObject.SetActive(false);
                        // Hiding a cell leaves a gap, so the nearest UIGrid above it is
                        // repositioned.
                        UIGrid grid = NGUITools.FindInParents<UIGrid>(this.gameObject);
                        if (grid != null)
                        {
                            grid.Reposition();
                        }
                    }
                    if(LbCount != null) { LbCount.text = "0"; }
                }
            }

            if (LbWeaponType != null)
            {
                LbWeaponType.text = tmpBaseItem.weaponType.ToString();
            }

            if (LbUseLv != null)
            {
                LbUseLv.text = tmpBaseItem.useLv.ToString();
            }

            if (LbSalePrice != null)
            {
                // Sale price is EquipSale times useLv times qualityGrade; for example, 10 × 20 × 3
                // = 600.
                LbSalePrice.text = (PurchasetMsg.Instance().EquipSale * tmpBaseItem.useLv * tmpBaseItem.qualityGrade).ToString();
            }

            if (LbQuality != null)
            {
                // Grades 2 to 5 get their own labels; any other grade keeps the default label.
                string quality = "普通";
                if(tmpBaseItem.qualityGrade == 2)
                {
                    quality = "优秀";
                }
                else if(tmpBaseItem.qualityGrade == 3)
                {
                    quality = "精良";
                }
                else if(tmpBaseItem.qualityGrade == 4)
                {
                    quality = "史诗";
                }
				else if(tmpBaseItem.qualityGrade == 5)
				{
					quality = "传说";
				}
                LbQuality.text = quality;
                LbQuality.color = UIPrepareGame.Instance.QualityColor[tmpBaseItem.qualityGrade - 1];
            }

            if (LbProfession != null)
            {
                LbProfession.text = tmpBaseItem.professionType.ToString();
            }

            if (SptIcon != null)
            {
                if(tmpBaseItem.itemType == BaseItem.ITEM_TYPE.将魂)
                {
                    if (!SptIcon.enabled)
                    {
                        SptIcon.enabled = true;
                    }
                    string JHSildierName = tmpBaseItem.name.Replace("将魂", string.Empty);
                    SptIcon.spriteName = JHSildierName;
                    SptIcon.MakePixelPerfect();
                }
                else
                {
                    // The sprite name is the part of icon after the first 级. When that character
                    // is absent, IndexOf returns -1 and Substring(0) keeps the whole string; for
                    // example, "x级Blade" gives "Blade". An empty result hides the icon.
                    int n = tmpBaseItem.icon.IndexOf("级");
                    string name = tmpBaseItem.icon.Substring(n + 1);
                    if (string.IsNullOrEmpty(name))
                    {
                        SptIcon.enabled = false;
                    }
                    else
                    {
                        if (!SptIcon.enabled)
                        {
                            SptIcon.enabled = true;
                        }

                        // Compared first so that MakePixelPerfect runs only when the sprite
                        // actually changes.
                        if (!SptIcon.spriteName.Equals(name))
                        {
                            SptIcon.spriteName = name;
                            SptIcon.MakePixelPerfect();
                        }

                    }
                }
            }

            if(SptIconFragment != null)
            {
                if (tmpBaseItem.itemType != BaseItem.ITEM_TYPE.碎片)
                {
                    if (SptIconFragment.enabled)
                    {
                        SptIconFragment.enabled = false;
                    }
                }
                else
                {
                    if (!SptIconFragment.enabled)
                    {
                        SptIconFragment.enabled = true;
                    }
                }
            }
            
            if (LbSpendHP != null && tmpBaseItem.itemType == BaseItem.ITEM_TYPE.技能)
            {
                // The cast requires every 技能 item shown with this label to be a BaseEquip.
                BaseEquip baseEquip = (BaseEquip)tmpBaseItem;
                LbSpendHP.text = baseEquip.spend.ToString();
            }

            // 部队机关
            if(tmpBaseItem.itemType == BaseItem.ITEM_TYPE.机关 && LbCount != null)
            {

                // The count shows the gear's unused units; no gear record gives an empty label.
                Mansion.GuardInfo gearInfo = Mansion.Main.GetGear(tmpBaseItem.name);
                if (gearInfo == null)
                {
                    LbCount.text = string.Empty;
                }
                else
                {
                    LbCount.text = gearInfo.unuseCount.ToString();
                }
                
            }

            // 阵型使用
            if(BtnSelect != null && tmpBaseItem.itemType == BaseItem.ITEM_TYPE.阵型)
            {
                // The select button is offered for every formation except the one the corps
                // currently uses.
                if (!tmpBaseItem.name.Equals(Mansion.Main.corpsData.RaceFormName))
                {
                    if (!BtnSelect.activeInHierarchy)
                    {
                        BtnSelect.SetActive(true);
                    }
                }
                else
                {
                    if (BtnSelect.activeInHierarchy)
                    {
                        BtnSelect.SetActive(false);
                    }
                }
            }

            // 技能属性
            if(LbSkillType != null)
            {
                // This cast and the unlock-level cast below require that cells wiring these labels
                // display BaseEquip items.
                BaseEquip skill = (BaseEquip)tmpBaseItem;
                if(skill.skillType == BaseEquip.TYPE.英雄技能)
                {
                    LbSkillType.text = "[ff3000]" + skill.skillType.ToString() + "[-]";
                }
                else
                {
                    LbSkillType.text = "[0084ff]" + skill.skillType.ToString() + "[-]";
                }
                
            }

            // 技能解锁等级
            if (LbSkillUnlcokLv != null)
            {
                BaseEquip skill = (BaseEquip)tmpBaseItem;
                LbSkillUnlcokLv.text = skill.unlockLv.ToString();
            }

            // The lock marker shows unless the owning hero is found and has reached unlockLv, so
            // an owner name with no matching hero leaves the marker shown. Cells without an owner
            // leave it unchanged.
            if (ObjSkillUnlock != null && InstItem != null && !string.IsNullOrEmpty(InstItem.ownerName))
            {
                InstCharacter hero = Mansion.Main.GetHero(InstItem.ownerName);
                BaseEquip skill = (BaseEquip)tmpBaseItem;
                if (hero != null && hero.Lv >= skill.unlockLv)
                {
                    if (ObjSkillUnlock.activeInHierarchy)
                    {
                        ObjSkillUnlock.SetActive(false);
                    }
                }
                else
                {
                    if (!ObjSkillUnlock.activeInHierarchy)
                    {
                        ObjSkillUnlock.SetActive(true);
                    }
                }
                
            }
        }
        else
        {
            // With no item, the cell shows its empty placeholder, destroys its model and clears
            // the name, icon and owner indicators. Resetting mPrefab to null makes the next item
            // rebuild its model.
            if (AttsGroupObject != null && AttsGroupObject.activeInHierarchy)
            {
                AttsGroupObject.SetActive(false);
            }

            if (NoneObject != null && !NoneObject.activeInHierarchy)
            {
                NoneObject.SetActive(true);
            }

            if (mPrefab != null)
            {
                DestroyObject(mPrefab);
                mPrefab = null;
            }

            if (LbName != null)
            {
                LbName.text = string.Empty;
            }

            if (SptIcon != null)
            {
                if (SptIcon.enabled)
                {
                    SptIcon.enabled = false;
                }
                SptIcon.spriteName = string.Empty;
            }

            if(SptIconFragment != null)
            {
                if (SptIconFragment.enabled)
                {
                    SptIconFragment.enabled = false;
                }
            }

            if (ObjOwner != null && ObjOwner.activeInHierarchy)
            {
                ObjOwner.SetActive(false);
            }

            if (ObjNoneOwner != null && ObjNoneOwner.activeInHierarchy)
            {
                ObjNoneOwner.SetActive(false);
            }
        }

        
    }

    /// <summary>
    /// Only 机关 items submit a purchase, by name; other types and a missing baseItem do nothing.
    /// InstItem is not consulted.
    /// </summary>
    void Buy()
    {
        if(baseItem == null)
        {
            return;
        }
        
        // 是否是机关
        if(baseItem.itemType == BaseItem.ITEM_TYPE.机关)
        {
            PurchasetMsg.Instance().SubmitAddGear(baseItem.name);
            return;
        }

    }

    /// <summary>
    /// Looks for an atlas that holds the icon. When the current atlas lacks a sprite named after
    /// the item, the first other atlas in AlsWeapons that has one is assigned; if none has it, the
    /// atlas is left unchanged.
    /// </summary>
    void RefreshIcon()
    {
        BaseItem tmpBaseItem = baseItem;
        if (InstItem != null)
        {
            tmpBaseItem = InstItem.Item;
        }

        if (SptIcon != null && AlsWeapons != null && SptIcon.atlas.GetSprite(tmpBaseItem.name) == null)
        {
            foreach (UIAtlas al in AlsWeapons)
            {
                if(al == SptIcon.atlas)
                {
                    continue;
                }

                if (al.GetSprite(tmpBaseItem.name) != null)
                {
                    SptIcon.atlas = al;
                    break;
                }
            }

        }
    }

    /// <summary>
    /// Shared across cells: the last selected cell whose base item is of type 主公技.
    /// </summary>
    static public UIItem sCurHostSkill = null;
    void Select()
    {
        // Base-only cells record the selection and, for a formation other than the current one,
        // submit a formation change. Instance cells also publish their InstItem as the current
        // item of UINpcHouse and UIEquipHouse.
        if(InstItem == null)                                        // 背包部队中的物品
        {
            if(baseItem == null)
            {
                return;
            }

            sCurInstItem = this;
            // 选择阵型
            if (baseItem.itemType == BaseItem.ITEM_TYPE.阵型)
            {
                if (!baseItem.name.Equals(Mansion.Main.corpsData.RaceFormName))
                {
                    CharacterMsg.Instance().SubmitSelectCorpsForm(baseItem.name);
                }
                
            }
            else if(baseItem.itemType == BaseItem.ITEM_TYPE.主公技)
            {
                sCurHostSkill = this;
            }
        }
        else                                                        // 装备与技能装备房屋中的物品
        {
            sCurInstItem = this;
            UINpcHouse.CurItem = InstItem;
            UIEquipHouse.CurItem = InstItem;
        }
        
    }

    /// <summary>
    /// Submits a sale by baseItem name; does nothing when baseItem is null, even if InstItem is
    /// set.
    /// </summary>
    void Sale()
    {
        if(baseItem == null)
        {
            return;
        }

        CharacterMsg.Instance().SubmitSaleEquip(baseItem.name);
    }
}
