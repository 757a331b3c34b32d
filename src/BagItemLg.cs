using UnityEngine;

public class BagItemLg : MonoBehaviour {

	public ItemDate.BaseItem item;
	private GameObject skilldate;
	// Use this for initialization
	void Start () {
		item = null;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	void OnClick()
	{
	}
}
