using UnityEngine;

public class dapigu_startbtn : MonoBehaviour {
	
	public GameObject btn;
	public GameObject pingbi;
	public GameObject mother;
	
	// Use this for initialization
	void Start () {
	
	}

	void OnClick(){
		//开始按钮闪光动画
		btn.SetActive(false);
		pingbi.SetActive(false);
		
        //统计
        PurchasetMsg.Instance().SubmitMGameSpankingStart();
		
	}
	
	// Update is called once per fram
	void Update () {
	
	}
}
