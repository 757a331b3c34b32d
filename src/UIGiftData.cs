/*
 * Drives one gift row. Every frame, UpdateUI picks which of three buttons to show (receive,
 * received or disabled) and refreshes the name, reward, use-value text and RewardInfo. Whether a
 * gift can be received depends on the plan name: gift.useValue is compared with a player value
 * such as level, rank or strength, and only inside the plan's start and over dates. Recieve checks
 * the dates locally and then sends a request through CommunicationMsg. RecieveEmailGift sends the
 * owning email's sendDate with the gift key instead. UIGiftPlan.UpdateGift sets InstData and
 * OwnerPlan.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/GiftData")]
public class UIGiftData : MonoBehaviour
{

    public GameObject BtnRecieve;
    public GameObject BtnHasRecieved;
    public GameObject BtnDisableRecieve;

    public UILabel LbName;
    public UILabel LbReward;
    public UILabel LbUseValue;
    public UIRewardInfo RewardInfo; 
    public GiftPlan.GiftDataCheck InstData { get; set; }
    public GiftPlan OwnerPlan { get; set; }
    public EmailData OwnerEmail { get; set; }
    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {
        UpdateUI();
    }

    void UpdateUI()
    {
        if(InstData == null)
        {
            return;
        }

        // A received gift shows only the received button, whatever the plan's dates.
        if(InstData.hasRecieve)
        {
            if(BtnRecieve!=null&&BtnRecieve.activeInHierarchy)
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
            // Outside the plan's date window, or for a plan name not listed below, this stays
            // false and only the disabled button is shown.
            bool isEnableRecieve = false;
			if(OwnerPlan != null && System.DateTime.Now > OwnerPlan.startDate 
                && System.DateTime.Now < OwnerPlan.overDate)
            {
                if(OwnerPlan.name.Equals("封测"))
                {
                    // Only the day of year is compared. With startDate on day 100 and useValue 2,
                    // the gift can be received only on day 102.
                    if (OwnerPlan.startDate.AddDays(InstData.gift.useValue).DayOfYear == System.DateTime.Now.DayOfYear)
                    {
                        isEnableRecieve = true;
                    }
                }
                else if(OwnerPlan.name.Equals("冲级"))
                {
                    if(Mansion.Main.lv >= InstData.gift.useValue)
                    {
                        isEnableRecieve = true;
                    }
                }
                else if(OwnerPlan.name.Equals("竞技"))
                {
                    // Lower rank numbers qualify: GiftRank 3 against useValue 10 enables the gift,
                    // while GiftRank 12 does not.
                    if(GiftPlan.GiftRank <= InstData.gift.useValue)
                    {
                        isEnableRecieve = true;
                    }
                }
                else if (OwnerPlan.name.Equals("招魂"))
                {
                    if((long)Mansion.Main.Statistics.totalDatas[0] >= InstData.gift.useValue)
                    {
                        isEnableRecieve = true;
                    }
                }
                else if (OwnerPlan.name.Equals("战力"))
                {
                    if ((long)Mansion.Main.GetTotalStrength() >= InstData.gift.useValue)
                    {
                        isEnableRecieve = true;
                    }
                }

            }
            if(!isEnableRecieve)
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


        if(LbName != null)
        {
            LbName.text = InstData.gift.name;
        }

        if(LbReward != null)
        {
            int reward = 0;
            if (!int.TryParse(InstData.gift.reward, out reward))
            {
                // When reward is not a plain integer, the text after the first 'X' is parsed, so
                // "itemX50" shows 50.
                int.TryParse(InstData.gift.reward.Split('X')[1], out reward);
            }
            LbReward.text = reward.ToString();
        }

        if (LbUseValue != null && OwnerPlan != null)
        {
            
            string tempS = InstData.gift.useValue.ToString();
            // Enum.Parse needs OwnerPlan.name to match a PLAN_TYPE member name exactly.
            GiftPlan.PLAN_TYPE planType = (GiftPlan.PLAN_TYPE)System.Enum.Parse(typeof(GiftPlan.PLAN_TYPE), OwnerPlan.name);
            switch(planType)
            {
                case GiftPlan.PLAN_TYPE.封测:
                    // For 封测 the label shows the receive date instead of the raw number, e.g.
                    // startDate plus 2 days formatted as MM月dd日.
                    tempS = OwnerPlan.startDate.AddDays(InstData.gift.useValue).ToString("MM月dd日");
                    break;
                default:
                    break;
            }

            LbUseValue.text = tempS;
        }

        if(RewardInfo!=null)
        {
            RewardInfo.InstRewardInfo = InstData.gift.reward;
        }
    }

    void Recieve()
    {
        if(InstData == null || OwnerPlan == null)
        {
            return;
        }
        // Checks run in order (already received, before start, after end), and each shows its own
        // error code and stops before any request is sent.
        if(InstData.hasRecieve)
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9091);
            return;
        }
        if(System.DateTime.Now < OwnerPlan.startDate)
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9094);
            return;
        }
        if (System.DateTime.Now > OwnerPlan.overDate)
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9095);
            return;
        }

        CommunicationMsg.Instance().SubmitGetGift(OwnerPlan.name, InstData.gift.key);
    }

	void RecieveEmailGift(){
		if(InstData == null || OwnerEmail == null) {
			return;
		}
		CommunicationMsg.Instance().SubmitRecieveEmailGift(OwnerEmail.sendDate, InstData.gift.key);
	}
}
