/*
 * Shows one tower floor from its TowerData every frame: floor index, unlock level, both rewards
 * and a win condition. SetTowerStat is driven by UITowerMgr and activates the object matching
 * PASS, LOCK or UNLOCK while hiding the other two; unassigned objects are skipped. Each SetActive
 * is guarded by an activeInHierarchy check, so repeating the same state flips nothing that is
 * already right.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/TowerData")]
public class UITowerData : MonoBehaviour {
	
	public TowerData InstData { get; set; }
	
	public UILabel LbTowerFloor;
	public UILabel LbUnlockLv;
	public UILabel LbRewardOfPass;
	public UILabel LbRewardOfDay;	
	public UILabel LbCondition;
	
	public GameObject ObjPass;
	public GameObject ObjUnlock;
	public GameObject ObjLock;
	
	public enum TowerState {
		PASS,
		LOCK,
		UNLOCK,
	};
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		UpdateUI();
	}
	
	private void UpdateUI() {
		if (InstData == null) return;
		
		if (LbTowerFloor != null) {
			LbTowerFloor.text = InstData.Index.ToString();
		}
		
		if (LbUnlockLv != null) {
			LbUnlockLv.text = InstData.UnlockLv.ToString();
		}
		
		if (LbRewardOfPass != null) {
			LbRewardOfPass.text = InstData.RewardOfPass.ToString();
		}
		
		if (LbRewardOfDay != null) {
			LbRewardOfDay.text = InstData.RewardOfDay.ToString();
		}
		
		if (LbCondition != null) {
			// WinCondition is split on 'X', so "总回合X10" gives "10回合" and "总时间X60" gives "60秒". Any
			// other prefix leaves the label as it was.
			string[] conditions = InstData.WinCondition.Split('X');
			if (conditions[0].Equals("总回合")) {
				LbCondition.text = conditions[1]+"回合";	
			}else if (conditions[0].Equals("总时间")) {
				LbCondition.text = conditions[1]+"秒";		
			}
		}
	}
	
	public void SetTowerStat(TowerState state) {
		if (state == TowerState.PASS) {
			if (ObjPass != null && !ObjPass.activeInHierarchy) {
				ObjPass.SetActive(true);
			}
			
			if (ObjUnlock != null && ObjUnlock.activeInHierarchy) {
				ObjUnlock.SetActive(false);
			}
			
			if (ObjLock != null && ObjLock.activeInHierarchy) {
				ObjLock.SetActive(false);	
			}
		}else if (state == TowerState.LOCK) {
			
			if (ObjPass != null && ObjPass.activeInHierarchy) {
				ObjPass.SetActive(false);
			}
			
			if (ObjUnlock != null && ObjUnlock.activeInHierarchy) {
				ObjUnlock.SetActive(false);
			}
			
			if (ObjLock != null && !ObjLock.activeInHierarchy) {
				ObjLock.SetActive(true);	
			}
			
			
		}else if (state == TowerState.UNLOCK) {
			
			if (ObjPass != null && ObjPass.activeInHierarchy) {
				ObjPass.SetActive(false);
			}
			
			if (ObjUnlock != null && !ObjUnlock.activeInHierarchy) {
				ObjUnlock.SetActive(true);
			}
			
			if (ObjLock != null && ObjLock.activeInHierarchy) {
				ObjLock.SetActive(false);	
			}
		}
	
	}
	
	
}
