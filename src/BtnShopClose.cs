//Widget按钮功能类，商店对话框的关闭
using UnityEngine;

public class BtnShopClose : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnClick()
    {
        // Closes the shop dialog by hiding this button's parent.
        this.transform.parent.gameObject.SetActive(false);
    }
}
