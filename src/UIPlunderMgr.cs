/*
 * Runs the plunder screen of the mine feature. On start it either submits a pending plunder attack
 * with the formation chosen in the formation scene, or asks the server for mines; each frame it
 * mirrors the static plunder target fields into labels. The target data and the mine list are
 * static, so they outlive the screen and are reused when it opens again. UIMineMgr's static mine
 * list and plunder flag are kept in step with this screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIPlunderMgr : MonoBehaviour
{
    public static UIPlunderMgr Instance;

    public GameObject			ObjMine;
    public UILabel				LbPlunderName;
    public UILabel				LbPlunderLv;
    public UILabel				LbPlunderTime;
    public GameObject			BtnSearch;
    public GameObject			BtnResearch;
    public CorpsData            sCurPlunderCorps;

    // 掠夺
    public static string sPlunderName = string.Empty;
    public static byte sPlunderLv = 0;
    /// <summary>
    /// Start time of the current plunder target; UpdateUI treats the target as live for ten minutes
    /// after this.
    /// </summary>
    public static DateTime sPlunderDate;
    public static string sPlunderHeros = string.Empty;
    public static string sPlunderMines = string.Empty;

    public static List<MineData> MineList = null;

    void Awake()
    {
        UIMineMgr.sIsPlunderMode = true;
        Instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        // Plunder sets NewCorpsData before loading the formation scene, and it is cleared below,
        // so one chosen formation submits one attack.
        if (UICorpsOption.NewCorpsData != null)
        {
            sCurPlunderCorps = UICorpsOption.NewCorpsData;

            MineData tData = new MineData();
            foreach (CorpsData.MemberInfo info in UICorpsOption.NewCorpsData.MemberInfos)
            {
                if (info.Hero == null)
                {
                    continue;
                }

                MineData.FormationInfo hero;
                hero = new MineData.FormationInfo();
                hero.heroName = info.Hero.bsc.name;
                hero.heroLv = info.Hero.Lv;
                hero.posIndex = info.Index;
                tData.defendFormation.Add(hero);
            }
            // If every member slot was empty, no request is sent and an error message is shown
            // instead.
            if (tData.defendFormation.Count == 0)
            {
                UIShowMsgError.Instance.ShowErrorInfo("请先布阵!");
            }
            else
            {
                FightMsg.Instance().SubmitPlunderMineStart(UIMineMgr.mCurMineData.mineIndex, tData.GetDefendFormation());
            }

            UICorpsOption.NewCorpsData = null;
        }

        // A null list means no mines have been stored yet, so a request is sent; otherwise the
        // cached list is shown again.
        if (MineList == null)
        {
            Search();
        }
        else
        {
            // 刷新界面
            ShowMine(MineList);
        }
    }

    void OnDestroy()
    {
        UIMineMgr.sCurMineList = null;
        Instance = null;
    }

	// Update is called once per frame
	void Update ()
    {
        // This is a reference comparison, so if UIMineMgr.sCurMineList is replaced or cleared, the
        // next frame restores it to MineList.
        if (UIMineMgr.sCurMineList != MineList)
        {
            ShowMine(MineList);
        }

        UpdateUI();
	}

    // 更新UI
    void UpdateUI()
    {
        // Example: a target found at 12:00 stays shown until 12:10; at 12:06:40 the time label
        // reads 4, because the remaining 3.33 minutes are rounded up.
        DateTime cutDate = sPlunderDate.AddMinutes(10);
        if (DateTime.Now < cutDate)
        {
            if (LbPlunderName != null)
            {
                LbPlunderName.text = sPlunderName;
            }
            if (LbPlunderLv != null)
            {
                LbPlunderLv.text = sPlunderLv.ToString();
            }
            if (LbPlunderTime != null)
            {
                LbPlunderTime.text = ((int)Math.Ceiling((cutDate - DateTime.Now).TotalMinutes)).ToString();
            }
            if (ObjMine != null && !ObjMine.activeInHierarchy)
            {
                ObjMine.SetActive(true);
            }
            if (BtnSearch != null && BtnSearch.activeInHierarchy)
            {
                BtnSearch.SetActive(false);
            }
            if (BtnResearch != null && !BtnResearch.activeInHierarchy)
            {
                BtnResearch.SetActive(true);
            }
        }
        else
        {
            if (ObjMine != null && ObjMine.activeInHierarchy)
            {
                ObjMine.SetActive(false);
            }
            if (BtnSearch != null && !BtnSearch.activeInHierarchy)
            {
                BtnSearch.SetActive(true);
            }
            if (BtnResearch != null && BtnResearch.activeInHierarchy)
            {
                BtnResearch.SetActive(false);
            }
        }
    }

    public void ShowMine(List<MineData> mineList)
    {
        // Both static lists are written so that the reference check in Update sees them equal and
        // does not call this again.
        MineList = mineList;
        UIMineMgr.sCurMineList = mineList;
        UIMineMgr.sIsPlunderMode = true;
        if (ObjMine != null && !ObjMine.activeInHierarchy)
        {
            ObjMine.SetActive(true);
        }
    }

    // 查找矿
    void Search()
    {
        FightMsg.Instance().SubmitPlunderGetMine(MineList == null);
    }

    void HideMine()
    {
        if (ObjMine != null && ObjMine.activeInHierarchy)
        {
            ObjMine.SetActive(false);
        }
    }

    // 掠夺
    void Plunder()
    {
        // Plundering is refused once the bought count for this VIP entry has reached its extra
        // allowance, and error 9074 is shown.
        if (Mansion.Main.CurVipInfo.instInfos[(uint)VipContext.INFO_TYPE.掠夺次数]
            .buyNum >= Mansion.Main.CurVipInfo.vipContext.vipDatas[(uint)VipContext.INFO_TYPE.掠夺次数].extraNum)
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9074);
            return;
        }

        // A mine with no defenders is attacked at once with an empty formation. Otherwise the
        // player picks heroes in the "Buzhen" scene, and Start submits the attack on return.
        if (UIMineMgr.mCurMineData.defendFormation.Count == 0)
        {
            FightMsg.Instance().SubmitPlunderMineStart(UIMineMgr.mCurMineData.mineIndex, string.Empty);
        }
        else
        {
            string[] heros = sPlunderHeros.Split(',');
            foreach (string hero in heros)
            {
                if (string.IsNullOrEmpty(hero))
                {
                    continue;
                }

                InstCharacter character = Mansion.Main.GetHero(hero);
                if (character != null)
                {
                    character.state = InstCharacter.STATE.PREPARE;
                }
            }

            UICorpsOption.NewCorpsData = new CorpsData();
            UILoading.Instance.LoadScene("Buzhen");
        }
    }
}
