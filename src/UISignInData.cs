/*
 * Requests sign-in data at start if none is cached, then each frame hands each achievement widget
 * the entry at its index. Widgets past the data's achievement count, and widgets already assigned,
 * are left alone.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/SignInData")]
public class UISignInData : MonoBehaviour {

    public UISignInAchievement[] SignInAchievements;

	// Use this for initialization
	void Start () {
        if (SignInData.InstData == null)
        {
            CommunicationMsg.Instance().SubmitGetSignInData();
        }
	}
	
	// Update is called once per frame
	void Update () {
        UpdateUI();
	}

    private void UpdateUI()
    {
        if (SignInData.InstData == null)
        {
            return;
        }

        for (int i = 0; i < SignInAchievements.Length; i++ )
        {
            if (i < SignInData.InstData.signInAchievements.Count)
            {
                if (SignInAchievements[i] != null)
                {
                    if (SignInAchievements[i].InstData == null)
                    {
                        SignInAchievements[i].InstData = SignInData.InstData.signInAchievements[i];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Claims the daily reward without naming a day.
    /// </summary>
    private void GetReward()
    {
        CommunicationMsg.Instance().SubmitRecieveRewardOfDay();
    }
}
