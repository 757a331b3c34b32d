using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Lists one store tab in an NGUI grid; the rows are rebuilt from the static StoreData lists each
/// frame, once those lists change size or are flagged for refresh.
/// </summary>
[AddComponentMenu("MM/ShareUI/StoreList")]
public class UIStoreList : MonoBehaviour
{
    public enum STORE_TYPE
    {
        功能,
        战斗,
        恶搞,
        对赌,
        RMB,
        点券,
        未知,
    }

    public static string StoreFunction = string.Empty;
    public static string StoreFight = string.Empty;
    public static string StoreRMB = string.Empty;

    /// <summary>
    /// Set this to 点券 to force the point store to rebuild its rows on the next frame even when the
    /// count is unchanged; UpdatePoint resets it to 未知 after one rebuild.
    /// </summary>
    public static STORE_TYPE RefreshStoreType = STORE_TYPE.未知;

    /// <summary>
    /// Copied into LbRefreshTimes by index in Start; surplus entries on either side are ignored,
    /// and null skips the copy.
    /// </summary>
    public static string[] StorePointRefreshTimes = null;
    public UIItem SelectItem;
    public UIHeroSoul SelectSoul;
    public STORE_TYPE StoreType = STORE_TYPE.功能;
    public UIGrid Grid;
    public UIStoreItem PrefabStoreItem;
    public UIStoreItem PrefabBuyHero;
    public UILabel[] LbRefreshTimes = null;
    public UILabel LbTotalMoney;
    public UILabel LbTotalGold;
    /// <summary>
    /// A set, so an item bought several times appears once; TotalGold, not this set, carries the
    /// repeat count.
    /// </summary>
    public HashSet<UIStoreItem> mStoreItemList = new HashSet<UIStoreItem>();
   private uint mTotalMoney = 0;
   private uint mTotalGold = 0;
   public uint TotalMoney {
       get { return mTotalMoney; }
   }
    
   public uint TotalGold {
       get { return mTotalGold; }
   }

	// Use this for initialization
	private void Start () {
        // Only the point store always refetches; the function and fight lists are requested only
        // while empty, so stay cached across openings.
        if (StoreType == STORE_TYPE.功能&&StoreData.FunctionList.Count == 0)
        {
            PurchasetMsg.Instance().SubmitStoreListFunction();
        }else if(StoreType == STORE_TYPE.战斗&&StoreData.FightList.Count == 0)
        {
            PurchasetMsg.Instance().SubmitStoreListFight();
        }
           else if(STORE_TYPE.RMB == StoreType){
                // With the list already cached only the money-tree data is requested, since the
                // rows come from the cached list.
                if(StoreData.RMBList.Count == 0){
                    PurchasetMsg.Instance().SubmitPaymentGetList();
                    }
           else{
                               
                PurchasetMsg.Instance().SubmitPaymentGetMoneyTree();
   }
        }
        else if(StoreType == STORE_TYPE.点券)
        {
            // Old rows and data are dropped before the request, so a reply with fewer entries
            // leaves no stale rows behind.
            ClearPointItem();
            StoreData.PointList.Clear();
            PurchasetMsg.Instance().SubmitStoreListPoint();

            if(StorePointRefreshTimes != null)
            {
                // Bounded by both arrays, so a mismatch in length between server times and labels
                // does not throw.
                for (int i = 0; i < StorePointRefreshTimes.Length && i < LbRefreshTimes.Length; i++)
                {
                    if (LbRefreshTimes[i] != null)
                    {
                        LbRefreshTimes[i].text = StorePointRefreshTimes[i];
                    }
                }
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
        UpdateGrid();
        UpdateUI();
	}

    void UpdateUI()
    {
        if(LbTotalMoney != null)
        {
            LbTotalMoney.text = mTotalMoney.ToString();
        }

        if(LbTotalGold != null)
        {
            LbTotalGold.text = mTotalGold.ToString();
        }

        // The soul viewer shows 将魂 items and the item viewer shows everything else; each is
        // reassigned only when the selection changes.
        if(UIStoreItem.sCurSelectItem != null)
        {
            if(UIStoreItem.sCurSelectItem.itemType == BaseItem.ITEM_TYPE.将魂)
            {
                if(SelectSoul != null && SelectSoul.baseItem != UIStoreItem.sCurSelectItem)
                {
                    SelectSoul.baseItem = UIStoreItem.sCurSelectItem;
                    if(!SelectSoul.gameObject.activeInHierarchy)
                    {
                        SelectSoul.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                if (SelectItem != null && SelectItem.baseItem != UIStoreItem.sCurSelectItem )
                {
                    SelectItem.baseItem = UIStoreItem.sCurSelectItem;
                    if(!SelectItem.gameObject.activeInHierarchy)
                    {
                        SelectItem.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    void CloseSelectItem()
    {
        UIStoreItem.sCurSelectItem = null;

        if(SelectItem != null)
        {
            SelectItem.baseItem = null;
            
            if(SelectItem.gameObject.activeInHierarchy)
            {
                SelectItem.gameObject.SetActive(false);
            }
        }

        if(SelectSoul != null)
        {
            SelectSoul.baseItem = null;

            if(SelectSoul.gameObject.activeInHierarchy)
            {
                SelectSoul.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 更新多列
    /// </summary>
    public void UpdateGrid()
    {
        // Every Update* below dereferences Grid and PrefabStoreItem, so both must be set or
        // nothing is built.
        if(PrefabStoreItem == null || Grid == null)
        {
            return;
        }

        // Each call returns at once unless its own StoreType matches, so one grid only ever holds
        // one store's rows.
        UpdateRMB();
        UpdateFunction();
        UpdateFight();
        UpdateSpoof();
        UpdateBet();
        UpdatePoint();
    }

    void UpdateRMB()
    {
        if(StoreType != STORE_TYPE.RMB)
        {
            return;
        }

        // Rebuilds only into an empty grid; the row count cannot be compared with RMBList because
        // entries are skipped.
        if (Grid.transform.childCount > 0)
        {
            return;
        }
        int key = 0;
        foreach (var kv in StoreData.RMBList)
        {
            // The 摇钱树 entry goes to UIMoneyTree and not to the grid.
            if (kv.Value.name.Equals("摇钱树"))
            {
                UIMoneyTree.MoneyTreeData = (StoreDataRMB)kv.Value;
                continue;
            }
            else if (Mansion.Main.GetHero(kv.Value.name) != null) continue;
            GameObject obj = null;
            if (PrefabBuyHero != null && BaseCharacter.CharacterList.ContainsKey(kv.Value.name))
                obj = Instantiate(PrefabBuyHero.gameObject) as GameObject;
            else
                obj = Instantiate(PrefabStoreItem.gameObject) as GameObject;
            // Rows are named by id; with Grid.sorted the names set the display order.
            obj.name = kv.Value.id;
            key++;
            obj.transform.parent = Grid.transform;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.transform.localScale = new Vector3(1, 1, 1);

            UIStoreItem si = obj.GetComponent<UIStoreItem>();

            if(si != null)
            {
                si.InstItem = kv.Value;
                si.Owner = this;
            }
        }

        Grid.sorted = true;
        Grid.Reposition();
    }

    void UpdateFunction()
    {
        if(StoreType != STORE_TYPE.功能)
        {
            return;
        }

        // Rebuilds when the count differs; old rows are removed first, so a count change on a
        // filled grid replaces the rows.
        if(StoreData.FunctionList.Count == Grid.transform.childCount)
        {
            return;
        }

        ClearPointItem();

        int key = 0;
        foreach (var kv in StoreData.FunctionList)
        {
             
            GameObject obj = Instantiate(PrefabStoreItem.gameObject) as GameObject;
            obj.name = kv.Key;
            key++;
            obj.transform.parent = Grid.transform;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.transform.localScale = new Vector3(1, 1, 1);

            UIStoreItem si = obj.GetComponent<UIStoreItem>();

            if(si != null)
            {
                si.InstItem = kv.Value;
                si.Owner = this;
            }
        }

        Grid.sorted = true;
        Grid.Reposition();
    }

    void UpdateFight()
    {
        if(StoreType != STORE_TYPE.战斗)
        {
            return;
        }

        if(StoreData.FightList.Count == Grid.transform.childCount)
        {
            return;
        }

        ClearPointItem();

        int key = 0;
        foreach (var kv in StoreData.FightList)
        {
            GameObject obj = Instantiate(PrefabStoreItem.gameObject) as GameObject;
            obj.name = kv.Key;

            // The "00" prefix puts 震雷咒 first once the grid sorts by name.
            if(kv.Key.Equals("震雷咒"))
            {
                obj.name = "00" + obj.name;
            }
            key++;
            obj.transform.parent = Grid.transform;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.transform.localScale = new Vector3(1, 1, 1);

            UIStoreItem si = obj.GetComponent<UIStoreItem>();

            if(si != null)
            {
                si.InstItem = kv.Value;
                si.Owner = this;
                
                if(si.ValueObject != null){
                    // Appends the key so each row's value object gets a distinct name.
                    si.ValueObject.name += kv.Key;
                }
            }
        }

        Grid.sorted = true;
        Grid.Reposition();
    }

    /// <summary>
    /// 恶搞
    /// </summary>
    void UpdateSpoof()
    {
        if(StoreType != STORE_TYPE.恶搞)
        {
            return;
        }

        // Only an empty grid is filled; entries are filtered from the shared PvPList, so no count
        // comparison is possible.
        if(Grid.transform.childCount != 0)
        {
            return;
        }

        int key = 0;
        foreach (var kv in StoreData.PvPList)
        {
            if (!BaseItem.PVPItemList.ContainsKey(kv.Value.name))
                continue;

            BaseItem item = BaseItem.PVPItemList[kv.Value.name];

            if(item.itemType != BaseItem.ITEM_TYPE.恶搞)
            {
                continue;
            }

            GameObject obj = Instantiate(PrefabStoreItem.gameObject) as GameObject;
            // The "D2" index prefix keeps PvPList order under the name sort, e.g. key 3 gives
            // "03"; past 99 it grows to three digits and the order breaks.
            obj.name = key.ToString("D2") + kv.Key;
            key++;
            obj.transform.parent = Grid.transform;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.transform.localScale = new Vector3(1, 1, 1);
            UIStoreItem si = obj.GetComponent<UIStoreItem>();

            if(si != null)
            {
                si.InstItem = kv.Value;
                si.Owner = this;
            }
        }

        Grid.sorted = true;
        Grid.Reposition();
    }
        
    /// <summary>
    /// 对赌
    /// </summary>
    void UpdateBet()
    {
        if(StoreType != STORE_TYPE.对赌)
        {
            return;
        }

        if(Grid.transform.childCount != 0)
        {
            return;
        }

        int key = 0;
        foreach (var kv in StoreData.PvPList)
        {
            if (!BaseItem.PVPItemList.ContainsKey(kv.Value.name))
                continue;

            BaseItem item = BaseItem.PVPItemList[kv.Value.name];

            if(item.itemType != BaseItem.ITEM_TYPE.对赌)
            {
                continue;
            }

            GameObject obj = Instantiate(PrefabStoreItem.gameObject) as GameObject;
            obj.name = kv.Key;

            // The 初级, 中级 and 高级 prefixes "00", "01" and "02" sort the tiers in that order; other
            // keys keep their plain names.
            if(kv.Key.Contains("初级"))
            {
                obj.name = "00" + obj.name;
            }else if(kv.Key.Contains("中级"))
            {
                obj.name = "01" + obj.name;
            }else if(kv.Key.Contains("高级"))
            {
                obj.name = "02" + obj.name;
            }
            key++;
            obj.transform.parent = Grid.transform;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.transform.localScale = new Vector3(1, 1, 1);
            UIStoreItem si = obj.GetComponent<UIStoreItem>();

            if(si != null)
            {
                si.InstItem = kv.Value;
                si.Owner = this;
            }
        }

        Grid.sorted = true;
        Grid.Reposition();
    }

    /// <summary>
    /// 点券
    /// </summary>
    void UpdatePoint()
    {
        if(StoreType != STORE_TYPE.点券)
        {
            return;
        }

        // Without a forced refresh, a matching count means the grid is current; a forced refresh
        // is consumed here and always rebuilds.
        if(RefreshStoreType != StoreType)
        {
            if(StoreData.PointList.Count == Grid.transform.childCount)
            {
                return;
            }
        }
        else
        {
            RefreshStoreType = STORE_TYPE.未知;
        }
     
        ClearPointItem();

        int key = 0;
        foreach (var kv in StoreData.PointList)
        {             
            GameObject obj = Instantiate(PrefabStoreItem.gameObject) as GameObject;
            obj.name = kv.Key;
            key++;
            obj.transform.parent = Grid.transform;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.transform.localScale = new Vector3(1, 1, 1);


            UIStoreItem si = obj.GetComponent<UIStoreItem>();

            if(si != null)
            {
                si.InstItem = kv.Value;
                si.Owner = this;
            }

            // Expects a "Head" child on the prefab; without one FindChild returns null and the
            // chained call throws.
            Transform item = obj.transform.FindChild("Head").FindChild("Item");
            Transform soul = obj.transform.FindChild("Head").FindChild("Soul");
            if(kv.Key.Contains("将魂"))
            {
               
                if(item != null)
                {
                    item.gameObject.SetActive(false);
                }



                if(soul != null)
                {
                    soul.gameObject.SetActive(true);

                    // Keys look like name followed by 'X' and more, and only the part before the
                    // first 'X' is looked up; a name that contains 'X' itself would be cut short.
                    string itemName = kv.Key.Split('X')[0];
                    BaseItem itemInst = null;
                    if(BaseItem.SoulItemList.TryGetValue(itemName, out itemInst))
                    {
                        soul.GetComponent<UIHeroSoul>().baseItem = itemInst;
                    }
                }
            }
            else
            {
                if(item != null)
                {
                    item.gameObject.SetActive(true);

                    string itemName = kv.Key.Split('X')[0];

                    // A key missing from ItemList leaves the row's item unset.
                    BaseItem itemInst = null;
                    if(BaseItem.ItemList.TryGetValue(itemName, out itemInst))
                    {
                        item.GetComponent<UIItem>().baseItem = itemInst;
                    }
                }

                if(soul != null)
                {
                    soul.gameObject.SetActive(false);
                }
            }
        }

        Grid.sorted = true;
        Grid.Reposition();
    }

    void ClearPointItem()
    {
        // Destroy takes effect only at the end of the frame, so the children stay countable during
        // the loop; DetachChildren then empties childCount at once so the rebuild count matches.
        for (int i = 0; i < Grid.transform.childCount; i++)
        {
            Grid.transform.GetChild(i).gameObject.SetActive(false);
            DestroyObject(Grid.transform.GetChild(i).gameObject);
        }

        Grid.transform.DetachChildren();
    }

    // 使用
    public void UseItem(string name)
    {
        // An empty name sends no request; store types not listed here are also ignored.
        if(name.Equals(string.Empty))
        {
            return;
        }

        if(StoreType == STORE_TYPE.功能)
        {
            PurchasetMsg.Instance().SubmitStoreUseItem(StoreFunction, name);
        }else if(StoreType == STORE_TYPE.战斗)
        {
            PurchasetMsg.Instance().SubmitStoreUseItem(StoreFight, name);
        }else if(StoreType == STORE_TYPE.RMB)
        {
            PurchasetMsg.Instance().SubmitPaymentForGold(name);
        }else if(StoreType == STORE_TYPE.点券)
        {
            PurchasetMsg.Instance().SubmitStorePointBuy(name);
        }
    }

    /// <summary>
    /// Gold is added on every call, even when the item is already in the set, so one item bought n
    /// times adds n times its gold.
    /// </summary>
    public void AddStoreItem(UIStoreItem item)
    {
        mTotalGold += item.InstItem.gold;

        if(mStoreItemList.Contains(item))
        {
            return;
        }

        mStoreItemList.Add(item);
    }

    /// <summary>
    /// Gold drops by one unit's price per call; the item stays listed until CurBuyCount reaches
    /// zero.
    /// </summary>
    public void RemoveStoreItem(UIStoreItem item)
    {
        if(!mStoreItemList.Contains(item))
        {
            return;
        }

        mTotalGold -= item.InstItem.gold;

        if(item.CurBuyCount <= 0)
        {
            mStoreItemList.Remove(item);
        }
    }

    public void ClearStoreItem()
    {
        mStoreItemList.Clear();
        mTotalGold = 0;
    }

    /// <summary>
    /// Only the point store supports a manual refresh.
    /// </summary>
    void Refresh()
    {
        if(StoreType == STORE_TYPE.点券 )
        {
            PurchasetMsg.Instance().SubmitStorePointRefresh(true);
        }        
    }
}
