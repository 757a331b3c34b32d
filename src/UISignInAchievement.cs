/*
 * Shows one sign-in achievement's reward and switches each frame among three buttons based on the
 * shared SignInData: claimed, not yet reachable, or claimable. The achievement becomes claimable
 * once the continuous sign-in count reaches its required number and it has not been claimed.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/SignInAchievement")]
public class UISignInAchievement : MonoBehaviour {

    /// <summary>
    /// Assigned by UISignInData; until then the widget keeps its current look.
    /// </summary>
    public SignInData.SignInAchievement InstData { get; set; }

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
        // Nothing changes until both the shared sign-in data and this achievement are set.
        if (SignInData.InstData == null || InstData == null)
        {
            return;
        }

        //是否已领过
        if (SignInData.InstData.IsRecieveAchievement(InstData.name))
        {
            // Each toggle checks the current state first, so SetActive runs only on a change; an
            // unassigned button is skipped.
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
            if (SignInData.InstData.signInContinuousNum < InstData.num)
            {
                // Example: with a count of 3 and a required num of 5, only the disabled button
                // shows; at 5 or more, the receive button shows instead.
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

        if (RewardInfo != null)
        {
            RewardInfo.InstRewardInfo = InstData.reward;
        }
    }

    /// <summary>
    /// Sends the claim by achievement name. The buttons follow SignInData, not this call.
    /// </summary>
    private void GetReward()
    {
        CommunicationMsg.Instance().SubmitRecieveRewardOfAchievement(InstData.name);
    }
}
