/*
 * Holds the mine list and the selected mine as statics shared with UIMineData, and each frame
 * pushes the selected mine into UIMine.InstData. Start takes the list from Mansion.Main.mineList
 * or requests it, and picks up a formation left in UICorpsOption.NewCorpsData, which Update then
 * submits for the selected mine. Next and Last cycle through the list by 1-based mineIndex with
 * wrap-around. Search requests a new mine, asking for confirmation through ObjCancelTip while
 * production is running.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[AddComponentMenu("MM/ShareUI/MineMgr")]
public class UIMineMgr : MonoBehaviour {
    /// <summary>
    /// Read by UIMineData and UIMineData's panel choice. It is reset in OnDestroy so leaving this
    /// screen returns to normal mode.
    /// </summary>
    public static bool sIsPlunderMode = false;
    public UIMineData UIMine;

    public GameObject ObjCancelTip;

    private CorpsData mNewCorps;

    /// <summary>
    /// Stays null until the list is available, and UIMineData draws nothing before then.
    /// </summary>
    public static List<MineData> sCurMineList = null;
    public static MineData mCurMineData;

    public UIMineMgr() {

    }

    // Use this for initialization
    void Start() {
        // In plunder mode, loading the list and taking the pending formation are both skipped.
        if (!sIsPlunderMode) {
            if (sCurMineList == null) {
                if (Mansion.Main.mineList == null) {
                    CharacterMsg.Instance().SubmitGetMineList();
                } else {
                    sCurMineList = Mansion.Main.mineList;
                }
            }
            if (UICorpsOption.NewCorpsData != null) {
                mNewCorps = UICorpsOption.NewCorpsData;
                // Cleared so the same formation is submitted only once.
                UICorpsOption.NewCorpsData = null;
            }
        }
    }

    void OnDestroy() {
        sIsPlunderMode = false;
    }

    // Update is called once per frame
    void Update() {
        if (mCurMineData != null) {
            // mineIndex is 1-based, so mine n sits at list position n-1. Re-reading it keeps the
            // selection current when the list entry is replaced.
            if (mCurMineData != sCurMineList[mCurMineData.mineIndex - 1]) {
                mCurMineData = sCurMineList[mCurMineData.mineIndex - 1];
            }

            if (mNewCorps != null) {
                // Only members with a hero are copied. The temporary MineData serves only to
                // format the formation through GetDefendFormation.
                MineData md = new MineData();
                foreach (CorpsData.MemberInfo info in mNewCorps.MemberInfos) {
                    if (info.Hero == null) {
                        continue;
                    }
                    MineData.FormationInfo i = new MineData.FormationInfo();
                    i.posIndex = info.Index;
                    i.heroName = info.HeroName;
                    i.heroLv = info.Hero.Lv;
                    md.defendFormation.Add(i);
                }
                CharacterMsg.Instance().SubmitSetMineFormation(mCurMineData.mineIndex, md.GetDefendFormation());
                mNewCorps = null;
            }
        }

        if (UIMine != null && UIMine.InstData != mCurMineData) {
            UIMine.InstData = mCurMineData;
        }
    }

    void Search() {
        if (mCurMineData == null) {
            return;
        }
        if (sIsPlunderMode) {   //掠夺模式
            return;
        }

        //生产中需先确认取消再重新搜索
        if (mCurMineData.mineType != Mansion.RES_TYPE.MAX) {
            // Production is running when fewer than productTime minutes have passed since the
            // start. The first Search shows ObjCancelTip, and a second Search hides it and
            // submits. Without ObjCancelTip, nothing is sent.
            if ((DateTime.Now - mCurMineData.startTime).TotalMinutes < mCurMineData.productTime) {
                if (ObjCancelTip != null) {
                    if (ObjCancelTip.activeInHierarchy) {
                        ObjCancelTip.SetActive(false);
                        CharacterMsg.Instance().SubmitSearchMine(mCurMineData.mineIndex);

                    } else {
                        ObjCancelTip.SetActive(true);
                    }
                }
                return;
            }
        }

        CharacterMsg.Instance().SubmitSearchMine(mCurMineData.mineIndex);
    }

    void Next() {
        if (mCurMineData == null) {
            // With no selection, Next picks the first mine.
            mCurMineData = sCurMineList[0];
            return;
        }

        // The 1-based mineIndex equals the next entry's 0-based position. For example, with 3
        // mines, mine 3 gives 3, which equals the count, so it wraps to position 0.
        int tempIndex = mCurMineData.mineIndex;
        if (tempIndex == sCurMineList.Count) {
            tempIndex = 0;
        }
        mCurMineData = sCurMineList[tempIndex];
    }

    void Last() {
        if (mCurMineData == null) {
            // With no selection, Last picks the last mine.
            mCurMineData = sCurMineList[sCurMineList.Count - 1];
            return;
        }

        // mineIndex - 2 is the previous entry's position, and mine 1 wraps to the last entry.
        int tempIndex = mCurMineData.mineIndex - 2;
        if (mCurMineData.mineIndex == 1) {
            tempIndex = sCurMineList.Count - 1;
        }
        mCurMineData = sCurMineList[tempIndex];
    }
}
