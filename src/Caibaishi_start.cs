/*
 * Toggles both pingbi objects from the static jiebaoshi_ctrl.isBg flag each frame, and on click
 * calls Begin on mother's jiebaoshi_ctrl.
 */
using UnityEngine;

public class Caibaishi_start : MonoBehaviour {
	
	public GameObject mother;
	public GameObject pingbi;
	public GameObject pingbi2;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(jiebaoshi_ctrl.isBg){
			// The activeInHierarchy checks skip the SetActive calls when the state already
			// matches.
			if(pingbi.activeInHierarchy ){
				pingbi.SetActive(false);
			}
			if(pingbi2.activeInHierarchy ){
				pingbi2.SetActive(false);
			}
		}else{
			if(!pingbi.activeInHierarchy ){
				pingbi.SetActive(true);
			}
			if(!pingbi2.activeInHierarchy ){
				pingbi2.SetActive(true);
			}
		}
	}
	
	void OnClick(){
		//屏幕开始旋转、游戏开始计时
		mother.GetComponent<jiebaoshi_ctrl>().Begin();
	}
}
