/*
 * Shows one achievement row: name, description, current value, star icons, and the target and
 * reward of the first unfinished tier. Update redraws from InstData every frame, so the row
 * follows whatever data object the list assigns. The reward button state is chosen by comparing
 * the value with that tier's aim. GetReward sends a completion request for this achievement's
 * type.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/Achievement")]
public class UIAchievement : MonoBehaviour
{
    public AchievementInfo.AchievementInst InstData { get; set; }

    public UILabel LbName;
    public UILabel LbDescription;
    public UILabel LbValue;
    public UILabel LbAimValue;
    public UILabel LbReward;
    public GameObject BtnGetReward;
    public GameObject BtnUnusedReward;
    public UISprite[] LbStarts = new UISprite[3];

    public Transform FxAnchor;
    public GameObject FxPrefab;

    // Use this for initialization
    void Start()
    {
        // Both buttons start hidden, so nothing shows until UpdateUI has picked a tier.
        if (BtnGetReward != null)
        {
            BtnGetReward.SetActive(false);
        }
        if (BtnUnusedReward != null)
        {
            BtnUnusedReward.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateUI();
    }

    void UpdateUI()
    {
        if (InstData == null || InstData.achievement == null)
        {
            return;
        }

        if (LbName != null)
        {
            LbName.text = InstData.achievement.name;
        }
        if (LbDescription != null)
        {
            LbDescription.text = InstData.achievement.description;
        }
        if (LbValue != null)
        {
            LbValue.text = InstData.value.ToString();
        }
        // Stars are switched on for each tier up to and including the first unfinished one.
        // Example: flags {1,0,0}, value 30, aims {10,50,100}: stars 0 and 1 show, the aim label
        // reads 50, and since 30 < 50 the unused button shows instead of the claim button.
        for (int i = 0; i < InstData.completeFlags.Length; ++i)
        {
            if (LbStarts[i] != null && !LbStarts[i].gameObject.activeInHierarchy)
            {
                LbStarts[i].gameObject.SetActive(true);
            }

            if (InstData.completeFlags[i] == 0)
            {
                if (LbAimValue != null)
                {
                    LbAimValue.text = InstData.achievement.aims[i].ToString();
                }
                if (LbReward != null)
                {
                    // The reward label shows the text between the first and second 'X' in the
                    // reward string. For example, "goldX100" gives "100".
                    LbReward.text = InstData.achievement.rewards[i].Split('X')[1].ToString();
                }

                if (InstData.value < InstData.achievement.aims[i])
                { 
                    if (BtnGetReward != null && BtnGetReward.activeInHierarchy)
                    {
                        BtnGetReward.SetActive(false);
                    }
                    if (BtnUnusedReward != null && !BtnUnusedReward.activeInHierarchy)
                    {
                        BtnUnusedReward.SetActive(true);
                    }
                }
                else
                {
                    if (BtnGetReward != null && !BtnGetReward.activeInHierarchy)
                    {
                        BtnGetReward.SetActive(true);
                    }
                    if (BtnUnusedReward != null && BtnUnusedReward.activeInHierarchy)
                    {
                        BtnUnusedReward.SetActive(false);
                    }
                }
                
                // Only the first tier whose flag is 0 drives the labels and buttons; later tiers
                // are ignored.
                break;
            }
            else if (i == InstData.completeFlags.Length - 1)
            {
                if (BtnGetReward != null && BtnGetReward.activeInHierarchy)
                {
                    BtnGetReward.SetActive(false);
                }
                if (BtnUnusedReward != null && BtnUnusedReward.activeInHierarchy)
                {
                    BtnUnusedReward.SetActive(false);
                }
            }
        }
    }

    void GetReward()
    {
        if (InstData == null)
        {
            return;
        }
        // No request is sent once the third tier's flag is 1.
        if (InstData.completeFlags[2] == 1)
        {
            return;
        }

        CommunicationMsg.Instance().SubmitAchievementComplete(InstData.type);
    }

    public void ShowFx()
    {
        if (FxAnchor == null || FxPrefab == null)
        {
            return;
        }

        // The effect is parented under FxAnchor with zero offset and unit scale, so it sits
        // exactly on the anchor.
        GameObject fxObj = Instantiate(FxPrefab) as GameObject;
        fxObj.transform.parent = FxAnchor;
        fxObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        fxObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }
}
