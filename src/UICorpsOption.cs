/*
 * Edits a squad formation on a 15-block grid of three rows of five, holding at most five heroes. A
 * formation arrives through the static NewCorpsData. Update clones it, clears the grid, places
 * each member on the block given by its Index, and marks that hero PREPARE in Mansion.Main. Adding
 * and removing keep four things in step: mCorpsData, the block's UIHero, mCurCorpsCount and the
 * hero's state. On destroy every hero is set FREE and the edited copy is handed back through
 * NewCorpsData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



[AddComponentMenu("MM/ShareUI/CorpsOption")]
public class UICorpsOption : MonoBehaviour
{
    public static UICorpsOption Instance;

    public UIItem RaceForm;
    public UILabel LbInitPoint;
    public UICharacter CurHero;
    public UnityEngine.GameObject CurHeroObject;

	public UnityEngine.GameObject RaceFormList;

    /// <summary>
    /// Block i sits in row i / 5 and column i % 5. Start writes i into each block's Index.
    /// </summary>
    public UICorpsBlock[] CorpsBlocks = new UICorpsBlock[15];

    private CorpsData mCorpsData = null;

    /// <summary>
    /// Number of placed heroes, which AddBlockHero keeps at 5 or fewer.
    /// </summary>
    private int mCurCorpsCount = 0;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        // Frees every hero, including the ones placed here, before the edited data is passed on.
        foreach (KeyValuePair<string, InstCharacter> tmpData in Mansion.Main.HeroNpces)
        {
            if (tmpData.Value != null)
            {
                tmpData.Value.state = InstCharacter.STATE.FREE;
            }
        }
        Instance = null;
        // A later instance of this panel picks this copy up in its Update. It is null if the panel
        // never received data or Cancel ran.
        NewCorpsData = mCorpsData;
    }

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < CorpsBlocks.Length; i++)
        {
            if (CorpsBlocks[i] != null)
            {
                CorpsBlocks[i].Index = (byte)i;
            }
        }
        if (CurHeroObject != null)
            CurHeroObject.SetActive(false);
    }
    public static CorpsData NewCorpsData = null;
    // Update is called once per frame
    void Update()
    {
        if (NewCorpsData != null)
        {
            // Clearing first frees the heroes of the previous formation. On the first arrival
            // mCorpsData is still null, so RemoveBlockHero returns at once and only the counter is
            // reset.
            ClearHero();
            // Edits go to a clone, and the edited copy is handed on only in OnDestroy.
            mCorpsData = NewCorpsData.Clone();
            NewCorpsData = null;
            //初始化存档
            for (int i = 0; i < mCorpsData.MemberInfos.Length; i++)
            {
                if (mCorpsData.MemberInfos[i].Hero != null)
                {
                    CorpsBlocks[mCorpsData.MemberInfos[i].Index].UIHero.InstChar = mCorpsData.MemberInfos[i].Hero;
                    mCurCorpsCount += 1;
                    Mansion.Main.GetHero(mCorpsData.MemberInfos[i].Hero.name).state = InstCharacter.STATE.PREPARE;
                }
            }
            RefreshState();
        }
        UpdateUI();
    }

    private void UpdateUI()
    {
        if (mCorpsData == null)
        {
            return;
        }
        if (LbInitPoint != null)
        {
            LbInitPoint.text = mCorpsData.Points.ToString();
        }
		if (RaceForm != null)
		{
			// The form name follows Mansion.Main.corpsData every frame. The item is looked up
			// again only when the shown name differs, and picking a new one also hides
			// RaceFormList.
			if (!mCorpsData.RaceFormName.Equals(Mansion.Main.corpsData.RaceFormName))
			{
				mCorpsData.RaceFormName = Mansion.Main.corpsData.RaceFormName;
			}
			if (RaceForm.baseItem == null || !RaceForm.baseItem.name.Equals(mCorpsData.RaceFormName))
			{
				RaceForm.baseItem = BaseItem.RaceFormItemList[mCorpsData.RaceFormName];
				if(RaceFormList != null)
				{
					RaceFormList.SetActive(false);
				}
			}
		}
    }
    public void SelectHero(UICharacter uiHero)
    {
        // A hero already in the squad cannot be selected again.
        if (uiHero.InstChar.state == InstCharacter.STATE.PREPARE) //已经上阵
        {
            return;
        }
        // The selected-hero panel is shown on the first selection.
        if (CurHero.InstChar == null)  //目前界面没有选中的英雄
        {
            if (CurHeroObject != null)
                CurHeroObject.SetActive(true);
        }
        CurHero.InstChar = uiHero.InstChar;
        RefreshState();
    }

    public void AddBlockHero(byte index)
    {
        if (mCorpsData == null)
        {
            return;
        }
        if (CurHero == null || CurHero.InstChar == null)
        {
            return;
        }
        // Five heroes is the limit, however many blocks are free.
        if (mCurCorpsCount >= 5)
        {
            return;
        }
        // byte.MaxValue means the hero is not in the squad; a hero already placed is not added a second
        // time.
        if (mCorpsData.GetMemberIndex(CurHero.InstChar) != byte.MaxValue)
        {
            return;
        }
        //增加阵容成员
        if (mCorpsData.AddMember(index, CurHero.InstChar))
        {
            mCurCorpsCount += 1;
            CorpsBlocks[index].UIHero.InstChar = CurHero.InstChar;
            Mansion.Main.GetHero(CurHero.InstChar.name).state = InstCharacter.STATE.PREPARE;
        }
        RefreshState();
    }

    public void RemoveBlockHero(byte index)
    {
        if (mCorpsData == null)
        {
            return;
        }
        // Only occupied blocks are cleared, so calling this on an empty block leaves the count
        // unchanged.
        if (CorpsBlocks[index] == null || CorpsBlocks[index].UIHero.InstChar == null)
        {
            return;
        }
        Mansion.Main.GetHero(CorpsBlocks[index].UIHero.InstChar.name).state = InstCharacter.STATE.FREE;
        mCorpsData.RemoveMember(CorpsBlocks[index].UIHero.InstChar);
        CorpsBlocks[index].UIHero.InstChar = null;
        mCurCorpsCount -= 1;
		RefreshState();
    }

    private void ClearHero()
    {
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                // Visits all 15 blocks; for example, i = 4 and j = 2 give block 14.
                int index = j * 5 + i;
                RemoveBlockHero((byte)index);
            }
        }
        mCurCorpsCount = 0;
        RefreshState();
    }

    void Confirm()
    {
        if (mCorpsData == null)
        {
            return;
        }

        // A squad with a nonzero Rank needs at least one hero. An empty one gets an error message.
        if (mCorpsData.Rank != 0)
        {
            bool corpsIsNotNull = false;
            for (int i = 0; i < mCorpsData.MemberInfos.Length; i++)
            {
                if (mCorpsData.MemberInfos[i].Hero != null)
                {
                    corpsIsNotNull = true;
                    break;
                }
            }
            if (corpsIsNotNull == false)
            {

                UIShowMsgError.Instance.ShowErrorInfo("最少要布阵1人!");
                return;
            }
        }
    }
    void Cancel()
    {
        // Frees each placed hero and empties its block. Dropping mCorpsData afterwards makes
        // UpdateUI and RefreshState return early.
        for (int i = 0; i < CorpsBlocks.Length; i++)
        {
            if ((CorpsBlocks[i] != null) && (CorpsBlocks[i].UIHero.InstChar != null))
            {
                Mansion.Main.GetHero(CorpsBlocks[i].UIHero.InstChar.name).state = InstCharacter.STATE.FREE;
                CorpsBlocks[i].UIHero.InstChar = null;
            }
        }
        mCorpsData = null;
    }

    void RefreshState()
    {
        if (mCorpsData == null)
        {
            return;
        }
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                int index = j * 5 + i;
                if (CorpsBlocks[index] != null)
                {
                    // Occupied blocks, and every block once five heroes are placed, show the
                    // cancel control and no highlight. Otherwise an empty block is lit only while
                    // a selected hero is not yet in the squad. For example, with three heroes
                    // placed and a new hero selected, the twelve empty blocks light up.
                    if (CorpsBlocks[index].UIHero.InstChar != null || mCurCorpsCount >= 5)
                    {
                        CorpsBlocks[index].IsShowCancel = true;
                        CorpsBlocks[index].ShowLightIcon(false);
                    }
                    else
                    {
                        CorpsBlocks[index].IsShowCancel = false;
                        bool lightShow = CurHero.InstChar != null && mCorpsData.GetMemberIndex(CurHero.InstChar) == byte.MaxValue;
                        CorpsBlocks[index].ShowLightIcon(lightShow);
                    }
                }
            }
        }
    }

    //该列是否有已经选好的英雄，如果有，返回该英雄，否则返回null
    private InstCharacter CheckHero(int index)
    {
        // Only the column is used: for index 7, col is 2, and blocks 2, 7 and 12 are checked from
        // the top row down.
        int row = index / 5;
        int col = index % 5;
        for (int i = 0; i < 3; i++)
        {
            int ii = i * 5 + col;
            if (CorpsBlocks[ii] != null && CorpsBlocks[ii].UIHero.InstChar != null)
            {
                return CorpsBlocks[ii].UIHero.InstChar;
            }
        }
        return null;
    }

    void OnSelectGrid()
    {
        // Selects whatever hero the current grid cell shows.
        SelectHero(UICorpsGrid.CurGrid.UIHero);
    }
}
