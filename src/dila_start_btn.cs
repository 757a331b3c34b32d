using UnityEngine;

public class dila_start_btn : MonoBehaviour {
	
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
		//开始按钮开始记录用时
		mother.GetComponent<dila_ctrl>().Begin();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
