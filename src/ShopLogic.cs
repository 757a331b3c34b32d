using UnityEngine;
/// <summary>
/// Holds the price of the selected item as a static field, shared across the screen.
/// </summary>
public class ShopLogic : MonoBehaviour {
	// Use this for initialization
    public static int SelectItemPrice;
	void Start () {
	}
	// Update is called once per frame
	void Update () {
           
	}

}
