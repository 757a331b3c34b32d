/*
 * Shows one weekday's sign-in reward and picks among claimed, unavailable and claimable buttons
 * each frame. A day not yet signed shows as claimable only when it is today by the local clock,
 * and every other unsigned day shows the disabled button.
 */
using UnityEngine;
using System;

[AddComponentMenu("MM/ShareUI/SignInDay")]
public class UISignInDay : MonoBehaviour {

    /// <summary>
    /// Its numeric value, Sunday 0 through Saturday 6, also selects the entry in the daily reward
    /// table.
    /// </summary>
    public DayOfWeek WeekDay;

    public GameObject BtnRecieve;

    public GameObject BtnHasRecieved;

    public GameObject BtnDisableRecieve;

    public UIRewardInfo RewardInfo;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        UpdateUI();
	}

    private void UpdateUI()
    {
        // While no data has arrived, the buttons and reward keep their current state.
        if (SignInData.InstData == null)
        {
            return;
        }

        //是否已领过
        if (SignInData.InstData.IsSignInOfDay(WeekDay))
        {
            // Toggles only on a change of state, and skips any unassigned button.
            if (BtnRecieve != null && BtnRecieve.activeInHierarchy)
            {
                BtnRecieve.SetActive(false);
            }

            if (BtnHasRecieved != null && !BtnHasRecieved.activeInHierarchy)
            {
                BtnHasRecieved.SetActive(true);
            }

            if (BtnDisableRecieve != null && BtnDisableRecieve.activeInHierarchy)
            {
                BtnDisableRecieve.SetActive(false);
            }
        }
        else
        {
            //是否到领取时间
            if (WeekDay != DateTime.Today.DayOfWeek)
            {
                if (BtnRecieve != null && BtnRecieve.activeInHierarchy)
                {
                    BtnRecieve.SetActive(false);
                }

                if (BtnHasRecieved != null && BtnHasRecieved.activeInHierarchy)
                {
                    BtnHasRecieved.SetActive(false);
                }

                if (BtnDisableRecieve != null && !BtnDisableRecieve.activeInHierarchy)
                {
                    BtnDisableRecieve.SetActive(true);
                }
            }
            else
            {
                if (BtnRecieve != null && !BtnRecieve.activeInHierarchy)
                {
                    BtnRecieve.SetActive(true);
                }

                if (BtnHasRecieved != null && BtnHasRecieved.activeInHierarchy)
                {
                    BtnHasRecieved.SetActive(false);
                }

                if (BtnDisableRecieve != null && BtnDisableRecieve.activeInHierarchy)
                {
                    BtnDisableRecieve.SetActive(false);
                }
            }
        }

        // The weekday cast to uint, for example Wednesday as 3, picks this day's reward string.
        string rewardString = SignInData.InstData.signInRewardOfDay[(uint)WeekDay];
        if (RewardInfo != null)
        {
            RewardInfo.InstRewardInfo = rewardString;
        }
    }

    /// <summary>
    /// Sends the daily claim without naming a day; the displayed state follows SignInData.
    /// </summary>
    private void GetReward()
    {
        CommunicationMsg.Instance().SubmitRecieveRewardOfDay();
    }
}
