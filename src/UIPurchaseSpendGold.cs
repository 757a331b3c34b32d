/*
 * Shows the gold-spend purchase offers from the static Goods list as prefab rows under a grid,
 * with only one row visible at a time. Start asks PurchasetMsg for the list only when Goods is
 * empty, and Update then calls UpdateGrid on every frame, which rebuilds the rows whenever their
 * count differs from Goods. The useNum of the CurVipInfo.instInfos entry at key 14u picks the
 * visible row. Refresh applies that choice again to the existing rows without rebuilding them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("MM/ShareUI/PurchaseSpendGold")]
public class UIPurchaseSpendGold : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it points at the panel instance that woke most
    /// recently.
    /// </summary>
    public static UIPurchaseSpendGold Instance;
    public UIGrid Grid;
    public UIPurchaseGoldGoods Prefab;
    /// <summary>
    /// Static, so the list outlives the panel; a reopened panel reuses it and sends no new request.
    /// </summary>
    public static List<PurchaseData> Goods = new List<PurchaseData>();

    void Awake()
    {
        Instance = this;
    }
    void OnDestroy()
    {
        Instance = null;
    }
	void Start () 
    {
        if (Goods.Count == 0)
        {
            PurchasetMsg.Instance().SubmitSpendGoldList();
        }
	}
	
	void Update () 
    {
        // UpdateGrid returns early while the row count matches Goods, so polling it every frame
        // costs little.
        UpdateGrid();
	}

    public void UpdateGrid()
    {
        if (Prefab == null || Grid == null)
        {
            return;
        }
        // Rebuilds only when the child count differs from Goods, so an empty Goods list with no
        // children adds nothing; on a size change existing children are removed before a new
        // set is added.
        if (Goods.Count == Grid.transform.childCount)
        {
            return;
        }
        for (int i = Grid.transform.childCount - 1; i >= 0; --i)
        {
            Transform old = Grid.transform.GetChild(i);
            // Unity destroys objects later in the frame, so detaching first makes the new rows the
            // only children seen by Reposition below.
            old.parent = null;
            GameObject.Destroy(old.gameObject);
        }
        VipInfo.InstInfo inst = Mansion.Main.CurVipInfo.instInfos[14u];
        int INDEX = 0;
        foreach (PurchaseData item in Goods)
        {
            GameObject obj = GameObject.Instantiate(Prefab.gameObject) as GameObject;
            // The name starts with the row's position in Goods, and with Grid.sorted set below the
            // grid orders its rows by these names.
            obj.name = INDEX.ToString() + item.name;
            obj.transform.parent = Grid.transform;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.transform.localScale = new Vector3(1, 1, 1);

            UIPurchaseGoldGoods button = obj.GetComponent<UIPurchaseGoldGoods>();
            if (button != null)
            {
                button.instPurchaseData = item;
                // Refresh reads this Index back to decide which row stays active.
                button.Index = INDEX;
            }

            // With 3 goods and useNum 1, only row 1 stays active; once useNum reaches 3 or more,
            // only the last row (index 2) stays active.
            if (inst.useNum < Goods.Count)
            {
                if (INDEX != inst.useNum)
                {
                    obj.SetActive(false);
                }
            }
            else
            {
                if (INDEX < Goods.Count - 1)
                {
                    obj.SetActive(false);
                }
            }

            INDEX++;
        }
        Grid.sorted = true;
        Grid.Reposition();
        // Reposition lays the rows out now, and repositionNow asks the grid for one more layout
        // pass.
        Grid.repositionNow = true;
    }

    /// <summary>
    /// Unlike UpdateGrid, this also turns the chosen row back on, so it follows a change in useNum
    /// without creating rows again.
    /// </summary>
    public void Refresh()
    {
        if (Grid == null) 
        {
            return;
        }
        VipInfo.InstInfo inst = Mansion.Main.CurVipInfo.instInfos[14u];
        for (int i = 0; i < Grid.transform.childCount; ++i)
        {
            Transform trans = Grid.transform.GetChild(i);
            UIPurchaseGoldGoods button = trans.GetComponent<UIPurchaseGoldGoods>();

            if (inst.useNum < Goods.Count)
            {
                if (button.Index != inst.useNum)
                {
                    button.gameObject.SetActive(false);
                }
                else
                {
                    button.gameObject.SetActive(true);
                }
            }
            else
            {
                if (button.Index < Goods.Count - 1)
                {
                    button.gameObject.SetActive(false);
                }
                else
                {
                    button.gameObject.SetActive(true);
                }
            }
        }
    }
}
