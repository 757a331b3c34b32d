/*
 * Lobby panel for the endless PVE mode. It shows the player's own name, rank and level, the top
 * five names and levels from a ranking list, and starts the next run. Opening the panel requests
 * the ranking list, and the static arrays are written to the labels every frame. Starting works
 * like the other PVE panels but waits on the monster list instead of the guard list.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/PVE_Infinite")]
public class UIPVE_Infinite : MonoBehaviour {

	public static string[] RankingListName = null;
	public static int[] RankingList;
	public static long SelfRank;
	public static uint SelfLevel;
	public static bool sShowReport { get; set; }
	
	public GameObject Report;
	public UILabel LbReportLevel;
	
	public UILabel LbRank1;
	public UILabel LbRank2;
	public UILabel LbRank3;
	public UILabel LbRank4;
	public UILabel LbRank5;
	
	public UILabel LbRank1Level;
	public UILabel LbRank2Level;
	public UILabel LbRank3Level;
	public UILabel LbRank4Level;
	public UILabel LbRank5Level;
	
	public UILabel LbRankSelfName;
	public UILabel LbRankSelfLevel;
	public UILabel LbRankSelfRank;
	
	bool mbWaitStart = false;
	
	void Start () {
		if (sShowReport) {
			if (Report != null) {
				Report.SetActive(true);
			}
			
			if (LbReportLevel != null) {
				LbReportLevel.text = SelfLevel.ToString();
			}
		}
	}
	
	void OnDestroy () {
		sShowReport = false;
	}
	
	void Update () {
		UpdateUI();
		
		// Completes a start deferred by LoadNextLevel: once the monster list is loaded, the run is
		// submitted and the flag is cleared so it fires once.
		if (mbWaitStart && BaseCharacter.MonsterList.Count > 0) {
			
			FightMsg.Instance().SubmitPVEInfinite(1);
			mbWaitStart = false;
		}
	}
	
	void OnClick () {
		LoadNextLevel();
	}
	
	
	void LoadNextLevel () {

        if (!FightMsg.Instance().CheckFormation())
            return;

		if (BaseCharacter.MonsterList.Count > 0) {
			FightMsg.Instance().SubmitPVEInfinite(1);	
		} else {
			mbWaitStart = true;
			CharacterMsg.Instance().SubmitGetNpcMonster();
		}
	}
	
	
	void UpdateUI () {
		
		if (LbRankSelfName != null) {
			LbRankSelfName.text = Mansion.Main.name;	
		}
		
		if (LbRankSelfRank != null) {
			LbRankSelfRank.text = SelfRank.ToString();	
		}
		
		if (LbRankSelfLevel != null) {
			LbRankSelfLevel.text = SelfLevel.ToString();	
		}
		
		// The player's own labels are written even before a ranking arrives; the top-five labels
		// wait until both arrays exist.
		if (RankingList == null || RankingListName == null) {
			return;	
		}
		
		// Each label is guarded by its own array's length, so with 3 names, labels 4 and 5 keep
		// their old text; the name and level arrays may differ in length.
		if (LbRank1 != null && RankingListName.Length > 0) {
			LbRank1.text = RankingListName [0];	
		}
		
		if (LbRank2 != null && RankingListName.Length > 1) {
			LbRank2.text = RankingListName [1];	
		}
		
		if (LbRank3 != null && RankingListName.Length > 2) {
			LbRank3.text = RankingListName [2];	
		}
		
		if (LbRank4 != null && RankingListName.Length > 3) {
			LbRank4.text = RankingListName [3];	
		}
		
		if (LbRank5 != null && RankingListName.Length > 4) {
			LbRank5.text = RankingListName [4];	
		}
		
		if (LbRank1Level != null && RankingList.Length > 0) {
			LbRank1Level.text = RankingList [0].ToString();	
		}
		
		if (LbRank2Level != null && RankingList.Length > 1) {
			LbRank2Level.text = RankingList [1].ToString();	
		}
		
		if (LbRank3Level != null && RankingList.Length > 2) {
			LbRank3Level.text = RankingList [2].ToString();	
		}
		
		if (LbRank4Level != null && RankingList.Length > 3) {
			LbRank4Level.text = RankingList [3].ToString();	
		}
		
		if (LbRank5Level != null && RankingList.Length > 4) {
			LbRank5Level.text = RankingList [4].ToString();	
		}
		
		
	}
	
	/// <summary>
	/// Runs every time the object is enabled, so reopening the panel refreshes the ranking.
	/// </summary>
	void OnEnable() {
		FightMsg.Instance().SubmitPVEInfiniteList();
	}
	
	void GetInfiniteRank () {
		FightMsg.Instance().SubmitPVEInfiniteList();	
	}
	
    public static void ShowReport(bool enable) 
    {
        sShowReport = enable;
    }
}
