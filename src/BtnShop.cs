//点击打开购物对话框
using UnityEngine;

public class BtnShop : MonoBehaviour {
	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnClick()
    {
        // The shop panel is the "shop" child of "Panel_Shop".
        GameObject tmp_Panel = GameObject.Find("Panel_Shop").transform.FindChild("shop").gameObject;//商店对话框的Panel
       
        if (tmp_Panel != null)
        {
            tmp_Panel.SetActive(true);
        }
    }
}
