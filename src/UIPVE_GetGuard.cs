/*
 * Lobby panel for the guard PVE mode. When it starts it can show a report with the stored level.
 * Starting a fight submits at once if the guard list is loaded; otherwise it requests the guards
 * and lets Update submit once they arrive.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/PVE_GetGuard")]
public class UIPVE_GetGuard : MonoBehaviour {

	public static uint SelfLevel = 0;
	
	public static PVEDataGetMoney InstData { get; set; }
	
	public GameObject Report;
	public UILabel LbReportLevel;
	
	public static bool sShowReport { get; set; }
	
	bool mbWaitStart = false;
	
	void Start () {
		// sShowReport is read only here, so ShowReport(true) must run before this object starts.
		// OnDestroy clears it, so the next panel hides the report unless it is set again.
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
		// Finishes a start deferred by StartFight: once the guard list fills, the fight is
		// submitted and the flag is cleared so it fires only once.
		if (mbWaitStart && BaseCharacter.GuardList.Count > 0) {
			
			FightMsg.Instance().SubmitPVEGetGuard(false,null);
			mbWaitStart = false;
		}
	}
	
	void StartFight () {
        if (!FightMsg.Instance().CheckFormation())
            return;

		if (BaseCharacter.GuardList.Count > 0) {
			FightMsg.Instance().SubmitPVEGetGuard(false, null);	
		} else {
			mbWaitStart = true;
			CharacterMsg.Instance().SubmitGetNpcGuard();
		}
		
		
	}
	
	void QuitFight () {	 
		Assign.Instance().LoadLastLevel();
	}
	
    public static void ShowReport(bool enable)
    {
        sShowReport = enable;
    }
}
