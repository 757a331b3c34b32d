/*
 * On click, restarts the ase tween, toggles head1's visibility and reports one hit through
 * AddTimes on mother's dapigu_ctl.
 */
using UnityEngine;

public class dapigu_click : MonoBehaviour {

	public TweenPosition ase;
	public UISprite head1;
	
	public GameObject mother;


	void OnClick(){
		//敲击beat的动画反馈
		ase.enabled = true;
		ase.Reset();

		//打击反馈
		head1.gameObject.SetActive (!head1.gameObject.activeSelf);
	
		//传递打击信息
		mother.GetComponent<dapigu_ctl>().AddTimes();

	}

}
