using UnityEngine;

public class dila_huo : MonoBehaviour {

	GameObject anchor01;
	// Use this for initialization
	void Start () {
		anchor01 = GameObject.Find("drop_anchor1");
	}
	
	// Update is called once per frame
	void Update () {
		
		//递进锚点
		//得到坐标
		this.transform.position = new Vector3(anchor01.transform.position.x,anchor01.transform.position.y,anchor01.transform.position.z);
	}
}
