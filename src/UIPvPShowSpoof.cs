/*
 * Shows one spoof row that mirrors a UIStoreItem, copying the item's name, its buy count and an
 * icon sprite named after the item on every frame. Decrease lowers the count through the store
 * item, and once the count reaches zero it asks UIPvPDefendInfo to remove this row by the item's
 * name.
 */
using System;
using UnityEngine;

[AddComponentMenu("MM/ShareUI/PvPShowSpoof")]
public class UIPvPShowSpoof : MonoBehaviour
{
    public UILabel LbName;
    public UILabel LbCount;
    public UIStoreItem StoreItem { get; set; }
    public UISprite SptIcon;

	void Start () 
    {
	}
	
	void Update () 
    {
        UpdateUI();
	}

    private void UpdateUI()
    {
        if (StoreItem == null)
        {
            return;
        }

        if (LbName != null)
        {
            LbName.text = StoreItem.InstItem.name;
        }
        if (LbCount != null)
        {
            LbCount.text = StoreItem.CurBuyCount.ToString();
        }

        // The sprite is reassigned and resized only when its name changes, rather than on every
        // frame.
        if (SptIcon != null && !SptIcon.spriteName.Equals(StoreItem.InstItem.name))
        {
            SptIcon.spriteName = StoreItem.InstItem.name;
            SptIcon.MakePixelPerfect();
        }
    }

    private void Decrease()
    {
        if (StoreItem == null)
        {
            return;
        }

        StoreItem.Decrease();
        if (StoreItem.CurBuyCount <= 0)
        {
            UIPvPDefendInfo.Instance.RemoveSpoof(StoreItem.InstItem.name);
        }
    }
}
