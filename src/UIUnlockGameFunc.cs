/*
 * Locks a UI feature until Mansion.Main.lv reaches MansionLv. If the level is already met, Start
 * shows UnlockObject and removes this component at once. Otherwise it shows LockObject and
 * registers with UIUnlockGameFuncMgr.Instance, which must already exist. Unlock rechecks the level
 * and, through OnUnlock, swaps the objects, unregisters from the manager and hides the manager's
 * overlap.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/UnlockGameFunc")]
public class UIUnlockGameFunc : MonoBehaviour {
	// 玩游戏提示锁定
	public GameObject LockObject;
	// 玩游戏提示开锁后显示
	public GameObject UnlockObject;
	
	private GameObject mCloneUnlock;
	public int MapIndex = -1;
	public int LevelIndex = -1;
	/// <summary>
	/// With the default of -1 the level check passes for any level of -1 or more.
	/// </summary>
	public int MansionLv = -1;
	
	// Use this for initialization
	void Start () {
		Init();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	private void Init() {
		if (Mansion.Main .lv >= MansionLv) {
			if (LockObject != null) {
				LockObject.SetActive(false);	
			}
			
			if (UnlockObject != null) {
				UnlockObject.SetActive(true);	
			}
			
			enabled = false;
			DestroyObject(this);
		}else {

			if (LockObject != null) {
				LockObject.SetActive(true);	
			}
			
			if (UnlockObject != null) {
				UnlockObject.SetActive(false);	
			}
			
			UIUnlockGameFuncMgr.Instance.AddUnlockFunc(this);
		}
	}
	
	public void Disable() {
		if (Mansion.Main .lv >= MansionLv) {
			if (LockObject != null) {
				LockObject.SetActive(false);	
			}
			
			if (UnlockObject != null) {
				UnlockObject.SetActive(true);	
			}
			
			enabled = false;
			DestroyObject(this);
		}
	}

	public void Unlock(byte map, byte level) {
		// 主公等级还不到解锁等级
		if (Mansion.Main .lv < MansionLv) return;
		
		if (UnlockObject == null) return;
		
		OnUnlock();
	}
	
	private void OnUnlock() {
		// A clone object is cleaned up only when one exists, and this component never sets
		// mCloneUnlock.
		if (mCloneUnlock != null) {
			mCloneUnlock.SetActive(false);
			Destroy(mCloneUnlock);
		}
		
		if (LockObject != null) {
			LockObject.SetActive(false);	
		}
		
		if (UnlockObject != null) {
			UnlockObject.SetActive(true);	
		}
		
		UIUnlockGameFuncMgr.Instance.RemoveUnlockFunc(this);
		enabled = false;
		// Destroy is deferred to the end of the frame, so the ShowOverlap call below still runs.
		DestroyObject(this);
		
		UIUnlockGameFuncMgr.Instance.ShowOverlap(false);
	}
	
	private void ShowTip() {
		if (Mansion.Main.lv < MansionLv) {
			// With MansionLv 10 this shows "需要主公等级达到Lv10"; at or above the level nothing is shown.
			string msg = string.Format("需要主公等级达到Lv{0}",MansionLv.ToString());
			UIShowMsgError.Instance.ShowErrorInfo(msg);
			return;
		}
	}
}
