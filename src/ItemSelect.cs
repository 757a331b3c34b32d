using UnityEngine;

public class ItemSelect : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Any selection change, including deselection, copies this item's shown price into the shop's
    /// shared selected price.
    /// </summary>
    void OnSelect(bool sl)
    {
        ShopLogic.SelectItemPrice = transform.FindChild("Price").GetComponent<ShowValue>().GetValue();
    }
}
