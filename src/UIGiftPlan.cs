/*
 * Binds one GiftPlan to a fixed array of UIGiftData rows and controls which rows are visible. Each
 * frame, UpdateGift looks up the plan in GiftPlan.GiftPlanList by the PlanType name and fills the
 * rows by gift key, once. Update then keeps a single row visible for 竞技 and 招魂 plans. GetGiftPlan
 * requests the plan list through CommunicationMsg only while GiftPlan.GiftPlanList is empty.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/GiftPlan")]
public class UIGiftPlan : MonoBehaviour
{
	public GiftPlan.PLAN_TYPE PlanType;
    public UILabel LbStartDate;
    public UILabel LbOverDate;
    public UIGiftData[] Gifts;
    public UILabel LbGiftRank;

    private GiftPlan m_instData = null;
    public GiftPlan InstData{
        get
        {
            return m_instData;
        }
        set
        {
            m_instData = value;
        }
    }
    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {
        UpdateGift();

        if(PlanType == GiftPlan.PLAN_TYPE.竞技)
        {

            // Picks the gift with the smallest useValue that is still at least GiftRank. With
            // useValues 1, 10 and 50 and GiftRank 7, only the 10 row stays visible. If none
            // qualifies, curGiftIndex stays -1 and every filled row is hidden.
            long minGiftRank = long.MaxValue;
            int curGiftIndex = -1;
            for (int i = 0; i < Gifts.Length; ++i)
            {
                if(Gifts[i].InstData == null)
                {
                    continue;
                }
                if (GiftPlan.GiftRank <= Gifts[i].InstData.gift.useValue && Gifts[i].InstData.gift.useValue < minGiftRank)
                {
                    minGiftRank = Gifts[i].InstData.gift.useValue;
                    curGiftIndex = i;
                }
            }

            for(int i = 0;i<Gifts.Length;++i)
            {
                // Rows without InstData are skipped, so their visibility is left as it was.
                if (Gifts[i].InstData == null)
                {
                    continue;
                }
                if (i == curGiftIndex)
                {
                    if (!Gifts[i].gameObject.activeInHierarchy)
                    {
                        Gifts[i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (Gifts[i].gameObject.activeInHierarchy)
                    {
                        Gifts[i].gameObject.SetActive(false);
                    }
                }
            }
            if (LbGiftRank != null)
            {
                // A GiftRank of zero or less falls back to the corps rank.
                if (GiftPlan.GiftRank > 0)
                {
                    LbGiftRank.text = GiftPlan.GiftRank.ToString();
                }
                else
                {
                    LbGiftRank.text = Mansion.Main.corpsData.Rank.ToString();
                }
            }

        }
        else if(PlanType == GiftPlan.PLAN_TYPE.招魂)
        {
            bool hasCanRecieve = false;
            for (int i = 0; i < Gifts.Length; ++i)
            {
                if (Gifts[i].InstData == null)
                {
                    continue;
                }
                // Shows only the first row, in array order, that has not been received. Received
                // rows and every later row are hidden.
                if (!hasCanRecieve && !Gifts[i].InstData.hasRecieve)
                {
                    hasCanRecieve = true;
                    if (!Gifts[i].gameObject.activeInHierarchy)
                    {
                         Gifts[i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (Gifts[i].gameObject.activeInHierarchy)
                    {
                        Gifts[i].gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    void UpdateGift()
    {
        if(m_instData == null)
        {
            foreach(var pair in GiftPlan.GiftPlanList)
            {
                if(pair.Key.Equals(PlanType.ToString()))
                {
                    m_instData = pair.Value;
                    break;
                }
            }
        }
        if(m_instData == null)
        {
            return;
        }

        if(Gifts == null || Gifts.Length == 0 || Gifts[0] == null)
        {
            return;
        }
        // Rows are filled only once. A non-null InstData on the first row means filling has
        // already happened.
        if(Gifts[0].InstData != null)
        {
            return;
        }

        for (int i = 0; i < m_instData.giftList.Count; ++i)
        {
            // Gift keys are 1-based slot numbers: key "3" fills Gifts[2], and a key beyond the
            // array length is skipped.
            int tempIndex = int.Parse(m_instData.giftList[i].gift.key) - 1;
            if(tempIndex < Gifts.Length)
            {
                Gifts[tempIndex].InstData = m_instData.giftList[i];
                Gifts[tempIndex].OwnerPlan = m_instData;
            }
            
        }

    }

    void GetGiftPlan()
    {
        if(GiftPlan.GiftPlanList.Count == 0)
        {
            CommunicationMsg.Instance().SubmitGetGiftList();
        }
    }
}
