/*
 * Keeps a character panel in sync with the InstCharacter held in InstChar. Start runs the sync
 * once, and Update repeats it every frame. Each pass rebuilds the model under PrefabAnchor when
 * needed and fills the weapon, equipment, skill and hero-soul item slots. It then calls UpdateUI
 * for labels, sliders and buttons, and UpdateTips for hint markers. When InstChar is null, Update
 * destroys the model and blanks the sliders, name and quality effect. Select copies the character
 * into the static sCurHero or sCurMM. SetMMForm replaces the main mansion's MM formation with this
 * character alone.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/Character")]
public class UICharacter : MonoBehaviour
{
    /// <summary>
    /// Shared by all panels; Select writes it only for characters of type 英雄.
    /// </summary>
    public static InstCharacter sCurHero;
    public UILabel LbName;
    public UILabel LbDescription;
    public UILabel LbLv;
    public UILabel LbStrength;
    public UISprite SptProfession;
    /// <summary>
    /// Five star sprites; UpdateUI enables the first starNum of them and disables the rest.
    /// </summary>
    public UISprite[] SptStars = new UISprite[5];
    public UILabel LbDevelopLv;
    public UIGrid AttributeGrid;
    public UIItemAttribute AttributePrefab;
    public UILabel LbState;
    public UILabel LbDefend;
    public UISprite SptIcon;
    public UILabel LbCount;
    public UILabel LbExp;      //当前经验值
    public UILabel LbExpMax;   //当前经历值上限
    public UISprite SptStateReady;
    public UISprite SptStateDefend;
    public UISlider SdHP;
    public UISlider SdExp;
    public UISlider SdATK;
    public UISlider SdLife;
    public UILabel LbDepLv;
    public UILabel LbDepLvMax;
    public UILabel LbDepExp;
    public UILabel LbDepExpMax;
    public UISlider SdDepExp;
    public GameObject ExpObject;         //经验进度
    public GameObject QualityLimitObject; //品质达到上限
    public UIItem Weapon;
    public UILabel LbWeaponType;
    public UIItem[] Equips;
    public UIItem[] Skills;
    public UIHeroSoul HeroSoul;
    /// <summary>
    /// Clip name that UpdateUI plays on CharacterAnimation, at most once every three seconds.
    /// </summary>
    public string Action = "idel";
    public Vector3 AnimationScale = new Vector3(1, 1, 1);
    public Transform PrefabAnchor;
    /// <summary>
    /// Time.time of the last Action play, compared against a 3.0 second interval in UpdateUI.
    /// </summary>
    private float m_idelTime = 0;	//运动动画
    public GameObject BtnBuy;
    public GameObject BtnChoose;
    public GameObject BtnReturn;
    public GameObject BtnRest;
    public GameObject BtnRename;
    public UISprite IconLvup;
    public UISprite IconCure;
    public UILabel LbNeedTime;
    public UILabel LbNeedPill;
    public UILabel LbNeedGold;
    public UIPlayFxQuality FxQuality;
    public UISprite IconQuality;
    public UISprite HeroJob;
    public GameObject TipTop;
    public GameObject TipWeapon;
    public GameObject TipDevelop;
    /// <summary>
    /// Index i matches instEquips[i] and the bHasEquip slot order in UpdateTips: 0 饰品, 1 护符, 2 靴子.
    /// </summary>
    public GameObject[] TipEquips = new GameObject[3];
    /// <summary>
    /// Index i is checked against InstChar.instItems[i] in UpdateTips.
    /// </summary>
    public GameObject[] TipSkills = new GameObject[3];
    /// <summary>
    /// Filled once, when AttributeGrid has no children, with one row per ATTI_TYPE value 0 through
    /// 8.
    /// </summary>
    private UIItemAttribute[] ItemAttributes = new UIItemAttribute[9];
    /// <summary>
    /// Shared by all panels; Select writes it only for characters of type 妹子.
    /// </summary>
    public static InstCharacter sCurMM = null;
    public InstCharacter InstChar
    {
        get;
        set;
    }
    //角色预制体
    public GameObject mPrefab
    {
        get;
        set;
    }

    //英雄动画
    public Animation CharacterAnimation
    {
        get;
        set;
    }

    public uint RecoverMoney
    {
        get;
        set;
    }

    void Start()
    {
        // Start resets RecoverMoney even when InstChar is null; everything after the check needs a
        // character.
        RecoverMoney = 0;
        if (InstChar != null)
        {
            //角色
            if (PrefabAnchor != null)
            {
                // Rebuild only when there is no model or its name differs from bsc.name; because a
                // new instance is renamed to bsc.name, an unchanged character keeps its model.
                if (mPrefab == null || !mPrefab.name.Equals(InstChar.bsc.name))
                {
                    if (mPrefab != null)
                    {
                        // The old model is destroyed before the new one loads, so the anchor never
                        // holds two models.
                        DestroyObject(mPrefab);
                        if (CharacterAnimation != null)
                            CharacterAnimation = null;    //重新赋值
                    }
                    // Loads the 角色 resource named bsc.name under PrefabAnchor; if this returns
                    // null, mPrefab stays null and the next Update tries again.
                    mPrefab = GameDate.Instance().InitGameObj(InstChar.bsc.name, GameDate.ResType.角色, PrefabAnchor);
                    if (mPrefab != null)
                    {
                        mPrefab.name = InstChar.bsc.name;
                    }
                }
            }

            //武器类型
            if (LbWeaponType != null)
            {
                // The weapon type text comes from the base weapon and is cleared when the base has
                // none.
                if (InstChar.bsc.weapon != null)
                {
                    LbWeaponType.text = InstChar.bsc.weapon.weaponType.ToString();
                }
                else
                {
                    LbWeaponType.text = string.Empty;
                }
            }
            //武器          
            if (Weapon != null)
            {
                // The instance weapon takes priority; without one, InstItem is cleared and the
                // slot shows the base weapon instead. Each assignment happens only when the
                // reference differs.
                if (InstChar.instWeapon != null)
                {
                    if (InstChar.instWeapon != Weapon.InstItem)
                        Weapon.InstItem = InstChar.instWeapon;
                }
                else
                {
                    Weapon.InstItem = null;
                    if (Weapon.baseItem != InstChar.bsc.weapon)
                        Weapon.baseItem = InstChar.bsc.weapon;
                }
            }
            //装备
            for (int i = 0; i < Equips.Length; i++)
            {
                // Equip slots pair with instEquips by index; null slot components are skipped.
                if (Equips[i] != null && Equips[i].InstItem != InstChar.instEquips[i])
                    Equips[i].InstItem = InstChar.instEquips[i];
            }
            //物品和技能 
            for (int i = 0; i < Skills.Length; i++)
            {
                if (Skills[i] == null)
                    continue;
                // A slot is hidden when the base has no skill at that index. InstItem is copied
                // from instItems[i] only when the base skill changes.
                if (InstChar.bsc.skills[i] == null)
                {
                    if (Skills[i].gameObject.activeInHierarchy)
                        Skills[i].gameObject.SetActive(false);
                }
                else
                {
                    if (!Skills[i].gameObject.activeInHierarchy)
                        Skills[i].gameObject.SetActive(true);
                    if (Skills[i].baseItem != InstChar.bsc.skills[i])
                    {
                        Skills[i].baseItem = InstChar.bsc.skills[i];
                        Skills[i].InstItem = InstChar.instItems[i];
                    }
                }
            }
            //将魂
            if (this.HeroSoul != null)
            {
                // The soul item is looked up by bsc.name followed by "将魂".
                this.HeroSoul.baseItem = BaseItem.SoulItemList[InstChar.bsc.name + "将魂"];
            }
            // Start fills the UI before the tips; Update runs them in the opposite order.
            UpdateUI();     //刷新UI
            UpdateTips();   //刷新提示
        }
    }

    /// <summary>
    /// Repeats the Start sync every frame, so changes to InstChar or its items show without an
    /// explicit refresh call.
    /// </summary>
    void Update()
    {
        if (InstChar != null)
        {
            //角色动画
            if (PrefabAnchor != null)
            {
                if (mPrefab == null || !mPrefab.name.Equals(InstChar.bsc.name))
                {
                    if (mPrefab != null)
                    {
                        DestroyObject(mPrefab);
                        if (CharacterAnimation != null)
                            CharacterAnimation = null;    //重新赋值
                    }
                    mPrefab = GameDate.Instance().InitGameObj(InstChar.bsc.name, GameDate.ResType.角色, PrefabAnchor);
                    if (mPrefab != null)
                    {
                        mPrefab.name = InstChar.bsc.name;
                    }
                }
            }

            //武器类型
            if (LbWeaponType != null)
            {
                if (InstChar.bsc.weapon != null)
                {
                    LbWeaponType.text = InstChar.bsc.weapon.weaponType.ToString();
                }
                else
                {
                    LbWeaponType.text = string.Empty;
                }
            }
            //武器          
            if (Weapon != null)
            {
                if (InstChar.instWeapon != null)
                {
                    if (InstChar.instWeapon != Weapon.InstItem)
                        Weapon.InstItem = InstChar.instWeapon;
                }
                else
                {
                    Weapon.InstItem = null;
                    if (Weapon.baseItem != InstChar.bsc.weapon)
                        Weapon.baseItem = InstChar.bsc.weapon;
                }
            }
            //装备
            for (int i = 0; i < Equips.Length; i++)
            {
                if (Equips[i] != null && Equips[i].InstItem != InstChar.instEquips[i])
                    Equips[i].InstItem = InstChar.instEquips[i];
            }
            //物品和技能 
            for (int i = 0; i < Skills.Length; i++)
            {
                if (Skills[i] == null)
                    continue;
                if (InstChar.bsc.skills[i] == null)
                {
                    if (Skills[i].gameObject.activeInHierarchy)
                        Skills[i].gameObject.SetActive(false);
                }
                else
                {
                    if (!Skills[i].gameObject.activeInHierarchy)
                        Skills[i].gameObject.SetActive(true);
                    if (Skills[i].baseItem != InstChar.bsc.skills[i])
                    {
                        Skills[i].baseItem = InstChar.bsc.skills[i];
                        Skills[i].InstItem = InstChar.instItems[i];
                    }
                }
            }
            //将魂
            if (this.HeroSoul != null)
            {
                this.HeroSoul.baseItem = BaseItem.SoulItemList[InstChar.bsc.name + "将魂"];
            }
            //气泡UI提示
            UpdateTips();   //刷新提示
            UpdateUI();     //刷新UI
        }
        else
        {
            // No character: remove the model and clear the bars, name and quality effect so the
            // panel shows empty.
            if (PrefabAnchor != null && mPrefab != null)
            {
                DestroyObject(mPrefab);
                if (CharacterAnimation != null)
                    CharacterAnimation = null;    //重新赋值
            }
            if (SdHP != null)
                SdHP.sliderValue = 0.0f;
            if (SdATK != null)
                SdATK.sliderValue = 0.0f;
            if (SdExp != null)
                SdExp.sliderValue = 0.0f;
            if (SdLife != null)
                SdLife.sliderValue = 0.0f;
            if (LbName != null)
                LbName.text = string.Empty;
            if (FxQuality != null)
                FxQuality.QualityGarde = 0;
        }
    }
    /// <summary>
    /// 更新UI
    /// </summary>
    void UpdateUI()
    {
        // Each widget is null-checked, so a panel prefab can leave out any of them.
        if (InstChar == null)
            return;
        //头像
        if (SptIcon != null && !SptIcon.spriteName.Equals(InstChar.bsc.name))
        {
            // The icon sprite is named after bsc.name; it is reassigned and resized only on a
            // mismatch.
            SptIcon.spriteName = InstChar.bsc.name;
            SptIcon.MakePixelPerfect();
        }
        //名称
        if (LbName != null)
        {
            // Characters of type 妹子 show the base name; other types show the instance name with
            // any & removed.
            if (InstChar.bsc.charType == BaseCharacter.CHAR_TYPE.妹子)
            {
                LbName.text = InstChar.bsc.name;
            }
            else
            {   //如果掌握了技能，名称后边会接上&
                if (InstChar.name.Contains("&"))
                {
                    LbName.text = InstChar.name.Replace("&", string.Empty);
                }
                else
                {
                    LbName.text = InstChar.name;
                }
            }
            // QualityColor is indexed by qualityGrade - 1, so grade 1 uses the first color and the
            // grade must be at least 1.
            LbName.color = UIPrepareGame.Instance.QualityColor[InstChar.qualityGrade - 1];
        }
        //攻击
        if (LbStrength != null)
        {
            LbStrength.text = InstChar.strength.ToString();
        }
        //职业
        if (SptProfession != null)
        {
            // Only 英雄 characters show a profession sprite, named by professionType.ToString();
            // other types hide it.
            if (InstChar.bsc.charType == BaseCharacter.CHAR_TYPE.英雄)
            {
                if (!SptProfession.enabled)
                    SptProfession.enabled = true;
                SptProfession.spriteName = InstChar.bsc.professionType.ToString();
            }
            else
            {
                if (SptProfession.enabled)
                    SptProfession.enabled = false;
            }
        }
        //星级
        for (int i = 0; i < SptStars.Length; i++)
        {
            if (SptStars[i] != null)
            {
                // Example: starNum 3 enables stars 0, 1 and 2 and disables 3 and 4; any starNum of
                // 5 or more enables all five.
                if (i < InstChar.bsc.starNum)
                {
                    if (!SptStars[i].enabled)
                        SptStars[i].enabled = true;
                }
                else
                {
                    if (SptStars[i].enabled)
                        SptStars[i].enabled = false;
                }
            }
        }
        //描述
        if (LbDescription != null)
        {
            LbDescription.text = InstChar.bsc.description;
        }
        //等级
        if (LbLv != null)
        {
            LbLv.text = InstChar.Lv.ToString();
        }
        //突破等级
        if (LbDevelopLv != null)
        {
            LbDevelopLv.text = InstChar.depLv.ToString();
        }
        //属性
        if (AttributeGrid != null && AttributePrefab != null)
        {
            // Rows are built once: nine copies named by index plus type name, such as "0" followed
            // by the name of ATTI_TYPE 0. With sorting on, Reposition orders them by those
            // single-digit prefixes.
            if (AttributeGrid.transform.childCount == 0)
            {
                for (int i = 0; i < 9; i++)
                {
                    GameObject go = Instantiate(AttributePrefab.gameObject) as GameObject;
                    go.name = i.ToString() + ((BaseCharacter.ATTI_TYPE)(i)).ToString();
                    go.transform.parent = AttributeGrid.transform;
                    go.transform.localPosition = new Vector3(0, 0, 0);
                    go.transform.localScale = new Vector3(1, 1, 1);
                    ItemAttributes[i] = go.GetComponent<UIItemAttribute>();
                }
                AttributeGrid.sorted = true;
                AttributeGrid.Reposition();
            }
            // On every call, each row gets this character and the max value of its type; this
            // relies on ItemAttributes having been filled in this same instance.
            for (int i = 0; i < 9; i++)
            {
                UIItemAttribute uiAttribute = ItemAttributes[i];
                uiAttribute.OwnerChar = InstChar;
                uiAttribute.Attribute.SetAttributeParam((BaseCharacter.ATTI_TYPE)i, InstChar.GetMaxValue((BaseCharacter.ATTI_TYPE)i));
            }
        }
        //生命
        if (SdHP != null)
            SdHP.sliderValue = (float)InstChar.GetCurValue(BaseCharacter.ATTI_TYPE.生命) / (float)InstChar.GetMaxValue(BaseCharacter.ATTI_TYPE.生命);
        //经验
        if (SdExp != null)
            SdExp.sliderValue = (float)InstChar.Exp / (float)InstChar.ExpMax;  //0表示最低值，1表示最高值
        // Slider values are ratios from 0 to 1; for example, Life 30 against base Life 60 gives
        // 0.5. HP uses current over max, and Exp uses Exp over ExpMax.
        if (SdLife != null)
            SdLife.sliderValue = (float)InstChar.Life / (float)InstChar.bsc.Life;///0表示最低值，1表示最高值
        // The exp bar shows while the character level is below the main lv; at or above it, the
        // limit object shows instead. For example, Lv 20 against main lv 20 shows the limit.
        if (InstChar.Lv < Mansion.Main.lv)
        {
            if (ExpObject != null && !ExpObject.activeInHierarchy)
            {
                ExpObject.SetActive(true);
            }
            if (QualityLimitObject != null && QualityLimitObject.activeInHierarchy)
            {
                QualityLimitObject.SetActive(false);
            }
        }
        else
        {
            if (ExpObject != null && ExpObject.activeInHierarchy)
            {
                ExpObject.SetActive(false);
            }
            if (QualityLimitObject != null && !QualityLimitObject.activeInHierarchy)
            {
                QualityLimitObject.SetActive(true);
            }
        }
        //主将
        if (HeroJob != null)
        {
            // When the first Formation entry equals bsc.name, InstChar is replaced by the main
            // hero's attribute object from Room. The rest of this call and later frames then read
            // that object.
            if (Mansion.Main != null && Mansion.Main.Formation[0].Equals(InstChar.bsc.name))
            {
                HeroJob.spriteName = "主将";
                InstChar = Room.Instance().HeroDate.attribute.attribute;    //主将战斗属性改变
            }
            else
            {
                HeroJob.spriteName = "副将";
            }
        }
        //状态
        string state = "空闲中";
        // The state label always gets "空闲中". For 妹子, Rest shows if the character is already in
        // MMFormation; otherwise Choose shows.
        if (InstChar.bsc.charType == BaseCharacter.CHAR_TYPE.妹子)
        {
            if (Mansion.Main.MMFormation.Contains(InstChar))
            {
                if (BtnRest != null)
                    BtnRest.SetActive(true);
                if (BtnChoose != null)
                    BtnChoose.SetActive(false);
            }
            else
            {
                if (BtnRest != null)
                    BtnRest.SetActive(false);
                if (BtnChoose != null)
                    BtnChoose.SetActive(true);
            }
        }
        if (LbState != null)
        {
            LbState.text = state;
        }
        //库存
        if (LbCount != null && InstChar.bsc.charType == BaseCharacter.CHAR_TYPE.护卫)
        {
            // For 护卫 only. A null guard means not obtained: Buy shows and Choose hides.
            Mansion.GuardInfo pGuard = Mansion.Main.GetGuard(InstChar.bsc.name);
            //没有解锁
            if (pGuard == null)
            {
                LbCount.text = "未获得";
                if (BtnBuy != null && !BtnBuy.activeInHierarchy)
                {
                    BtnBuy.SetActive(true);
                }
                if (BtnChoose != null && BtnChoose.activeInHierarchy)
                {
                    BtnChoose.SetActive(false);
                }
            }
            else
            {
                // A count of 0 shows "未获得"; otherwise the unused count is shown. The unlock flag
                // then decides between Choose and Buy.
                if (pGuard.count == 0)
                {
                    LbCount.text = "未获得";
                }
                else if (LbCount != null)
                    LbCount.text = pGuard.unuseCount.ToString();
                //没有购买或者解锁
                if (pGuard.unlock)
                {
                    if (BtnBuy != null && BtnBuy.activeInHierarchy)
                    {
                        BtnBuy.SetActive(false);
                    }
                    if (BtnChoose != null && !BtnChoose.activeInHierarchy)
                    {
                        BtnChoose.SetActive(true);
                    }
                }
                else
                {   //解锁中
                    if (BtnBuy != null && !BtnBuy.activeInHierarchy)
                    {
                        BtnBuy.SetActive(true);
                    }
                    if (BtnChoose != null && BtnChoose.activeInHierarchy)
                    {
                        BtnChoose.SetActive(false);
                    }
                }
            }
        }
        //当前经验值
        if (LbExp != null)
        {
            LbExp.text = InstChar.Exp.ToString();
        }
        //当前经历值上限
        if (LbExpMax != null)
        {
            LbExpMax.text = InstChar.ExpMax.ToString();
        }
        //突破等级
        if (LbDepLv != null)
        {
            LbDepLv.text = InstChar.depLv.ToString();
        }
        //突破等级上限
        if (LbDepLvMax != null)
        {
            // The develop level cap is Lv / 5 with integer division; for example, Lv 23 gives 4.
            // UpdateTips uses the same bound.
            LbDepLvMax.text = (InstChar.Lv/5).ToString();
        }
        //突破经验
        if (LbDepExp != null)
        {
            LbDepExp.text = InstChar.depExp.ToString();
        }
        //突破经验上限
        if (LbDepExpMax != null)
        {
            LbDepExpMax.text = InstChar.depExpMax.ToString();
        }
        //突破经验
        if (SdDepExp != null)
        {    //0表示最低值，1表示最高值
            // The same 0 to 1 ratio form; for example, depExp 40 of depExpMax 80 gives 0.5.
            SdDepExp.sliderValue = (float)InstChar.depExp / (float)InstChar.depExpMax;
        }
        // Plays Action once the three-second interval has passed and resets the timer, so the clip
        // restarts at most every three seconds.
        if (Time.time - m_idelTime > 3.0f && CharacterAnimation != null)
        {
            CharacterAnimation.Play(Action);
            m_idelTime = Time.time;
        }
        if (FxQuality != null)
        {//品阶
            // The quality effect grade is written on every call, unlike the icon below, which
            // changes only on mismatch.
            FxQuality.QualityGarde = InstChar.qualityGrade;
        }
        if (IconQuality != null && !IconQuality.spriteName.Equals(InstChar.qualityGrade.ToString()))
        {//品阶图标
            IconQuality.spriteName = InstChar.qualityGrade.ToString();
            IconQuality.MakePixelPerfect();
        }
        if (SptStateReady != null)
        {
            // The ready marker is hidden and disabled while the state is FREE; in any other state
            // it is shown and enabled.
            if (InstChar.state == InstCharacter.STATE.FREE)
            {
                if (SptStateReady.gameObject.activeInHierarchy)
                    SptStateReady.gameObject.SetActive(false);
                if (SptStateReady.enabled)
                    SptStateReady.enabled = false;
            }
            else
            {
                if (!SptStateReady.gameObject.activeInHierarchy)
                    SptStateReady.gameObject.SetActive(true);
                if (!SptStateReady.enabled)
                    SptStateReady.enabled = true;
            }
        }
    }
    /// <summary>
    /// 更新提示
    /// </summary>
    void UpdateTips()
    {
        // bShowTop becomes true if any category wants a hint. Each category is checked when either
        // its own tip or TipTop exists, so TipTop alone still collects them all.
        bool bShowTop = false;
        //技能
        for (int i = 0; i < TipSkills.Length; i++)
        {
            GameObject tip = TipSkills[i];
            if (tip != null || TipTop != null)
            {
                // Example: item Lv 4, character Lv 10 and unlockLv 8 shows the hint; with unlockLv
                // 12 it hides. The item is cast to BaseEquip to read unlockLv.
                if (InstChar.instItems[i] != null && InstChar.instItems[i].Lv < InstChar.Lv && InstChar.Lv >= ((BaseEquip)(InstChar.instItems[i].Item)).unlockLv)
                {
                    if (tip != null && !tip.activeInHierarchy)
                    {
                        tip.SetActive(true);
                    }
                    bShowTop = true;
                }
                else if (tip != null && tip.activeInHierarchy)
                {
                    tip.SetActive(false);
                }
            }
        }
        //装备
        if (InstChar.instEquips[0] == null || InstChar.instEquips[1] == null || InstChar.instEquips[2] == null)
        {
            // Runs only when at least one equip slot is empty. It scans owned keys from EquipList,
            // skips keys not in ItemList, items with useLv above the character level, and
            // professions other than 通用 or the character's own. It stops early once all three
            // types are found.
            bool[] bHasEquip = new bool[3] { false, false, false };
            foreach (var item in Mansion.Main.EquipList)
            {
                BaseItem equip = null;
                if (!BaseItem.ItemList.TryGetValue(item.Key, out equip))
                    continue;
                //跳过等级高于角色等级或者职业不匹配的装备
                if (equip.useLv > InstChar.Lv)
                    continue;
                if (equip.professionType != BaseCharacter.PROFESSION_TYPE.通用 && equip.professionType != InstChar.bsc.professionType)
                    continue;

                //拿到装备
                if (equip.itemType == BaseItem.ITEM_TYPE.饰品)
                {
                    bHasEquip[0] = true;
                }
                else if (equip.itemType == BaseItem.ITEM_TYPE.护符)
                {
                    bHasEquip[1] = true;
                }
                else if (equip.itemType == BaseItem.ITEM_TYPE.靴子)
                {
                    bHasEquip[2] = true;
                }

                if (bHasEquip[0] && bHasEquip[1] && bHasEquip[2])
                    break;
            }
            for (int i = 0; i < TipEquips.Length; i++)
            {
                GameObject tip = TipEquips[i];
                if (tip != null || TipTop != null)
                {
                    // A slot hint shows only if that slot is empty and a fitting item of its type
                    // was found.
                    if (InstChar.instEquips[i] == null && bHasEquip[i])
                    {
                        if (tip != null && !tip.activeInHierarchy)
                        {
                            tip.SetActive(true);
                        }
                        bShowTop = true;
                    }
                    else if (tip != null && tip.activeInHierarchy)
                    {
                        tip.SetActive(false);
                    }
                }
            }
        }
        else
        {
            // All three slots are filled, so every equip hint is hidden and equipment adds nothing
            // to bShowTop.
            for (int i = 0; i < TipEquips.Length; i++)
            {
                GameObject tip = TipEquips[i];
                if (tip != null && tip != null && tip.activeInHierarchy)
                {
                    tip.SetActive(false);
                }
            }
        }
        //武器
        if (TipWeapon != null || TipTop != null)
        {
            // The weapon hint shows when the equipped weapon's level is below the character level;
            // with no instance weapon, it is hidden.
            if (InstChar.instWeapon != null && InstChar.instWeapon.Lv < InstChar.Lv)
            {
                if (TipWeapon != null && !TipWeapon.activeInHierarchy)
                {
                    TipWeapon.SetActive(true);
                }
                bShowTop = true;
            }
            else if (TipWeapon != null && TipWeapon.activeInHierarchy)
            {
                TipWeapon.SetActive(false);
            }
        }
        //突破
        if (TipDevelop != null || TipTop != null)
        {
            bool bDepHave = false;
            // Example: Lv 12 gives a cap of 2. With depLv 1, any EquipList entry whose value is
            // not "0" turns the develop hint on.
            if (InstChar.depLv < InstChar.Lv / 5)
            {
                foreach (var item in Mansion.Main.EquipList)
                {
                    if (!item.Value.Equals("0"))
                    {
                        bDepHave = true;
                        break;
                    }
                }
            }
            if (bDepHave)
            {
                if (TipDevelop != null && !TipDevelop.activeInHierarchy)
                {
                    TipDevelop.SetActive(true);
                }
                bShowTop = true;
            }
            else if (TipDevelop != null && TipDevelop.activeInHierarchy)
            {
                TipDevelop.SetActive(false);
            }
        }
        //根据bShowTop显示上标图片提示
        if (TipTop != null)
        {
            // TipTop is toggled only when its state differs from bShowTop.
            if (bShowTop != TipTop.activeInHierarchy)
            {
                TipTop.SetActive(bShowTop);
            }
        }
    }
    /// <summary>
    /// Publishes this character to the shared static matching its type; other types are ignored.
    /// </summary>
    public void Select()
    {
        if (InstChar == null)
            return;

        //选择
        if (InstChar.bsc.charType == BaseCharacter.CHAR_TYPE.英雄)
        {
            sCurHero = InstChar;
        }
        else if (InstChar.bsc.charType == BaseCharacter.CHAR_TYPE.妹子)
        {
            sCurMM = InstChar;
        }
    }
    /// <summary>
    /// Clears MMFormation first, so afterwards it holds only this character.
    /// </summary>
    private void SetMMForm()
    {
        if (InstChar == null)
            return;
        //添加编队
        if (InstChar.bsc.charType == BaseCharacter.CHAR_TYPE.妹子)
        {
            Mansion.Main.MMFormation.Clear();
            Mansion.Main.MMFormation.Add(InstChar);
        }
    }
}
