/*
 * Lays out a three-slot window of tower floors around the static CurTowerData. While CurTowerData
 * is null, Awake asks FightMsg for the list. Start locks every slot and creates two placeholder
 * TowerData objects that carry only a floor Index. Update relies on those placeholders, which
 * Unity's Start-before-Update order guarantees, and rebinds all slots each frame once CurTowerData
 * is set.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/TowerMgr")]
public class UITowerMgr : MonoBehaviour {
	
	public UITowerData[] UITowers = new UITowerData[3];
	
	private TowerData[] mTmpTowers = new TowerData[2];
	
	public static UITowerMgr Instance;
	
	public static TowerData CurTowerData { get; set; }
	
	private void Awake(){
		Instance = this;
		if (CurTowerData == null) {
			FightMsg.Instance().SubmitPVEInfiniteList();
		}
	}
	
	private void OnDestroy(){
		Instance = null;
	}
	
	// Use this for initialization
	void Start () {
		// 闯天关的内容没有实现前先全部锁定
		foreach(UITowerData tower in UITowers) {
			if (tower != null) {
				tower.SetTowerStat(UITowerData.TowerState.LOCK);
			}
		}
		
		for (int i=0; i<mTmpTowers.Length; ++i) {
			mTmpTowers[i] = new TowerData();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (CurTowerData != null) {
			// Past floor 1 the window is previous, current and next: Index 5 gives 4 passed, 5
			// open and 6 locked. At Index 1 or below it is current and the next two: 1 open, with
			// 2 and 3 locked.
			if (CurTowerData.Index > 1) {
				if (UITowers[0] != null) {
					UITowers[0].SetTowerStat(UITowerData.TowerState.PASS);
					// The byte cast keeps only the low 8 bits, so a computed 256 becomes 0.
					mTmpTowers[0].Index = (byte)(CurTowerData.Index-1);
					UITowers[0].InstData = mTmpTowers[0];
				}
				
				if (UITowers[1] != null) {
					UITowers[1].SetTowerStat(UITowerData.TowerState.UNLOCK);
					UITowers[1].InstData = CurTowerData;
				}
				
				if (UITowers[2] != null) {
					UITowers[2].SetTowerStat(UITowerData.TowerState.LOCK);
					mTmpTowers[1].Index = (byte)(CurTowerData.Index+1);
					UITowers[2].InstData = mTmpTowers[1];
				}
			}else{
				if (UITowers[0] != null) {
					UITowers[0].SetTowerStat(UITowerData.TowerState.UNLOCK);
					UITowers[0].InstData = CurTowerData;
				}
				
				if (UITowers[1] != null) {
					UITowers[1].SetTowerStat(UITowerData.TowerState.LOCK);
					mTmpTowers[0].Index = (byte)(CurTowerData.Index+1);
					UITowers[1].InstData = mTmpTowers[0];
				}
				
				if (UITowers[2] != null) {
					UITowers[2].SetTowerStat(UITowerData.TowerState.LOCK);
					mTmpTowers[1].Index = (byte)(CurTowerData.Index+2);
					UITowers[2].InstData = mTmpTowers[1];
				}
			}
		}
	}
	
	private void GetRewardOfDay() {
		if (CurTowerData == null) return;
		
		// The daily reward needs at least one passed floor, which means an Index above 1.
		if (CurTowerData.Index <= 1) {
			UIShowMsgError.Instance.ShowErrorInfo("还没有通过任何关卡");
			return;
		}
		
		FightMsg.Instance().SubmitPVEGetInfiniteReward();
	}
	
	private void StartFight() {
		if (CurTowerData == null) return;
		
		FightMsg.Instance().SubmitPVEInfinite(1);
	}
	
}
