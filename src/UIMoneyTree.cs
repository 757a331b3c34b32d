/*
 * Shows the money tree's purchase and daily-reward state from static fields shared by every
 * instance. Start, when outside the store, and any frame with NeedRefresh set send
 * SubmitPaymentGetMoneyTree. Each frame, MoneyTreeData is copied into both store items and the
 * panels are chosen: the not-bought panel when OverDate is unset or past, otherwise the bought
 * panel with today's received state, the consecutive days and the days left. Payment and Recieve
 * send the purchase and reward requests.
 */
using UnityEngine;
using System;

public class UIMoneyTree : MonoBehaviour {
    public bool IsInStore;
    public UIStoreItem ItemMoneyTree;
    public UIStoreItem ItemMoneyTree2;

    public UILabel LbContinueDays;
    public UILabel LbRemainDays;

    public GameObject ObjNotBuy;
    public GameObject ObjHasBuy;
    public GameObject ObjNotRecieve;
    public GameObject ObjHasRecieve;
    public GameObject ObjContinueBuy;    

    public static StoreDataRMB MoneyTreeData = null;
    public static int ContinueDays = 0;
    /// <summary>
    /// A default DateTime means the date has not been set, and it is compared against initDate.
    /// </summary>
    public static DateTime StartDate = new DateTime();
    public static DateTime OverDate = new DateTime();
    public static DateTime RecieveDate = new DateTime();

    /// <summary>
    /// Setting this makes the next Update refetch the tree data. It is cleared before the request,
    /// so each set sends one request.
    /// </summary>
    public static bool NeedRefresh {
        get;
        set;
    }

    private DateTime initDate = new DateTime();

    // Use this for initialization
    void Start() {
        NeedRefresh = false;
        if (!IsInStore) {
            PurchasetMsg.Instance().SubmitPaymentGetMoneyTree();
        }
    }

    // Update is called once per frame
    void Update() {
        if (NeedRefresh) {
            NeedRefresh = false;
            PurchasetMsg.Instance().SubmitPaymentGetMoneyTree();
        }

        if (ItemMoneyTree != null) {
            ItemMoneyTree.InstItem = MoneyTreeData;
        }
        if (ItemMoneyTree2 != null) {
            ItemMoneyTree2.InstItem = MoneyTreeData;
        }

        // OverDate is inclusive, so the tree counts as active through the whole OverDate day.
        if (OverDate.Equals(initDate) || DateTime.Today > OverDate) {//摇钱树过期
            if (ObjNotBuy != null && !ObjNotBuy.activeInHierarchy) ObjNotBuy.SetActive(true);
            if (ObjHasBuy != null && ObjHasBuy.activeInHierarchy) ObjHasBuy.SetActive(false);
            if (ObjNotRecieve != null && ObjNotRecieve.activeInHierarchy) ObjNotRecieve.SetActive(false);
            if (ObjHasRecieve != null && ObjHasRecieve.activeInHierarchy) ObjHasRecieve.SetActive(false);
            if (ObjContinueBuy != null && ObjContinueBuy.activeInHierarchy) ObjContinueBuy.SetActive(false);

        } else if(DateTime.Today <= OverDate) {
            if (ObjNotBuy != null && ObjNotBuy.activeInHierarchy) ObjNotBuy.SetActive(false);
            if (ObjHasBuy != null && !ObjHasBuy.activeInHierarchy) ObjHasBuy.SetActive(true);

            // Equals compares ticks against midnight, so this matches only when RecieveDate
            // carries no time of day.
            if (DateTime.Today.Equals(RecieveDate)) {//今天已经领取
                if (ObjNotRecieve != null && ObjNotRecieve.activeInHierarchy) ObjNotRecieve.SetActive(false);
                if (ObjHasRecieve != null && !ObjHasRecieve.activeInHierarchy) ObjHasRecieve.SetActive(true);
            } else {//今天没领取
                if (ObjNotRecieve != null && !ObjNotRecieve.activeInHierarchy) ObjNotRecieve.SetActive(true);
                if (ObjHasRecieve != null && ObjHasRecieve.activeInHierarchy) ObjHasRecieve.SetActive(false);
            }

            if (ObjContinueBuy != null && !ObjContinueBuy.activeInHierarchy) ObjContinueBuy.SetActive(true);
            if (LbContinueDays != null) {//连续购买天数
                LbContinueDays.text = ContinueDays.ToString();
            }
            if (LbRemainDays != null) {//到期天数
                // Whole days to OverDate. For example, three days ahead shows 3, and on the last
                // day it shows 0.
                LbRemainDays.text = ((int)(OverDate - DateTime.Today).TotalDays).ToString();
            }
        }
    }

    void Payment() {
        // Purchases the item identified by MoneyTreeData.id, so MoneyTreeData must already be set.
        PurchasetMsg.Instance().SubmitPaymentForGold(MoneyTreeData.id);
    }

    void Recieve() {
        // The reward is requested only while the tree is active, using the same test as the panel
        // choice.
        if (OverDate.Equals(initDate) || DateTime.Today > OverDate) {
            return;
        }
        PurchasetMsg.Instance().SubmitPaymentGetTreeReward();
    }
}
