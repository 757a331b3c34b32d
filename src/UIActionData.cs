/*
 * Shows the action-point panel: current and maximum points, purchase limits, regeneration settings
 * and use counters, all read from Mansion.Main.actionData every frame. The current value shown
 * includes regeneration estimated from the time since lastUseTime, without changing the stored
 * data. BuyMax sends the buy-maximum purchase request.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/ActionData")]
public class UIActionData : MonoBehaviour
{
    public UILabel LbMaxNum;
    public UILabel LbCurNum;
    public UILabel[] LbUseNums = new UILabel[2];
    public UILabel LbBuyAction;
    public UILabel LbBuyGold;
    public UILabel LbBuyNum;
    public UILabel LbCurBuyNum;
    public UILabel LbRaiseTime;
    public UILabel LbRaiseNum;
    public UISlider SldAction;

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
        // Nothing is drawn until the main data and its actionData exist.
        if (Mansion.Main == null || Mansion.Main.actionData == null)
        {
            return;
        }

        ActionData actionData = Mansion.Main.actionData;
        float curNum = actionData.curNum;
        // At or above maxNum the stored value is shown as is, with no regeneration added.
        if (curNum < actionData.maxNum)
        { 
            System.TimeSpan ts = System.DateTime.Now - actionData.lastUseTime;
            // Regeneration is computed only for display and uses the whole elapsed minutes of the
            // span, integer-divided by raiseTime. Example: 25 minutes with raiseTime 10
            // and raiseNum 1 adds 2. The result is capped at maxNum.
            curNum = actionData.curNum + ((int)ts.TotalMinutes / actionData.raiseTime) * actionData.raiseNum;
            if (curNum > actionData.maxNum)
            {
                curNum = actionData.maxNum;
            }
        }

        if (LbMaxNum != null)
        {
            LbMaxNum.text = actionData.maxNum.ToString();
        }
        if (LbCurNum != null)
        {
            LbCurNum.text = ((int)curNum).ToString();
        }
        if (LbBuyAction != null)
        {
            LbBuyAction.text = actionData.buyActValue.ToString();
        }
        if (LbBuyGold != null)
        {
            LbBuyGold.text = actionData.buyMaxGold.ToString();
        }
        if (LbBuyNum != null)
        {
            LbBuyNum.text = actionData.buyMaxNum.ToString();
        }
        if (LbCurBuyNum != null)
        {
            // Shows the purchases left. Example: buyMaxNum 5 and curBuyNum 2 show 3.
            LbCurBuyNum.text = (actionData.buyMaxNum - actionData.curBuyNum).ToString();
        }
        if (LbRaiseTime != null)
        {
            LbRaiseTime.text = actionData.raiseTime.ToString();
        }
        if (LbRaiseNum != null)
        {
            LbRaiseNum.text = actionData.raiseNum.ToString();
        }
        if (SldAction != null)
        {
            // The slider uses the stored curNum, not the regenerated display value computed above.
            SldAction.sliderValue = actionData.curNum / actionData.maxNum;
        }
        for (int i = 0; i < LbUseNums.Length; ++i)
        {
            // The loop is bounded by both the label array and useFlags, so either one can be
            // shorter.
            if (LbUseNums[i] != null && i < actionData.useFlags.Length)
            {
                LbUseNums[i].text = actionData.useFlags[i].ToString();
            }
        }
    }

    void BuyMax()
    {
        PurchasetMsg.Instance().SubmitActionBuyMax();
    }
}
