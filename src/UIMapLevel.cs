/*
 * Drives one stage entry on the campaign map screen. Each frame it reads the player's progress
 * from Mansion.Main.pveStageInfo and sets the label, the three star sprites, the sweep buttons,
 * the locked, current or passed marker and the possible-drop slots. UIMapLevelList fills MapIndex,
 * Index, Name, MapName and IsHero before the entry is shown. The fight and sweep handlers check
 * the player's state before sending requests through FightMsg. A fight started before monster data
 * has loaded is held by a flag and sent from Update once BaseCharacter.MonsterList has entries.
 */
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("MM/ShareUI/MapLevel")]
public class UIMapLevel : MonoBehaviour
{
    public UILabel LbName;
    public UISprite SptMark1;
    public UISprite SptMark2;
    public UISprite SptMark3;
    public GameObject SptPassed;
    public GameObject SptUnpassed;
    public GameObject SptLocked;

    public GameObject BtnSweep;
    public GameObject BtnSweep10;
    public GameObject BtnSweepDisable;
    public GameObject BtnSweep10Disable;

    public GameObject NormalInfoObj;
    public GameObject HeroInfoObj;

    public GameObject ObjNoActionTip;

    public GameObject[] PickupItems = new GameObject[5];
    /// <summary>
    /// Parallel to PickupItems by slot index; Start fills these, and a slot stays null when its
    /// PickupItems entry is null.
    /// </summary>
    private UIHeroSoul[] souls = new UIHeroSoul[5];
    private UIItem[] items = new UIItem[5];

    public static int SweepHostLv
    {
        get;
        set;
    }

    public byte MapIndex
    {
        get;
        set;
    }

    public string MapName
    {
        get;
        set;
    }

    public byte Index
    {
        get;
        set;
    }

    public string Name
    {
        get;
        set;
    }

    public FightReport.FIGHT_MARK Mark
    {
        get;
        set;
    }

    public bool IsHero
    {
        get;
        set;
    }

    public string[] mayPickupItems
    {
        get;
        set;
    }

    /// <summary>
    /// Captured once from UIMap.CurLevel when that level's Index matches this entry, and never
    /// cleared afterwards; the drop slots are only refreshed while this is set.
    /// </summary>
    private LevelData mCurLevel = null;

    /// <summary>
    /// Set by StartFight when no monsters are loaded yet; Update sends the deferred start request
    /// and clears the flag.
    /// </summary>
    private bool mbWaitStart = false;

    void Start()
    {
        for (int i = 0; i < PickupItems.Length; ++i)
        {
            if (PickupItems[i] == null)
                continue;

            // Each drop slot is expected to have a "Soul" child and an "Item" child; UpdateUI
            // shows only one of the two per slot.
            souls[i] = PickupItems[i].transform.FindChild("Soul").GetComponentInChildren<UIHeroSoul>();
            items[i] = PickupItems[i].transform.FindChild("Item").GetComponentInChildren<UIItem>();
        }
    }

    void Update()
    {
        // The match is by Index alone, so the first entry whose Index equals the selected level
        // captures it.
        if (mCurLevel == null && UIMap.CurLevel != null && UIMap.CurLevel.Index == Index)
        {
            mCurLevel = UIMap.CurLevel;
        }

        // Finishes a fight that StartFight deferred, once the monster request has filled the list;
        // the request is sent with a count of 1, as in StartFight.
        if (mbWaitStart && BaseCharacter.MonsterList.Count > 0)
        {
            FightMsg.Instance().SubmitPVEStart(MapName, MapIndex, Index, 1, IsHero);
            mbWaitStart = false;
        }

        UpdateUI();
    }

    /// <summary>
    /// Remaining elite attempts, used by StartFight and by the sweep button test; the sweep test
    /// runs before this is refreshed, so it sees the previous frame's value, and 0 on the first
    /// frame.
    /// </summary>
    private int heroNum = 0;
    private void UpdateUI()
    {
        // Everything below needs the player's stage progress; without it the entry keeps its
        // current look.
        if (Mansion.Main == null || Mansion.Main.pveStageInfo == null)
            return;

        if( IsHero )
        {
            if (NormalInfoObj != null && NormalInfoObj.activeInHierarchy)
                NormalInfoObj.SetActive(false);

            if (HeroInfoObj != null && !HeroInfoObj.activeInHierarchy)
                HeroInfoObj.SetActive(true);
        }
        else
        {
            if (NormalInfoObj != null && !NormalInfoObj.activeInHierarchy)
                NormalInfoObj.SetActive(true);

            if (HeroInfoObj != null && HeroInfoObj.activeInHierarchy)
                HeroInfoObj.SetActive(false);
        }

        if (LbName != null)
        {
            if(IsHero)
                LbName.text = "精英" + (Index / 3).ToString();
            else
                LbName.text = Name;
        }

        // Stars are filled by ordering on the mark: the first is gold below NONE, the second below
        // ONE and the third below TWO; any other case shows the dark star. Sprite names are
        // compared first so they are only assigned when they change.
        Mark = Mansion.Main.pveStageInfo.GetFightMark(MapIndex, Index, IsHero);
        if (SptMark1 != null)
        {
            if (Mark < FightReport.FIGHT_MARK.NONE)
            {
                if (!SptMark1.spriteName.Equals("金星"))
                    SptMark1.spriteName = "金星";
            }
            else
            {
                if( !SptMark1.spriteName.Equals("暗星") )
                    SptMark1.spriteName = "暗星";
            }
        }

        if (SptMark2 != null)
        {
            if (Mark < FightReport.FIGHT_MARK.ONE)
            {
                if (!SptMark2.spriteName.Equals("金星"))
                    SptMark2.spriteName = "金星";
            }
            else
            {
                if (!SptMark2.spriteName.Equals("暗星"))
                    SptMark2.spriteName = "暗星";
            }
        }

        if (SptMark3 != null)
        {
            if (Mark < FightReport.FIGHT_MARK.TWO)
            {
                if (!SptMark3.spriteName.Equals("金星"))
                    SptMark3.spriteName = "金星";
            }
            else
            {
                if (!SptMark3.spriteName.Equals("暗星"))
                    SptMark3.spriteName = "暗星";
            }
        }

        // The sweep buttons use the same test that makes the third star gold, and also need at
        // least one remaining attempt; otherwise the disabled variants are shown instead.
        if (Mark < FightReport.FIGHT_MARK.TWO && heroNum > 0)
        {
            if (BtnSweep != null && !BtnSweep.activeInHierarchy)
                BtnSweep.SetActive(true);

            if (BtnSweep10 != null && !BtnSweep10.activeInHierarchy)
                BtnSweep10.SetActive(true);

            if (BtnSweepDisable != null && BtnSweepDisable.activeInHierarchy)
                BtnSweepDisable.SetActive(false);

            if (BtnSweep10Disable != null && BtnSweep10Disable.activeInHierarchy)
                BtnSweep10Disable.SetActive(false);
        }
        else
        {
            if (BtnSweep != null && BtnSweep.activeInHierarchy)
                BtnSweep.SetActive(false);

            if (BtnSweep10 != null && BtnSweep10.activeInHierarchy)
                BtnSweep10.SetActive(false);

            if (BtnSweepDisable != null && !BtnSweepDisable.activeInHierarchy)
                BtnSweepDisable.SetActive(true);

            if (BtnSweep10Disable != null && !BtnSweep10Disable.activeInHierarchy)
                BtnSweep10Disable.SetActive(true);
        }

        byte unlockMap = Mansion.Main.pveStageInfo.map;
        byte unlockLevel = Mansion.Main.pveStageInfo.level;
        int unlockIndex = Mansion.PvEStageInfo.GetUnlockIndex(unlockMap, unlockLevel);
        Dictionary<int, Mansion.PvEStageInfo.FightMarkInfo> pveMarks = Mansion.Main.pveStageInfo.fightMarks;
        // The overall elite attempt count is the default; a per-stage remaining count replaces it
        // when one is stored for this stage.
        heroNum = Mansion.Main.pveStageInfo.heroLevelNum;

        // Both positions go through GetUnlockIndex, so a map and stage pair can be compared with
        // the player's furthest unlock as one integer.
        int nowIndex = Mansion.PvEStageInfo.GetUnlockIndex(MapIndex, Index);
        if (IsHero)
        {
            // An elite stage is one step behind normal progress, so the elite version of the
            // furthest unlocked stage still counts as locked.
            unlockIndex--;

            if (Mansion.Main.pveStageInfo.heroLevelRemainNums.ContainsKey(nowIndex))
                heroNum = Mansion.Main.pveStageInfo.heroLevelRemainNums[nowIndex];
        }

        if (nowIndex > unlockIndex)
        {
            if (SptLocked != null)
                SptLocked.SetActive(true);
            if (SptPassed != null)
                SptPassed.SetActive(false);
            if (SptUnpassed != null)
                SptUnpassed.SetActive(false);
        }
        else if (nowIndex == unlockIndex && Mark == FightReport.FIGHT_MARK.NONE && !IsHero)
        {
            if (SptLocked != null)
                SptLocked.SetActive(false);
            if (SptPassed != null)
                SptPassed.SetActive(false);
            if (SptUnpassed != null)
                SptUnpassed.SetActive(true);
        }
        else
        {
            if (SptLocked != null)
                SptLocked.SetActive(false);
            if (SptPassed != null)
                SptPassed.SetActive(true);
            if (SptUnpassed != null)
                SptUnpassed.SetActive(false);
        }

        if (mCurLevel != null)
        {
            for (int i = 0; i < PickupItems.Length; ++i)
            {
                if (PickupItems[i] == null)
                    continue;

                // A slot past the end of the drop list, or with an empty name, is hidden.
                if (i >= mayPickupItems.Length || string.IsNullOrEmpty(mayPickupItems[i]))
                {
                     if( PickupItems[i].activeInHierarchy )
                        PickupItems[i].SetActive(false);
                }
                else
                {
                    if (!PickupItems[i].activeInHierarchy)
                        PickupItems[i].SetActive(true);

                    BaseItem baseItem = null;
                    // An unknown item name leaves the slot visible but does not change its soul or
                    // item widget.
                    if (!BaseItem.ItemList.TryGetValue(mayPickupItems[i], out baseItem))
                        continue;

                    // 兼容以前的代码，用是否是将魂结尾来区分将魂
                    if (mayPickupItems[i].EndsWith("将魂"))
                    {
                        if (souls[i] != null)
                        {
                            souls[i].gameObject.SetActive(true);
                            souls[i].baseItem = baseItem;
                        }

                        if (items[i] != null)
                            items[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        if (items[i] != null)
                        {
                            items[i].gameObject.SetActive(true);
                            items[i].baseItem = baseItem;
                        }

                        if (souls[i] != null)
                            souls[i].gameObject.SetActive(false);
                    }
                }
            }
        }      
    }

    public void GetLevel()
    {
        // Asks the server for this stage's details using the map name and the 1-based stage index.
        FightMsg.Instance().SubmitPVEMapLevel(MapName, Index);
    }

    private void Select()
    {
        GetLevel();

        // Records whether the chosen stage is elite for the shared map screen state, after the
        // level request has been sent.
        UIMap.IsHeroFight = IsHero;
    }

    /// <summary>
    /// Checks run in order: elite attempts left, formation, unlock, then action points. The first
    /// failure shows its message and stops. The stage is stored as the last played before the start
    /// request is sent.
    /// </summary>
    private void StartFight()
    {
        if( IsHero && heroNum <= 0 )
        {
            UIShowMsgError.Instance.ShowErrorInfo("副本次数已用完！");
            return;
        }

        // 检查下阵形是否合法
        if( !FightMsg.Instance().CheckFormation() )
             return;

        byte unlockMap = Mansion.Main.pveStageInfo.map;
        byte unlockLevel = Mansion.Main.pveStageInfo.level;
        int unlockIndex = Mansion.PvEStageInfo.GetUnlockIndex(unlockMap, unlockLevel);
        Dictionary<int, Mansion.PvEStageInfo.FightMarkInfo> pveMarks = Mansion.Main.pveStageInfo.fightMarks;
        int nowIndex = Mansion.PvEStageInfo.GetUnlockIndex(MapIndex, Index);
        if (IsHero)
            unlockIndex--;

        if (nowIndex > unlockIndex)
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9082u);
            return;
        }

        if (IsHero)
        {
            // Action point costs come from useFlags: entry 1 for elite stages and entry 0 for
            // normal ones. The no-action tip object is also shown when the player has too few
            // points.
            if (Mansion.Main.actionData.curNum < Mansion.Main.actionData.useFlags[1u])
            {
                UIShowMsgError.Instance.OnShowErrorInfo(9057u);
                if (ObjNoActionTip != null)
                    ObjNoActionTip.SetActive(true);

                return;
            }
        }
        else
        {
            if (Mansion.Main.actionData.curNum < Mansion.Main.actionData.useFlags[0u])
            {
                UIShowMsgError.Instance.OnShowErrorInfo(9057u);
                if (ObjNoActionTip != null)
                    ObjNoActionTip.SetActive(true);

                return;
            }
        }

        Mansion.Main.pveStageInfo.lastMap = MapIndex;
        Mansion.Main.pveStageInfo.lastLevel = Index;
        Mansion.Main.pveStageInfo.lastIsHero = IsHero;

        // Without loaded monsters the start waits: monsters are requested and Update sends the
        // start once they arrive.
        if (BaseCharacter.MonsterList.Count > 0)
        {
            FightMsg.Instance().SubmitPVEStart(MapName, MapIndex, Index, 1, IsHero);
        }
        else
        {
            mbWaitStart = true;
            CharacterMsg.Instance().SubmitGetNpcMonster();
        }
    }

    /// <summary>
    /// Sweeps the stage once. It does nothing without the mark that enables the sweep buttons, and
    /// it uses the same action point check as StartFight.
    /// </summary>
    private void StartSweep()
    {
        if (Mark >= FightReport.FIGHT_MARK.TWO)
            return;

        if (IsHero)
        {
            if (Mansion.Main.actionData.curNum < Mansion.Main.actionData.useFlags[1u])
            {
                UIShowMsgError.Instance.OnShowErrorInfo(9057u);
                if (ObjNoActionTip != null)
                    ObjNoActionTip.SetActive(true);

                return;
            }
        }
        else
        {
            if (Mansion.Main.actionData.curNum < Mansion.Main.actionData.useFlags[0u])
            {
                UIShowMsgError.Instance.OnShowErrorInfo(9057u);
                if (ObjNoActionTip != null)
                    ObjNoActionTip.SetActive(true);

                return;
            }
        }

        FightMsg.Instance().SubmitPVESweep(MapName, MapIndex, Index, IsHero, 1);
    }

    /// <summary>
    /// Same as StartSweep but asks for ten runs; the action point check compares against the cost
    /// of a single run.
    /// </summary>
    private void StartSweep10()
    {
        if (Mark >= FightReport.FIGHT_MARK.TWO)
            return;

        if (IsHero)
        {
            if (Mansion.Main.actionData.curNum < Mansion.Main.actionData.useFlags[1u])
            {
                UIShowMsgError.Instance.OnShowErrorInfo(9057u);
                if (ObjNoActionTip != null)
                    ObjNoActionTip.SetActive(true);

                return;
            }
        }
        else
        {
            if (Mansion.Main.actionData.curNum < Mansion.Main.actionData.useFlags[0u])
            {
                UIShowMsgError.Instance.OnShowErrorInfo(9057u);
                if (ObjNoActionTip != null)
                    ObjNoActionTip.SetActive(true);

                return;
            }
        }

        FightMsg.Instance().SubmitPVESweep(MapName, MapIndex, Index, IsHero, 10);
    }
}
