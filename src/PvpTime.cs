using UnityEngine;
using System;
public class PvPTime : MonoBehaviour {
    public UILabel LbTime;
    DateTime m_time;
    public GameObject DlgOver;
    public static int PvPLevelTime =0;
    /// <summary>
    /// The static limit is cleared per scene, so a value left from an earlier battle does not carry
    /// into the countdown.
    /// </summary>
    void Start() {
        PvPLevelTime = 0;
        if (Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.PVP && LbTime != null)
        {
            LbTime.enabled = true;
        }
    }
    void Update() {
        if (LbTime != null && Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.PVP)
        { 
            // Minutes and Seconds are the components of the elapsed span, so the label counts down
            // from PvPLevelTime:59 and restarts each minute.
            TimeSpan elapsed= System.DateTime.Now - Assign.Instance().GetTime();
            LbTime.text = (PvPLevelTime - elapsed.Minutes).ToString() + ":" + (59-elapsed.Seconds).ToString();
            // This fires on the first frame at or past the point where the countdown reaches
            // zero; setting PvPLevelTime to -1 afterwards keeps it from firing again.
            if (PvPLevelTime >= 0 && PvPLevelTime * 60 + 59 - (int)elapsed.TotalSeconds <= 0)
            {
                PvPLevelTime = -1;
                LbTime.gameObject.SetActive(false);
                if (DlgOver != null)
                {
                    DlgOver.SetActive(true);
                } 
            }
        }  
    }
}
