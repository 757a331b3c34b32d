/*
 * Runs one floor of a grid battle. It builds floor blocks, cover walls and the objects behind them
 * from the stage's level data, tracks which spots are free, reveals contents as walls are broken,
 * and decides when the floor is cleared or lost. One instance is reached through the static
 * Instance, which Awake sets. Start reads the floor style and calls Init; Reset and DelayInit call
 * Init again after Clear. Update drives the rest each frame: it opens the exit, runs deferred work
 * one step at a time and checks loss rules. In auto mode no grid is built: characters are created
 * by code, and turns end when a list of timed actions empties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Most of this component's state is rebuilt by Init and torn down by Clear. Other scripts reach it
/// through Instance.
/// </summary>
public class Room : MonoBehaviour
{
    /// <summary>
    /// Percent bonus that GainGold adds to gold pickups. Start resets it to 0, so a value set in
    /// the inspector does not carry into play.
    /// </summary>
    public float additonGoldGain_percent = 0; 
    public float AddtionHurtPercent = 0;
    /// <summary>
    /// Grid width. Start sizes mWalls as nColOfWall by nRawOfWall, and manual-mode Init builds one
    /// block and one wall per cell. Several helpers compute a flat block index as x*6+y or scan a
    /// fixed 5 by 6 grid, so they only match the grid at those sizes.
    /// </summary>
    public int nColOfWall;
    public int nRawOfWall;
    public GameObject Panle;
    /// <summary>
    /// Local position of cell (0,0). Blocks, walls and select masks are all placed as offsets from
    /// it.
    /// </summary>
    public Vector3 BlockStartPos;
    public int GuarderCountLimit;
    public GuarderLogic HeroDate;
    public List<GuarderLogic> AssistantDate;
    /// <summary>
    /// Four lists of tomb objects. CheckIsBlockByWall treats a tomb standing on a neighbouring cell
    /// as occupying that cell. Null lists and null entries are skipped.
    /// </summary>
    public List<GameObject>[] Tombs = new List<GameObject>[4];
    public GameObject HeroSlot;
    public List<GameObject> AssistantSlot;
    public List<GameObject> AssistantObj;
    private List<GameObject> AssistantSkillObj;
    public GameObject FirstFaceCharacter;
    public bool IsInBattle = false;
	public GameObject FightReport;
    public UILabel StageName;
    public TweenScale EnemyDeadIconSacle;
    public GuarderLogic MM;
    public GameObject EnemyDeadFx;
    public List<GameObject> ItemSlots;
    /// <summary>
    /// Step amounts looked up by index in StepAdd and StepDec. An index at or past the end of this
    /// list changes nothing.
    /// </summary>
    public List<int> StepValue;

    public GameObject SkillManager;
    public BaseItem MasterSkill;
    public UILabel GetGold;
    public SelectMaskLg SkSlBlock;
    public List<GameObject> selectFx;
    public delegate void NewFaceEvent(string name);
    public static NewFaceEvent ComfirmNewer;
    public GameObject GoldLabel;
    public GameObject ExpLable;

	public delegate void BattleTypeEvent(BaseStage.BATTLE_TYPE type);
    /// <summary>
    /// Raised from OnDestroy with the current battle type, before the stage reference is cleared.
    /// </summary>
    public static BattleTypeEvent BattleOver;
    public delegate void BattleTypeEvent2(BaseStage.BATTLE_TYPE type, FightReport report);
    /// <summary>
    /// Raised by DelayOver only after every queued level-up effect has gone. It passes the battle
    /// type and the shared fight report.
    /// </summary>
    public static BattleTypeEvent2 BattleOverEvent;
    private GameObject MasterSkillObj;

    public List<Vector2> FormGroupsTomb = new List<Vector2>();
    public int SwitchHeroTimes = 1;
    public string BlockType;

    /// <summary>
    /// Grid indexes of the obstacles created by CreateNpc. CheckIsBlockByWall treats these cells as
    /// occupied, and Clear empties the list.
    /// </summary>
    private List<Vector2> zhangaiPos = new List<Vector2>();
    public List<GameObject> GameStopWindow;
    public GameObject FailConfirmDLG;
    public UILabel RmbRcCost;
    public UILabel TimeRecoder;
    public GameObject RecycleHero;

    //roomCtrl相关
    public bool IsAutoMode = false;
    /// <summary>
    /// Set in Awake. When several Rooms wake, the last one is the one Instance returns.
    /// </summary>
    private static Room m_room;
    /// <summary>
    /// Pool of free spots. In manual mode it holds block local positions: CreateBlock adds them,
    /// and GetAvailblePos and AttachObjToBlock take them. In auto mode Init fills it with
    /// grid-style pairs instead.
    /// </summary>
    private List<Vector2> mLocationAvailable;
    /// <summary>
    /// Wall object per cell, indexed [column, row]. A null entry means the cell has no wall.
    /// </summary>
    private GameObject[,] mWalls;
    /// <summary>
    /// Floor blocks in creation order, with columns outer and rows inner. The block at column c,
    /// row r therefore sits at c*nRawOfWall + r; the index helpers use 6 for that row count.
    /// </summary>
    private List<GameObject> mBlocks;
    /// <summary>
    /// Every character placed on the floor, whether revealed or still behind a wall.
    /// </summary>
    private List<GameObject> mPeopleInRoom;
    /// <summary>
    /// Objects that are not characters (keys, pickups, obstacles, chests and so on), all added
    /// through AttachNpcToRoom.
    /// </summary>
    public List<GameObject> mNpc;
    public List<BaseStage.NpcInfo> Deaders;
    /// <summary>
    /// Assigned from Assign's levelDate, so this is the same list object. Entries that
    /// RemoveGuarder deletes also disappear from Assign's data.
    /// </summary>
    private List<AssignLiving> mLevelDate;
    /// <summary>
    /// Level-up effects queued by ShowGetExp. Update shows them one at a time and drops destroyed
    /// ones. DelayInit and DelayOver wait until this list is empty.
    /// </summary>
    public List<GameObject> HeroLvUpFxList;
    /// <summary>
    /// Characters already revealed. Entries are added when a character is created active or when
    /// its wall is cleared. CheckIsBlockByWall and the idle hint read this list.
    /// </summary>
    public List<GameObject> VisibleEnemy
    {
        get;
        set;
    }
    //选择的技能目标
    public GameObject SkillTarget_Select
    {
        get;
        set;
    }
    public bool assignMode = false;
    private GameObject mStartPoint;
    private GameObject mOutPoiont;
    /// <summary>
    /// Clear state: 0 means not cleared, 1 means cleared and waiting for Update to open the exit, 2
    /// means the exit is open. RoomClear and CheckIsClear only move it from 0 to 1.
    /// </summary>
    public int mRoomClear
    {
        get;
        set;
    }
    public List<string> OldFace;

    public bool SkillMode
    {
        get;
        set;
    }
    public int Turn
    {
        get;
        set;
    }
    public int Step
    {
        get;
        set;
    }
    public List<GameObject> People
    {
        get { return mPeopleInRoom; }
    }
    public delegate void Events();
    /// <summary>
    /// Raised by TurnAdd. Init sets it to null, so listeners must subscribe again after every Init.
    /// </summary>
    public Events TurnEvent;
    public Events StepChangeEvent;
    public Events EnemyDieEvent;
    public Events RoomResetEvent;
    public Events RoomBeginEvent;
    /// <summary>
    /// Raised in auto mode when the list of pending turn actions is empty.
    /// </summary>
    public Events TurnOver;
    /// <summary>
    /// Count of characters made by CreateCharacter from level data. RemoveGuarder lowers it and
    /// Clear resets it to 0.
    /// </summary>
    public int LevelsNumberOfGuarder
    {
        get;
        set;
    }
    public int LevelNuberOfPrison
    {
        get;
        set;
    }
    public bool WallOperate
    {
        get;
        set;
    }
    public bool LockSence
    {
        get;
        set;
    }

    /// <summary>
    /// When true, Update calls Init(false) once the character, guard and defend lists are all
    /// non-empty, then clears this flag.
    /// </summary>
    private bool mWaitForDate = false;

    public List<FightResult.PickInfo> PickItems;
    public bool IsInit;
    public bool IsInitHero;
    public bool IsInitMagician;
    public int HeroDeadCount=0;
    public FightResult FightResult
    {
        get { return mFightresult; }
    }
    public bool IsBattleReady
    {
        get { return mBattleIsReady; }
    }
    /// <summary>
    /// Once true, CheckIslost keeps showing the stop window or fail dialog; nothing in this class
    /// sets it back.
    /// </summary>
    public bool IsLost
    {
        get;
        set;
    }
    public bool IsStepDec
    {
        get;
        set;
    }
    public float IdelTime
    {
        get;
        set;
    }
    
    private FightResult mFightresult;
    private List<byte> LevelMark;
    private GameObject top;
    private List<string> mItemList;
    /// <summary>
    /// Time at which a PVE floor result was recorded; 0 means nothing is pending. About 0.3 s
    /// later, Update shows the winner story and refreshes the stars.
    /// </summary>
    private float delayShowMark = 0;
    /// <summary>
    /// Target time set by SendClearMsg for a delayed send; 0 means no send is pending.
    /// </summary>
    private float delaySendMessage = 0;
    /// <summary>
    /// Non-zero while DelayInit is waiting for level-up effects to finish. Update calls DelayInit
    /// again on each frame while it is set.
    /// </summary>
    private int mDelayInit = 0;
    private int mDelayOver = 0;
    private Skill MMskill;

    /// <summary>
    /// Set by CheckMMState from MM's ATK, and passed to SelectMMState for display.
    /// </summary>
    public MMstate MMState;
    public enum MMstate
    {
        good,
        normal,
        bad
    };

    /// <summary>
    /// Set by EnableDelayShowGuarder. Update then creates every level-data object once and clears
    /// the flag.
    /// </summary>
    private bool mDelayShowGuarder = false;
    private bool mBattleIsReady = false;
    /// <summary>
    /// Gates item, assistant and MM setup in Init. PVE forces it on, and Update turns it on once
    /// any character exists.
    /// </summary>
    private bool IsInitMagic = false;

    public List<GameObject> SelectBolck;
    public List<AutoBtTurn> ActiveInTurn;
    /// <summary>
    /// Character whose follow-up action OpponentAction performs. In useSkillOfOpp, -1 means a plain
    /// attack; any other value indexes Opp's skill list.
    /// </summary>
    public static GuarderLogic Opp;
    public static int useSkillOfOpp;
    public GameObject Finger;

    public bool AutoModeBegin = false;
    /// <summary>
    /// Start time of the whole run, set in Start and used by the 总时间 rule. BeginTimeFloor and
    /// BeginTurn are captured for each floor in Init.
    /// </summary>
    public float Begintime = 0;
    public float BeginTimeFloor = 0;
    public int BeginTurn = 0;
    /// <summary>
    /// Last time the remaining-time label switched its alpha.
    /// </summary>
    private float interval=0;
    private GameObject fxMiddle;
    /// <summary>
    /// Makes sure the 排行榜 banner effect is created only once, even if the effect is destroyed
    /// later.
    /// </summary>
    private bool isCreatFx = false;

    /// <summary>
    /// Index into PurchasetMsg's FightRecover cost table, used for the cost label.
    /// </summary>
    private byte RmbRecoverTimes = 0;

    /// <summary>
    /// Returns the Room set in Awake, or null before any Room has woken.
    /// </summary>
    public static Room Instance()
    {
        return m_room;
    }

    void Awake()
    {
        m_room = this;
    }

    /// <summary>
    /// BlockType must be read before Init, because block, wall, door and obstacle sprites are
    /// chosen from it. Init(true) builds the floor but leaves creation of level-data objects for
    /// later.
    /// </summary>
    void Start()
    {
        if ((Assign.Instance().CurStagte != null) && (Assign.Instance().CurStagte.stage != null))
        {
            BlockType = Assign.Instance().CurStagte.stage.style;
        }

        // The idle timer starts here; ShowFingerIdel measures its eight seconds from IdelTime.
        IdelTime = Time.time;
        interval = Time.time;
        ActiveInTurn = new List<AutoBtTurn>();
        SelectBolck = new List<GameObject>();
        AssistantObj = new List<GameObject>();
        AssistantSkillObj = new List<GameObject>();
        LevelMark = new List<byte>();
        VisibleEnemy = new List<GameObject>();
        OldFace = new List<string>();

        mWaitForDate = false;
        HeroLvUpFxList = new List<GameObject>();
        SkillMode = false;
        WallOperate = false;
        IsInit = false;
        IsInitHero = false;
        IsInitMagician = false;
        // mWalls is sized once, here, from the inspector grid size. Later changes to nColOfWall or
        // nRawOfWall do not resize it.
        mWalls = new GameObject[nColOfWall, nRawOfWall];
        Deaders = new List<BaseStage.NpcInfo>();
        mBlocks = new List<GameObject>();
        mLevelDate = Assign.Instance().levelDate;
        mPeopleInRoom = new List<GameObject>();
        mNpc = new List<GameObject>();
        mFightresult = new FightResult();
        PickItems = new List<FightResult.PickInfo>();
        additonGoldGain_percent = 0;
        AddtionHurtPercent = 0;
        IsLost = false;
        selectFx = new List<GameObject>();
        Begintime = Time.time;
        // Every list above must exist before this call, because Init destroys and refills them.
        Init(true);

        // initMasterSkill runs once the hero reports that it is initialised, and then removes
        // itself from the event.
        if (HeroDate != null)
        {
            HeroDate.gameObject.GetComponent<HeroLogic>().InitHeroEvent += new HeroLogic.SomeEvent(initMasterSkill);
        }
    }

    /// <summary>
    /// Builds the floor for the current stage. With delayShowGuarder true, level-data objects are
    /// not created here; Update creates them after EnableDelayShowGuarder is called. Init can run
    /// several times (Reset, DelayInit, the data wait in Update), so it first destroys what the
    /// last build left behind.
    /// </summary>
    public void Init(bool delayShowGuarder)
    {
        // Without a stage, only auto mode continues, because auto mode does not lay out blocks
        // from stage data.
        if (Assign.Instance().CurStagte.stage == null && !IsAutoMode)
        {
            return;
        }
        // Per-floor baselines for the 时间 and 回合 loss rules in CheckIslost.
        BeginTimeFloor = Time.time;
        BeginTurn = Turn;
        if (StageName != null)
        {
            // For example, floor 2 of 5 shows as 层数 2/5.
            StageName.text = "层数 " + Assign.Instance().CurStagte.stage.floor.ToString() + "/" + Assign.Instance().CurStagte.stage.FloorCount.ToString();
        }
        // 征募卫兵 battles show the experience label; every other case shows the gold label.
        if (Assign.Instance().CurStagte.stage!=null && Assign.Instance().CurStagte.stage.battleType == BaseStage.BATTLE_TYPE.征募卫兵)
        {
            if (ExpLable != null)
            {
                ExpLable.SetActive(true);
            }
        }
        else if (GoldLabel != null)
        {
            GoldLabel.SetActive(true);
        }
        mLevelDate = Assign.Instance().levelDate;
        // Old blocks, select masks and both door objects are destroyed before new ones are made,
        // so repeated calls do not stack objects.
        foreach (GameObject b in mBlocks)
            Destroy(b);
        foreach (GameObject b in SelectBolck)
            Destroy(b);
        SelectBolck.Clear();
        Destroy(mStartPoint);
        Destroy(mOutPoiont);

        mBlocks.Clear();
        Deaders.Clear();
        TurnEvent = null;
        // Starts a fresh free-spot pool; CreateBlock refills it with each block's position.
        mLocationAvailable = new List<Vector2>(nColOfWall * nRawOfWall);
        bool delayCreateNpc = false;
        IsInBattle = false;
        IsStepDec = false;
        //创建格子
        if (!IsAutoMode)
        {
            // Manual mode builds blocks and select masks first, then form groups, then walls.
            // CreateNpc below needs both blocks and walls to exist.
            for (int i = 0; i < nColOfWall; i++)
            {
                for (int j = 0; j < nRawOfWall; j++)
                {
                    CreateBlock(i, j, false);
                    CreateSelectBlock(i, j);
                }
            }

            CreateFormGroup();

            for (int i = 0; i < nColOfWall; i++)
            {
                for (int j = 0; j < nRawOfWall; j++)
                {
                    CreateWall(i, j);
                }
            }

            // Shows the star marks earned on earlier floors in the top bar.
            GameObject battleinfo = GameObject.Find("top-Lilian");
            if (battleinfo != null)
            {
                battleinfo.GetComponent<BattleInfo>().UpdateStars(LevelMark);
            }
            delayCreateNpc = false;
        }
        else
        {
            // Auto mode builds no grid. It fills the pool with pairs (i, j) for i from 1 to
            // nColOfWall and j from 1 to 3; for example, 5 columns give 15 spots.
            for (int i = 1; i <= nColOfWall; i++)
            {
                for (int j = 0; j < nRawOfWall; j++)
                {
                    if (j > 0 && j < 4)
                    {
                        ReleaseUsedPos(new Vector2(i, j));
                    }
                }
            }
        }
        AssignLiving dookey = null;
        // Immediate creation path. The deferred path in Update repeats this loop without the key
        // lookup.
        if (!delayShowGuarder)
        {
            if (Assign.Instance().levelDate == null)
                return;
            // Objects are created in level-data order. Entries with index (-1,-1) take random free
            // spots, so earlier entries narrow the choice for later ones.
            for (int i = 0; i < mLevelDate.Count; i++)
            {
                AssignLiving curAssignLiving = mLevelDate[i];
                if (curAssignLiving.type == BaseStage.NPC_TYPE.钥匙)
                {
                    dookey = curAssignLiving;
                }
                CreateNpc(curAssignLiving, delayCreateNpc);
            }
            // Marks the room ready. CheckIslost only judges loss once IsInit, IsInitHero and
            // IsInitMagician are all true.
            mBattleIsReady = true;
            IsInit = true;
          
        }
       
        // Every build starts uncleared. CheckIsClear below may set the state to 1 straight away if
        // the kill conditions are already met.
        mRoomClear = 0;
        mItemList = new List<string>();
        // PVE always sets up items, assistants and MM; other battle types wait for Update to
        // enable it.
        if (Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.PVE)
            IsInitMagic = true;
        
        if (IsInitMagic)
        {
            // Items, assistants and MM are rebuilt in this order. ClearMagician first destroys the
            // previous portraits and skill objects.
            InstItem();
            ClearMagician();
            InstMagician(Assign.Instance().CurStagte.stage.MyFormation);
            InitMM();
        }
        SwitchHeroTimes = 1;
        CheckIsClear();

        // PVP restarts its timer on every build.
        if (Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.PVP)
            Assign.Instance().TimeBegin();

         if (Assign.Instance().CurStagte.stage != null)
         {
             UIStory.Instance.ShowStory(Assign.Instance().CurStagte.stage.BeginStroy, 0);
         }

         // Replaces the pool of 30 hidden cell-border effects used to highlight selections.
         foreach (GameObject t in selectFx)
         {
             Destroy(t);
         }
         selectFx.Clear();
         for (int ii = 0; ii < 30; ii++)
         {
             GameObject t = GameDate.Instance().InitGameObjWithZ("FX_GeZiBianKuang", GameDate.ResType.特效, null);
             t.SetActive(false);
             selectFx.Add(t);
         }
    }

    /// <summary>
    /// Creates the scene object for one level-data entry, chosen by its type, and returns it.
    /// Characters, entrance, exit and unknown types return null even when something was created;
    /// the character itself can be found in People.
    /// </summary>
    public GameObject CreateNpc(AssignLiving al, bool isActive)
    {
        int keyid = 0;
        int KeyCol = 0;
        GameObject npc = null;
        switch (al.type)
        {
            case BaseStage.NPC_TYPE.将领:
            case BaseStage.NPC_TYPE.护卫:
            case BaseStage.NPC_TYPE.怪物:
            case BaseStage.NPC_TYPE.设施:
                // Index (-1,-1) means no fixed cell, so a random free spot is taken. Otherwise the
                // fixed cell's position is removed from the pool, so later random picks avoid it.
                if (al.index == new Vector2(-1, -1))
                    al.index = posToIndex(GetAvailblePos());
                else
                    mLocationAvailable.Remove(IndexToPos(al.index));
                CreateCharacter(al, isActive);
                break;
            case BaseStage.NPC_TYPE.钥匙:
                
                npc = AttachNpcToRoom(al, mNpc, "UI/ObjKey", "UI/ObjKey", isActive,null);
                break;
            case BaseStage.NPC_TYPE.入口:
                // The entrance clears the wall on its own cell and lifts the shadow from its four
                // orthogonal neighbours, so play starts with that area shown.
                mStartPoint = AttachObjToBlock("UI/StartPoint", al.index);
                mStartPoint.name = al.type.ToString();
                keyid = (int)al.index.x;
                KeyCol = (int)al.index.y;
                if (mWalls[keyid, KeyCol] != null)
                {
                    mWalls[keyid, KeyCol].GetComponentInChildren<wallLogic>().SetBroken(false);
                }
                SetEnableNeighborWall(keyid, KeyCol, true);
                break;
            case BaseStage.NPC_TYPE.出口:
                // The exit also clears the wall on its own cell, but its neighbours keep their
                // shadow. Door sprites follow the floor style.
                mOutPoiont = AttachObjToBlock("UI/OutPoint", al.index);
                mOutPoiont.name = al.type.ToString();
                keyid = (int)al.index.x;
                KeyCol = (int)al.index.y;
                if (mWalls[keyid, KeyCol] != null)
                {
                    mWalls[keyid, KeyCol].GetComponentInChildren<wallLogic>().SetBroken(false);
                }
                switch (BlockType)
                {
                    case "火山":
                        mOutPoiont.transform.FindChild("left").FindChild("left").GetComponent<UISprite>().spriteName = "火山左门";
                        mOutPoiont.transform.FindChild("right").FindChild("right").GetComponent<UISprite>().spriteName = "火山右门";
                        break;
                    case "沙漠":
                        mOutPoiont.transform.FindChild("left").FindChild("left").GetComponent<UISprite>().spriteName = "沙漠左门";
                        mOutPoiont.transform.FindChild("right").FindChild("right").GetComponent<UISprite>().spriteName = "沙漠右门";
                        break;
                    case "冰川":
                        mOutPoiont.transform.FindChild("left").FindChild("left").GetComponent<UISprite>().spriteName = "冰川左门";
                        mOutPoiont.transform.FindChild("right").FindChild("right").GetComponent<UISprite>().spriteName = "冰川右门";
                        break;
                    case "天宫":
                        // 天宫 sprites are in the second atlas returned by GetWallAtlas, so the
                        // atlas has to be switched before the sprite name is set.
                        UIAtlas atls = GetWallAtlas(1);
                        UISprite leftdoor=mOutPoiont.transform.FindChild("left").FindChild("left").GetComponent<UISprite>();
                        UISprite rightdoor = mOutPoiont.transform.FindChild("right").FindChild("right").GetComponent<UISprite>();
                        leftdoor.atlas = atls;
                        rightdoor.atlas = atls;
                        leftdoor.spriteName = "天宫左门";
                        rightdoor.spriteName = "天宫右门";
                        break;
                    case "墓地":
                        mOutPoiont.transform.FindChild("left").FindChild("left").GetComponent<UISprite>().spriteName = "墓地左门";
                        mOutPoiont.transform.FindChild("right").FindChild("right").GetComponent<UISprite>().spriteName = "墓地右门";
                        break;
                    case "山石":
                        mOutPoiont.transform.FindChild("left").FindChild("left").GetComponent<UISprite>().spriteName = "山石左门";
                        mOutPoiont.transform.FindChild("right").FindChild("right").GetComponent<UISprite>().spriteName = "山石右门";
                        break;
                    // An empty style uses the same default door sprites as 草地.
                    case "":
                    case "草地":
                        mOutPoiont.transform.FindChild("left").FindChild("left").GetComponent<UISprite>().spriteName = "左门";
                        mOutPoiont.transform.FindChild("right").FindChild("right").GetComponent<UISprite>().spriteName = "右门";
                        break;

                }
                break;
            case BaseStage.NPC_TYPE.轮盘:
                // 智勇夺金 stages use a gold-specific version of the random object.
                if (Assign.Instance().CurStagte.stage.battleType == BaseStage.BATTLE_TYPE.智勇夺金)
                {
                    npc= AttachNpcToRoom(al, mNpc, "Item/ObjRandomGetGold", "Item/ObjRandomGetGold", isActive, null);
                }
                else
                {
                    
                    npc = AttachNpcToRoom(al, mNpc, "Item/ObjRandom", "Item/ObjRandom", isActive, null);
                }
                break;
            case BaseStage.NPC_TYPE.血值:
                npc = AttachNpcToRoom(al, mNpc, "Item/ObjHp", "Item/ObjHp", isActive, null);
                break;
            case BaseStage.NPC_TYPE.金币:
                npc = AttachNpcToRoom(al, mNpc, "Item/ObjGold", "Item/ObjGold", isActive, null);
                break;
            case BaseStage.NPC_TYPE.机关:
                npc = AttachNpcToRoom(al, mNpc, "Item/ObjJiGuanBF", "Item/ObjJiGuanBF", isActive, null);
                // The sprite name is the part after the first 级, so for ab级cd it is cd. When 级 is
                // absent, IndexOf returns -1 and Substring(0) keeps the whole name.
                int keyindex= al.StructionName.IndexOf("级");
                // The last entry of mNpc is the object AttachNpcToRoom has just added.
                UISprite s = mNpc[mNpc.Count - 1].transform.FindChild("Sprite").GetComponent<UISprite>();
                s.spriteName = al.StructionName.Substring(keyindex + 1);
                break;
            case BaseStage.NPC_TYPE.装备:
            case BaseStage.NPC_TYPE.道具:
            case BaseStage.NPC_TYPE.靴子:
                npc = AttachNpcToRoom(al, mNpc, "Item/ObjPickable", "Item/ObjPickable", isActive, null);
                UISprite spriteName = mNpc[mNpc.Count - 1].transform.FindChild("Sprite").GetComponent<UISprite>();

                // Uses the item's icon when one is set; otherwise the structure name serves as the
                // sprite name.
                if (string.IsNullOrEmpty(al.bi.icon))
                {
                    spriteName.spriteName = al.StructionName;
                }
                else
                {
                    spriteName.spriteName = al.bi.icon;
                }
                spriteName.MakePixelPerfect();
                break;
            case BaseStage.NPC_TYPE.障碍:
                npc = AttachNpcToRoom(al, mNpc, "Item/ObjZhangAi", "Item/ObjZhangAi", isActive, zhangaiPos);
                if (npc != null)
                {
                    NpcLogic npcog = npc.transform.FindChild("Sprite").GetComponent<NpcLogic>();
                    if (npcog != null)
                    {
                        // Records the obstacle's cell so that CheckIsBlockByWall treats it as
                        // occupied.
                        zhangaiPos.Add(npcog.InstNpc.index);
                    }
                }

                UISprite zhangaisprite = npc.transform.FindChild("Sprite").GetComponent<UISprite>();
                if (zhangaisprite != null)
                {
                    switch (BlockType)
                    {
                        case "草地":
                            // Integer Random.Range excludes its upper bound, so the variant is 1
                            // or 2. Variant 1 also gets one of three water effects, picked from 0
                            // to 2.
                            int ramdom=UnityEngine.Random.Range(1, 3);
                            zhangaisprite.spriteName = "障碍" + ramdom.ToString();
                            if (ramdom == 1)
                            {
                                int rd =UnityEngine.Random.Range(0, 3);
                                switch (rd)
                                {
                                    case 0:
                                        GameDate.Instance().InitGameObjWithZ("UI-FX_ZhangAiWater", GameDate.ResType.特效, npc.transform);
                                        break;
                                    case 1:
                                        GameDate.Instance().InitGameObjWithZ("UI-FX_ZhangAiWater02", GameDate.ResType.特效, npc.transform);
                                        break;
                                    case 2:
                                        GameDate.Instance().InitGameObjWithZ("UI-FX_ZhangAiWater03", GameDate.ResType.特效, npc.transform);
                                        break;
                                }
                            }
                            break;
                        case "天宫":
                            zhangaisprite.atlas = GetWallAtlas(1);
                            zhangaisprite.spriteName = BlockType + "障碍" + UnityEngine.Random.Range(1, 3).ToString();
                            break;
                        default:
                            zhangaisprite.spriteName = BlockType + "障碍" + UnityEngine.Random.Range(1, 3).ToString();
                            break;
                    }
                    
                }

                // Obstacles are revealed at once: the object behind the wall is shown and the wall
                // is marked broken. DestoryWall leaves neighbour shadows alone when the revealed
                // object is an obstacle.
                DestoryWall((int)al.index.x, (int)al.index.y);
                SetWallBroken(al.index.x, al.index.y);
                break;
            case BaseStage.NPC_TYPE.魂魄:
                npc = AttachNpcToRoom(al, mNpc, "Item/ObjQuestItem", "Item/ObjQuestItem", isActive, null);
                string[] name = new string[2];
                // StructionName has two parts split by '#': the sprite name, then the level text.
                // For example, a#b gives sprite a and label b.
                name = al.StructionName.Split('#');
                mNpc[mNpc.Count - 1].transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = name[0];
                mNpc[mNpc.Count - 1].transform.FindChild("Lv").GetComponent<UILabel>().text = name[1];
                break;
            case BaseStage.NPC_TYPE.宝珠:
                npc = AttachNpcToRoom(al, mNpc, "Item/ObjQuestItemBaoZhu", "Item/ObjQuestItemBaoZhu", isActive, null);
                mNpc[mNpc.Count - 1].transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = al.StructionName;
                break;
            case BaseStage.NPC_TYPE.将魂:
                npc = AttachNpcToRoom(al, mNpc, "Item/ObjJianghun", "Item/ObjJianghun", isActive, null);

                UISprite sprite = mNpc[mNpc.Count - 1].transform.FindChild("Sprite").GetComponent<UISprite>();
                // The last two characters are dropped to get the sprite name, so a six-character
                // name keeps its first four. After pixel-perfect sizing the sprite is scaled to
                // 75% in x and y.
                sprite.spriteName = al.StructionName.Remove(al.StructionName.Length - 2, 2);
                sprite.MakePixelPerfect();
                sprite.transform.localScale = new Vector3(sprite.transform.localScale.x * 0.75f, sprite.transform.localScale.y * 0.75f, sprite.transform.localScale.z);
                UILabel lab = npc.GetComponentInChildren<UILabel>();
                if (lab != null)
                {
                    lab.text = sprite.spriteName;
                }
                break;
            case BaseStage.NPC_TYPE.护符:
            case BaseStage.NPC_TYPE.饰品:
                npc = AttachNpcToRoom(al, mNpc, "Item/ObjShiping", "Item/ObjShiping", isActive, null);
                UISprite pspri = mNpc[mNpc.Count - 1].transform.FindChild("Sprite").GetComponent<UISprite>();
                pspri.spriteName = al.bi.icon;
                pspri.MakePixelPerfect();
                UILabel plab = npc.GetComponentInChildren<UILabel>();
                if (plab!=null)
                {
                    plab.text = pspri.spriteName;
                }
                break;
            case BaseStage.NPC_TYPE.宝箱:
                npc = AttachNpcToRoom(al, mNpc, "Item/ObjXiangzi", "Item/ObjXiangzi", isActive, null);
                // The chest's GuarderLogic receives the entry, and a chest graphic is also placed
                // under the wall on the same cell, so that cell needs a wall.
                npc.GetComponent<GuarderLogic>().attribute = al;
                GameDate.Instance().InitGameObjWithZ("Objbaoxiang", GameDate.ResType.UI, mWalls[(int)al.index.x, (int)al.index.y].transform);
                break;
            case BaseStage.NPC_TYPE.碎片:
                npc = AttachNpcToRoom(al, mNpc, "Item/ObjPickable", "Item/ObjPickable", isActive, null);
                UISprite tmpsprite = mNpc[mNpc.Count - 1].transform.FindChild("Sprite").GetComponent<UISprite>();

                if (string.IsNullOrEmpty(al.bi.icon))
                {
                    tmpsprite.spriteName = al.StructionName;
                }
                else
                {
                    tmpsprite.spriteName = al.bi.icon;
                }
                tmpsprite.MakePixelPerfect();
                // Fragments reuse the pickable object and switch on its suipian child as a marker.
                GameObject suipian = mNpc[mNpc.Count - 1].transform.FindChild("suipian").gameObject;
                suipian.SetActive(true);
                break;
            case BaseStage.NPC_TYPE.坟墓:
                npc=AttachNpcToRoom(al, mNpc, "Item/ObjDead", "Item/ObjDead", isActive,null);
                break;
            case BaseStage.NPC_TYPE.未知:
                string errNpc = al.StructionName;
                break;
        }
         return npc;
    }

    
    /// <summary>
    /// BattleOver is raised before the stage is cleared, so listeners can still read it. A running
    /// master skill is then interrupted and the item slots are emptied without effects.
    /// </summary>
    void OnDestroy()
    {
        if (BattleOver != null)
            BattleOver(Assign.Instance().Battletype);
        Assign.Instance().CurStagte.stage = null;
        if (MasterSkillObj != null)
        {
            Skill ss = MasterSkillObj.GetComponent<Skill>();
            ss.Interapted();
        }

        ClearItem(false);
        QuestLogic.Instance().Clear();
    }

    /// <summary>
    /// Rebuilds the floor with objects created immediately, then lets listeners react and
    /// re-prepares the skills of the hero and each assistant.
    /// </summary>
    public void Reset()
    {
        if (m_room != null)
        {
            Clear();
            Init(false);
        }
        if (RoomResetEvent != null)
        {
            RoomResetEvent.Invoke();
        }
        HeroDate.SkillReprepare();
        foreach (GuarderLogic gl in AssistantDate)
        {
            gl.SkillReprepare();
        }
    }
    private void GiveUp()
    {
        IsLost = true;
    }
    /// <summary>
    /// Destroys everything Init and CreateNpc placed on the grid. The exit is left for the next
    /// Init to destroy. Destroyed walls stay in mWalls until CreateWall replaces each entry.
    /// </summary>
    public void Clear()
    {
        foreach (GameObject item in mBlocks)
            Destroy(item);
        mBlocks.Clear();

        foreach (GameObject g in mWalls)
        {
            Destroy(g);
        }
       
        mLocationAvailable.Clear();
        LevelsNumberOfGuarder = 0;
        
        VisibleEnemy.Clear();
        for (int i = 0; i < mPeopleInRoom.Count;i++ )
        {
            Destroy(mPeopleInRoom[i]);
        }
        mPeopleInRoom.Clear();

        for (int i = 0; i < mNpc.Count; i++)
        {
            Destroy(mNpc[i]);
        }
        mNpc.Clear();
        Destroy(mStartPoint);

        zhangaiPos.Clear();
    }

    #region 物品

    /// <summary>
    /// Places one icon per carried item under the bag object and binds item i to the bag's child i.
    /// This relies on the bag's own slot children coming before the icons added here.
    /// </summary>
    private void InstItem()
    {
        GameObject p = GameObject.Find("bag");
        for (int i = 0; i < Date.Items.Count; i++)
        {
            GameObject t = GameDate.Instance().InitGameObj("ObjGuarderAssign", GameDate.ResType.UI, p.transform);
            t.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            t.transform.FindChild("sprite").GetComponent<UISprite>().spriteName = Date.Items[i].iconName;
            p.transform.GetChild(i).GetComponentInChildren<BagItemLg>().item = Date.Items[i];
            // Each icon takes the position of the bag slot it belongs to.
            t.transform.localPosition = p.transform.GetChild(i).transform.localPosition;
        }
    }
    #endregion

    /// <summary>
    /// For each servant in MMFormation, builds MM's data and a skill from the second skill slot,
    /// targeted at MM itself. With several entries, the last entry's data and skill are the ones
    /// that remain.
    /// </summary>
    private void InitMM()
    {
        foreach (InstCharacter m in Mansion.Main.MMFormation)
        {
            MM.attribute = new AssignLiving();
            MM.attribute.attribute = m;
            GameObject gb = GameDate.Instance().InitGameObj("ObjSkill", GameDate.ResType.UI, GameObject.Find("SkillManger").transform);
            MMskill = gb.GetComponent<Skill>();
            MMskill.Initial(m.bsc.skills[1], MM.gameObject);
            MMskill.TargetConfirm(MM.gameObject);
            MMskill.Prepare(false);
            // ShowMM runs when the skill fires CastSkillNull, and ShowMMState runs on CastedNull.
            MMskill.CastSkillNull += ShowMM;
            MMskill.CastedNull += ShowMMState;
            gb.name = "妹子技能" + MMskill.mSkill.name;
            CheckMMState();
        }
        MM.gameObject.GetComponent<SelectMMState>().ShowState(MMState);
    }
    /// <summary>
    /// Maps MM's ATK to a mood and a skill success rate. Below 20: bad, 0%. Below 80: normal,
    /// ATK/80*100, so ATK 40 gives 50%. 80 or more: good, 100%.
    /// </summary>
    private void CheckMMState()
    {
        if (MM.ATK < 20)
        {
            MMState = MMstate.bad;
            MMskill.SuccessRate = 0;
        }
        else if (MM.ATK < 80)
        {
            MMState = MMstate.normal;
            MMskill.SuccessRate = (MM.ATK / (float)80) * 100;
        }
        else
        {
            MMState = MMstate.good;
            MMskill.SuccessRate = 100;
        }
    }

    private void ShowMM()
    {
        // The state is recomputed before IsSccess is read, so the effect shown follows the latest
        // ATK-based rate.
        MM.gameObject.GetComponent<SelectMMState>().ShowSkill();
        CheckMMState();
        if (MMskill.IsSccess)
        {
            GameDate.Instance().InitGameObjWithZ("FX_MeiZiKaiXin", GameDate.ResType.特效, MM.gameObject.transform.FindChild("Fx_Anchor"));
        }
        else
        {
            GameDate.Instance().InitGameObjWithZ("FX_MeiZiWeiQu", GameDate.ResType.特效, MM.gameObject.transform.FindChild("Fx_Anchor"));
        }
    }

    private void ShowMMState()
    {
        MM.gameObject.GetComponent<SelectMMState>().ShowState(MMState);
    }


    /// <summary>
    /// formation[0] is not read: the assistant at position k takes formation[k+1]. Only living
    /// assistants whose entry is non-null are filled, so formation needs at least
    /// AssistantDate.Count + 1 entries.
    /// </summary>
    public void InstMagician(InstCharacter[] formation)
    {
        int i = 1;
        foreach (GuarderLogic ga in AssistantDate)
        {
            if (formation[i] != null && ga.isLive == true)
            {
                ga.attribute = new AssignLiving();
                ga.attribute.attribute = formation[i];
                ga.GetComponent<HeroLogic>().InitHero(ga.attribute.attribute);
                ga.Group = 0;
                ga.GetComponent<GuarderLogic>().HP_SLD.gameObject.SetActive(true); ;
            }
            i++;
        }

        // Marks assistants as ready, one of the three flags CheckIslost waits for.
        IsInitMagician = true;
    }

    /// <summary>
    /// Puts a character into assistant slot positon. It sets the data and group 0, shows the HP
    /// bar, spawns a portrait in the matching slot and creates one skill object per non-null item.
    /// Out-of-range or null slots are ignored.
    /// </summary>
    public void AddMagician(InstCharacter gd, int positon)
    {
        if (positon >= AssistantDate.Count)
        {
            return;
        }

        if (AssistantDate[positon] == null)
        {
            return;
        }

        #region 创建魔术师
        
        AssistantDate[positon].attribute = new AssignLiving();
        AssistantDate[positon].attribute.attribute = gd;
        AssistantDate[positon].Group = 0;
        AssistantDate[positon].GetComponent<GuarderLogic>().HP_SLD.gameObject.SetActive(true); ;

        GameObject p = GameDate.Instance().InitGameObj("ObjMagician", GameDate.ResType.UI, AssistantSlot[positon].transform);
        p.transform.localScale = new Vector3(1f, 1f, 1f);
        p.transform.localPosition = new Vector3(0, 0, -1);
        GameObject a=p.transform.FindChild("Sprite").gameObject;
        UISprite d = a.GetComponent<UISprite>();
        d.spriteName = AssistantDate[positon].attribute.attribute.bsc.name;
        d.MakePixelPerfect();
        a.name = "副将"+gd.bsc.name;
        AssistantObj.Add(p);

        #endregion
        #region 遍历魔术师技能
        for (int i = 0; i < AssistantDate[positon].attribute.attribute.instItems.Length; i++)
        {
            if (AssistantDate[positon].attribute.attribute.instItems[i] != null)
            {
                GameObject so = GameDate.Instance().InitGameObjWithZ("ObjSkill", GameDate.ResType.UI, AssistantDate[positon].transform);
                Skill skill = so.GetComponent<Skill>();
                AssistantDate[positon].skill.Add(skill);
                skill.Initial(AssistantDate[positon].attribute.attribute.instItems[i].Item as BaseEquip, AssistantDate[positon].gameObject);
                // Passive skills are prepared at once; other skills wait until they are used.
                if (skill.IsPassive)
                {
                    skill.Prepare(false);
                }
                
                so.name = AssistantDate[positon].attribute.attribute.name + AssistantDate[positon].attribute.attribute.instItems[i].Item.name;
                AssistantSkillObj.Add(so);
            }

        }
        #endregion
    }
    /// <summary>
    /// Destroys the portraits and skill objects made by AddMagician so that a rebuild starts empty.
    /// </summary>
    public void ClearMagician()
    {
        foreach (GameObject go in AssistantObj)
        { Destroy(go); }
        AssistantObj.Clear();
        foreach (GameObject go in AssistantSkillObj)
        { Destroy(go); }
        AssistantSkillObj.Clear();
    }


    /// <summary>
    /// Per-frame driver, and the order matters. Clear and door checks come first. Deferred work
    /// follows: delayed story and message, level-up effects, DelayInit, DelayOver and deferred
    /// NPCs. Loss checks and the turn or hint handling for the current mode come last.
    /// </summary>
    void Update()
    {

        if (mOutPoiont != null)
        {

            // The room counts as cleared as soon as some orthogonal neighbour of the exit is open
            // and not occupied.
            Vector2 index = posToIndex(new Vector2(mOutPoiont.transform.localPosition.x, mOutPoiont.transform.localPosition.y));
            if (!CheckIsBlockByWall(index.x, index.y))
            {
                RoomClear();
            }
        }
        
        if (GetGold != null)
        {
            GetGold.text = Room.Instance().FightResult.money.ToString();
        }

        // Outside PVE, assistant setup is enabled once any character exists, and leftover
        // portraits and skills are cleared.
        if (IsInitMagic == false)
        {
            if (People.Count != 0)
            {
                IsInitMagic = true;
                ClearMagician();
            }
        }

        if (mWaitForDate == true && BaseCharacter.CharacterList.Count != 0 && BaseCharacter.GuardList.Count != 0 && Mansion.Main.DefendList.Count != 0)
        {
            mWaitForDate = false;
            Init(false);

        }

        // The exit opens once; moving the state to 2 stops repeated calls.
        if (mRoomClear == 1 && Assign.Instance().CurStagte!=null)
        {

            mOutPoiont.GetComponent<doorLogic>().Open();
            mRoomClear = 2;
        }
        // About 0.3 s after a PVE floor result, the winner story is shown with mark 1000.
        // OnStroyEnd waits for that mark before submitting the result. The star bar is refreshed
        // with the new mark.
        if (delayShowMark != 0 && Time.time - delayShowMark >= 0.3f)
        {
            GameObject tp = GameObject.Find("top-Lilian");
            delayShowMark = 0;
            UIStory.Instance.OnStoryEnd += new UIStory.DgtStory(OnStroyEnd);
            UIStory.Instance.ShowStory(Assign.Instance().CurStagte.stage.WinnerStroy,1000);

            if (tp != null)
            {
                tp.GetComponent<BattleInfo>().UpdateStars(LevelMark);
            }
        }
        if (delaySendMessage != 0 && Time.time - delaySendMessage >= 0.3f)
        {
            SendClearMsg(0);
            delaySendMessage = 0;
        }

        // Destroyed effects compare equal to null; they are collected here and removed after the
        // loop, because a List cannot change during foreach. Among live effects only the first is
        // handled: it is shown if hidden, or else left playing. This makes the effects appear one
        // after another.
        List<GameObject> removeList = new List<GameObject>();
        foreach (GameObject go in HeroLvUpFxList)
        {
            if (go == null)
            {
                removeList.Add(go);
            }
            else
            {
                if (!go.activeInHierarchy)
                {
                    go.SetActive(true);
                    break;
                }
                else
                    break;
            }
        }

        foreach (GameObject go in removeList)
        {
            HeroLvUpFxList.Remove(go);
        }

        // Deferred rebuild and battle end are retried every frame until the level-up queue is
        // empty.
        if (mDelayInit != 0)
        {
            DelayInit();
        }
        if (mDelayOver != 0)
        {
            DelayOver();
        }
        // Deferred creation repeats Init's immediate loop; clearing the flag makes it run only
        // once.
        if (mDelayShowGuarder)
        {
            if (Assign.Instance().levelDate == null)
                return;
            for (int i = 0; i < mLevelDate.Count; i++)
            {
                AssignLiving curAssignLiving = mLevelDate[i];
                CreateNpc(curAssignLiving, false);
            }
            mBattleIsReady = true;
            mDelayShowGuarder = false;
            IsInit = true;
        }

        // The cost label shows the price at RmbRecoverTimes in the purchase table.
        if (RmbRcCost != null && PurchasetMsg.Instance().FightRecover != null)
        {
            RmbRcCost.text = PurchasetMsg.Instance().FightRecover[RmbRecoverTimes].ToString();
        }


        // Loss is checked every frame, after any rebuild above.
        CheckIslost();
        if (IsAutoMode)
        {
            UpdateTurnActive();
            // In auto mode, when no fight is running and AutoModeBegin is set, the first living
            // group-1 character starts a fight and the turn counter goes up. At most one fight
            // starts per frame.
            if (!IsInBattle && AutoModeBegin)
            {
                foreach (GameObject g in People)
                {
                    GuarderLogic l = g.GetComponent<GuarderLogic>();
                    if (l.Group == 1 && l.isLive )
                    {
                        StartAutoModeFight(l.gameObject);
                        TurnAdd();
                        break;
                    }
                }
            }
            
        }
        else
        {
            // Manual mode shows tutorial hints: first the wall hint for floor 1, then idle hints.
            ShowFirstWallFinger();
            ShowFingerIdel();

        }
    }

    /// <summary>
    /// Sets IsLost from several rules, shows the matching window and returns IsLost. Nothing here
    /// clears the flag once it is set.
    /// </summary>
    private bool CheckIslost()
    {
        if (IsInit && IsInitHero && IsInitMagician)
        {
            // Asks for up to three living heroes; an empty result means the whole party is down.
            // On recycle stages this opens the RecycleHero panel once instead of losing.
            List<GuarderLogic> glList = GetAvalibleHero(3, true, false, false);
            if (glList.Count == 0)
            {
                if (Assign.Instance().CurStagte.stage.IsRecycle)
                {

                    if (RecycleHero != null && !RecycleHero.activeInHierarchy)
                    {
                        RecycleHero.SetActive(true);

                        ShowList[] sls = RecycleHero.GetComponents<ShowList>();

                        foreach (ShowList s in sls)
                        {
                            s.Show();
                        }
                    }
                }
                else
                {
                    IsLost = true;
                }
            }
        }
        switch (Assign.Instance().Battletype)
        {
            // PVP floors are lost after 100 seconds, counted from BeginTimeFloor.
            case  BaseStage.BATTLE_TYPE.PVP:
                if (Time.time - BeginTimeFloor > 100)
                {
                    IsLost = true;
                }
                break;
            case  BaseStage.BATTLE_TYPE.排行榜:
                UILabel lb1 = null;
                UILabel lb2 = null;
                // The banner effect is created once. lb1 and lb2 are only assigned on that frame,
                // so the banner labels are written only then.
                if (fxMiddle == null && !isCreatFx)
                {
                    isCreatFx = true;
                    fxMiddle = GameDate.Instance().InitGameObjWithZ("UI-FX_TongTianTa", GameDate.ResType.特效, Panle.transform);
                    lb1 = fxMiddle.transform.FindChild("Time").FindChild("Anchor").GetComponent<UILabel>();
                    lb2 = fxMiddle.transform.FindChild("Text02").GetComponent<UILabel>();
                }

                // Seconds left on this floor, floored at 0. Example: WC_value 30, floor started at
                // 10 s, now 25 s, gives 15.
                int hold = (int)(Assign.Instance().CurStagte.stage.WC_value + BeginTimeFloor - Time.time);
                hold = hold < 0 ? 0 : hold;
                if (TimeRecoder != null)
                {
                    // Every 0.5 s the label switches between alpha 1 and alpha 0.5.
                    if (Time.time - interval > 0.5f)
                    {
                        TimeRecoder.alpha = TimeRecoder.alpha == 1 ? 0.5f : 1f;
                        interval = Time.time;
                    }
                }

                switch (Assign.Instance().CurStagte.stage.wincondition)
                {

                    // 时间 limits this floor's elapsed time. 总时间 below uses Begintime from Start
                    // instead, so it counts across all floors, while the label still shows the
                    // per-floor hold.
                    case BaseStage.WIN_CONDITION.时间:

                        if (Time.time - BeginTimeFloor > Assign.Instance().CurStagte.stage.WC_value)
                        {
                            IsLost = true;
                        }

                        if (TimeRecoder != null)
                        {
                            TimeRecoder.text = "剩余时间" + hold.ToString();
                            TimeRecoder.enabled = true;
                            if (lb1 != null && lb2 != null)
                            {
                                lb1.text = Assign.Instance().CurStagte.stage.WC_value.ToString();
                                lb2.text = "秒";
                            }
                        }

                        break;
                    case BaseStage.WIN_CONDITION.总时间:
                        if (Time.time - Begintime > Assign.Instance().CurStagte.stage.WC_value)
                        {
                            IsLost = true;
                        }
                        if (TimeRecoder != null)
                        {
                            TimeRecoder.text = "剩余时间" + hold.ToString();
                            TimeRecoder.enabled = true;
                            if (lb1 != null && lb2 != null)
                            {
                                lb1.text = Assign.Instance().CurStagte.stage.WC_value.ToString();
                                lb2.text = "秒";
                            }
                        }
                        break;
                    case BaseStage.WIN_CONDITION.回合:

                        // BeginTurn is captured at floor start, so Turn - BeginTurn counts the
                        // turns taken on this floor.
                        if (Turn - BeginTurn > Assign.Instance().CurStagte.stage.WC_value)
                        {
                            IsLost = true;
                        }

                        if (TimeRecoder != null)
                        {
                            TimeRecoder.text = "剩余回合" + (Assign.Instance().CurStagte.stage.WC_value - Turn).ToString();
                            TimeRecoder.enabled = true;
                        }
                        if (lb1 != null && lb2 != null)
                        {
                            lb1.text = Assign.Instance().CurStagte.stage.WC_value.ToString();
                            lb2.text = "回合";
                        }
                        break;
                    case BaseStage.WIN_CONDITION.总回合:
                        // 总回合 compares against the total Turn count, which nothing in this class
                        // resets.
                        if (Turn > Assign.Instance().CurStagte.stage.WC_value)
                        {
                            IsLost = true;
                        }

                        if (TimeRecoder != null)
                        {
                            TimeRecoder.text = "剩余回合" + (Assign.Instance().CurStagte.stage.WC_value - Turn).ToString();
                            TimeRecoder.enabled = true;
                            if (lb1 != null && lb2 != null)
                            {
                                lb1.text = Assign.Instance().CurStagte.stage.WC_value.ToString();
                                lb2.text = "回合";
                            }
                        }
                                    break;
                }
                break;
            
        }
        // PVE shows the first stop window. Other battle types open the fail dialog if it is not
        // already open.
        if (Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.PVE)
        {
            if (IsLost && GameStopWindow.Count > 0 && GameStopWindow[0] != null)
            {
                GameStopWindow[0].SetActive(true);
            }
        }
        else
        {

            if (IsLost && FailConfirmDLG != null && !FailConfirmDLG.activeInHierarchy)
            {
                FailConfirmDLG.SetActive(true);
            }

        }
        return IsLost;
    }
    /// <summary>
    /// Stars from hero deaths: no deaths gives 3, one death gives 2, more gives 1.
    /// </summary>
    private byte MakeMark()
    {
        byte Mark = 0;
        if (HeroDeadCount == 0)
        {
            Mark = 3;
        }
        else if (HeroDeadCount == 1)
        {
            Mark = 2;
        }
        else
        {
            Mark = 1;
        }
        return Mark;
    }
    #region 搭建场景

    /// <summary>
    /// 创建一个空格子
    /// </summary>
    /// <param name="nCol">横排第几个</param>
    /// <param name="nRow">竖排第几个</param>
    public void CreateBlock(int nCol, int nRow, bool isassmode)
    {
        // Creates the floor block for cell (nCol, nRow) under Panel_bg. The spacing is the scale
        // of the prefab's first child, measured from BlockStartPos.
        GameObject p = GameDate.Instance().InitGameObj("ObjBlock", GameDate.ResType.UI, GameObject.Find("Panel_bg").transform);

        p.transform.localPosition = new Vector3(nCol * p.transform.GetChild(0).localScale.x + BlockStartPos.x, nRow * p.transform.GetChild(0).localScale.y + BlockStartPos.y, 0);
        // rd is 1 to 3. Styled floors use rd % 2 + 1, so rd 1 or 3 picks variant 2 and rd 2 picks
        // variant 1; grass uses all three variants. Styles not listed keep the prefab's sprite.
        int rd = UnityEngine.Random.Range(1, 4);
        switch (BlockType)
        {
            case "火山":
                p.GetComponentInChildren<UISprite>().spriteName = "火山地面" + (rd % 2 + 1).ToString();
                break;
            case "沙漠":
                p.GetComponentInChildren<UISprite>().spriteName = "沙漠地面" + (rd % 2 + 1).ToString();
                break;
            case "冰川":
                p.GetComponentInChildren<UISprite>().spriteName = "冰川地面" + (rd % 2 + 1).ToString();
                break;
            case "墓地":
                p.GetComponentInChildren<UISprite>().spriteName = "墓地地面" + (rd % 2 + 1).ToString();
                break;
            case "天宫":
                UIAtlas atls = GetWallAtlas(1);
                UISprite sp=p.GetComponentInChildren<UISprite>();
                sp.atlas = atls;
                sp.spriteName = "天宫地面" + (rd % 2 + 1).ToString();
                break;
            case "山石":
                p.GetComponentInChildren<UISprite>().spriteName = "山石地面" + (rd % 2 + 1).ToString();
                break;
            case "":
            case "草地":
                p.GetComponentInChildren<UISprite>().spriteName = "grass0" + rd.ToString();
                break;

        }
        // Each block's position goes into the free-spot pool.
        ReleaseUsedPos(p.transform.localPosition);

        // The name encodes column and row, for example block_2_3.
        p.name = "block_" + nCol.ToString() + "_" + nRow.ToString();
        mBlocks.Add(p);
    }

    private void CreateSelectBlock(int nCol, int nRow)
    {

        GameObject obj;

        if (IsAutoMode)
        {
            obj = GameObject.Find("Panel1");
        }
        else
        {
            obj = GameObject.Find("SelectMask");
        }
        // Select masks use fixed 128 by 120 spacing and sit at z -110, under SelectMask or, in
        // auto mode, Panel1.
        GameObject p = GameDate.Instance().InitGameObj("SkillSelectBlock", GameDate.ResType.UI,obj.transform);
        p.transform.localPosition = new Vector3(nCol * 128 + BlockStartPos.x, nRow * 120 + BlockStartPos.y, -110);
        SelectBolck.Add(p);
    }
    public void CreateWall(int nCol, int nRow)
    {
        // Builds the wall for one cell under the row container UI_GeZi0 followed by row+1 inside
        // Panel_Wall. It styles the shadow and frame by floor style and places the wall at z -50,
        // in front of the block. A wall already stored for the cell is destroyed at once and
        // replaced.
        GameObject p = null;
        GameObject WallDark = null;
        // rd is 1 or 2, because integer Random.Range excludes its upper bound.
        int rd = UnityEngine.Random.Range(1, 3);
        Transform parent = GameObject.Find("Panel_Wall").transform;
        string parentname = "UI_GeZi0";
        Transform InWall = parent.FindChild(parentname + (nRow + 1).ToString());
        p = GameDate.Instance().InitGameObj("ObjWall", GameDate.ResType.UI, InWall);

        switch (BlockType)
        {
            case "火山":
                p.transform.FindChild("Shadow").GetComponent<UISprite>().spriteName = "火山迷雾" + rd.ToString();
                WallDark = p.transform.FindChild("Wall").FindChild("Wall_Bright").gameObject;
                WallDark.transform.FindChild("Frame").GetComponent<UISprite>().spriteName = "火山块" + rd.ToString();
                WallDark.transform.FindChild("Frame").GetComponent<UISprite>().MakePixelPerfect();
                p.transform.FindChild("Wall").FindChild("Wall_Bright").FindChild("Sprite").GetComponent<UISprite>().spriteName = "火山块" + rd.ToString();
                break;
            case "沙漠":
                p.transform.FindChild("Shadow").GetComponent<UISprite>().spriteName = "沙漠迷雾" + rd.ToString();
                WallDark = p.transform.FindChild("Wall").FindChild("Wall_Bright").gameObject;
                WallDark.transform.FindChild("Frame").GetComponent<UISprite>().spriteName = "沙漠沙块" + rd.ToString();
                WallDark.transform.FindChild("Frame").GetComponent<UISprite>().MakePixelPerfect();
                p.transform.FindChild("Wall").FindChild("Wall_Bright").FindChild("Sprite").GetComponent<UISprite>().spriteName = "沙漠沙块" + rd.ToString();
                break;
            case "冰川":
                p.transform.FindChild("Shadow").GetComponent<UISprite>().spriteName = "冰川迷雾" + rd.ToString();
                WallDark = p.transform.FindChild("Wall").FindChild("Wall_Bright").gameObject;
                WallDark.transform.FindChild("Frame").GetComponent<UISprite>().spriteName = "冰川" + rd.ToString();
                WallDark.transform.FindChild("Frame").GetComponent<UISprite>().MakePixelPerfect();
                p.transform.FindChild("Wall").FindChild("Wall_Bright").FindChild("Sprite").GetComponent<UISprite>().spriteName = "冰川" + rd.ToString();
                break;
            case "墓地":
                p.transform.FindChild("Shadow").GetComponent<UISprite>().spriteName = "墓地迷雾" + rd.ToString();
                WallDark = p.transform.FindChild("Wall").FindChild("Wall_Bright").gameObject;
                WallDark.transform.FindChild("Frame").GetComponent<UISprite>().spriteName = "墓地块" + rd.ToString();
                WallDark.transform.FindChild("Frame").GetComponent<UISprite>().MakePixelPerfect();
                p.transform.FindChild("Wall").FindChild("Wall_Bright").FindChild("Sprite").GetComponent<UISprite>().spriteName = "墓地块" + rd.ToString();
                break;
            case "天宫":
                UIAtlas atls = GetWallAtlas(1);
                UISprite shodow=p.transform.FindChild("Shadow").GetComponent<UISprite>();
                shodow.atlas = atls;
                shodow.spriteName = "天宫迷雾" + rd.ToString();
                WallDark = p.transform.FindChild("Wall").FindChild("Wall_Bright").gameObject;
                UISprite forwall = WallDark.transform.FindChild("Frame").GetComponent<UISprite>();
                forwall.atlas = atls;
                forwall.spriteName = "天宫块" + rd.ToString();
                forwall.MakePixelPerfect();
                UISprite forwall1=p.transform.FindChild("Wall").FindChild("Wall_Bright").FindChild("Sprite").GetComponent<UISprite>();
                forwall1.atlas = atls;
                forwall1.spriteName = "天宫块" + rd.ToString();
                break;
            case "山石":
                p.transform.FindChild("Shadow").GetComponent<UISprite>().spriteName = "山石迷雾" + rd.ToString();
                WallDark = p.transform.FindChild("Wall").FindChild("Wall_Bright").gameObject;
                WallDark.transform.FindChild("Frame").GetComponent<UISprite>().spriteName = "山石块" + rd.ToString();
                WallDark.transform.FindChild("Frame").GetComponent<UISprite>().MakePixelPerfect();
                p.transform.FindChild("Wall").FindChild("Wall_Bright").FindChild("Sprite").GetComponent<UISprite>().spriteName = "山石块" + rd.ToString();
                break;
            case "":
            case "草地":
                p.transform.FindChild("Shadow").GetComponent<UISprite>().spriteName = "wall_disable" + rd.ToString();
                WallDark = p.transform.FindChild("Wall").FindChild("Wall_Bright").gameObject;
                WallDark.transform.FindChild("Frame").GetComponent<UISprite>().spriteName = "frame" + rd.ToString();
                break;

        }
        // Wall spacing comes from the scale of the wall sprite, not the block's child scale.
        Vector3 WallBlockScale = p.transform.FindChild("Wall").FindChild("Wall_Bright").FindChild("Sprite").localScale;
        // Names join column and row digits, so column 1, row 2 gives Wall12.
        p.name = "Wall" + nCol.ToString() + nRow.ToString();
        WallDark.name = "Wall_Bright" + nCol.ToString() + nRow.ToString();
        p.transform.localPosition = new Vector3(nCol * WallBlockScale.x + BlockStartPos.x, nRow * WallBlockScale.y + BlockStartPos.y, -50);
        // The wall logic keeps its own grid coordinate, so clicks can be traced back to this cell.
        p.GetComponentInChildren<wallLogic>().SetCoordinate(nCol, nRow);
        if (mWalls[nCol, nRow] == null)
        {
            mWalls[nCol, nRow] = p;
        }
        else
        {
            DestroyImmediate(mWalls[nCol, nRow]);
            mWalls[nCol, nRow] = p;
        }
    }


    /// <summary>
    /// Creates skill objects for a character's equipped items, but only where the base character
    /// has a skill in that slot and the unlock level is reached. For example, unlockLv 10 on a
    /// level 8 character is skipped. Each skill goes under SkillManager and into the character's
    /// skill list.
    /// </summary>
    public void InitCharacterSkill(GameObject newGuarder)
    {

        InstCharacter attribute = newGuarder.GetComponent<GuarderLogic>().attribute.attribute;
        if (attribute != null)
        {
            for (int i = 0; i < attribute.instItems.Length; i++)
            {
                if (attribute.bsc.skills[i] != null)
                {

                    if ((attribute.instItems[i].Item as BaseEquip).unlockLv > attribute.Lv)
                        continue;
                    GameObject gb = GameDate.Instance().InitGameObj("ObjSkill", GameDate.ResType.UI, SkillManager.transform);
                    gb.name = attribute.bsc.name + attribute.instItems[i].Item.name;
                    Skill s = gb.GetComponent<Skill>();
                    s.Initial(attribute.instItems[i].Item as BaseEquip, newGuarder);
                    newGuarder.GetComponent<GuarderLogic>().skill.Add(s);
                }
            }
        }
    }
    public GameObject CreateCharacter(AssignLiving AL, bool isActive)
    {
        // Places a level-data character at its cell (z -100 under Panle), builds its avatar and
        // skills, registers it on the block and in People, and hides it unless isActive is true or
        // its role type is 现形.
        InstCharacter curinterver = AL.attribute;
        GameObject newGuarder = null;


        newGuarder = GameDate.Instance().InitGameObjWithZ("ObjGuarderBattle", GameDate.ResType.UI);
        if (Panle == null)
        {
            Panle = GameObject.Find("Panel1");
        }
        newGuarder.transform.parent = Panle.transform;
        newGuarder.transform.localScale = new Vector3(1, 1, 1);
        Vector2 BlockPos = IndexToPos(AL.index);
        newGuarder.transform.localPosition = new Vector3(BlockPos.x, BlockPos.y, -100);
        if (curinterver == null)
        {
            return null;
        }


        // The avatar prefab is loaded by the character's base name; if that fails, the method
        // returns null.
        GameObject Ava = GameDate.Instance().InitGameObjWithZ(curinterver.bsc.name, GameDate.ResType.角色, newGuarder.transform.FindChild("Animation").transform);
        if (Ava == null)
        {
            Debug.Log(curinterver.bsc.name + "创建失败");
            return null;
        }
        Ava.name = curinterver.bsc.name;
       
        newGuarder.GetComponent<GuarderLogic>().attribute = AL;
        newGuarder.GetComponent<GuarderLogic>().Avator = Ava; 
        InitCharacterSkill(newGuarder);
        mPeopleInRoom.Add(newGuarder);

        // Counted here and lowered by RemoveGuarder.
        LevelsNumberOfGuarder++;


        BelongToBlock(AL.index, newGuarder);
        newGuarder.SetActive(isActive);
        // 现形 characters break their own wall and are always visible.
        if (curinterver.bsc.roleType == BaseCharacter.ROLE_TYPE.现形)
        {
            SetWallBroken(AL.index.x, AL.index.y);
            newGuarder.GetComponent<GuarderLogic>().DirectAppear = true;
            isActive = true;
            newGuarder.SetActive(true);
        }
        // BOSS avatars are moved 55 units down, and their name label is shown.
        if (curinterver.bsc.roleType == BaseCharacter.ROLE_TYPE.BOSS)
        {
            Ava.transform.parent.localPosition = new Vector3(0, -55, -0.1f);
            newGuarder.transform.FindChild("name").gameObject.SetActive(true);
        }
        if (isActive)
            VisibleEnemy.Add(newGuarder);
        // The name is the base name followed by the 1-based column and row, so index (2,3) appends
        // 34.
        newGuarder.name = curinterver.bsc.name + (AL.index.x + 1).ToString() + (AL.index.y + 1).ToString(); ;
        return newGuarder;
    }

    /// <summary>
    /// Calls SetBroken(false) on the cell's wall and returns its result; returns false when the
    /// cell has no wall.
    /// </summary>
    public bool SetWallBroken(float x, float y)
    {
        if (mWalls[(int)x, (int)y] != null)
        {
            return mWalls[(int)x, (int)y].GetComponentInChildren<wallLogic>().SetBroken(false);
        }
        return false;
    }
    /// <summary>
    /// A cell without a wall counts as broken.
    /// </summary>
    public bool IsWallBroken(float x, float y)
    {
        if (mWalls[(int)x, (int)y] != null)
        {
            return mWalls[(int)x, (int)y].GetComponentInChildren<wallLogic>().isBroken;
        }
        return true;
    }
    /// <summary>
    /// 创建AI角色
    /// </summary>
    /// <param name="cr"></param>
    /// <param name="Group"></param>
    /// <param name="index"></param>
    /// <returns></returns>
   
    public GuarderLogic CreateCharacter(InstCharacter cr, ushort Group, int index)
    {
        // Creating a character this way switches the room into auto mode. index is a flat slot:
        // column index % 5, row index / 5, so 7 gives (2,1).
        IsAutoMode = true;
        GameObject gb = GameDate.Instance().InitGameObjWithZ("ObjGuarderBattle", GameDate.ResType.UI);
        gb.name = cr.bsc.name;
        GuarderLogic ss = gb.GetComponent<GuarderLogic>();
        ss.attribute = new AssignLiving();
        ss.attribute.attribute = cr;
        ss.Group = Group;
        ss.FormGroupId = Group;
        ss.IsAutoMode = true;
        ss.IsBorn = true;
        ss.attribute.index = new Vector2(index % 5, index / 5);
        GameObject Ava = GameDate.Instance().InitGameObj(cr.bsc.name, GameDate.ResType.角色, gb.transform.FindChild("Animation").transform);
        if (Ava == null)
        {
            return null;
        }
        Ava.name = cr.bsc.name;
        ss.Avator = Ava;
        // For groups other than 0 the pool entry removed is shifted 3 rows up, so the two sides
        // take different rows of the pool.
        mLocationAvailable.Remove(new Vector2(ss.attribute.index.x, ss.attribute.index.y + (Group == 0 ? 0f : 3f)));
        mPeopleInRoom.Add(gb);
       
        return ss;
    }

    /// <summary>
    /// Builds skills for every character currently in People.
    /// </summary>
    public void ActiveSkill()
    {
        foreach (GameObject g in People)
        {
            InitCharacterSkill(g);
        }
    }


    /// <summary>
    /// Reveals what lies at wall cell (x, y). The first object there is shown, and neighbour
    /// shadows are lifted unless that object is an obstacle. A character standing on the cell is
    /// shown and added to VisibleEnemy, and SeIsLocked(false, false) is applied to the eight walls
    /// around it. The wall object itself stays.
    /// </summary>
    public void DestoryWall(int x, int y)
    {
        string ItemName = EnableObjBehindWall(x, y, mNpc);

        // Instantiated objects take their prefab's name with (Clone) appended, so Contains detects
        // obstacles. An empty name, meaning nothing was found, also lifts the shadows.
        if (!ItemName.Contains("ObjZhangAi"))
        {
            SetEnableNeighborWall(x, y, true);
        }
        for (int i = 0; i < mPeopleInRoom.Count; i++)
        {
            if (mWalls[x, y] != null)
            {
                if (mPeopleInRoom[i] == null)
                {
                    continue;
                }
                // Matching uses exact equality of local x and y with the wall's position.
                if (mPeopleInRoom[i].transform.localPosition.x == mWalls[x, y].transform.localPosition.x)
                {
                    if (mPeopleInRoom[i].transform.localPosition.y == mWalls[x, y].transform.localPosition.y)
                    {
                        SetLockNeighborWall(x, y, false, false);
                        mPeopleInRoom[i].SetActive(true);
                        VisibleEnemy.Add(mPeopleInRoom[i]);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Applies SeIsLocked to the active walls around (indexX, indexY): up to eight, excluding the
    /// centre. Scanning the whole grid with a distance of at most 1 per axis handles edges without
    /// bounds checks.
    /// </summary>
    public void SetLockNeighborWall(float indexX, float indexY, bool enable,bool isForce)
    {

        for (int i = 0; i < nColOfWall; i++)
            for (int j = 0; j < nRawOfWall; j++)
            {
                if (Mathf.Abs(i - indexX) <= 1 && Mathf.Abs(j - indexY) <= 1)
                {
                    if (i != indexX || j != indexY)
                    {
                        if (mWalls[i, j] != null && mWalls[i, j].activeSelf)
                        {

                            mWalls[i, j].GetComponentInChildren<wallLogic>().SeIsLocked(enable, isForce);
                        }
                    }

                }
            }
    }

    /// <summary>
    /// Sets the shadow on the active orthogonal neighbours, up to four; diagonal cells are not
    /// included.
    /// </summary>
    public void SetEnableNeighborWall(float x, float y, bool enable)
    {
        for (int i = 0; i < nColOfWall; i++)
            for (int j = 0; j < nRawOfWall; j++)
            {
                if ((Mathf.Abs(i - x) == 1 && j == y) || (Mathf.Abs(j - y) == 1 && i == x))
                {
                    if (mWalls[i, j] != null && mWalls[i, j].activeSelf)
                    {
                        mWalls[i, j].GetComponentInChildren<wallLogic>().SetShadow(enable);
                    }
                }
            }
    }

    /// <summary>
    /// Returns false (not blocked) when some orthogonal neighbour of (x, y) has no wall or a broken
    /// wall and holds no revealed character of a group other than 0, no obstacle and no tomb. A
    /// dead revealed character there with FormGroupId 31 also makes it return false at once.
    /// Otherwise returns true.
    /// </summary>
    public bool CheckIsBlockByWall(float x, float y)
    {
        for (int i = 0; i < nColOfWall; i++)
            for (int j = 0; j < nRawOfWall; j++)
            {
                if ((Mathf.Abs(i - x) == 1 && j == y) || (Mathf.Abs(j - y) == 1 && i == x))
                {
                    if (mWalls[i, j] == null || mWalls[i, j].GetComponentInChildren<wallLogic>().isBroken)
                    {
                        bool occupied = false;
                        foreach (GameObject t in VisibleEnemy)
                        {
                            if (t == null)
                                continue;
                            GuarderLogic ga = t.GetComponent<GuarderLogic>();
                            // Group 0 characters never occupy a cell for this check.
                            if (ga.Group == 0) continue;
                            Vector2 idx = ga.attribute.index;
                            if (idx == new Vector2(i, j))
                            {
                                if (ga == null || (!ga.isLive && ga.FormGroupId == 31))
                                {

                                    return false;
                                }
                                occupied = true;
                                break;
                            }
                        }
                        if (occupied)
                            continue;
                        foreach (Vector2 t in zhangaiPos)
                        {
                            if (t == new Vector2(i, j))
                            {
                                occupied = true;
                                break;
                            }
                        }
                        if (occupied)
                            continue;

                        for (int ii = 0; ii < 4 && !occupied; ii++)
                        {
                            if (Tombs[ii] != null)
                            {
                                foreach (GameObject t in Tombs[ii])
                                {
                                    if (t != null && posToIndex(t.transform.localPosition) == new Vector2(i, j))
                                    {
                                        occupied = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (occupied)
                            continue;

                        // An open, empty neighbour means the cell can be reached.
                        return false;
                    }
                }
            }
        return true;
    }

    public AssignLiving AddGuarder(InstCharacter gd, BaseStage.NPC_TYPE type)
    {
        AssignLiving al = new AssignLiving();
        return al;
    }

    /// <summary>
    /// Only the block ownership is moved; the caller still sets the object's own position.
    /// </summary>
    public void ResetGuarderPos(Vector2 OraPos, Vector2 DesPos, bool isExchange)
    {
        ExchangBelongBlock(OraPos, DesPos);
    }

    /// <summary>
    /// Moves the occupant of one block to another and adds a tween between the two block positions
    /// at z -110. Nothing happens when the indexes are equal, when a flat index x*6+y reaches the
    /// block count, or when the source block is empty.
    /// </summary>
    private void ExchangBelongBlock(Vector2 OraIndex, Vector2 DesIndex)
    {
        if (OraIndex == DesIndex)
            return;
        if (OraIndex.x * 6 + OraIndex.y >= mBlocks.Count)
            return;
        if (DesIndex.x * 6 + DesIndex.y >= mBlocks.Count)
            return;
        BlockLogic oraBlockLogic = mBlocks[(int)(OraIndex.x * 6 + OraIndex.y)].GetComponentInChildren<BlockLogic>();
        BlockLogic desBlockLogic = mBlocks[(int)(DesIndex.x * 6 + DesIndex.y)].GetComponentInChildren<BlockLogic>();
        if (oraBlockLogic != null && desBlockLogic != null)
        {
            if (oraBlockLogic.ObjOnBlock != null)
            {
                desBlockLogic.ObjOnBlock = oraBlockLogic.ObjOnBlock;
                oraBlockLogic.ObjOnBlock = null;
                TweenPosition ts = desBlockLogic.ObjOnBlock.AddComponent<TweenPosition>();
                ts.from = IndexToPos(new Vector3(OraIndex.x, OraIndex.y));
                ts.from += new Vector3(0, 0, -110);
                ts.to = IndexToPos(new Vector3(DesIndex.x, DesIndex.y));
                ts.to += new Vector3(0, 0, -110);
                ts.enabled = true;
            }
        }

    }

    /// <summary>
    /// Removes the character at grid index: it fires EnemyDieEvent, drops matching revealed
    /// entries, frees the position and the level data, and destroys the object. Returns false when
    /// no character stands there.
    /// </summary>
    public bool RemoveGuarder(Vector2 index, InstCharacter attribute)
    {
        if (EnemyDieEvent != null)
        {
            EnemyDieEvent.Invoke();
        }
        for (int i = 0; i < VisibleEnemy.Count; i++)
        {
            if (VisibleEnemy[i] != null)
                if (index == posToIndex(VisibleEnemy[i].transform.localPosition))
                {
                    VisibleEnemy.RemoveAt(i);
                }
        }
        for (int i = 0; i < mPeopleInRoom.Count; i++)
        {
            if (mPeopleInRoom[i] == null)
            {
              
                continue;
            }
            Vector2 curp = new Vector2(mPeopleInRoom[i].transform.localPosition.x, mPeopleInRoom[i].transform.localPosition.y);
            if (posToIndex(curp) == index)
            {
                LevelsNumberOfGuarder--;
                ReleaseUsedPos(IndexToPos(index));
                // Every level-data entry at that index is removed, so a later Init will not create
                // it again.
                for (int j = 0; j < mLevelDate.Count; j++)
                {
                    if (mLevelDate[j].index == index)
                    {
                        mLevelDate.RemoveAt(j);
                        
                    }
                }
                GameObject ob = mPeopleInRoom[i];
                mPeopleInRoom.RemoveAt(i);
                // DestroyImmediate removes the object within this frame, so later checks in the
                // same frame no longer find it.
                DestroyImmediate(ob);
                return true;
            }
        }
        return false;
    }

    //随机改变位置 
    public void ResetAllGuarderPos()
    {

        // Each object draws a new random spot before releasing its old one, so it never draws its
        // own spot. Assigning a Vector2 to localPosition sets z to 0.
        foreach (GameObject Pl in mPeopleInRoom)
        {

            Vector2 DesPos = GetAvailblePos();
            ResetGuarderPos(posToIndex(new Vector2(Pl.transform.localPosition.x, Pl.transform.localPosition.y)), posToIndex(DesPos), false);
            ReleaseUsedPos(new Vector2(Pl.transform.localPosition.x, Pl.transform.localPosition.y));
            Pl.transform.localPosition = DesPos;

        }
        foreach (GameObject nc in mNpc)
        {

            Vector2 DesPos = GetAvailblePos();
            ResetGuarderPos(posToIndex(new Vector2(nc.transform.localPosition.x, nc.transform.localPosition.y)), posToIndex(DesPos), false);
            ReleaseUsedPos(new Vector2(nc.transform.localPosition.x, nc.transform.localPosition.y));
            nc.transform.localPosition = DesPos;

        }
        // The entrance moves last, and only if it exists.
        GameObject insr = mStartPoint;
        if (mStartPoint == null)
        {
            return;
        }
        Vector2 DesPos1 = GetAvailblePos();
        ResetGuarderPos(posToIndex(new Vector2(insr.transform.localPosition.x, insr.transform.localPosition.y)), posToIndex(DesPos1), false);
        ReleaseUsedPos(new Vector2(insr.transform.localPosition.x, insr.transform.localPosition.y));
        insr.transform.localPosition = DesPos1;
    }



    /// <summary>
    /// Returns the live list shared with Assign, not a copy.
    /// </summary>
    public List<AssignLiving> GetLevleDate()
    {
        return mLevelDate;
    }

    #endregion

    #region 辅助函数
    /// <summary>
    /// Registers obj as standing on block x*6+y; indexes at or past the block count are ignored.
    /// </summary>
    private void BelongToBlock(Vector2 pos, GameObject obj)
    {
        int i = (int)(pos.x * 6 + pos.y);
        if (i < mBlocks.Count)
        {
            mBlocks[i].GetComponentInChildren<BlockLogic>().StandOnBlock(obj);
        }
    }

    /// <summary>
    /// 把一个物体安放在地块上
    /// </summary>
    /// <param name="Perfb">加载的物体路径</param>
    /// <param name="idx">物体摆放的坐标</param>
    /// <returns>返回创建好的gameobject</returns>
    private GameObject AttachObjToBlock(string Perfb, Vector2 idx)
    {
        // Keeps the prefab's own z, takes x and y from the block, and removes that position from
        // the free-spot pool.
        Vector2 pos = IndexToPos(idx);

        GameObject newObj = (GameObject)Instantiate(Resources.Load(Perfb));
        float objPosZ = newObj.transform.localPosition.z;
        newObj.transform.parent = Panle.transform;
        newObj.transform.localScale = new Vector3(1, 1, 1);
        newObj.transform.localPosition = new Vector3(pos.x, pos.y, objPosZ);

        BelongToBlock(idx, newObj);
        mLocationAvailable.Remove(pos);
        return newObj;
    }

    /// <summary>
    /// 获得没有放置怪物的坐标
    /// </summary>
    /// <returns>可以放置的坐标</returns>
    private Vector2 GetAvailblePos()
    {
        // Picks a random pool entry and removes it, so the pool must not be empty.
        int count = UnityEngine.Random.Range(0, mLocationAvailable.Count - 1);
        Vector2 v = mLocationAvailable[count];
        mLocationAvailable.RemoveAt(count);
        return v;
    }

    /// <summary>
    /// 检测坐标是否可用
    /// </summary>
    /// <param name="pos">待检测坐标</param>
    /// <returns></returns>
    private bool IsAvaliablePos(Vector2 pos)
    {
        // Membership test by exact Vector2 equality against the pool.
        return mLocationAvailable.Contains(pos);
    }

    /// <summary>
    /// 顺序获取可用坐标
    /// </summary>
    /// <returns>如果失败则返回（-1，-1）</returns>
    private Vector2 GetOrderPos()
    {
        // Scans rows 5 down to 1 and columns 0 to 5, returns the first block position still in the
        // pool and removes it. Returns (-1,-1) when none is free.
        for (int i = 5; i > 0; i--)
        {
            for (int j = 0; j < 6; j++)
            {
                Vector2 out_pos = IndexToPos(new Vector2(j, i));
                if (IsAvaliablePos(out_pos))
                {
                    mLocationAvailable.Remove(out_pos);
                    return out_pos;
                }

            }
        }

        return new Vector2(-1, -1);
    }

    /// <summary>
    /// 从坐标获得索引
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    private Vector2 posToIndex(Vector2 pos)
    {
        // Linear search for a block at exactly this x and y. The flat position i maps to (i / 6, i
        // % 6), so 13 gives (2, 1). Returns (-1,-1) when no block matches.
        for (int i = 0; i < mBlocks.Count; i++)
        {
            if (pos.x == mBlocks[i].transform.localPosition.x)
            {
                if (pos.y == mBlocks[i].transform.localPosition.y)
                {
                    Vector2 index_out = new Vector2(i / 6, i % 6);
                    return index_out;
                }
            }
        }
        return new Vector2(-1, -1);
    }

    /// <summary>
    /// 从索引获得坐标,失败时返回（0，0）
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private Vector2 IndexToPos(Vector2 index)
    {

        // Index (2,1) maps to flat 13. Flat values at or past the block count give (0,0).
        int idx = (int)index.x * 6 + (int)index.y;
        if (idx >= mBlocks.Count)
            return new Vector2(0, 0);
        Transform bl = mBlocks[idx].transform;

        return new Vector2(bl.localPosition.x, bl.localPosition.y);
    }

    /// <summary>
    /// 把坐标加回可用坐标序列
    /// </summary>
    /// <param name="pos"> 使用过的坐标</param>
    private void ReleaseUsedPos(Vector2 pos)
    {
        // Adds a position back to the pool, so GetAvailblePos can pick it again.
        mLocationAvailable.Add(pos);
    }

    #endregion

    #region 辅助函数-备用
    public void ClearItem(bool playFx)
    {
        // Empties every filled slot; playFx adds a vanish effect on each slot that had an item.
        foreach (GameObject gb in ItemSlots)
        {
            if (gb == null)
                continue;
            itemLogic it = gb.GetComponentInChildren<itemLogic>();
            if (gb != null && it.item != null)
            {
                it.RemoveItem();
                if (playFx)
                    GameDate.Instance().InitGameObjWithZ("FX_ZhengFuXiaoShi", GameDate.ResType.特效, gb.transform);
            }

        }
    }
    public byte AddItem(AssignLiving item)
    {
        // In 征募卫兵 and 智勇夺金 the first pass takes the first empty slot with count 1. Other types
        // first look for a slot holding the same StructionName and stack onto it. Returns the slot
        // value, which is always 1, or 0 when nothing fits.
        foreach (GameObject go in ItemSlots)
        {
            if (go == null)
                continue;
            itemLogic il = go.GetComponentInChildren<itemLogic>();
            if (Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.征募卫兵 || Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.智勇夺金)
            {
                if (il.item == null)
                {
                    il.item = item;
                    il.slot = 1;
                    il.count = 1;
                    il.init();
                    return (byte)il.slot;
                }
            }
            else
            {
                if (il.item != null)
                {
                    if (il.item.StructionName == item.StructionName)
                    {
                        il.item = item;
                        il.slot = 1;
                        il.count++;
                        il.init();
                        return (byte)il.slot;
                    }
                }
            }
        }
        // Fallback pass: the first empty slot takes the item and its count goes up by one.
        foreach (GameObject go in ItemSlots)
        {
            if (go == null)
                continue;
            itemLogic il = go.GetComponentInChildren<itemLogic>();
            if (il.item == null)
            {
                il.item = item;
                il.slot = 1;
                il.count++;
                il.init();
                return (byte)il.slot;
            }
        }
        return 0;
    }
    /// <summary>
    /// Returns false when any slot is empty or already holds this name, meaning the item could
    /// still be added.
    /// </summary>
    public bool CheckItemFull(string name)
    {
        foreach (GameObject go in ItemSlots)
        {
            if (go == null)
                continue;
            itemLogic il = go.GetComponentInChildren<itemLogic>();
            if (il.item == null || il.item.StructionName == name)
            {
                return false;
            }
        }
        return true;
    }
    public void RemoveItem(int slot)
    {
        // slot is 1-based, so slot 1 removes entry 0. A slot beyond the list is ignored.
        if (mItemList.Count > slot - 1)
        {
            mItemList.RemoveAt(slot - 1);
        }
    }

    /// <summary>
    /// Attaches a level-data object to its cell, or to a random free spot when its index is
    /// (-1,-1). It adds the object to RoomDate, writes the chosen index back into the entry and
    /// links the entry to the object's NpcLogic.
    /// </summary>
    private GameObject AttachNpcToRoom(AssignLiving character, List<GameObject> RoomDate, string objAssign, string objBattle, bool isActive, List<Vector2> Forbiden)
    {
        if (character == null)
            return null;
        Vector2 idx;
        if (character.index == new Vector2(-1, -1))
        {
            idx = posToIndex(GetAvailblePos());
        }
        else
        {
            idx = character.index;
        }
        GameObject g = AttachObjToBlock(objAssign, idx);
        RoomDate.Add(g);
        character.index = idx;

        if (g != null && g.GetComponentInChildren<NpcLogic>() != null)
        {
                g.GetComponentInChildren<NpcLogic>().InstNpc = character;
        }
        // Objects created inactive stay hidden until a wall in front of them is cleared.
        g.SetActive(isActive);

        return g;
    }

    /// <summary>
    /// 尝试激活指定墙里的物体
    /// </summary>
    /// <param name="wallposx">墙X坐标</param>
    /// <param name="wallposy">墙Y坐标</param>
    /// <param name="Objs">墙里的物体List</param>
    /// <returns>如果返回“”则没有物体被查找并激活，否则返回激活的对象名称</returns>
    private string EnableObjBehindWall(int wallposx, int wallposy, List<GameObject> Objs)
    {
        // Only the first object at the wall's exact position is shown; its BoxCollider is also
        // enabled.
        for (int i = 0; i < Objs.Count; i++)
        {
            if (mWalls[wallposx, wallposy] != null && Objs[i] != null)
            {
                if (Objs[i].transform.localPosition.x == mWalls[wallposx, wallposy].transform.localPosition.x)
                {
                    if (Objs[i].transform.localPosition.y == mWalls[wallposx, wallposy].transform.localPosition.y)
                    {
                        Objs[i].SetActive(true);
                        BoxCollider col = Objs[i].GetComponentInChildren<BoxCollider>();
                        if (col != null)
                        {
                            col.enabled = true;
                        }
                        return Objs[i].name;
                    }
                }
            }
        }
        return string.Empty;
    }


    /// <summary>
    /// Counts down one per kill condition for every dead character whose base name matches it; a
    /// count at or below 0 means cleared. Example: one condition with two dead matches ends at -1,
    /// which counts as cleared. With no conditions the room never clears this way.
    /// </summary>
    private bool CheckIsClear()
    {
        if (Assign.Instance().CurStagte.stage == null)
        {
            return false;
        }
        else
        {


            int requestClear = Assign.Instance().CurStagte.stage.KillCondition.Count;
            if (requestClear == 0)
            {
                return false;
            }
            foreach (BaseStage.ConditionInfo ci in Assign.Instance().CurStagte.stage.KillCondition)
            {
                foreach (GameObject t in mPeopleInRoom)
                {
                    if (t == null)
                        continue;
                    GuarderLogic ga = t.GetComponent<GuarderLogic>();
                    if (ci.name == ga.attribute.attribute.bsc.name)
                    {
                        if (!ga.isLive)
                        {
                            requestClear--;
                        }
                    }

                }
            }
            if (requestClear > 0)
            {
                return false;
            }

            // Moves the state only from 0, so an already opened exit stays at 2.
            if (mRoomClear == 0)
            {
                mRoomClear = 1;
            }
            return true;
        }
    }


    /// <summary>
    /// Marks the room cleared; Update opens the exit on the next frame.
    /// </summary>
    public void RoomClear()
    {
        if (mRoomClear == 0)
        {
            mRoomClear = 1;
        }
    }
    #endregion

    /// <summary>
    /// Fills the fight result with first-seen characters, the heroes present (only when HpRecover
    /// is true), pickups, star marks and MM's name.
    /// </summary>
    public void SaveResult(bool HpRecover)
    {
        Instance().mFightresult.FirstFaceNpces = Instance().OldFace;
        for (int i = 0; i < Mansion.Main.Formation.Length; i++)
        {
            InstCharacter h = Mansion.Main.GetHero(Mansion.Main.Formation[i]);
            if (h != null)
            {
                FightResult.HeroInfo hf = new FightResult.HeroInfo();
                hf.name = h.name;
                if (HpRecover)
                {
                    Instance().mFightresult.formations.Add(hf);
                }
            }
        }
        Instance().mFightresult.PickInfos = Instance().PickItems;
        Instance().mFightresult.Mark = Instance().LevelMark;
        if (Instance().MM.attribute != null)
        {
            mFightresult.mmFormation = Instance().MM.attribute.attribute.name;
        }
    }
    /// <summary>
    /// Sends the end-of-floor result for the current battle type. It returns early while a delayed
    /// send or a mark display is pending. A non-zero delay only records the target time.
    /// </summary>
    public void SendClearMsg(float delay)
    {
        if (delaySendMessage != 0 || delayShowMark != 0)
            return;
        if (delay != 0)
        {
            delaySendMessage = delay + Time.time;
            return;
        }
        bool IsStageOver,isStageFinish;
        // Both flags are true only on the last floor; 排行榜 may then set isStageFinish false after
        // submitting.
        IsStageOver =   isStageFinish = Assign.Instance().CurStagte.stage.floor == Assign.Instance().CurStagte.stage.FloorCount;

        switch (Assign.Instance().Battletype)
        {
		case BaseStage.BATTLE_TYPE.排行榜:
            if (!CheckIslost())
            {
                // When not lost, submits the next floor number, current + 1.
                FightMsg.Instance().SubmitPVEInfinite((byte)(Assign.Instance().CurStagte.stage.floor+1));
                isStageFinish = false;
            }
            
            
            break;
        case BaseStage.BATTLE_TYPE.PVE:
            // A mark is added only when it is the next one in order: with two marks stored, floor
            // 3 adds one, while replaying floor 2 adds none.
            if (Instance().LevelMark.Count + 1 == Assign.Instance().CurStagte.stage.floor)
                Instance().LevelMark.Add(MakeMark());
            delayShowMark = Time.time;
            break;
        case BaseStage.BATTLE_TYPE.PVP:
            FightResultPVP fp = new FightResultPVP();
            // Empty formation entries are skipped, and each hero's base name is reported.
            foreach (string s in Mansion.Main.Formation)
            {
                if (s == string.Empty)
                    continue;
                FightResult.HeroInfo hf = new FightResult.HeroInfo();
                hf.name = Mansion.Main.GetHero(s).bsc.name;
                fp.formations.Add(hf);
            }
            fp.FirstFaceNpces = Instance().OldFace;
            FightMsg.Instance().SubmitPVPOver(true,fp);
            
            break;
        case BaseStage.BATTLE_TYPE.智勇夺金:

            FightMsg.Instance().SubmitPVEGetMoney(IsStageOver, Instance().FightResult);
            break;
        case BaseStage.BATTLE_TYPE.征募卫兵:
            FightMsg.Instance().SubmitPVEGetGuard(IsStageOver, Instance().FightResult);
            break;
        case BaseStage.BATTLE_TYPE.新手教程:
            FightMsg.Instance().SubmitPrimerStageOver(Assign.Instance().CurStagte.stage.name, Instance().FightResult);
            break;
        case BaseStage.BATTLE_TYPE.测试布防:
            Assign.Instance().LoadLastLevel();
            break;
        }
        // SaveResult runs for every battle type; hero info is only added when isStageFinish is
        // true.
        SaveResult(isStageFinish);

    }

    private void MessageHasKey(string text)
    {
        // Shows a message box with the given text under the Camera object.
        GameObject MsgBox = GameDate.Instance().InitGameObj("MessageBox", GameDate.ResType.UI, GameObject.Find("Camera").transform);
        MsgBox.transform.localPosition = new Vector3(0, 0, -10);
        MsgBox.GetComponentInChildren<UILabel>().text = text;
    }

    /// <summary>
    /// Returns a random free cell: in auto mode from the pool, otherwise from a 5 by 6 scan for
    /// blocks with no occupant and no wall. Returns (-1,-1) when the scan finds none.
    /// </summary>
    public Vector2 GetPosIndexEmpty()
    {
        if (IsAutoMode)
        {
            return mLocationAvailable[UnityEngine.Random.Range(0, mLocationAvailable.Count - 1)];
        }
        List<Vector2> oritain = new List<Vector2>(); 
        for (int j = 0; j < 5; j++)
        {
            for (int i = 0; i < 6; i++)
            {
                if (mBlocks[j * 6 + i].GetComponentInChildren<BlockLogic>().ObjOnBlock == null && mWalls[j, i] == null)
                {
                    oritain.Add(new Vector2(j, i));
                    
                }

            }
        }
        if (oritain.Count == 0)
        {
            return new Vector2(-1, -1);
        }
        return oritain[UnityEngine.Random.Range(0, oritain.Count - 1)];
    }
    /// <summary>
    /// In auto mode this returns the pool list itself, so changes made by the caller affect the
    /// room.
    /// </summary>
    public List<Vector2> GetAllPosIndexEmpty()
    {
        List<Vector2> oritain = new List<Vector2>(); 
		if (!IsAutoMode)
        {
            for (int j = 0; j < 5; j++)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (mBlocks[j * 6 + i].GetComponentInChildren<BlockLogic>().ObjOnBlock == null && mWalls[j, i] == null)
                    {
                        oritain.Add(new Vector2(j, i));

                    }

                }
            }
        }
        else
        {
            oritain = mLocationAvailable;
        }
       return oritain;
    }
    /// <summary>
    /// Collects cells in a 5 by 6 scan whose block has no occupant but which still have a wall, and
    /// returns one at random, or (-1,-1) when there is none.
    /// </summary>
    public Vector2 GetPosIndexEmptyWall()
    {
        float cx = -1, cy = -1;
        List<Vector2> oritain = new List<Vector2>(); 
        for (int j = 0; j < 5; j++)
        {
            for (int i = 0; i < 6; i++)
            {
                if (mBlocks[j * 6 + i].GetComponentInChildren<BlockLogic>().ObjOnBlock == null && mWalls[j, i] != null)
                {
                    oritain.Add(new Vector2(j, i));

                }

            }
        }
        if (oritain.Count == 0)
        {
            return new Vector2(-1, -1);
        }
        if (cx != -1)
        {

            foreach (Vector2 v in oritain)
            {
                if (System.Math.Abs(cx - v.x) <= 1 && System.Math.Abs(cy - v.y) <= 1)
                {
                    return v;
                }
            }

            return oritain[UnityEngine.Random.Range(0, oritain.Count - 1)];
        }
        else
        {
            return oritain[UnityEngine.Random.Range(0, oritain.Count - 1)];
        }
    }

    /// <summary>
    /// Same scan, but it prefers the first candidate in scan order within one cell of (x, y). x
    /// equal to -1 means no preference.
    /// </summary>
    public Vector2 GetPosIndexEmptyWall(float x, float y)
    {
        List<Vector2> oritain = new List<Vector2>(); 
        for (int j = 0; j < 5; j++)
        {
            for (int i = 0; i < 6; i++)
            {
                if (mBlocks[j * 6 + i].GetComponentInChildren<BlockLogic>().ObjOnBlock == null && mWalls[j, i] != null)
                {
                    oritain.Add(new Vector2(j, i));

                }

            }
        }
        if (oritain.Count == 0)
        {
            return new Vector2(-1, -1);
        }
        if (x != -1)
        {

            foreach (Vector2 v in oritain)
            {
                if (System.Math.Abs(x - v.x) <= 1 && System.Math.Abs(y - v.y) <= 1)
                {
                    return v;
                }
            }

            return oritain[UnityEngine.Random.Range(0, oritain.Count - 1)];
        }
        else
        {
            return oritain[UnityEngine.Random.Range(0, oritain.Count - 1)];
        }
    }
    /// <summary>
    /// TurnEvent fires after the counter goes up, so listeners see the new Turn.
    /// </summary>
    public void TurnAdd()
    {
        Turn++;
        if (TurnEvent != null)
            TurnEvent();
    }

    /// <summary>
    /// For each levelled-up name, matches the hero, the assistants and the MM servants. Each match
    /// spawns a level-up effect under Panel_Wall, reloads the data from Mansion, sets HP to max and
    /// refreshes the display. The effects queue in HeroLvUpFxList, and the SelectMask sprite is
    /// shown while any are queued.
    /// </summary>
    public void ShowGetExp(FightReport rp)
    {
        if (rp.exp == 0)
            return;
        foreach (String name in rp.lvUpNpces)
        {

            Transform parent = GameObject.Find("Panel_Wall").transform;
            if (HeroDate.attribute.attribute.name.Equals(name))
            {

                GameObject fx = GameDate.Instance().InitGameObjWithZ("JiangLingLvUp", GameDate.ResType.特效, parent);
                Transform fxt = fx.transform.FindChild("Anchor");
                GameObject Ava = GameDate.Instance().InitGameObjWithZ(HeroDate.attribute.attribute.name, GameDate.ResType.角色, fxt);
                fxt.FindChild("Lv").GetComponent<UILabel>().text = "LV  " + HeroDate.attribute.attribute.Lv;

                
                HeroLvUpFxList.Add(fx);
                HeroDate.attribute.attribute = Mansion.Main.GetHero(name);
                HeroDate.HP = (ushort)HeroDate.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命);
                HeroDate.UpdateShow();
            }
            for (int i = 0; i < AssistantDate.Count; i++)
            {
                if (AssistantDate[i].attribute != null && AssistantDate[i].attribute.attribute.name.Equals(name))
                {
                    GameObject fx = GameDate.Instance().InitGameObjWithZ("JiangLingLvUp", GameDate.ResType.特效, parent);
                    Transform fxt = fx.transform.FindChild("Anchor");
                    GameObject Ava = GameDate.Instance().InitGameObjWithZ(AssistantDate[i].attribute.attribute.name, GameDate.ResType.角色, fxt);
                    fxt.FindChild("Lv").GetComponent<UILabel>().text = "LV  " + AssistantDate[i].attribute.attribute.Lv;
                    HeroLvUpFxList.Add(fx);
                    AssistantDate[i].attribute.attribute = Mansion.Main.GetHero(name);
                    AssistantDate[i].HP = (ushort)AssistantDate[i].attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命);
                    
                    AssistantDate[i].UpdateShow();
                }
            }
            for (int i = 0; i < Mansion.Main.MMFormation.Count; i++)
            {
                // Each servant entry is matched against the levelled-up name.
                if (Mansion.Main.MMFormation[i] != null && Mansion.Main.MMFormation[i].name.Equals(name))
                {
                    GameObject fx = GameDate.Instance().InitGameObjWithZ("JiangLingLvUp", GameDate.ResType.特效, parent);
                    Transform fxt = fx.transform.FindChild("Anchor");
                    GameObject Ava = GameDate.Instance().InitGameObjWithZ(MM.attribute.attribute.name, GameDate.ResType.角色, fxt);
                    HeroLvUpFxList.Add(fx);
                    MM.attribute.attribute = Mansion.Main.GetServant(name); ;
                    MM.HP = (ushort)MM.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命);
                    fxt.FindChild("Lv").GetComponent<UILabel>().text = "LV  " + MM.attribute.attribute.Lv;
                    MM.UpdateShow();
                }
            }
                
        }
        if (HeroLvUpFxList.Count != 0)
        {
            GameObject SelectMask = GameObject.Find("SelectMask");
            SelectMask.transform.FindChild("sprite").gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Mark 1000 matches the value Update passes to ShowStory. The PVE result is submitted once,
    /// and the handler is then removed.
    /// </summary>
    private void OnStroyEnd(uint mark)
    {
        if (mark == 1000)
        {
            FightMsg.Instance().SubmitPVEOver(UIMapListTitle.CurMap.TitleIndex, byte.Parse(Assign.Instance().CurStagte.stage.key), Assign.Instance().CurStagte.stage.floor, true, Instance().FightResult);
            UIStory.Instance.OnStoryEnd -= new UIStory.DgtStory(OnStroyEnd);
        }
    }
    /// <summary>
    /// Waits while level-up effects are queued, then rebuilds the floor with immediate object
    /// creation, hides the SelectMask sprite and reloads the hero's data.
    /// </summary>
    public void DelayInit()
    {
        if (HeroLvUpFxList.Count != 0)
        {
            mDelayInit = 1;
            return;
        }
        mDelayInit = 0;
        Clear();
        Init(false);
        GameObject SelectMask = GameObject.Find("SelectMask");
        SelectMask.transform.FindChild("sprite").gameObject.SetActive(false);
        HeroDate.attribute.attribute = Mansion.Main.GetHero(HeroDate.attribute.attribute.name);
        HeroDate.UpdateShow();

    }
    /// <summary>
    /// Waits while level-up effects are queued. PVP then removes its defend info, and
    /// BattleOverEvent fires with the shared report.
    /// </summary>
    public void DelayOver()
    {
        if (HeroLvUpFxList.Count != 0)
        {
            mDelayOver = 1;
            return;
        }
        if (Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.PVP)
            Assign.Instance().RemovePvPDefendInfo();
        mDelayOver = 0;
        if (BattleOverEvent != null)
        {
            BattleOverEvent(Assign.Instance().Battletype, Date.Instance().FTreport);
        }
    }
    /// <summary>
    /// Shows the death effect and restarts the icon's scale tween from the beginning.
    /// </summary>
    public void PlayEnemyDeadFx()
    {
        if (EnemyDeadFx != null)
        {
            EnemyDeadFx.SetActive(true);
        }
        if (EnemyDeadIconSacle != null)
        {
            EnemyDeadIconSacle.enabled = true;
            EnemyDeadIconSacle.Reset();
        }
    }


    /// <summary>
    /// One pending auto-mode action: a text key and the time it was added.
    /// </summary>
    public class AutoBtTurn
    {
        public string ActionDesc;
        public float ActionTime;
    }

    /// <summary>
    /// Invokes TurnOver whenever the list is empty at update time. An entry older than 2 s is
    /// dropped, at most one per frame, and the loop breaks right after removing so the foreach is
    /// not continued over a changed list.
    /// </summary>
    private void UpdateTurnActive()
    {
        if (ActiveInTurn.Count == 0 && TurnOver != null)
        {
            Debug.Log("回合结束");
            TurnOver.Invoke();
        }
        foreach (AutoBtTurn atb in ActiveInTurn)
        {
            if (Time.time - atb.ActionTime > 2f)
            {
                ActiveInTurn.Remove(atb);
                break;
            }
        }
       
    }
    /// <summary>
    /// Only auto mode records actions; the key is matched later by substring in RemoveTurnActive.
    /// </summary>
    public void AddTurnActive(string Action)
    {
        if (IsAutoMode)
        {
            AutoBtTurn atb = new AutoBtTurn();
            atb.ActionDesc = Action;
            atb.ActionTime = Time.time;
            ActiveInTurn.Add(atb);
            Debug.Log(Action);
        }
    }

    /// <summary>
    /// Drops null entries; i is stepped back after RemoveAt so the entry that moves into the slot
    /// is not skipped.
    /// </summary>
    private void ClearTurnActive()
    {
        if (IsAutoMode)
        {
            for (int i = 0; i < ActiveInTurn.Count; i++)
            {
                if (ActiveInTurn[i] == null)
                {
                    ActiveInTurn.RemoveAt(i);
                    i--;
                }
            }
        }
    }
    /// <summary>
    /// Removes the first action whose text contains Action and fires TurnOver if none are left.
    /// OpponentAction builds keys from the group number followed by the character name.
    /// </summary>
    public void RemoveTurnActive(string Action)
    {
        if (IsAutoMode)
        {
            ClearTurnActive();
            if (ActiveInTurn.Count > 0)
            {
                foreach (AutoBtTurn atb in ActiveInTurn)
                {
                    if (atb.ActionDesc.Contains(Action))
                    {
                        Debug.Log("移除" + atb);
                        ActiveInTurn.Remove(atb);
                        break;
                    }
                }
                if (ActiveInTurn.Count == 0 && TurnOver != null)
                {
                    Debug.Log("回合结束");
                    TurnOver();
                }
            }
        }
    }
    /// <summary>
    /// Builds the action order for a fight. Single units are the available heroes (5 in auto mode,
    /// 3 otherwise) plus any other group-0 characters, each keyed by max 出手速度. Each team list is
    /// keyed by the average speed of its non-null members; teams with none are left out.
    /// </summary>
    public List<List<GameObject>> InBattleFromGroup(Dictionary<string, List<GameObject>> team)
    {

        List<GuarderLogic> gl ;
		if (IsAutoMode)
        {
            gl = GetAvalibleHero(5, true, true, false);
        }
        else
        {
            gl = GetAvalibleHero(3, true, true, false);
        }
        foreach (GameObject gb in People)
        {
            if (gb == null)
                continue;
            GuarderLogic gl1 = gb.GetComponent<GuarderLogic>();
            if (gl1.Group==0&&!gl.Contains(gl1))
            {
                gl.Add(gl1);
            }
        }
        SortedList<float, List<GameObject>> SortBloodGuarder = new SortedList<float, List<GameObject>>();
        foreach (GuarderLogic g in gl)
        {

            float speed = g.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.出手速度);
            List<GameObject> unit = new List<GameObject>();
            unit.Add(g.gameObject);
            // An equal key is raised by 0.01 until it is free. Two heroes of speed 100 get keys
            // 100 and 100.01, so the one added later acts first after the reverse.
            while (SortBloodGuarder.ContainsKey(speed))
            {
                speed += 0.010f;
            }
            SortBloodGuarder.Add(speed, unit);
        }
        foreach (KeyValuePair<string, List<GameObject>> item in team) {
            float ave_speed = 0;
            int j = 0;
            foreach (GameObject g in item.Value){
                if (g != null)
                {
                    ave_speed += (float)g.GetComponent<GuarderLogic>().attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.出手速度);
                    j++;
                } 
            }

            if (j > 0)
            {
                ave_speed = ave_speed / (float)j;

                while (SortBloodGuarder.ContainsKey(ave_speed))
                {
                    ave_speed += 0.010f;
                }
                SortBloodGuarder.Add(ave_speed, item.Value);
            }
        }

        List<List<GameObject>> result = new List<List<GameObject>>();
        foreach (KeyValuePair<float, List<GameObject>> ga in SortBloodGuarder)
        {
            List<GameObject> unit = new List<GameObject>();
            result.Add(unit);
            foreach (GameObject g in ga.Value)
            {
                unit.Add(g);
            }
        }
        // SortedList orders keys from lowest to highest, so reversing puts the fastest unit first.
        result.Reverse();



        return result;

    }
    void EnableDelayShowGuarder()
    {
        // Update creates the level-data objects on its next run.
        mDelayShowGuarder = true;
    }
    public GuarderLogic InBattle(GuarderLogic h, int useSkillOfh, GuarderLogic e, int useSkillOfe, bool OneWay, bool IsAutoMode)
    {
        // Setting AutoModeBegin lets Update start the next auto fight.
        AutoModeBegin = true;
       
        return null;
    }
    /// <summary>
    /// Handler for one skill-finished event: it unsubscribes itself, then makes Opp attack its
    /// current target or use skill useSkillOfOpp. When the attack or skill cannot start, Opp's turn
    /// action is removed so the turn can still end.
    /// </summary>
    private void OpponentAction(Skill sk)
    {
        if (Opp == null)
            return;
        Debug.Log(Opp.gameObject.name + "行动" + useSkillOfOpp);
        sk.CastFinishOpp -= new Skill.CastOppSkill(OpponentAction);
        if (useSkillOfOpp == -1)
        {
            if (!Opp.Attack(Opp.CurrentTarget, (byte)(1 + Opp.AddtionAtkTs)))
            {
                Room.Instance().RemoveTurnActive(Opp.Group.ToString() + Opp.attribute.attribute.name);
            }

        }
        else
        {
            Room.Instance().SkillTarget_Select = Opp.CurrentTarget;
            if (!Opp.skill[useSkillOfOpp].Prepare(true))
            {
                if (Opp.skill[useSkillOfOpp] != null)
                {
                    Room.Instance().RemoveTurnActive(Opp.Group.ToString() + Opp.attribute.attribute.name);
                    Debug.Log(Opp.gameObject.name + Opp.skill[useSkillOfOpp].gameObject.name + "技能使用失败");
                }

            }
            else if (!Opp.skill[useSkillOfOpp].Casting())
            {
                Room.Instance().RemoveTurnActive(Opp.Group.ToString() + Opp.attribute.attribute.name);
            }
        }
    }
    /// <summary>
    /// Same follow-up as the skill overload, but triggered by the end of an attack.
    /// </summary>
    private void OpponentAction(GuarderLogic gl)
    {
        if (Opp == null)
            return;
        
        Debug.Log(Opp.gameObject.name + "行动" + useSkillOfOpp);
        gl.AttackOverEvent -= new GuarderLogic.ToOppEvent(OpponentAction);
        if (useSkillOfOpp == -1)
        {
            if (!Opp.Attack(Opp.CurrentTarget, (byte)(1 + Opp.AddtionAtkTs)))
            {
                Room.Instance().RemoveTurnActive(Opp.Group.ToString() + Opp.attribute.attribute.name);
            }

        }
        else
        {
            Room.Instance().SkillTarget_Select = Opp.CurrentTarget;
            if (!Opp.skill[useSkillOfOpp].Prepare(true))
            {
                if (Opp.skill[useSkillOfOpp] != null)
                {
                    Room.Instance().RemoveTurnActive(Opp.Group.ToString() + Opp.attribute.attribute.name);
                    Debug.Log(Opp.gameObject.name + Opp.skill[useSkillOfOpp].gameObject.name + "技能使用失败");
                }

            }
            else if (!Opp.skill[useSkillOfOpp].Casting())
            {
                Room.Instance().RemoveTurnActive(Opp.Group.ToString() + Opp.attribute.attribute.name);
            }
        }
    }
   
  
    /// <summary>
    /// Requests a paid recovery of type 0; ReceiveRmbRecover applies it when the reply arrives.
    /// </summary>
    void RmbRecover()
    {
        PurchasetMsg.Instance().SubmitFightRecover(0);
    }
    void RmbRecoverFull()
    {
        PurchasetMsg.Instance().SubmitFightRecover(1);
    }
    /// <summary>
    /// num 0 heals half of max 生命, any other value heals all of it. Example: max 1000 gives 500 or
    /// 1000.
    /// </summary>
    public void ReceiveRmbRecover(byte num)
    {
        if (num == 0)
        {
            HeroDate.Recover((ushort)(HeroDate.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) * 0.5));
        }
        else
            HeroDate.Recover((ushort)(HeroDate.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命)));
    }
    /// <summary>
    /// Adds a percent bonus, at least 1 whenever the percent is non-zero. Example: 10 gold at 5%
    /// computes 0.5, truncated to 0 and raised to 1, so 11 is returned. 200 at 5% gives 210.
    /// </summary>
    public int GainGold(int gold)
    {
        if (additonGoldGain_percent != 0)
        {
            int tg = (int)(gold * additonGoldGain_percent / 100f);
            if (tg < 1)
            {
                tg = 1;
            }
            return gold + tg;
        }
        else
        {
            return gold;
        }
    }
    /// <summary>
    /// Runs once after the hero is initialised. If a host skill is selected, it creates and
    /// prepares that skill on the hero. RoomBeginEvent then fires either way.
    /// </summary>
    private void initMasterSkill()
    {
        HeroDate.gameObject.GetComponent<HeroLogic>().InitHeroEvent -= new HeroLogic.SomeEvent(initMasterSkill);
        if (!string.IsNullOrEmpty(Mansion.Main.curHostSkill))
        {

            BaseItem.HostSkillList.TryGetValue(Mansion.Main.curHostSkill, out MasterSkill);
            MasterSkillObj = GameDate.Instance().InitGameObjWithZ("ObjSkill", GameDate.ResType.UI, transform);
            Skill SK = MasterSkillObj.GetComponent<Skill>();
            SK.Initial(MasterSkill as BaseEquip, HeroDate.gameObject);
            SK.Prepare(false);
            
            MasterSkillObj.name = "主攻技" + MasterSkill.name;
        }

        if (RoomBeginEvent != null)
            RoomBeginEvent();
    }

	/// <summary>
	/// Replaces the hero with a fresh character built from CharacterList, after LvUp with 50 and
	/// QualityUp with 5. When forbidenUser is true, every assistant holding data gets a HeroLock
	/// overlay.
	/// </summary>
	public void ChangeHerobyEvent(string name, bool forbidenUser) {
		InstCharacter h = new InstCharacter ();
		BaseCharacter b = BaseCharacter.CharacterList [name];
		h.Create (b);
		h.LvUp (50, b);
		h.QualityUp (5, b);

        HeroLogic _hero = HeroDate.GetComponent<HeroLogic>();
        if (_hero != null)
        {
            _hero.RemoveHero();
            _hero.InitHero(h);
        }
		if (forbidenUser) {
			foreach (GuarderLogic gl in AssistantDate) {
				if (gl.attribute == null)
					continue;
				GameDate.Instance().InitGameObjWithZ("HeroLock", GameDate.ResType.UI, gl.transform);
			}
		}
	}

  
    /// <summary>
    /// Picks up to HeroCount party members. Manual mode goes hero first, then assistants, or the
    /// reverse order when forwarddirection is false. With IsForce, members that are dead or empty
    /// use up the quota: for a count of 3 and a dead hero, the hero uses one and two living
    /// assistants fill the rest.
    /// </summary>
    public List<GuarderLogic> GetAvalibleHero(int HeroCount, bool forwarddirection, bool IsForce,bool isRandom)
    {
        List<GuarderLogic> ret = new List<GuarderLogic>();
            int cout = HeroCount;
        if (IsAutoMode)
        {
            // Auto mode looks only at the first HeroCount people and skips those not in group 0.
            for (int i = 0; i < mPeopleInRoom.Count; i++)
            {
                if (i == HeroCount)
                {
                    break;
                }
                GuarderLogic gl=mPeopleInRoom[i].GetComponent<GuarderLogic>();
                if (gl.Group != 0)
                {
                    continue;
                }
                if (isRandom)
                {
                    int index = UnityEngine.Random.Range(0, mPeopleInRoom.Count);
                    ret.Add(mPeopleInRoom[index].GetComponent<GuarderLogic>());
                }
                else if (forwarddirection)
                {
                    ret.Add(gl);
                }
                else
                {
                    ret.Add(mPeopleInRoom[mPeopleInRoom.Count - 1 - i].GetComponent<GuarderLogic>());
                }


            }
        }
        else
        {
            List<GuarderLogic> allHero = new List<GuarderLogic>(AssistantDate);
            allHero.Insert(0, HeroDate);
            List<GuarderLogic> allHeroR = new List<GuarderLogic>(AssistantDate);
            allHeroR.Reverse();
            allHeroR.Add(HeroDate);
        

            for (int i = 0; i < HeroCount; i++)
            {
                
                if (isRandom)
                {
                    if (cout == 0)
                    {
                        break;
                    }
                    // A random pick that is alive and holds data is taken without lowering the
                    // quota; otherwise the directional pass below runs.
                    int index = UnityEngine.Random.Range(0, allHeroR.Count);
                    if (allHeroR[index].isLive && allHeroR[index].attribute!=null )
                    {
                        ret.Add(allHeroR[index]);
                        continue;
                    }
                }
                    if (forwarddirection)
                    {
                        foreach (GuarderLogic ga in allHero)
                        {
                            if (cout == 0)
                            {
                                break;
                            }
                            if (ga.isLive&&ga.attribute != null && !ret.Contains(ga))
                            {
                                ret.Add(ga);
                                cout--;
                            }
                            else if (IsForce)
                            {

                                cout--;
                            }
                        }
                    }
                    else
                    {
                       
                        foreach (GuarderLogic ga in allHeroR)
                        {
                            if (cout == 0)
                            {
                                break;
                            }
                            if (IsForce)
                            {
                                if (!ga.isLive || ga.attribute == null)
                                {
                                    cout--;
                                }
                            }
                            if (ga.attribute != null && ga.isLive)
                            {
                                ret.Add(ga);
                                cout--;
                            }
                        }
                    }
               
            }
        }

        return ret;
    }

    #region 步数
    /// <summary>
    /// Example: StepValue [1,2,5] with v 2 adds 5. An index past the end changes nothing and fires
    /// no event.
    /// </summary>
    public void StepAdd(int v)
    {
        if (v < StepValue.Count)
        {
            Step += StepValue[v];
            if (StepChangeEvent != null)
            {
                StepChangeEvent.Invoke();
            }
        }
    }
    public void StepDec(int v)
    {
        // IsStepDec is set even when v is out of range.
        IsStepDec = true;
        if (v < StepValue.Count)
        {
            Step -= StepValue[v];
            if (StepChangeEvent != null)
            {
                StepChangeEvent.Invoke();
            }
        }
    }
    #endregion


    /// <summary>
    /// Cells of one formation, their members grouped by character name, and effect objects.
    /// </summary>
    public class FormGroup
    {
        public int id;
        public List<Vector2> index = new List<Vector2>();
        public Dictionary<string, List<GameObject>> groups = new Dictionary<string, List<GameObject>>();
        public List<GameObject> Fx = new List<GameObject>();
    }
    public List<FormGroup> FormGroups = new List<FormGroup>();
    /// <summary>
    /// Copies id and cell list from each of Assign's form groups. index is the same list object, so
    /// removals here also change Assign's data.
    /// </summary>
    private void CreateFormGroup()
    {
        FormGroups.Clear();
        Assign.Instance().CreatFormGroup();
        foreach (global::FormGroup fg in Assign.Instance().FormGroups)
        {
            FormGroup curfg = new FormGroup();
            curfg.index = fg.index;
            curfg.id = fg.Group;
            FormGroups.Add(curfg);
        }

    }

    /// <summary>
    /// Returns the name-to-members map of the group with this id, or null when there is none.
    /// </summary>
    public  Dictionary<string, List<GameObject>> GetFormGroupbyId(int id)
    {
        foreach (FormGroup f in FormGroups)
        {
            if (f.id == id)
            {
                return f.groups;
            }
        }
        return null;
    }

    /// <summary>
    /// Removes the cell and the object from the matching group. A name with no members left is
    /// dropped; the loop breaks right after removing, so the dictionary is not enumerated after the
    /// change.
    /// </summary>
    public void RemoveformFormGroup(int id,Vector2 index, GameObject RemoveObj)
    {
        string name = RemoveObj.GetComponent<GuarderLogic>().attribute.attribute.name;
        foreach (FormGroup f in FormGroups)
        {
            if (f.id == id)
            {
                if (f.index.Contains(index))
                {
                    f.index.Remove(index);
                    foreach (KeyValuePair<string, List<GameObject>> ks in f.groups)
                    {
                        if (ks.Key.Equals(name))
                        {
                            ks.Value.Remove(RemoveObj);
                            if (ks.Value.Count == 0)
                            {
                                f.groups.Remove(name);
                            }
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds gl to the first group containing index and sets its FormGroupId. In manual mode it
    /// first breaks every wall of that group still standing, so the whole formation is revealed at
    /// once.
    /// </summary>
    public void ActiveFormGroup(Vector2 index,GuarderLogic gl)
    {
        foreach (FormGroup f in FormGroups)
        {
            if (f.index.Contains(index))
            {
                if (!IsAutoMode)
                {
                    foreach (Vector2 v in f.index)
                    {
                        if (!IsWallBroken(v.x, v.y))
                        {
                            
                            DestoryWall((int)v.x, (int)v.y);
                            SetWallBroken(v.x, v.y);
                        }
                    }
                }
                if (f.groups.ContainsKey(gl.attribute.attribute.name))
                {
                    f.groups[gl.attribute.attribute.name].Add(gl.gameObject);
                }
                else
                {
                    List<GameObject> nameg = new List<GameObject>();
                    nameg.Add(gl.gameObject);
                    f.groups.Add(gl.attribute.attribute.name, nameg);
                }
                gl.FormGroupId = f.id;
                break;
            }
        }
    }

    /// <summary>
    /// Finds the shared WallAtlas object, or creates it once, and returns the atlas at idx.
    /// </summary>
    private UIAtlas GetWallAtlas(int idx)
    {
        GameObject go =GameObject.Find("WallAtlas");
        if (go != null)
        {
            return go.GetComponent<AtlasList>().atlaslist[idx];
        }
        GameObject newgo = GameDate.Instance().InitGameObj("WallAtlas", GameDate.ResType.UI, null);
        newgo.name = "WallAtlas";
        return newgo.GetComponent<AtlasList>().atlaslist[idx];
    }

    #region 新手引导
    /// <summary>
    /// Destroys the hint only when its name matches, so one caller cannot remove another's hint.
    /// </summary>
    public void RemoveFinger(string name)
    {
        if (IsAutoMode)
            return;
        if (Finger != null)
        {
           
            if (Finger.name == name)
            {
                Destroy(Finger);
            }
        }
    }

    /// <summary>
    /// Shown only for player level 2 or below, and only when no hint exists.
    /// </summary>
    public void ShowFinger(Transform anchor)
    {
        if (IsAutoMode)
            return;
        if (Finger == null&&Mansion.Main.lv<=2)
        {
            Finger = GameDate.Instance().InitGameObjWithZ("f", GameDate.ResType.UI, anchor);
            Finger.name = "技能指引";
        }
    }
    /// <summary>
    /// Floor 1 at player level 1 points at wall (4,1) once the room is initialised.
    /// </summary>
    private void ShowFirstWallFinger()
    {
        if (IsAutoMode)
            return;
        if (Assign.Instance().CurStagte.stage.floor == 1 && Mansion.Main.lv == 1 && IsInit && Finger == null && mWalls[4, 1] != null)
        {
            Finger = GameDate.Instance().InitGameObjWithZ("f", GameDate.ResType.UI, mWalls[4, 1].transform);
        }
    }

    /// <summary>
    /// After 8 s idle with no stop window open, points at the first enabled wall, else the first
    /// revealed enemy, else the exit. IdelTime resets so the next hint waits another 8 s.
    /// </summary>
    private void ShowFingerIdel()
    {
        if (IsAutoMode)
            return;
        bool hasGameWindow = false;
        foreach (GameObject go in GameStopWindow)
        {
            if (go.activeInHierarchy)
            {
                hasGameWindow = true;
                break;
            }
        }
        if (Time.time - IdelTime > 8 && !hasGameWindow && Finger == null && Mansion.Main.lv <= 2)
        {
            IdelTime = Time.time;
            if (Finger == null)
            {
                foreach (GameObject g in mWalls)
                {
                    
                    if (g != null && g.GetComponentInChildren<wallLogic>().IsEnable)
                    {
                        Finger = GameDate.Instance().InitGameObjWithZ("f", GameDate.ResType.UI, g.transform);
                        return;
                    }
                }
                
                foreach (GameObject t in VisibleEnemy)
                {
                    Finger= GameDate.Instance().InitGameObjWithZ("f", GameDate.ResType.UI, t.transform);
                    return;
                }
                Finger = GameDate.Instance().InitGameObjWithZ("f", GameDate.ResType.UI, mOutPoiont.transform);
            }
           
        }
    }

    #endregion

    /// <summary>
    /// Rebuilds form groups for an auto fight: living members of groups other than 0 join one group
    /// through ActiveFormGroup, grouped by name. The target then sorts and starts the group battle.
    /// </summary>
    public void StartAutoModeFight(GameObject target)
    {
        FormGroups.Clear();
        FormGroup Form0 = new FormGroup();
        FormGroup Form1 = new FormGroup();

        foreach (GameObject go in People)
        {
            GuarderLogic g = go.GetComponent<GuarderLogic>();
            if (!g.isLive)
            {
                continue;
            }
            if (g.Group == 0)
            {
                Form0.index.Add(g.attribute.index);
                Form0.id = g.FormGroupId;
            }
            else
            {
                Form1.index.Add(g.attribute.index);
                Form1.id = g.FormGroupId;
            }
        }

        FormGroups.Add(Form1);
        foreach (GameObject go in People)
        {
            GuarderLogic g1 = go.GetComponent<GuarderLogic>();
            if (!g1.isLive)
            {
                continue;
            }
            if (g1.Group != 0)
            {
                ActiveFormGroup(g1.attribute.index, g1);
            }
        }
            target.GetComponent<GuarderBattle>().BattleSort();
            target.GetComponent<GuarderBattle>().StartBattleFormGroup();
       
       
    }
}
