/*
 * Mirrors the player's values from the shared Mansion.Main object into whichever NGUI labels and
 * slider are assigned, re-reading them every frame so any change shows at once. Unassigned widgets
 * are skipped, so one prefab can wire only the fields it displays. Total strength is the
 * exception: it is recomputed on a ten-second countdown rather than every frame. Update also shows
 * the anti-addiction button only under one SDK type, and Start activates the announcement object
 * if one is assigned.
 */
using System;
using UnityEngine;

[AddComponentMenu("MM/ShareUI/Mansion")]
public class UIMansion : MonoBehaviour
{
    /// <summary>
    /// 剑客名字
    /// </summary>
    public UILabel LbName;
    /// <summary>
    /// 剑客等级
    /// </summary>
    public UILabel LbLv;
    /// <summary>
    /// 剑客总战力
    /// </summary>
    public UILabel LbTotalStrength;
    /// <summary>
    /// 银钱
    /// </summary>
    public UILabel LbMoney;
    /// <summary>
    /// 元宝
    /// </summary>
    public UILabel LbGold;
    /// <summary>
    /// 潜能丹
    /// </summary>
    public UILabel LbPill;
    /// <summary>
    /// 剑魂
    /// </summary>
    public UILabel LbToken;
    /// <summary>
    /// 剑心
    /// </summary>
    public UILabel LbPoint;
    /// <summary>
    /// 特权等级
    /// </summary>
    public UILabel LbVIP;
    /// <summary>
    /// 剑客当前经验
    /// </summary>
    public UISlider SldExp;
    public UILabel LbExp;
    /// <summary>
    /// 剑客的经验上限
    /// </summary>
    public UILabel LbExpMax;
    /// <summary>
    /// 未读邮件数量
    /// </summary>
    public UILabel LbUnreadedEmailCount;
    /// <summary>
    /// Kept visible only while UIServerList.sdkType equals the name of SDK_PLUGIN_TYPE.S360, and
    /// hidden for every other value.
    /// </summary>
    public GameObject BtnAntiAddiction;

    public GameObject AnnouncementObject;

    Mansion mMansion;

    /// <summary>
    /// Seconds left before total strength is recomputed; starting at 0 makes the first UpdateUI
    /// compute it immediately.
    /// </summary>
    float refreshTime = 0;
    bool bShowAnnouncement = false;
    
	// Use this for initialization
	void Start () {
        mMansion = Mansion.Main;

        if (AnnouncementObject != null)
        {
            if (bShowAnnouncement)
            {
                AnnouncementObject.SetActive(false);
            }
            else
            {
                AnnouncementObject.SetActive(true);
                bShowAnnouncement = true;
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
        // Mansion.Main is read again each frame instead of relying on the value cached in Start,
        // so a later or replaced instance is picked up, and a null one skips the label refresh.
        mMansion = Mansion.Main;
        if (mMansion != null)
        {
            UpdateUI();
        }


        if (BtnAntiAddiction != null)
        {
            if (UIServerList.sdkType.Equals(SDK_PLUGIN_TYPE.S360.ToString()))
            {
                // activeInHierarchy is checked first so SetActive is called only when the state
                // actually has to change, not every frame.
                if (!BtnAntiAddiction.activeInHierarchy)
                    BtnAntiAddiction.SetActive(true);
            }
            else
            {
                if (BtnAntiAddiction.activeInHierarchy)
                    BtnAntiAddiction.SetActive(false);
            }
        }
    }

    void UpdateUI()
    {
        if (LbName != null)
        {
            LbName.text = mMansion.name;
        }
        if (LbLv != null)
        {
            LbLv.text = mMansion.lv.ToString();
        }
        if (LbMoney != null)
        {
            LbMoney.text = mMansion.money.ToString();
        }
        if (LbGold != null)
        {
            LbGold.text = mMansion.gold.ToString();
        }
        if (LbPill != null)
        {
            LbPill.text = mMansion.expPill.ToString();
        }
        if (LbToken != null)
        {
            LbToken.text = mMansion.heroToken.ToString();
        }
        if (LbPoint != null)
        {
            LbPoint.text = mMansion.heroPoint.ToString();
        }
        if (LbVIP != null)
        {
            LbVIP.text = mMansion.CurVipInfo.lv.ToString();
        }
        if (SldExp != null)
        {
            // The ratio is computed in double and then narrowed to float: exp 250 with expMax 1000
            // gives 0.25.
            SldExp.sliderValue = (float)((double)(mMansion.exp) / (double)(mMansion.expMax));
        }
        if (LbExp != null)
        {
            LbExp.text = mMansion.exp.ToString();
        }
        if (LbExpMax != null)
        {
            LbExpMax.text = mMansion.expMax.ToString();
        }
        if (LbUnreadedEmailCount != null)
        {
            LbUnreadedEmailCount.text = mMansion.unreadedEmailCount.ToString();
            // The unread count badge is hidden when the count is 0 and shown for any other value.
            if (mMansion.unreadedEmailCount == 0)
            {
                if (LbUnreadedEmailCount.gameObject.activeInHierarchy)
                    LbUnreadedEmailCount.gameObject.SetActive(false);
            }
            else
            {
                if (!LbUnreadedEmailCount.gameObject.activeInHierarchy)
                    LbUnreadedEmailCount.gameObject.SetActive(true);
            }
        }

        // Countdown by frame time: with refreshTime at 0.01 and deltaTime 0.016 it falls below 0,
        // so it is reset to 10 and GetTotalStrength runs once, then not again for about ten
        // seconds.
        refreshTime -= Time.deltaTime;
        if (refreshTime < 0)
        {
            refreshTime = 10;
            if (LbTotalStrength != null)
                LbTotalStrength.text = Mansion.Main.GetTotalStrength().ToString();
        }
    }

    void GetGiftPlan()
    {
        // Asks the server for the gift list only while the local list is empty, so once the list
        // has been filled, repeated calls send nothing.
        if (GiftPlan.GiftPlanList.Count == 0)
        {
            CommunicationMsg.Instance().SubmitGetGiftList();
        }
    }
}
