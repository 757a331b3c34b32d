using UnityEngine;

public class dapigu_zailai : MonoBehaviour {

	public GameObject rule;
	public GameObject kaishi;
	
	public GameObject mother;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnClick(){
		//重置界面显示
		rule.SetActive (true);
		kaishi.SetActive (true);
		
		mother.GetComponent<dapigu_ctl>().ZaiLai();
        
    }
}
