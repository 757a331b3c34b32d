/*
 * Drives the map panel, which shows the selected map and level, its star rewards and its sweep
 * drops, and switches between normal and hero modes. Static state is the link to other code:
 * UpdateLevel stores CurLevel and raises sNeedRefreshLevel, sNeedRefreshReward forces a new
 * achievement lookup, and IsHeroFight selects the mode read by every branch. Each frame, Update
 * first sends a pending PVE start once BaseCharacter.MonsterList has entries. UpdateUI then
 * toggles the mode views and refreshes the map name and icon. It finds the achievement for the
 * current map title and shows the next star target. Finally it rebuilds the pickup list of the
 * level display for the active mode and fills the level text and booty rows.
 */
using System;
using UnityEngine;

[AddComponentMenu("MM/ShareUI/Map")]
public class UIMap : MonoBehaviour
{
    /// <summary>
    /// Level display fed in normal mode; the hero-mode display below gets the same fields when
    /// IsHeroFight is true.
    /// </summary>
    public UIMapLevel CurShowLevel = null;
    public UIMapLevel CurShowLevelHero = null;

    /// <summary>
    /// 关卡关联的战斗中可能掉落的物品的图片  UI的conf.asset
    /// </summary>
    public UIAtlas[] AlsMapIcon;
    public UISprite SptIcon;
    public UILabel LbName;
    public UILabel LbDescription;
    public UILabel LbLv;

    public GameObject BootyRoot1;
    public UILabel LbBootyFloor1;
    public UILabel LbBootyName1;
    public UILabel LbBootyCount1;

    public GameObject BootyRoot2;
    public UILabel LbBootyFloor2;
    public UILabel LbBootyName2;
    public UILabel LbBootyCount2;

    public GameObject BootyRoot3;
    public UILabel LbBootyFloor3;
    public UILabel LbBootyName3;
    public UILabel LbBootyCount3;

    public GameObject NormalLevelList;
    public GameObject HeroLevelList;
    public GameObject ObjNormalShow;
    public GameObject ObjHeroShow;

    public UILabel LbHeroSweepNum;

    public UILabel LbCurMapStarNum;
    public UILabel LbStarNum;
    public UILabel LbRewardInfo;

    public GameObject BtnGetRewardEnable;
    public GameObject BtnGetRewardDisable;
    public GameObject RewardInfo;
    public GameObject FxCanGetReward;

    /// <summary>
    /// Static flag that any code can raise to force the achievement lookup in UpdateUI; it is
    /// cleared there once an achievement for the current map is present.
    /// </summary>
    public static bool sNeedRefreshReward = false;
    /// <summary>
    /// While set, Update waits for BaseCharacter.MonsterList to have entries, then sends one PVE
    /// start with StageState.SweepNone and clears the flag so it is not sent again.
    /// </summary>
    bool mbWaitStart = false;

    /// <summary>
    /// 选择的关卡
    /// </summary>
    public static LevelData CurLevel { get; set; }
    /// <summary>
    /// 当前是否是英雄关卡
    /// </summary>
    public static bool IsHeroFight { get; set; }
    /// <summary>
    /// Achievement record for the current map; a null mapAchievement is treated as not yet found
    /// and triggers a lookup each frame.
    /// </summary>
    Mansion.PvEStageInfo.MapAchievementInfo InstMapAchievement { get; set; }

    /// <summary>
    /// IsHeroFight value at the last successful achievement lookup; a mismatch after a mode switch
    /// forces a recount.
    /// </summary>
    bool curHero = false;
    /// <summary>
    /// Extra stars from RefreshTotalStars(TitleIndex, true), added to the record's curStartCount
    /// wherever stars are shown or compared.
    /// </summary>
    int curHeroStarCount = 0;

    // Use this for initialization
    void Start()
    {
        // IsHeroFight is static, so this puts every reader back into normal mode when the panel
        // starts.
        IsHeroFight = false;
        curHero = IsHeroFight;
    }

    // Update is called once per frame
    void Update()
    {
        if (mbWaitStart)
        {
            if (BaseCharacter.MonsterList.Count > 0)
            {
                FightMsg.Instance().SubmitPVEStart(UIMapListTitle.CurMap.TitleName,
                    UIMapListTitle.CurMap.TitleIndex, CurLevel.Index, (byte)StageState.SweepNone, IsHeroFight);
                mbWaitStart = false;
            }
        }
        UpdateUI();
    }

    public static bool sNeedRefreshLevel;
    /// <summary>
    /// Raising sNeedRefreshLevel makes UpdateUI rebuild the level display even when the new level
    /// has the same name and map as the one shown.
    /// </summary>
    public static void UpdateLevel(LevelData level)
    {
        CurLevel = level;
        sNeedRefreshLevel = true;
    }

    void RefreshIcon(string mapName)
    {
        // Searches only when the current atlas lacks a sprite with this name. The first other
        // atlas in AlsMapIcon that has it becomes the atlas, and if none has it the atlas is left
        // unchanged.
        if ((SptIcon != null) && (AlsMapIcon != null) && (SptIcon.atlas.GetSprite(mapName) == null))
        {
            foreach (UIAtlas atlas in AlsMapIcon)
            {
                if (atlas == SptIcon.atlas)
                    continue;

                if (atlas.GetSprite(mapName) != null)
                {
                    SptIcon.atlas = atlas;
                    break;
                }
            }
        }
    }

    void UpdateUI()
    {
        if (IsHeroFight)
        {
            if (ObjNormalShow != null && ObjNormalShow.activeInHierarchy)
            {
                ObjNormalShow.SetActive(false);
            }
            if (ObjHeroShow != null && !ObjHeroShow.activeInHierarchy)
            {
                ObjHeroShow.SetActive(true);
            }

            if (LbHeroSweepNum != null && CurLevel != null)
            {
                // Remaining hero runs default to heroLevelNum and are replaced by the per-stage
                // entry for this map and level when one exists: heroLevelNum 3 with a stored entry
                // of 1 shows 1.
                int remainNum = Mansion.Main.pveStageInfo.heroLevelNum;
                int heroIndex = Mansion.PvEStageInfo.GetUnlockIndex((byte)UIMapListTitle.CurMap.TitleIndex, CurLevel.Index);
                if (Mansion.Main.pveStageInfo.heroLevelRemainNums.ContainsKey(heroIndex))
                {
                    remainNum = Mansion.Main.pveStageInfo.heroLevelRemainNums[heroIndex];
                }
                LbHeroSweepNum.text = remainNum.ToString();
            }
        }
        else
        {
            if (ObjNormalShow != null && !ObjNormalShow.activeInHierarchy)
            {
                ObjNormalShow.SetActive(true);
            }
            if (ObjHeroShow != null && ObjHeroShow.activeInHierarchy)
            {
                ObjHeroShow.SetActive(false);
            }
        }

        if (UIMapListTitle.CurMap != null)
        {
            if (LbName != null)
            {
                LbName.text = UIMapListTitle.CurMap.TitleName;
            }

            // RefreshIcon runs before spriteName is set so the name is looked up in an atlas that
            // holds it; both happen only when the shown name differs from the map title.
            if (SptIcon != null && !SptIcon.spriteName.Equals(UIMapListTitle.CurMap.TitleName))
            {
                RefreshIcon(UIMapListTitle.CurMap.TitleName);
                SptIcon.spriteName = UIMapListTitle.CurMap.TitleName;
            }
        }

        // The lookup reruns when flagged, when nothing was found yet, when the mode changed since
        // the last lookup, or when the stored record belongs to another map.
        if (sNeedRefreshReward || InstMapAchievement.mapAchievement == null || curHero != IsHeroFight
            || !InstMapAchievement.mapAchievement.name.Equals(UIMapListTitle.CurMap.TitleName))
        {
            curHeroStarCount = Mansion.Main.pveStageInfo.RefreshTotalStars(UIMapListTitle.CurMap.TitleIndex, true);
            // The first record whose name matches the map title wins. curHero is updated only on a
            // match, so with no match the lookup repeats every frame.
            foreach (var ach in Mansion.Main.pveStageInfo.MapAchievementList)
            {
                if (ach.mapAchievement.name.Equals(UIMapListTitle.CurMap.TitleName))
                {
                    InstMapAchievement = ach;
                    curHero = IsHeroFight;
                    break;
                }
            }
        }

        if (InstMapAchievement.mapAchievement != null)
        {
            sNeedRefreshReward = false;

            if (LbCurMapStarNum != null)
            {
                // The shown total adds both counts: curStartCount 12 and curHeroStarCount 5
                // display 17.
                LbCurMapStarNum.text = (InstMapAchievement.curStartCount + curHeroStarCount).ToString();
            }

            // A curRewardIndex at or past the length of aimRewards means every reward has been
            // claimed, so the info and the glow effect are hidden; the two buttons are left as
            // they were.
            if (InstMapAchievement.curRewardIndex >= InstMapAchievement.mapAchievement.aimRewards.Length)
            {
                //全部领取
                if (RewardInfo != null && RewardInfo.activeInHierarchy)
                {
                    RewardInfo.SetActive(false);
                }
                if (FxCanGetReward != null && FxCanGetReward.activeInHierarchy)
                {
                    FxCanGetReward.SetActive(false);
                }
            }
            else
            {
                if (LbStarNum != null)
                {
                    // aimStars, aimRewards and aimRewardsHero are read with the same index, so
                    // each must be at least as long as aimRewards.
                    LbStarNum.text = InstMapAchievement.mapAchievement.aimStars[InstMapAchievement.curRewardIndex].ToString();
                }

                if (LbRewardInfo != null)
                {
                    if (!IsHeroFight)
                        LbRewardInfo.text = InstMapAchievement.mapAchievement.aimRewards[InstMapAchievement.curRewardIndex];
                    else
                        LbRewardInfo.text = InstMapAchievement.mapAchievement.aimRewardsHero[InstMapAchievement.curRewardIndex];
                }

                // The reward is claimable once the combined stars reach the target: with a target
                // of 15 and 12 + 5 stars the total is not less, so the enabled button and the
                // effect are shown.
                if (InstMapAchievement.curStartCount + curHeroStarCount < InstMapAchievement.mapAchievement.aimStars[InstMapAchievement.curRewardIndex])
                {
                    //不能领取
                    if (BtnGetRewardEnable != null && BtnGetRewardEnable.activeInHierarchy)
                    {
                        BtnGetRewardEnable.SetActive(false);
                    }
                    if (BtnGetRewardDisable != null && !BtnGetRewardDisable.activeInHierarchy)
                    {
                        BtnGetRewardDisable.SetActive(true);
                    }
                    if (FxCanGetReward != null && FxCanGetReward.activeInHierarchy)
                    {
                        FxCanGetReward.SetActive(false);
                    }
                }
                else
                {
                    //可以领取
                    if (BtnGetRewardEnable != null && !BtnGetRewardEnable.activeInHierarchy)
                    {
                        BtnGetRewardEnable.SetActive(true);
                    }
                    if (BtnGetRewardDisable != null && BtnGetRewardDisable.activeInHierarchy)
                    {
                        BtnGetRewardDisable.SetActive(false);
                    }
                    if (FxCanGetReward != null && !FxCanGetReward.activeInHierarchy)
                    {
                        FxCanGetReward.SetActive(true);
                    }
                }
            }

        }

        // Rebuilds the normal-mode display when flagged, or when it shows a different level name
        // or map index. IsHero is set false here, so SweepDropInfo is parsed.
        if (!IsHeroFight && CurShowLevel != null && CurLevel != null)
        {
            if (sNeedRefreshLevel || (!CurLevel.Name.Equals(CurShowLevel.Name)) || (CurShowLevel.MapIndex != (byte)UIMapListTitle.CurMap.TitleIndex))
            {
                sNeedRefreshLevel = false;
                CurShowLevel.MapName = UIMapListTitle.CurMap.TitleName;
                CurShowLevel.MapIndex = (byte)UIMapListTitle.CurMap.TitleIndex;
                CurShowLevel.Name = CurLevel.Name;
                CurShowLevel.Index = CurLevel.Index;
                CurShowLevel.IsHero = IsHeroFight;

                if (CurShowLevel.mayPickupItems == null)
                {
                    // The slots are allocated once and reused; the parse below writes at most as
                    // many fields as the array holds.
                    CurShowLevel.mayPickupItems = new string[5];
                }

                string sweepDropInfo = CurShowLevel.IsHero ? CurLevel.HeroSweepDropInfo : CurLevel.SweepDropInfo;

                int loopCount = 0;
                ////$2,10,0X0.1$0,80,0X0.2%3,3,0X0.3//艾罗番,10,0,10%渔夫遗失的短匕,3,0,10%玩忽职守的酒杯,3,0,10##$3,10,0X0.3%4,3,0X0.3%5,3,0X0.3
                string[] arrSweepItem = sweepDropInfo.Split('$');

                // Entries are split on '$', and each must contain 'X', so the empty piece before a
                // leading '$' is skipped. The text before the first 'X' is kept; if it contains
                // '%', only the piece after the first '%' is used. Its comma fields then fill the
                // slots in order. For "$7,1,0X0.5$4%9,2X0.3" the slots become 7, 1, 0, 9, 2.
                for (int i = 0; i < arrSweepItem.Length; i++)
                {
                    String[] arr1 = arrSweepItem[i].Split('X');
                    if (arr1.Length < 2)
                        continue;
                    String item = arr1[0];
                    if (arr1[0].Contains("%"))
                    {
                        string[] arr2 = item.Split('%');
                        item = arr2[1];
                    }
                    string[] arr3 = item.Split(',');
                    for (int j = 0; j < arr3.Length && loopCount < CurShowLevel.mayPickupItems.Length; j++)
                    {
                        CurShowLevel.mayPickupItems[loopCount] = arr3[j];
                        ++loopCount;
                    }
                }

                // Slots past the last parsed field are set to empty, so a shorter list leaves no
                // entries from the previous level.
                for (int i = loopCount; i < CurShowLevel.mayPickupItems.Length; i++)
                {
                    CurShowLevel.mayPickupItems[i] = string.Empty;
                }
            }
        }

        if (IsHeroFight && CurShowLevelHero != null && CurLevel != null)
        {
            // Same rebuild for the hero-mode display; IsHero is true here, so HeroSweepDropInfo is
            // parsed. Only one of the two branches runs per frame, and either one clears
            // sNeedRefreshLevel.
            if (sNeedRefreshLevel || (!CurLevel.Name.Equals(CurShowLevelHero.Name)) || (CurShowLevelHero.MapIndex != (byte)UIMapListTitle.CurMap.TitleIndex))
            {
                sNeedRefreshLevel = false;
                CurShowLevelHero.MapName = UIMapListTitle.CurMap.TitleName;
                CurShowLevelHero.MapIndex = (byte)UIMapListTitle.CurMap.TitleIndex;
                CurShowLevelHero.Name = CurLevel.Name;
                CurShowLevelHero.Index = CurLevel.Index;
                CurShowLevelHero.IsHero = IsHeroFight;

                if (CurShowLevelHero.mayPickupItems == null)
                {
                    CurShowLevelHero.mayPickupItems = new string[5];
                }

                string sweepDropInfo = CurShowLevelHero.IsHero ? CurLevel.HeroSweepDropInfo : CurLevel.SweepDropInfo;

                int loopCount = 0;
                ////$2,10,0X0.1$0,80,0X0.2%3,3,0X0.3//艾罗番,10,0,10%渔夫遗失的短匕,3,0,10%玩忽职守的酒杯,3,0,10##$3,10,0X0.3%4,3,0X0.3%5,3,0X0.3
                string[] arrSweepItem = sweepDropInfo.Split('$');

                for (int i = 0; i < arrSweepItem.Length; i++)
                {
                    String[] arr1 = arrSweepItem[i].Split('X');
                    if (arr1.Length < 2)
                        continue;
                    String item = arr1[0];
                    if (arr1[0].Contains("%"))
                    {
                        string[] arr2 = item.Split('%');
                        item = arr2[1];
                    }
                    string[] arr3 = item.Split(',');
                    for (int j = 0; j < arr3.Length && loopCount < CurShowLevelHero.mayPickupItems.Length; j++)
                    {
                        CurShowLevelHero.mayPickupItems[loopCount] = arr3[j];
                        ++loopCount;
                    }
                }

                for (int i = loopCount; i < CurShowLevelHero.mayPickupItems.Length; i++)
                {
                    CurShowLevelHero.mayPickupItems[i] = string.Empty;
                }
            }
        }

        //显示CurLevel的信息
        if (CurLevel == null)
            return;

        if (LbDescription != null)
        {
            LbDescription.text = CurLevel.Description;
        }
        if (LbLv != null)
        {
            // Shows a four-level range starting at the level's Lv: Lv 20 gives "(Lv 20-23)".
            LbLv.text = "(Lv " + CurLevel.Lv.ToString() + "-" + (CurLevel.Lv + 3).ToString() + ")";
        }

        // Booty row k is shown only while SweepBooty has more than k entries, so at most three
        // entries appear; a null list hides all three rows.
        if (CurLevel.SweepBooty != null)
        {
            if (CurLevel.SweepBooty.Count > 0)
            {
                if (BootyRoot1 != null && !BootyRoot1.activeInHierarchy)
                    BootyRoot1.SetActive(true);
                if (LbBootyName1 != null)
                {
                    LbBootyName1.text = CurLevel.SweepBooty[0].name;
                }
                if (LbBootyCount1 != null)
                {
                    LbBootyCount1.text = CurLevel.SweepBooty[0].count.ToString();
                }
            }
            else
            {
                if (BootyRoot1 != null && BootyRoot1.activeInHierarchy)
                    BootyRoot1.SetActive(false);
            }

            if (CurLevel.SweepBooty.Count > 1)
            {
                if (BootyRoot2 != null && !BootyRoot2.activeInHierarchy)
                    BootyRoot2.SetActive(true);
                if (LbBootyName2 != null)
                {
                    LbBootyName2.text = CurLevel.SweepBooty[1].name;
                }
                if (LbBootyCount2 != null)
                {
                    LbBootyCount2.text = CurLevel.SweepBooty[1].count.ToString();
                }
            }
            else
            {
                if (BootyRoot2 != null && BootyRoot2.activeInHierarchy)
                    BootyRoot2.SetActive(false);
            }

            if (CurLevel.SweepBooty.Count > 2)
            {
                if (BootyRoot3 != null && !BootyRoot3.activeInHierarchy)
                    BootyRoot3.SetActive(true);
                if (LbBootyName3 != null)
                {
                    LbBootyName3.text = CurLevel.SweepBooty[2].name;
                }
                if (LbBootyCount3 != null)
                {
                    LbBootyCount3.text = CurLevel.SweepBooty[2].count.ToString();
                }
            }
            else
            {
                if (BootyRoot3 != null && BootyRoot3.activeInHierarchy)
                    BootyRoot3.SetActive(false);
            }
        }
        else
        {
            if (BootyRoot1 != null && BootyRoot1.activeInHierarchy)
                BootyRoot1.SetActive(false);
            if (BootyRoot2 != null && BootyRoot2.activeInHierarchy)
                BootyRoot2.SetActive(false);
            if (BootyRoot3 != null && BootyRoot3.activeInHierarchy)
                BootyRoot3.SetActive(false);
        }
    }

    /// <summary>
    /// Only the static flag changes here; the next UpdateUI swaps the views and, because curHero no
    /// longer matches, redoes the achievement lookup.
    /// </summary>
    void ShowNormalMap()
    {
        IsHeroFight = false;
    }

    void ShowHeroMap()
    {
        IsHeroFight = true;
    }

    void StartFight()
    {
        startFight(false);
    }

    void StartFightEx()
    {
        startFight(true);
    }

    void startFight(bool bHero)
    {
    }

    /// <summary>
    /// Requests the star reward for the current map by title name and index, passing the current
    /// mode flag.
    /// </summary>
    void GetStarReward()
    {
        FightMsg.Instance().SubmitPVEGetMapReward(UIMapListTitle.CurMap.TitleName, 
            UIMapListTitle.CurMap.TitleIndex, IsHeroFight);
    }
}
