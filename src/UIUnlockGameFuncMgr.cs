/*
 * Tracks the UIUnlockGameFunc components that are still locked and toggles OverlapObject. Awake
 * replaces the static Instance with the scene's component. Locked features add themselves in Start
 * and remove themselves on unlock, and HaseLockedFunc reports whether any remain.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MM/ShareUI/UnlockGameFuncMgr")]
public class UIUnlockGameFuncMgr : MonoBehaviour {
		
	public static UIUnlockGameFuncMgr Instance = new UIUnlockGameFuncMgr();
	// 开启功能的拦截镜摄
	public GameObject OverlapObject;
	
	private List<UIUnlockGameFunc> mUnlockFuncList = new List<UIUnlockGameFunc>();
	
	void Awake () {
		Instance = this;
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void AddUnlockFunc(UIUnlockGameFunc func) {
		// There is no duplicate check, and Remove drops only one entry per call.
		mUnlockFuncList.Add(func);
	}
	
	public void RemoveUnlockFunc(UIUnlockGameFunc func) {
		mUnlockFuncList.Remove(func);
	}
	
	public void UnlockFunc() {
		
	}
	
	public bool NeedUnlockFunc(int index) {
		return false;
	}
	
	public void ShowOverlap(bool bEnable) {
		if (OverlapObject != null) {
			OverlapObject.SetActive(bEnable);
		}
	}
	
	public bool HaseLockedFunc() {
		return mUnlockFuncList.Count>0;
	}
}
