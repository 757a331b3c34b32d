/*
 * Connects a store entry to the PvP panel: AddSpoof asks UIPvPDefendInfo to add a row for the
 * item, and AddBet passes the selection on only while the item is selected.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/PvPStoreItem")]
public class UIPvPStoreItem : MonoBehaviour
{
    public UIStoreItem StoreItem;
	void Start () 
    {
	}
	
	void Update () 
    {
	}

    private void AddSpoof()
    {
        if (StoreItem == null)
        {
            return;
        }
        UIPvPDefendInfo.Instance.AddSpoof(this);
    }

    private void AddBet()
    {
        if (StoreItem == null || StoreItem.LbName == null)
        {
            return;
        }

        if (StoreItem.IsSelected)
        {
            UIPvPDefendInfo.Instance.AddBet(StoreItem.IsSelected);
        }
    }
}
