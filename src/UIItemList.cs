/*
 * Builds a grid of entries for one item category by cloning `PrefabItem` once per entry and
 * binding each clone to a `BaseItem`, taken from a static catalogue in `BaseItem` or from the
 * player's holdings in `Mansion.Main`. Each category has its own builder, which does nothing
 * unless `ItemType` matches and `Grid` has no children. `Start` runs the builders through `Init`,
 * and `Update` calls most of them every frame, so a list is built once and built again after
 * `Clear` empties the grid. Display order comes from the object names, because the grid is sorted
 * by name before `Reposition`; builders put index, level, quality, star or count digits at the
 * front of each name. `Update` also keeps the `SelectItem` preview in step with the shared
 * selection `UIItem.sCurInstItem`, and the host-skill builder sets `UIItem.sCurHostSkill`.
 */
using System.Collections.Generic;
using static Mansion;
using UnityEngine;

/// <summary>
/// 『物品列表』
/// </summary>
[AddComponentMenu("MM/ShareUI/ItemList")]
public class UIItemList : MonoBehaviour
{
    /// <summary>
    /// Parent of the built entries; every builder treats a child count of zero as the sign that the
    /// list still has to be built.
    /// </summary>
    public UIGrid Grid;
    /// <summary>
    /// Template cloned for each entry; builders bind data through its `UIItem` component, or
    /// through `UIHeroSoul` for the soul list, and leave the clone unbound when the component is
    /// absent.
    /// </summary>
    public UIItem PrefabItem;

    /// <summary>
    /// Preview that mirrors the item of `UIItem.sCurInstItem`; it may be left null, and every use
    /// checks for that.
    /// </summary>
    public UIItem SelectItem;
    /// <summary>
    /// Soul list only: when true, heroes that are neither owned nor hold any souls are listed too.
    /// </summary>
    public bool AllHero = false;

    /// <summary>
    /// Equipment lists only: when true, names get level and quality prefixes so that higher entries
    /// sort first.
    /// </summary>
    public bool Sort = false;
    /// <summary>
    /// Chooses the single builder that does work; every other builder returns at its first check.
    /// </summary>
    public BaseItem.ITEM_TYPE ItemType = BaseItem.ITEM_TYPE.机关;

    private void Start()
    {
        Init();
    }

    private void Update()
    {
        // All builders here bail out unless the type matches and the grid is empty, so after
        // `Clear` the matching one refills the grid on the next frame; the soul, spoof and bet
        // lists are not called from here.
        UpdateGear();
        UpdateHostSkill();
        UpdateRaceForm();
        UpdateJewelry();
        UpdateAmulet();
        UpdateBoots();
        UpdateAllEquips();
        UpdateSynthesis();
        UpdateUI();
    }

    private void UpdateUI()
    {
        // Nothing is synced until some entry has been chosen as the shared current item.
        if (UIItem.sCurInstItem != null)
        {
            // A selected entry hides itself when its stock runs out, and a hidden entry runs no
            // Update, so it and the preview are shown again from here once the stock is back.
            if (!UIItem.sCurInstItem.gameObject.activeSelf && UIItem.sCurInstItem.baseItem != null
                && Mansion.Main.EquipList.ContainsKey(UIItem.sCurInstItem.baseItem.name))
            {
                UIItem.sCurInstItem.gameObject.SetActive(true);
                if (SelectItem != null)
                {
                    SelectItem.gameObject.SetActive(true);
                }
            }
            if (SelectItem != null)
            {
                // The preview is reassigned only when the selection changes, so its `baseItem`
                // setter is not hit every frame.
                if (SelectItem.baseItem != UIItem.sCurInstItem.baseItem)
                {
                    SelectItem.baseItem = UIItem.sCurInstItem.baseItem;

                    // Brings the preview back if it was hidden while a new item was picked.
                    if (!SelectItem.gameObject.activeInHierarchy)
                    {
                        SelectItem.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    private void CloseSelectItem()
    {
        // Clears the shared selection as well as the preview, so the next `UpdateUI` has nothing
        // to sync.
        UIItem.sCurInstItem = null;

        if (SelectItem != null)
        {
            SelectItem.baseItem = null;
        }
    }

    /// <summary>
    /// 初始化列表
    /// </summary>
    public void Init()
    {
        // Guards only `Init`; the builders called from `Update` use `Grid` without a null check.
        if (PrefabItem == null || Grid == null)
        {
            return;
        }

        if (ItemType == BaseItem.ITEM_TYPE.机关)
        {
            // With an empty gear catalogue the catalogue is requested and `Init` stops; the grid
            // stays empty, so `UpdateGear` in `Update` keeps trying every frame and fills the list
            // once the catalogue has entries.
            if(BaseItem.GearList.Count <= 0)
            {
                CharacterMsg.Instance().SubmitGetItemGear();
                
                return;
            }

            UpdateGear();
        }

        if (ItemType == BaseItem.ITEM_TYPE.将魂)
        {
            // Unlike gear, the hero request does not stop the build; the soul list is built right
            // away with whatever data is present, and only from here.
            if (BaseCharacter.CharacterList.Count <= 0)
            {
                CharacterMsg.Instance().SubmitGetNpcHero();
            }

            UpdateHeroSoul();
        }

        // The remaining builders each check `ItemType` themselves, so calling them all is
        // harmless.
        UpdateRaceForm();
        UpdateJewelry();
        UpdateAmulet();
        UpdateBoots();
        UpdateAllEquips();
        UpdateSynthesis();
    }

    /// <summary>
    /// 清空list
    /// </summary>
    public void Clear()
    {
        if (Grid == null)
        {
            return;
        }

        // Indexing forward while destroying works because destruction is deferred to the end of
        // the frame and the children stay in place during the loop.
        for (int i = 0; i < Grid.transform.childCount; i++)
        {
            Transform t = Grid.transform.GetChild(i);
            // Hiding first removes the entry from view at once, before the deferred destroy runs.
            t.gameObject.SetActive(false);
            DestroyObject(t.gameObject);
        }

        // Detaching makes the child count zero right away rather than at frame end, which is what
        // lets the builders see an empty grid and rebuild.
        Grid.transform.DetachChildren();
    }

    private void UpdateGear()
    {
        if (ItemType != BaseItem.ITEM_TYPE.机关)
        {
            return;
        }

        if (Grid.transform.childCount != 0)
        {
            return;
        }

        uint idx = 0;
        foreach (KeyValuePair<string, BaseItem> iter in BaseItem.GearList)
        {
            GameObject go = Instantiate(PrefabItem.gameObject) as GameObject;
            // The two-digit index prefix keeps the dictionary's enumeration order once the grid
            // sorts by name, e.g. index 3 with key K becomes "03K".
            go.name = idx.ToString("D2") + iter.Key;
            idx += 1;
            // Setting `parent` keeps world placement, so local position and scale are reset to sit
            // the clone at the grid's origin and scale before `Reposition` lays it out.
            go.transform.parent = Grid.transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localScale = new Vector3(1, 1, 1);

            UIItem item = go.GetComponent<UIItem>();
            if (item != null)
            {
                item.baseItem = iter.Value;
            }
        }// End iter

        // Turns on name sorting in the grid, so the name prefixes set above decide the layout
        // order.
        Grid.sorted = true;
        Grid.Reposition();
    }

    private void UpdateSpoofItem()
    {
        // Spoof and bet lists both draw from `BaseItem.PVPItemList` and lay out the same way; only
        // the `ItemType` they answer to differs.
        if (ItemType != BaseItem.ITEM_TYPE.恶搞)
        {
            return;
        }

        if (Grid.transform.childCount != 0)
        {
            return;
        }

        uint idx = 0;
        foreach (KeyValuePair<string, BaseItem> iter in BaseItem.PVPItemList)
        {
            GameObject go = Instantiate(PrefabItem.gameObject) as GameObject;
            go.name = idx.ToString("D2") + iter.Key;
            idx += 1;
            go.transform.parent = Grid.transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localScale = new Vector3(1, 1, 1);

            UIItem item = go.GetComponent<UIItem>();
            if (item != null)
            {
                item.baseItem = iter.Value;
            }
        }// End iter

        Grid.sorted = true;
        Grid.Reposition();
    }

    private void UpdateBetItem()
    {
        if (ItemType != BaseItem.ITEM_TYPE.对赌)
        {
            return;
        }

        if (Grid.transform.childCount != 0)
        {
            return;
        }

        uint idx = 0;
        foreach (KeyValuePair<string, BaseItem> iter in BaseItem.PVPItemList)
        {
            GameObject go = Instantiate(PrefabItem.gameObject) as GameObject;
            go.name = idx.ToString("D2") + iter.Key;
            idx += 1;
            go.transform.parent = Grid.transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localScale = new Vector3(1, 1, 1);

            UIItem item = go.GetComponent<UIItem>();
            if (item != null)
            {
                item.baseItem = iter.Value;
            }
        }// End iter

        Grid.sorted = true;
        Grid.Reposition();
    }

    private void UpdateHeroSoul()
    {
        if (ItemType != BaseItem.ITEM_TYPE.将魂)
        {
            return;
        }

        if (Grid.transform.childCount != 0)
        {
            return;
        }

        uint idx = 0;
        foreach (KeyValuePair<string, BaseItem> iter in BaseItem.SoulItemList)
        {
            // 取出将名
            string heroName = iter.Key.Replace("将魂", string.Empty);
            // 获得角色信息
            InstCharacter chr = Mansion.Main.GetHero(heroName);
            // The hero name is the soul key with the "将魂" text removed; the hero lookup and the
            // soul count together decide whether the entry is shown.
            uint count = 0;
            GuardInfo guard = Mansion.Main.GetHeroSoul(iter.Key);
            if (guard != null)
            {
                count = guard.count;
            }

            // By default a soul entry appears only if the hero is owned or at least one soul is
            // held.
            if (!AllHero && (chr == null) && (count == 0))
            {
                continue;
            }

            // Inverting the count makes larger holdings give smaller digits and so sort earlier,
            // e.g. 12 souls gives 99987 and 30 gives 99969.
            count = 99999 - count;
            // The index is increased before naming, so the first entry shown gets "01".
            ++idx;

            GameObject go = Instantiate(PrefabItem.gameObject) as GameObject;
            go.name = idx.ToString("D2") + iter.Key;

            if (chr != null)
            {
                // Owned heroes get a leading "0" and unowned ones a leading "1", so owned heroes
                // come first; then larger soul counts, then higher stars, e.g. 12 souls, 3 stars,
                // index 4 and key K give "099987604K".
                go.name = "0" + count.ToString("D5") + (9 - chr.bsc.starNum).ToString() + go.name;
                // These two heroes get fixed names with all-zero prefixes, "00000000" then
                // "00000001", so they sort ahead of the computed names in normal cases; both
                // branches treat them the same.
                if (heroName.Equals("关平"))
                {
                    go.name = "00000000" + "关平";
                }
                else if (heroName.Equals("刘备"))
                {
                    go.name = "00000001" + "刘备";
                }
            }
            else
            {
                go.name = "1" + count.ToString("D5") + "9" + go.name;
                if (heroName.Equals("关平"))
                {
                    go.name = "00000000" + "关平";
                }
                else if (heroName.Equals("刘备"))
                {
                    go.name = "00000001" + "刘备";
                }
            }

            go.transform.parent = Grid.transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localScale = new Vector3(1, 1, 1);

            UIHeroSoul item = go.GetComponent<UIHeroSoul>();
            if (item != null)
            {
                item.baseItem = iter.Value;
                if (item.SoulObject != null)
                {
                    // Renames the soul object's child collider to the soul key, so the collider
                    // itself carries which soul it belongs to.
                    BoxCollider collider = item.SoulObject.GetComponentInChildren<BoxCollider>();
                    collider.name = iter.Key;
                }
            }
        }// End iter

        Grid.sorted = true;
        Grid.Reposition();

        // Hands the item of the child at index 0 to the soul house as its current selection once
        // the list has entries.
        if (Grid.transform.childCount > 0 && UISoulHouse.Instance != null)
        {
            UISoulHouse.Instance.CurSelectObject.baseItem = Grid.transform.GetChild(0).GetComponent<UIHeroSoul>().baseItem;
        }
    }

    // 阵型
    private void UpdateRaceForm()
    {
        if (ItemType != BaseItem.ITEM_TYPE.阵型)
        {
            return;
        }

        if (Grid.transform.childCount != 0)
        {
            return;
        }

        uint idx = 0;

        // Formations come straight from the catalogue, with no ownership or count filter.
        foreach (KeyValuePair<string, BaseItem> iter in BaseItem.RaceFormItemList)
        {
            GameObject go = Instantiate(PrefabItem.gameObject) as GameObject;
            go.name = idx.ToString("D2") + iter.Key;
            idx += 1;
            go.transform.parent = Grid.transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localScale = new Vector3(1, 1, 1);

            UIItem item = go.GetComponent<UIItem>();
            if (item != null)
            {
                item.baseItem = iter.Value;
            }
        }// End iter

        Grid.sorted = true;
        Grid.Reposition();
    }

    // 饰品
    private void UpdateJewelry()
    {
        if (ItemType != BaseItem.ITEM_TYPE.饰品)
        {
            return;
        }

        if (Grid.transform.childCount != 0)
        {
            return;
        }

        int idx = 0;
        foreach (KeyValuePair<string, string> iter in Mansion.Main.EquipList)
        {
            // Equipment entries whose value is the text "0" are skipped, as are names with no
            // catalogue entry and, here, items of another type.
            if(iter.Value.Equals("0"))
            {
                continue;
            }

            BaseItem item = null;
            // 获得装备
            if(!BaseItem.ItemList.TryGetValue(iter.Key, out item))
            {
                continue;
            }
            // 过滤出类型
            if(item.itemType != BaseItem.ITEM_TYPE.饰品)
            {
                continue;
            }

            GameObject go = Instantiate(PrefabItem.gameObject) as GameObject;
            go.name = idx.ToString("D2") + iter.Key;
            
            idx += 1;

            if (Sort)
            {
                // Prefixes inverted level and quality so that higher ones sort first, e.g. `useLv`
                // 10 and `qualityGrade` 3 on "02Ring" give "89602Ring".
                go.name = (99 - item.useLv).ToString() + (9 - item.qualityGrade).ToString() + go.name;
            }

            go.transform.parent = Grid.transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localScale = new Vector3(1, 1, 1);

            UIItem uiItem = go.GetComponent<UIItem>();
            if (uiItem != null)
            {
                uiItem.baseItem = item;
            }
        }// End iter

        Grid.sorted = true;
        Grid.Reposition();
    }

    // 护符
    private void UpdateAmulet()
    {
        if (ItemType != BaseItem.ITEM_TYPE.护符)
        {
            return;
        }

        if (Grid.transform.childCount != 0)
        {
            return;
        }

        int idx = 0;
        // Same filter and naming as the jewellery list, but keeps only amulets.
        foreach (KeyValuePair<string, string> iter in Mansion.Main.EquipList)
        {
            if (iter.Value.Equals("0"))
            {
                continue;
            }

            BaseItem item = null;
            // 获得装备
            if (!BaseItem.ItemList.TryGetValue(iter.Key, out item))
            {
                continue;
            }
            // 过滤出类型
            if (item.itemType != BaseItem.ITEM_TYPE.护符)
            {
                continue;
            }

            GameObject go = Instantiate(PrefabItem.gameObject) as GameObject;
            go.name = idx.ToString("D2") + iter.Key;

            idx += 1;

            if (Sort)
            {
                go.name = (99 - item.useLv).ToString() + (9 - item.qualityGrade).ToString() + go.name;
            }

            go.transform.parent = Grid.transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localScale = new Vector3(1, 1, 1);

            UIItem uiItem = go.GetComponent<UIItem>();
            if (uiItem != null)
            {
                uiItem.baseItem = item;
            }
        }// End iter

        Grid.sorted = true;
        Grid.Reposition();
    }

    // 靴子
    private void UpdateBoots()
    {
        if (ItemType != BaseItem.ITEM_TYPE.靴子)
        {
            return;
        }

        if (Grid.transform.childCount != 0)
        {
            return;
        }

        int idx = 0;
        // Same filter and naming as the jewellery list, but keeps only boots.
        foreach (KeyValuePair<string, string> iter in Mansion.Main.EquipList)
        {
            if (iter.Value.Equals("0"))
            {
                continue;
            }

            BaseItem item = null;
            // 获得装备
            if (!BaseItem.ItemList.TryGetValue(iter.Key, out item))
            {
                continue;
            }
            // 过滤出类型
            if (item.itemType != BaseItem.ITEM_TYPE.靴子)
            {
                continue;
            }

            GameObject go = Instantiate(PrefabItem.gameObject) as GameObject;
            go.name = idx.ToString("D2") + iter.Key;

            idx += 1;

            if (Sort)
            {
                go.name = (99 - item.useLv).ToString() + (9 - item.qualityGrade).ToString() + go.name;
            }

            go.transform.parent = Grid.transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localScale = new Vector3(1, 1, 1);

            UIItem uiItem = go.GetComponent<UIItem>();
            if (uiItem != null)
            {
                uiItem.baseItem = item;
            }
        }// End iter

        Grid.sorted = true;
        Grid.Reposition();
    }

    // 所有装备
    private void UpdateAllEquips()
    {
        if (ItemType != BaseItem.ITEM_TYPE.所有装备)
        {
            return;
        }

        if (Grid.transform.childCount != 0)
        {
            return;
        }

        int idx = 0;
        // Same as the jewellery list without the type filter, so every held catalogue item is
        // listed.
        foreach (KeyValuePair<string, string> iter in Mansion.Main.EquipList)
        {
            if (iter.Value.Equals("0"))
            {
                continue;
            }

            BaseItem item = null;
            // 获得装备
            if (!BaseItem.ItemList.TryGetValue(iter.Key, out item))
            {
                continue;
            }

            GameObject go = Instantiate(PrefabItem.gameObject) as GameObject;
            go.name = idx.ToString("D2") + iter.Key;

            idx += 1;

            if (Sort)
            {
                go.name = (99 - item.useLv).ToString() + (9 - item.qualityGrade).ToString() + go.name;
            }

            go.transform.parent = Grid.transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localScale = new Vector3(1, 1, 1);

            UIItem uiItem = go.GetComponent<UIItem>();
            if (uiItem != null)
            {
                uiItem.baseItem = item;
            }
        }// End iter

        Grid.sorted = true;
        Grid.Reposition();
    }
    
    // 主公技
    private void UpdateHostSkill()
    {
        if (ItemType != BaseItem.ITEM_TYPE.主公技)
        {
            return;
        }

        if (Grid.transform.childCount != 0)
        {
            return;
        }

        uint idx = 0;

        foreach (KeyValuePair<string, BaseItem> iter in BaseItem.HostSkillList)
        {
            GameObject go = Instantiate(PrefabItem.gameObject) as GameObject;
            // The level is prefixed unpadded before the two-digit index, e.g. level 5, index 2 and
            // key K give "502K".
            go.name = iter.Value.useLv.ToString() + idx.ToString("D2") + iter.Key;
            idx += 1;
            go.transform.parent = Grid.transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localScale = new Vector3(1, 1, 1);

            UIItem item = go.GetComponent<UIItem>();
            if (item != null)
            {
                item.baseItem = iter.Value;
            }

            // With no saved host skill, the first entry built becomes current unless one is
            // already set; otherwise the entry whose item name matches the saved skill is made
            // current.
            if (string.IsNullOrEmpty(Mansion.Main.curHostSkill))
            {
                if(UIItem.sCurHostSkill == null)
                {
                    UIItem.sCurHostSkill = item;
                }
            }
            else
            {
                if (iter.Value.name.Equals(Mansion.Main.curHostSkill))
                {
                    UIItem.sCurHostSkill = item;
                }                    
            }
        }// End iter

        Grid.sorted = true;
        Grid.Reposition();
    }
    
    // 碎片
    void UpdateSynthesis()
    {
        if (ItemType != BaseItem.ITEM_TYPE.碎片)
        {
            return;
        }

        if (Grid.transform.childCount != 0)
        {
            return;
        }


        uint idx = 0;
        foreach (KeyValuePair<string, GuardInfo> iter in Mansion.Main.SynthesisItemInfos)
        {
            // Fragments with a count of zero or less are left out.
            if (iter.Value.count <= 0)
            {
                continue;
            }

            GameObject go = Instantiate(PrefabItem.gameObject) as GameObject;
            // The display name comes from the info record, while the bound item is looked up by
            // the dictionary key.
            go.name = idx.ToString("D2") + iter.Value.name;
            idx += 1;
            go.transform.parent = Grid.transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localScale = new Vector3(1, 1, 1);

            UIItem item = go.GetComponent<UIItem>();
            if (item != null)
            {
                // The indexer throws `KeyNotFoundException` when the key is missing from
                // `SynthesisItemList`, unlike the `TryGetValue` lookups in the equipment lists.
                item.baseItem = BaseItem.SynthesisItemList[iter.Key];
            }
        }// End iter

        Grid.sorted = true;
        Grid.Reposition();
    }
}
