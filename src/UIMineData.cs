/*
 * Draws one mine slot's panel every frame from the MineData in InstData, which UIMineMgr keeps set
 * to its selected mine. With no mine assigned, it hides the state panels, shows the lock panel and
 * works out whether the mansion level, the VIP level or both still block the next mine. With a
 * mine assigned, it rebuilds the defend formation only when the formation list reference changes.
 * It then shows exactly one of the empty, not-started, producing, finished or plundered panels,
 * chosen from the mine type, start time and plunder mode, and fills the output, timer and
 * plunderer rows. ChangeForm, MineStart and Recieve hand the current mine to UICorpsOption or to
 * CharacterMsg requests, and nothing is drawn until UIMineMgr.sCurMineList is set.
 */
using UnityEngine;
using System;
using System.IO;
using System.Timers;
using System.Xml.Serialization;
using System.Collections.Generic;

[AddComponentMenu("MM/ShareUI/MineData")]
public class UIMineData : MonoBehaviour {
    public UILabel LbMineIndex;
    public UILabel LbMineCount;
    public UILabel LbMineName;
    public UILabel LbMineOutput;
    public UILabel LbMineTime;
    public UILabel LbRemainMineOutput;
    public UILabel LbProductOutput;
    public UILabel LbProductTime;
    public UILabel LbRemainOutput;
    public UILabel LbRemainTime;
    public UILabel LbPlunderOutput;
    public UILabel LbAutoProductTime;

    //矿点资源类型
    public UISprite SptMineIcon;
    /// <summary>
    /// Every sprite in this array is given the enum name of InstData.mineType as its sprite name.
    /// </summary>
    public UISprite[] SptResIcons;

    /// <summary>
    /// Receives the CorpsRank built from the mine's defend formation, so the grid shows the stored
    /// defenders.
    /// </summary>
    public UICorpsRankGird DefendFormation;

    public GameObject ObjEmptyMine;
    public GameObject ObjUnproduct;
    public GameObject ObjProducting;
    public GameObject ObjProductOver;
    public GameObject ObjPlunderOver;

    /// <summary>
    /// Row i of these arrays shows entry i of InstData.plunderList. The loop runs to
    /// ObjPlunderInfo.Length, so the label arrays need at least as many entries as ObjPlunderInfo.
    /// </summary>
    public UILabel[] LbPlunderName = new UILabel[3];     //掠夺者名字
    public UILabel[] LbPlunderTime = new UILabel[3];     //掠夺时间
    public UILabel[] LbPlunderCount = new UILabel[3];    //掠夺产量
    public GameObject[] ObjPlunderInfo = new GameObject[3];

    public GameObject ObjLockMine;
    public GameObject ObjTipMansionLv;
    public GameObject ObjTipVipLv;
    public GameObject ObjTipAllLv;
    public UILabel[] LbTipMansionLv;
    public UILabel[] LbTipVipLv;

    /// <summary>
    /// Formation built from InstData.defendFormation. It is handed to DefendFormation and, through
    /// ChangeForm, to UICorpsOption.NewCorpsData.
    /// </summary>
    private CorpsRank mCorpsRank;
    /// <summary>
    /// List reference that mCorpsRank was last built from. It is compared by reference, so editing
    /// the same list in place does not trigger a rebuild.
    /// </summary>
    private List<MineData.FormationInfo> defendFormation;

    /// <summary>
    /// Assigned by UIMineMgr.Update each frame. Null means no mine is selected, and the locked-slot
    /// view is drawn.
    /// </summary>
    public MineData InstData {
        get;
        set;
    }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        // Polled every frame so the countdowns and elapsed times advance without any event.
        UpdateUI();
    }


    void UpdateUI() {
        // While the mine list has not arrived, the panel is left exactly as it is.
        if (UIMineMgr.sCurMineList == null) {
            return;
        }

        if (InstData == null) {
            if (ObjEmptyMine != null && ObjEmptyMine.activeInHierarchy) ObjEmptyMine.SetActive(false);

            if (ObjUnproduct != null && ObjUnproduct.activeInHierarchy) ObjUnproduct.SetActive(false);
            if (ObjProducting != null && ObjProducting.activeInHierarchy) ObjProducting.SetActive(false);
            if (ObjProductOver != null && ObjProductOver.activeInHierarchy) ObjProductOver.SetActive(false);
            if (ObjPlunderOver != null && ObjPlunderOver.activeInHierarchy) ObjPlunderOver.SetActive(false);

            // With no mine selected, both the index and count labels show the list size.
            int count = UIMineMgr.sCurMineList.Count;
            if (LbMineIndex != null) LbMineIndex.text = count.ToString();
            if (LbMineCount != null) LbMineCount.text = count.ToString();

            if (ObjLockMine != null && !ObjLockMine.activeInHierarchy) ObjLockMine.SetActive(true);

            // Mansion level below sMineLimitLv2 means the level tip is needed.
            bool tipMansionLv = Mansion.Main.lv < MineData.sMineLimitLv2;
            string tipVipLv = string.Empty;
            // sMineLimitVip is comma-separated. From each entry, the text before the first 'X' is
            // kept as the label, and with "VIP" removed it must parse as an int, or int.Parse
            // throws. The first entry in list order whose number exceeds the player's VIP level is
            // chosen. For example, with "VIP3X..,VIP5X.." at VIP level 4, "VIP3" is skipped and
            // "VIP5" is shown.
            string[] strArrVipLv = MineData.sMineLimitVip.Split(',');
            foreach (string tipVipLvOne in strArrVipLv) {
                // Empty pieces, such as those left by a trailing comma, are skipped.
                if (string.IsNullOrEmpty(tipVipLvOne)) {
                    continue;
                }
                string tipVipLvOneTemp = tipVipLvOne.Split('X')[0];
                if (Mansion.Main.CurVipInfo.lv < int.Parse(tipVipLvOneTemp.Replace("VIP", string.Empty))) {
                    tipVipLv = tipVipLvOneTemp;
                    break;
                }
            }

            // There are four cases. When both limits block, the combined tip shows both labels.
            // Otherwise only the mansion tip or only the VIP tip is shown, and when neither
            // blocks, every tip is hidden.
            if (tipMansionLv && !string.IsNullOrEmpty(tipVipLv)) {
                if (ObjTipAllLv != null && !ObjTipAllLv.activeInHierarchy) ObjTipAllLv.SetActive(true);
                if (ObjTipMansionLv != null && ObjTipMansionLv.activeInHierarchy) ObjTipMansionLv.SetActive(false);
                if (ObjTipVipLv != null && ObjTipVipLv.activeInHierarchy) ObjTipVipLv.SetActive(false);

                if (LbTipMansionLv != null) {
                    foreach (UILabel tempLbTipLv in LbTipMansionLv) {
                        if (tempLbTipLv != null) {
                            tempLbTipLv.text = MineData.sMineLimitLv2.ToString();
                        }
                    }
                }
                if (LbTipVipLv != null) {
                    foreach (UILabel tempLbTipVip in LbTipVipLv) {
                        if (tempLbTipVip != null) {
                            tempLbTipVip.text = tipVipLv;
                        }
                    }
                }
            } else if (tipMansionLv) {
                if (ObjTipAllLv != null && ObjTipAllLv.activeInHierarchy) ObjTipAllLv.SetActive(false);
                if (ObjTipMansionLv != null && !ObjTipMansionLv.activeInHierarchy) ObjTipMansionLv.SetActive(true);
                if (ObjTipVipLv != null && ObjTipVipLv.activeInHierarchy) ObjTipVipLv.SetActive(false);

                if (LbTipMansionLv != null) {
                    foreach (UILabel tempLbTipLv in LbTipMansionLv) {
                        if (tempLbTipLv != null) {
                            tempLbTipLv.text = MineData.sMineLimitLv2.ToString();
                        }
                    }
                }
            } else if (!string.IsNullOrEmpty(tipVipLv)) {
                if (ObjTipAllLv != null && ObjTipAllLv.activeInHierarchy) ObjTipAllLv.SetActive(false);
                if (ObjTipMansionLv != null && ObjTipMansionLv.activeInHierarchy) ObjTipMansionLv.SetActive(false);
                if (ObjTipVipLv != null && !ObjTipVipLv.activeInHierarchy) ObjTipVipLv.SetActive(true);

                if (LbTipVipLv != null) {
                    foreach (UILabel tempLbTipVip in LbTipVipLv) {
                        if (tempLbTipVip != null) {
                            tempLbTipVip.text = tipVipLv;
                        }
                    }
                }
            } else {
                if (ObjTipAllLv != null && ObjTipAllLv.activeInHierarchy) ObjTipAllLv.SetActive(false);
                if (ObjTipMansionLv != null && ObjTipMansionLv.activeInHierarchy) ObjTipMansionLv.SetActive(false);
                if (ObjTipVipLv != null && ObjTipVipLv.activeInHierarchy) ObjTipVipLv.SetActive(false);
            }
            return;
        }

        // Reference check. The formation is rebuilt when a different mine is selected or when the
        // mine's formation list is replaced.
        if (InstData.defendFormation != defendFormation) {
            defendFormation = InstData.defendFormation;
            mCorpsRank = new CorpsRank();
            mCorpsRank.Corps = new CorpsData();
            foreach (MineData.FormationInfo info in defendFormation) {
                BaseCharacter bc = null;
                //英雄是否解锁
                if (!BaseCharacter.CharacterList.TryGetValue(info.heroName, out bc)) {
                    continue;
                }
                else {
                    InstCharacter character = new InstCharacter();
                    // Create followed by LvUp to info.heroLv yields the defender at its stored
                    // level, placed at info.posIndex.
                    character.Create(bc);
                    character.LvUp(info.heroLv, bc);
                    mCorpsRank.Corps.AddMember(info.posIndex, character);
                }
            }
            if (DefendFormation != null) {
                DefendFormation.InstCorpsRank = mCorpsRank;
            }
        }

        if (LbMineIndex != null) LbMineIndex.text = InstData.mineIndex.ToString();
        if (LbMineCount != null) LbMineCount.text = UIMineMgr.sCurMineList.Count.ToString();
        // The sprite name is written only when it differs, matching the activeInHierarchy guards
        // that avoid redundant per-frame updates.
        if (SptMineIcon != null && !SptMineIcon.spriteName.Equals(InstData.mineIcon)) SptMineIcon.spriteName = InstData.mineIcon;

        // Any selected mine hides the lock panel.
        if (ObjLockMine != null && ObjLockMine.activeInHierarchy) ObjLockMine.SetActive(false);

        // A mineType of MAX marks a slot with no resource. Only the empty panel is shown, and the
        // name, output, timers and plunder rows are not refreshed.
        if (InstData.mineType == Mansion.RES_TYPE.MAX) {
            if (ObjEmptyMine != null && !ObjEmptyMine.activeInHierarchy) ObjEmptyMine.SetActive(true);

            if (ObjUnproduct != null && ObjUnproduct.activeInHierarchy) ObjUnproduct.SetActive(false);
            if (ObjProducting != null && ObjProducting.activeInHierarchy) ObjProducting.SetActive(false);
            if (ObjProductOver != null && ObjProductOver.activeInHierarchy) ObjProductOver.SetActive(false);
            if (ObjPlunderOver != null && ObjPlunderOver.activeInHierarchy) ObjPlunderOver.SetActive(false);
        }
        else {
            if (ObjEmptyMine != null && ObjEmptyMine.activeInHierarchy) ObjEmptyMine.SetActive(false);
            if (LbMineName != null) LbMineName.text = InstData.mineName;
            if (SptResIcons != null) {
                foreach (UISprite sptResIcons in SptResIcons) {
                    if (sptResIcons != null && !sptResIcons.spriteName.Equals(InstData.mineType.ToString())) {
                        sptResIcons.spriteName = InstData.mineType.ToString();
                    }
                }
            }

            // Output is per minute and productTime is in minutes, as the AddMinutes calls below
            // show. For example, 5 per minute over 120 minutes gives 600, and LbMineTime shows
            // 120/60 = 2; integer division drops any remaining minutes.
            uint completeProduct = InstData.mineOutput * InstData.productTime;
            if (LbMineOutput != null) LbMineOutput.text = completeProduct.ToString();
            if (LbMineTime != null) LbMineTime.text = (InstData.productTime / 60).ToString();

            // default(DateTime) has year 1, so a start time in year 1 means production has not
            // started.
            DateTime initTime = new DateTime();
            //生产未开始
            if (InstData.startTime.Year.Equals(initTime.Year)) {//开始时间为空
                if (ObjUnproduct != null && !ObjUnproduct.activeInHierarchy) ObjUnproduct.SetActive(true);
                if (ObjProducting != null && ObjProducting.activeInHierarchy) ObjProducting.SetActive(false);
                if (ObjProductOver != null && ObjProductOver.activeInHierarchy) ObjProductOver.SetActive(false);
                if (ObjPlunderOver != null && ObjPlunderOver.activeInHierarchy) ObjPlunderOver.SetActive(false);

                // Whole minutes since the search, truncated by the cast. Before 10 minutes pass,
                // the label counts down; for example, 3 min 40 s after the search, spend is 3 and
                // the label shows 7.
                uint spend = (uint)(DateTime.Now - InstData.searchTime).TotalMinutes;
                if (spend < 10) {
                    if (LbAutoProductTime != null) {
                        LbAutoProductTime.text = (10 - spend).ToString();
                    }
                } else {
                    // After 10 minutes, startTime is set locally to searchTime plus 10 minutes.
                    // The next frame then takes the started branch and counts output from that
                    // moment.
                    InstData.startTime = InstData.searchTime.AddMinutes(10);
                }
            } else {
                // Elapsed minutes are clamped to productTime so output stops at the full amount.
                // For example, with output 5, productTime 120 and 30 minutes elapsed, produced is
                // 150 and the remaining mine output is 450.
                uint spend = (uint)(DateTime.Now - InstData.startTime).TotalMinutes;
                if (spend > InstData.productTime) {
                    spend = InstData.productTime;
                }

                uint haveProduct = InstData.mineOutput * spend;
                if (LbRemainMineOutput != null) LbRemainMineOutput.text = (completeProduct - haveProduct).ToString();
                if (LbProductOutput != null) LbProductOutput.text = haveProduct.ToString();
                // Already-plundered output is subtracted from the produced amount. In plunder
                // mode, the plunder label shows that remainder times plunderRate, truncated to
                // uint; otherwise it shows the amount already plundered.
                if (LbRemainOutput != null) LbRemainOutput.text = (haveProduct - InstData.plunder).ToString();
                if (LbPlunderOutput != null) {
                    if (UIMineMgr.sIsPlunderMode) {
                        LbPlunderOutput.text = ((uint)((haveProduct - InstData.plunder) * InstData.plunderRate)).ToString();
                    } else {
                        LbPlunderOutput.text = InstData.plunder.ToString();
                    }
                }

                //生产中
                if ((UIMineMgr.sIsPlunderMode || DateTime.Now < InstData.startTime.AddMinutes(InstData.productTime))) {
                    bool isPlunderThisMine = false;
                    // UIPlunderMgr.sPlunderMines holds mine indices as strings, hence the ToString
                    // comparison.
                    if (UIMineMgr.sIsPlunderMode && UIPlunderMgr.sPlunderMines.Contains(InstData.mineIndex.ToString())) {
                        isPlunderThisMine = true;
                    }
                    if (!isPlunderThisMine) {

                        if (ObjUnproduct != null && ObjUnproduct.activeInHierarchy) ObjUnproduct.SetActive(false);

                        if (ObjProducting != null && !ObjProducting.activeInHierarchy) ObjProducting.SetActive(true);
                        if (ObjProductOver != null && ObjProductOver.activeInHierarchy) ObjProductOver.SetActive(false);
                        if (ObjPlunderOver != null && ObjPlunderOver.activeInHierarchy) ObjPlunderOver.SetActive(false);

                        if (LbProductTime != null) {
                            LbProductTime.text = Mansion.GetTimeString((DateTime.Now - InstData.startTime), false);
                        }
                        if (LbRemainTime != null) {
                            // Remaining time is measured to productTime + 1 minutes after the
                            // start, one minute past the end used in the branch test above.
                            LbRemainTime.text = Mansion.GetTimeString(InstData.startTime.AddMinutes(InstData.productTime + 1) - DateTime.Now, false);
                        }

                        if (DefendFormation != null) {
                            // Reached when mCorpsRank was never built. It is built here the same
                            // way as above, except that each hero is read with the dictionary
                            // indexer.
                            if (mCorpsRank == null) {
                                mCorpsRank = new CorpsRank();
                                mCorpsRank.Corps = new CorpsData();
                                foreach (MineData.FormationInfo info in InstData.defendFormation) {
                                    BaseCharacter bc = BaseCharacter.CharacterList[info.heroName];
                                    InstCharacter character = new InstCharacter();
                                    character.Create(bc);
                                    character.LvUp(info.heroLv, bc);
                                    mCorpsRank.Corps.AddMember(info.posIndex, character);
                                }
                            }
                            // Reassigned only when the grid holds a different rank.
                            if (DefendFormation.InstCorpsRank != mCorpsRank) {
                                DefendFormation.InstCorpsRank = mCorpsRank;
                            }
                        }

                    //掠夺中矿点
                    } else {
                        // This mine is one the player is plundering, so the plunder-over panel
                        // replaces the others.
                        if (ObjUnproduct != null && ObjUnproduct.activeInHierarchy) ObjUnproduct.SetActive(false);

                        if (ObjProducting != null && ObjProducting.activeInHierarchy) ObjProducting.SetActive(false);
                        if (ObjProductOver != null && ObjProductOver.activeInHierarchy) ObjProductOver.SetActive(false);
                        if (ObjPlunderOver != null && !ObjPlunderOver.activeInHierarchy) ObjPlunderOver.SetActive(true);
                    }

                //生产结束
                } else {
                    // Production time has run out outside plunder mode, so the finished panel is
                    // shown.
                    if (ObjUnproduct != null && ObjUnproduct.activeInHierarchy) ObjUnproduct.SetActive(false);

                    if (ObjProducting != null && ObjProducting.activeInHierarchy) ObjProducting.SetActive(false);
                    if (ObjProductOver != null && !ObjProductOver.activeInHierarchy) ObjProductOver.SetActive(true);
                    if (ObjPlunderOver != null && ObjPlunderOver.activeInHierarchy) ObjPlunderOver.SetActive(false);
                }
            }

            //掠夺信息
            for (int i = 0; i < ObjPlunderInfo.Length; i++) {
                // Unassigned rows are skipped. Row i is shown only while plunderList has an entry
                // i, and any extra rows are hidden.
                if (ObjPlunderInfo[i] == null) {
                    continue;
                }
                if (i < InstData.plunderList.Count) {
                    if (!ObjPlunderInfo[i].activeInHierarchy) ObjPlunderInfo[i].SetActive(true);
                    if (LbPlunderName[i] != null) LbPlunderName[i].text = InstData.plunderList[i].charName;
                    if (LbPlunderCount[i] != null) LbPlunderCount[i].text = InstData.plunderList[i].count.ToString();
                    if (LbPlunderTime[i] != null) {
                        TimeSpan calTime = DateTime.Now - InstData.plunderList[i].time;
                        // Elapsed time is shown in the largest unit whose count exceeds 1,
                        // truncated. For example, 90 minutes gives TotalHours 1.5 and shows "1小时",
                        // while exactly 60 minutes is not over 1 hour and shows "60分钟".
                        if (calTime.TotalDays > 1) {
                            LbPlunderTime[i].text = ((int)calTime.TotalDays) + "天";

                        } else if (calTime.TotalHours > 1) {
                            LbPlunderTime[i].text = ((int)calTime.TotalHours) + "小时";

                        } else if (calTime.TotalMinutes > 1) {
                            LbPlunderTime[i].text = ((int)calTime.TotalMinutes) + "分钟";

                        } else {
                            LbPlunderTime[i].text = ((int)calTime.TotalSeconds) + "秒";
                        }
                    }
                } else {
                    if (ObjPlunderInfo[i].activeInHierarchy) ObjPlunderInfo[i].SetActive(false);
                }
            }
        }
    }

    //弹出换阵页面
    void ChangeForm() {
        // Without a selected mine nothing is marked or handed over.
        if (InstData == null) {
            return;
        }

        // Marks every hero used in any of the player's mine formations as PREPARE; null mines and
        // names that GetHero does not resolve are skipped.
        foreach (MineData info in Mansion.Main.mineList) {
            if (info == null) {
                continue;
            }

            foreach (MineData.FormationInfo hero in info.defendFormation) {
                InstCharacter instchar = Mansion.Main.GetHero(hero.heroName);
                if (instchar != null) {
                    instchar.state = InstCharacter.STATE.PREPARE;
                }
            }
        }

        // The formation is passed through UICorpsOption.NewCorpsData, which UIMineMgr.Start takes
        // and clears so its Update can submit it for the selected mine. With no formation built,
        // NewCorpsData is left unchanged.
        if (mCorpsRank != null) {
            UICorpsOption.NewCorpsData = mCorpsRank.Corps;
        }
    }

    //掠夺者信息
    void PlunderInfo() {

    }

    void MineStart() {
        if (InstData == null) {
            return;
        }
        // Asks CharacterMsg to start mining on the selected mine, identified by its mineIndex.
        CharacterMsg.Instance().SubmitMiningStart(InstData.mineIndex);
    }

    void Recieve() {
        if (InstData == null) {
            return;
        }
        // Asks CharacterMsg for the selected mine's reward, identified by its mineIndex.
        CharacterMsg.Instance().SubmitGetMineReward(InstData.mineIndex);
    }

}
