/*
 * Drives and draws the battle scene for CorpsRaceMgr. Start requests NPC hero data when
 * BaseCharacter.CharacterList is empty, and Update does nothing until that list has entries. From
 * then on it ticks CorpsRaceMgr each frame and calls RaceStart once loading completes, then
 * InitScene, which needs the Corpses that RaceStart builds. Side 0 is drawn on the lower blocks
 * and side 1 on the upper ones. UpdateUI refreshes names, levels, point pips, sliders and turn
 * icons every frame. At RACE_OVER the win or lose object is shown, and OnDestroy unsubscribes the
 * manager from the room.
 */
using UnityEngine;
using System;



[AddComponentMenu("MM/ShareUI/CorpsRaceMgr")]
public class UICorpsRaceMgr : MonoBehaviour
{
    public static UICorpsRaceMgr Instance;
    /// <summary>
    /// One sprite per point for side 1. UpdateUI gives the first CurPoints of them the lit sprite
    /// name.
    /// </summary>
    public UISprite[] CorpsPointsUp;
    public UILabel LbNameUp;
    public UILabel LbLvUp;
    public UILabel LbCurPointUp;
    public UILabel LbMaxPointUp;
    public UISlider SldPointsUp;

    /// <summary>
    /// The same pips for side 0.
    /// </summary>
    public UISprite[] CorpsPointsDown;
    public UILabel LbNameDown;
    public UILabel LbLvDown;
    public UILabel LbCurPointDown;
    public UILabel LbMaxPointDown;
    public UISlider SldPointsDown;

    /// <summary>
    /// Divisor for both sliders and the number shown as the maximum.
    /// </summary>
    public int MaxPointNum = 10;
    public UnityEngine.GameObject WinObject;
    public UnityEngine.GameObject LoseObject;

    /// <summary>
    /// Fifteen blocks per side, addressed by a member's Index or by UICorpsBlock.GetIndex.
    /// </summary>
    public UICorpsBlock[] CorpsBlocksUp = new UICorpsBlock[15];
    public UICorpsBlock[] CorpsBlocksDown = new UICorpsBlock[15];

    /// <summary>
    /// Null until InitScene runs, so UpdateUI returns early before the sides exist.
    /// </summary>
    private CorpsRaceInfo[] mCorpses ;
    /// <summary>
    /// Makes RaceStart and InitScene run only once per scene.
    /// </summary>
    private bool hasComplete = false;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        // Removes the TurnOver handler so the shared manager is no longer called after this scene
        // is gone.
        CorpsRaceMgr.Instance().Destroy();
        Instance = null;
    }

    // Use this for initialization
    void Start()
    {
        if (BaseCharacter.CharacterList.Count == 0)
        {
            CharacterMsg.Instance().SubmitGetNpcHero();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Before hero templates arrive nothing runs, including the battle countdown.
        if (BaseCharacter.CharacterList.Count > 0)
        {
            CorpsRaceMgr.Instance().Update();
            if (!hasComplete)
            {
                // RaceStart must come first, since it builds the Corpses that InitScene places.
                if (UILoading.Instance.IsLoadingComplete())
                {
                    hasComplete = true;
                    CorpsRaceMgr.Instance().RaceStart();
                    InitScene();
                }
            }
            if (CorpsRaceMgr.Instance().mRaceState == CorpsRaceMgr.RACE_STATE.RACE_OVER)
            {
                // Checked every frame; the activeInHierarchy test stops SetActive from being
                // repeated.
                if (CorpsRaceMgr.Instance().IsWin && WinObject != null && !WinObject.activeInHierarchy)
                {
                    WinObject.SetActive(true);
                }
                else if (!CorpsRaceMgr.Instance().IsWin && LoseObject != null && !LoseObject.activeInHierarchy)
                {
                    LoseObject.SetActive(true);
                }
            }
            UpdateUI();
        }
    }

    private void InitScene()
    {
        mCorpses = CorpsRaceMgr.Instance().Corpses;
        // Heros[i] is taken at the same position as MemberInfos[i], while the block comes from the
        // member's Index, so each hero lands on its saved grid position.
        for (int i = 0; i < mCorpses[0].InitCorpsData.Corps.MemberInfos.Length; i++)
        {
            if (mCorpses[0].InitCorpsData.Corps.MemberInfos[i].Hero != null)
            {
                int index = mCorpses[0].InitCorpsData.Corps.MemberInfos[i].Index;
                mCorpses[0].Heros[i].Hero.transform.parent = CorpsBlocksDown[index].Anchor;
                mCorpses[0].Heros[i].Hero.transform.localPosition = new Vector3(0,0,0);
                mCorpses[0].Heros[i].Hero.transform.localScale = new Vector3(1, 1, 1);
                mCorpses[0].Heros[i].Hero.gameObject.SetActive(true);
                // The Animation child is lowered by 60 units and the atts child is hidden. Only
                // side 0 also resets the Animation scale to 1.
                Transform tf = mCorpses[0].Heros[i].Hero.transform.Find("Animation");
                if (tf != null)
                {
                    tf.localScale = new Vector3(1, 1, 1);
                    tf.localPosition = new Vector3(0, -60f, 0);
                }
                Transform tf2 = mCorpses[0].Heros[i].Hero.transform.Find("atts");
                if (tf2 != null)
                {
                    tf2.gameObject.SetActive(false);
                }
                CorpsBlocksDown[index].curNpc = mCorpses[0].Heros[i];
            }
        }
        for (int i = 0; i < mCorpses[1].InitCorpsData.Corps.MemberInfos.Length; i++)
        {
            if (mCorpses[1].InitCorpsData.Corps.MemberInfos[i].Hero != null)
            {
                int index = mCorpses[1].InitCorpsData.Corps.MemberInfos[i].Index;
                // Side 1 goes on the upper blocks, and its Animation scale is left as it is.
                mCorpses[1].Heros[i].Hero.transform.parent = CorpsBlocksUp[index].Anchor;
                mCorpses[1].Heros[i].Hero.transform.localPosition = new Vector3(0, 0, 0);
                mCorpses[1].Heros[i].Hero.transform.localScale = new Vector3(1, 1, 1);
                mCorpses[1].Heros[i].Hero.gameObject.SetActive(true);
                Transform tf = mCorpses[1].Heros[i].Hero.transform.Find("Animation");
                if (tf != null)
                {
                    tf.localPosition = new Vector3(0, -60f, 0);
                }

                Transform tf2 = mCorpses[1].Heros[i].Hero.transform.Find("atts");
                if (tf2 != null)
                {
                    tf2.gameObject.SetActive(false);
                }
                CorpsBlocksUp[index].curNpc = mCorpses[1].Heros[i];
            }
        }
        // Clears every highlight; the upper blocks use the two-argument form with false. This
        // assumes both arrays have the same length.
        for (int i = 0; i < CorpsBlocksUp.Length; i++)
        {
            CorpsBlocksUp[i].ShowLightIcon(false, false);
            CorpsBlocksDown[i].ShowLightIcon(false);
        }
    }

    /// <summary>
    /// Moves a hero to row r, column c of its own side's grid. Group 1 selects the upper blocks and
    /// any other group the lower ones.
    /// </summary>
    public void ChangePos(GuarderLogic npc, int r, int c)
    {
        if (npc == null)
        {
            return;
        }
        int index = UICorpsBlock.GetIndex(r, c);
        int group = npc.Group;
        UICorpsBlock[] corpsBlocks = group == 1 ? CorpsBlocksUp : CorpsBlocksDown;
        // The first block holding npc hands its HeroInfo to the target and is emptied. Whatever
        // the target held before is replaced.
        for (int i = 0; i < corpsBlocks.Length; i++)
        {
            if (corpsBlocks[i].curNpc != null && corpsBlocks[i].curNpc.Hero == npc)
            {
                //交换
                corpsBlocks[index].curNpc = corpsBlocks[i].curNpc;
                corpsBlocks[i].curNpc = null;
                corpsBlocks[i].ShowLightIcon(false, false);
                break;
            }
        }
        npc.transform.parent = corpsBlocks[index].Anchor;
        npc.transform.localPosition = new Vector3(0, 0, 0);
        npc.transform.localScale = new Vector3(1, 1, 1);
        npc.gameObject.SetActive(true);

        // Same child adjustments as in InitScene, with the scale reset only for group 0.
        Transform tf = npc.transform.Find("Animation");
        if (tf != null)
        {
            tf.localPosition = new Vector3(0, -60f, 0);
            if (group == 0)
            {
                tf.localScale = new Vector3(1, 1, 1);
            }
        }
        Transform tf2 = npc.transform.Find("atts");
        if (tf2 != null)
        {
            tf2.gameObject.SetActive(false);
        }
        // Reached with a null target only when npc was in no block and the target was empty. A new
        // HeroInfo wrapping npc then fills it.
        if (corpsBlocks[index].curNpc == null)
        {
            CorpsRaceInfo.HeroInfo heroInfo = new CorpsRaceInfo.HeroInfo();
            heroInfo.Hero = npc;
            corpsBlocks[index].curNpc = heroInfo;
        }
    }

    private void UpdateUI()
    {
        if (mCorpses == null)
        {
            return;
        }
        if (LbNameUp != null)
        {
            LbNameUp.text = mCorpses[1].InitCorpsData.Name;
        }
        if (LbLvUp != null)
        {
            LbLvUp.text = mCorpses[1].InitCorpsData.Lv.ToString();
        }
        for (int i = 0; i < CorpsPointsUp.Length; i++)
        {
            if (CorpsPointsUp[i] != null)
            {
                // Example: with CurPoints 3, pips 0 to 2 get the first sprite name and the rest
                // get the second.
                if (i < mCorpses[1].CurPoints)
                {
                    CorpsPointsUp[i].spriteName = "真气标志";
                }
                else
                {
                    CorpsPointsUp[i].spriteName = "真气标志暗";
                }
            }
        }
        if (LbNameDown != null)
        {
            LbNameDown.text = mCorpses[0].InitCorpsData.Name;
        }
        if (LbLvDown != null)
        {
            LbLvDown.text = mCorpses[0].InitCorpsData.Lv.ToString();
        }
        for (int i = 0; i < CorpsPointsDown.Length; i++)
        {
            if (CorpsPointsDown[i] != null)
            {
                if (i < mCorpses[0].CurPoints)
                {
                    CorpsPointsDown[i].spriteName = "真气标志";
                }
                else
                {
                    CorpsPointsDown[i].spriteName = "真气标志暗";
                }
            }
        }
        if (LbCurPointUp != null)
        {
            LbCurPointUp.text = mCorpses[1].CurPoints.ToString();
        }
        if (LbMaxPointUp != null)
        {
            LbMaxPointUp.text = MaxPointNum.ToString();
        }
        if (SldPointsUp != null)
        {
            // Example: 3 points with MaxPointNum 10 gives 0.3.
            SldPointsUp.sliderValue = (float)mCorpses[1].CurPoints / (float)MaxPointNum;
        }

        if (LbCurPointDown != null)
        {
            LbCurPointDown.text = mCorpses[0].CurPoints.ToString();
        }
        if (LbMaxPointDown != null)
        {
            LbMaxPointDown.text = MaxPointNum.ToString();
        }
        if (SldPointsDown != null)
        {
            SldPointsDown.sliderValue = (float)mCorpses[0].CurPoints / (float)MaxPointNum;
        }

        for (int i = 0; i < mCorpses[0].InitCorpsData.Corps.MemberInfos.Length; i++)
        {
            if (mCorpses[0].InitCorpsData.Corps.MemberInfos[i].Hero != null)
            {
                int index = mCorpses[0].InitCorpsData.Corps.MemberInfos[i].Index;

                // A block shows its action icon while IsTurn reports its hero's turn. Heros[i] is
                // matched to MemberInfos[i], as in InitScene.
                if ( mCorpses[0].Heros[i] != null 
                    && mCorpses[0].IsTurn(mCorpses[0].Heros[i].Hero) )
                {
                    CorpsBlocksDown[index].ShowActionIcon(true);
                }
                else
                {
                    CorpsBlocksDown[index].ShowActionIcon(false);
                }
            }
        }
        for (int i = 0; i < mCorpses[1].InitCorpsData.Corps.MemberInfos.Length; i++)
        {
            if (mCorpses[1].InitCorpsData.Corps.MemberInfos[i].Hero != null)
            {
                int index = mCorpses[1].InitCorpsData.Corps.MemberInfos[i].Index;

                if (mCorpses[1].Heros[i] != null 
                    && mCorpses[1].IsTurn(mCorpses[1].Heros[i].Hero))
                {
                    // The upper side uses the two-argument form with false.
                    CorpsBlocksUp[index].ShowActionIcon(true, false);
                }
                else
                {
                    CorpsBlocksUp[index].ShowActionIcon(false, false);
                }
            }
        }
    }
}
