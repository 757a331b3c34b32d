/*
 * Represents one shop entry that redraws itself every frame from its StoreData. The item name is
 * parsed for a base key, which is used to look up a cached BaseItem and an icon. Price and count
 * display depend on the owning list's store type, and RMB-type entries override these with top-up
 * price, gift and first-purchase data. Select, Increase and Decrease change the selection and a
 * 0–99 buy count, and each change is reported to Owner through AddStoreItem or RemoveStoreItem. An
 * entry hides itself when it offers a hero the player already owns.
 */
using UnityEngine;


[AddComponentMenu("MM/ShareUI/StoreItem")]
public class UIStoreItem : MonoBehaviour
{
    public UISprite SptIcon;                        // 道具图标
    public UILabel LbName;                          // 道具名字
    public UILabel LbDescription;                   // 道具描述
    public UILabel LbGold;                          // 道具价格
    public UILabel LbBuyCount;                      // 当前购买数量
    public UILabel LbBuyTotal;                      // 总价
    public UILabel LbGiftCount;                     // 赠送数量
    public UISprite SptFirstBuy;                    // 首冲信息
    public GameObject ObjFirstBuy;                  // 首充信息
    public UISprite SptSelect;                      // 选中图标
    public GameObject ValueObject;                  // 道具信息
    public GameObject SelectObject;                 // 未选中时显示物体
    public GameObject ObjItemUnsaled;               // 商品未打折时显示对象
    public GameObject ObjItemSaled;                 // 商品以打折时显示对象

    private BaseItem mItem;                         // 道具数据信息
    /// <summary>
    /// Kept between 0 and 99. Select sets it to 1 or 0, and Increase and Decrease step it by one.
    /// </summary>
    private int mCurBuyCount;                       // 当前购买数量
    private bool mSelected;                         // 是否选中


    /// <summary>
    /// This static is shared by all entries, so it holds whichever entry last ran Show.
    /// </summary>
    public static BaseItem sCurSelectItem { get; set; }     // 当前选中道具
    public StoreData InstItem { get; set; }                     // 商品数据
    public UIStoreList Owner { get; set; }                      // 拥有者

    public int CurBuyCount { get { return mCurBuyCount; } }
    public bool IsSelected { get { return mSelected; } }


    // Use this for initialization
    void Start()
    {
        UpdateUI();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateUI();
    }

    /// <summary>
    /// 更新界面UI
    /// </summary>
    private void UpdateUI()
    {
        if (InstItem == null) {
            return;
        }

        // Only the part before the first 'X' is kept; for example, "AX5" becomes "A".
        string[] temp = InstItem.name.Split('X');        // 道具名字可能为xxxX = 1标示只有一个道具用于显示
        string itemName = temp[0];
        // The BaseItem lookup runs only when the base name changes. A missing key leaves mItem
        // null, which later blanks the description.
        if (mItem == null || !mItem.name.Equals(itemName)) {
            if (BaseItem.ItemList.ContainsKey(itemName)) {
                mItem = BaseItem.ItemList[itemName];
            } else {
                mItem = null;
            }
        }

        // 更新图标
        if (SptIcon != null && !SptIcon.spriteName.Equals(itemName)) {
            // The sprite is reassigned only when its name differs, so MakePixelPerfect does not
            // run every frame.
            SptIcon.spriteName = itemName;
            SptIcon.MakePixelPerfect();
        }

        // 更新显示信息
        if (Owner != null && Owner.StoreType == UIStoreList.STORE_TYPE.点券) {
            // For this store type, the listed count comes from the data, and the total is count ×
            // gold; for example, 3 × 20 = 60.
            if (LbName != null) {
                LbName.text = itemName;
            }
            if (LbGold != null) {
                LbGold.text = InstItem.gold.ToString();
            }
            if (LbBuyCount != null) {
                LbBuyCount.text = InstItem.count.ToString();
            }
            if (LbBuyTotal != null) {
                LbBuyTotal.text = (InstItem.count * InstItem.gold).ToString();
            }
        }
        else {
            if (LbName != null) {
                // Other store types show the full name including any X suffix, and compute totals
                // from the player's chosen count; for example, 2 × 50 = 100.
                LbName.text = InstItem.name;
            }
            if (LbGold != null) {
                LbGold.text = InstItem.gold.ToString();
            }
            if (LbBuyCount != null) {
                LbBuyCount.text = mCurBuyCount.ToString();
            }
            if (LbBuyTotal != null) {
                LbBuyTotal.text = (mCurBuyCount * InstItem.gold).ToString();
            }
        }


        // 商品是否打折选项
        if (InstItem.isSaled)
        {
            // 已打折 
            if (ObjItemSaled != null && !ObjItemSaled.activeInHierarchy)
            {
                // Each object is toggled only when its hierarchy state differs from the wanted
                // one.
                ObjItemSaled.SetActive(true);
            }
            if (ObjItemUnsaled != null && ObjItemUnsaled.activeInHierarchy)
            {
                ObjItemUnsaled.SetActive(false);
            }
        }
        else
        {
            // 未打折
            if (ObjItemSaled != null && ObjItemSaled.activeInHierarchy)
            {
                ObjItemSaled.SetActive(false);
            }
            if (ObjItemUnsaled != null && !ObjItemUnsaled.activeInHierarchy)
            {
                ObjItemUnsaled.SetActive(true);
            }
        }

        // 更新选中状态
        if (SptSelect != null) {
            // Reapplies the same selection visuals that Select sets, so they stay consistent with
            // mSelected.
            SptSelect.enabled = mSelected;
        }
        if (ValueObject != null) {
            ValueObject.SetActive(!mSelected);
        }
        if (SelectObject != null) {
            SelectObject.SetActive(mSelected);
        }

        // 更新道具描述 
        if (LbDescription != null)
        {
            if (mItem != null) {
                LbDescription.text = mItem.GetFormateDescription();
            } else {
                LbDescription.text = string.Empty;
            }
        }

        // 更新钻石充值类信息
        if (Owner != null && Owner.StoreType == UIStoreList.STORE_TYPE.RMB || InstItem.name.Equals("摇钱树"))
        {
            // Because && binds tighter than ||, this block runs for RMB-type owners, and also for
            // the entry with that fixed name under any owner. The cast needs InstItem to be a
            // StoreDataRMB. The block runs after the generic branch, so its price and count
            // overwrite the earlier labels.
            StoreDataRMB tempInstItem = (StoreDataRMB)InstItem;
            // 更新价格信息
            if (LbGold != null) {
                LbGold.text = ((uint)tempInstItem.rmb).ToString();
            }
            // 更新数量信息
            if (LbBuyCount != null) {
                LbBuyCount.text = tempInstItem.buyCount.ToString();
            }
            // 更新赠送数量
            if (LbGiftCount != null) {
                LbGiftCount.text = tempInstItem.giftCount.ToString();
            }
            // 更新首充信息
            if (ObjFirstBuy != null)
            {
                // The badge is hidden when the VIP info records a first purchase or the rate is 1.
                // Otherwise, its sprite name is built from the rate; for example, rate 2 gives
                // "首充2倍".
                if (Mansion.Main.CurVipInfo.hasFirstBuy || tempInstItem.firstBuyRate == 1)
                {
                    // 已经购买过首充或首充倍数为1,则隐藏该界面
                    if (ObjFirstBuy.activeInHierarchy)
                    {
                        ObjFirstBuy.SetActive(false);
                    }
                }
                else
                {
                    if (!ObjFirstBuy.activeInHierarchy)
                    {
                        ObjFirstBuy.SetActive(true);
                    }

                    if (SptFirstBuy != null)
                    {
                        string firstBuyStr = "首充" + tempInstItem.firstBuyRate + "倍";

                        // 更新首冲图片
                        if (!SptFirstBuy.spriteName.Equals(firstBuyStr))
                        {
                            SptFirstBuy.spriteName = firstBuyStr;
                        }
                    }
                }
            }

            // If the entry is a hero the player already owns, it is deactivated, which also stops
            // its Update. The parent UIGrid is then asked to reposition so the gap closes.
            if (BaseCharacter.CharacterList.ContainsKey(InstItem.name) && Mansion.Main.GetHero(InstItem.name) != null)
            {
                gameObject.SetActive(false);
                UIGrid grid = NGUITools.FindInParents<UIGrid>(gameObject);
                if (grid != null)
                {
                    grid.repositionNow = true;
                }
            }
        }
    }

    // 购买商品
    private void Purchase()
    {
        if (Owner == null) {
            return;
        }

        // Names ending in "=0" are rejected with error 9080 before anything is sent to the owner.
        if (this.InstItem.name.EndsWith("=0"))
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9080);
            return;
        }

        // The actual purchase is delegated to the owning list, which receives the store id.
        Owner.UseItem(InstItem.id);
    }

    // 物品数量增加
    public void Increase()
    {
        // Caps the count at 99; Decrease stops at 0.
        if (mCurBuyCount >= 99) {
            return;
        }

        mCurBuyCount++;

        if (LbBuyCount != null) {
            LbBuyCount.text = mCurBuyCount.ToString();
        }
        if (LbBuyTotal != null) {
            LbBuyTotal.text = (mCurBuyCount * InstItem.gold).ToString();
        }

        if (Owner != null) {
            // AddStoreItem is called once per increment, not once per entry.
            Owner.AddStoreItem(this);
        }
    }

    // 物品数量减少
    public void Decrease()
    {
        if (mCurBuyCount <= 0) {
            return;
        }

        mCurBuyCount--;

        if (LbBuyCount != null) {
            LbBuyCount.text = mCurBuyCount.ToString();
        }
        if (LbBuyTotal != null) {
            LbBuyTotal.text = (mCurBuyCount * InstItem.gold).ToString();
        }

        if (Owner != null) {
            Owner.RemoveStoreItem(this);
        }
    }

    // 选中响应函数
    private void Select()
    {
        // Selecting starts the count at 1; deselecting resets it to 0 and removes the entry from
        // the owner.
        mSelected = !mSelected;
        mCurBuyCount = mSelected ? 1 : 0;


        if (SptSelect != null) {
            SptSelect.enabled = mSelected;
        }
        if (ValueObject != null) {
            ValueObject.SetActive(!mSelected);
        }
        if (SelectObject != null) {
            SelectObject.SetActive(mSelected);
        }
        if (Owner != null) {
            if (mSelected) {
                Owner.AddStoreItem(this);
            } else {
                Owner.RemoveStoreItem(this);
            }
        }
    }

    // 显示选中道具
    private void Show()
    {
        // Can be set to null if the base name had no BaseItem entry.
        sCurSelectItem = mItem;
    }
}
