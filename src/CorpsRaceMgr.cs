/*
 * Runs a two-sided, turn-based corps battle through one shared instance. Init keeps the two
 * line-ups and loads the battle scene. RaceStart then subscribes to the room's TurnOver event,
 * enters READY and builds a CorpsRaceInfo for each side. Update is called from the battle UI's
 * Update: it first waits out mTime, then starts the fast race, paces each later turn with a short
 * delay that EventTurnOver arms, and sends the result for rank and plunder fights once a race
 * ends. Side 0 is the player's side, so IsWin is true only when side 1 loses.
 */
using UnityEngine;


public class CorpsRaceMgr
{
    /// <summary>
    /// 战斗种类
    /// </summary> 
    public enum RACE_TYPE
    {
        RANK,   //主城升位战
        FRIEND, //好友战斗
		PLUNDER, //掠夺战斗
    }

    /// <summary>
    /// 战斗状态
    /// </summary> 
    public enum RACE_STATE
    {
        NONE,
        READY,              //准备
        FAST_RACE,          //快速战斗
        FAST_RACE_OVER,     //快速战斗结算
        NORMAL_RACE,        //普通战斗
        NORMAL_RACE_OVER,   //普通战斗结算
        RACE_OVER,          //战斗结束
    }
    public bool IsWin { get; set; }
    /// <summary>
    /// Reset to 0 by FastRace and raised once per PlayRace call. PlayRace uses values above 1 to
    /// tell a wrap of both hero orders apart from the first turn.
    /// </summary>
    public int CurTurnNum = 0; //当前回合

    /// <summary>
    /// Index 0 holds the player's side and index 1 the opponent. Reset fills both slots from
    /// mInitCorpses.
    /// </summary>
    public CorpsRaceInfo[] Corpses = new CorpsRaceInfo[2];
    public InstCharacter[] MyFormation = new InstCharacter[5];

    private CorpsRank[] mInitCorpses;
    /// <summary>
    /// Seconds to wait before Update acts on any state. Only Init sets it back to 5.
    /// </summary>
    private float mTime = 5.0F;
    /// <summary>
    /// EventTurnOver arms this to 0.7. Update runs the next PlayRace when it counts down through
    /// zero, so no turn starts until the previous one reports it is over.
    /// </summary>
    private float mCurTurnTime = 0; //下个回合间隔时间

    private CorpsRaceMgr.RACE_TYPE mRaceType; //战斗类型
    public CorpsRaceMgr.RACE_STATE mRaceState = RACE_STATE.NONE;
    public bool IsFastRace = true;
    /// <summary>
    /// Created eagerly, so Instance() always returns the same non-null object.
    /// </summary>
    private static CorpsRaceMgr mInstance = new CorpsRaceMgr();
    public static CorpsRaceMgr Instance()
    {
        return mInstance;
    }

    public void Update()
    {
        
        // No state is handled while this is still positive. For example, at 60 frames per second
        // the first action comes about 300 frames after Init.
        if (mTime > 0)
        {
            mTime -= Time.deltaTime;
        }
        if (mTime <= 0)
        {
            switch (mRaceState)
            {
                // READY moves to FAST_RACE through FastRace, which also plays the first turn.
                case RACE_STATE.READY:
                    Instance().FastRace();
                    break;
                case RACE_STATE.FAST_RACE:
                case RACE_STATE.NORMAL_RACE:
                    // A zero delay means no TurnOver has arrived since the last turn started, so
                    // the fight waits here.
                    if (mCurTurnTime > 0)
                    {
                        mCurTurnTime = mCurTurnTime - Time.deltaTime;
                        if (mCurTurnTime <= 0)
                        {
                            PlayRace();
                        }
                    }
                    break;
                case RACE_STATE.FAST_RACE_OVER:
                case RACE_STATE.NORMAL_RACE_OVER:
                    // Rank fights send the opponent's name from mInitCorpses[1] with the result.
                    // Friend fights submit nothing.
                    if (mRaceType == RACE_TYPE.RANK)
                    {
                        FightMsg.Instance().SubmitPVPRace(mInitCorpses[1].Name, IsWin);
                    }
					else if(mRaceType == RACE_TYPE.PLUNDER)
					{
						FightMsg.Instance().SubmitPlunderMineOver(IsWin, UIMineMgr.mCurMineData.mineIndex,string.Empty);
					}
                    // Leaving the *_OVER states here means the result is submitted only once.
                    mRaceState = RACE_STATE.RACE_OVER;
                    break;
            }
        }
    }

    /// <summary>
    /// 创建战斗并加载战斗场景
    /// </summary> 
    public void Init(CorpsRank[] corpsDatas, RACE_TYPE raceType)
    {
        // Exactly two line-ups are needed. Any other input leaves the previous race data untouched
        // and loads no scene.
        if (corpsDatas == null || corpsDatas.Length != 2)
        {
            return;
        }
        mRaceType = raceType;
        mInitCorpses = corpsDatas;
        mTime = 5.0F;
        UILoading.Instance.LoadScene("Doujiang-fright");
        return;
    }
    /// <summary>
    /// 重置战斗
    /// </summary> 
    public void Reset()
    {
        //战斗数据，产生实例
        for (int i = 0; i < mInitCorpses.Length; i++)
        {
            // Init guarantees two entries, which matches the two Corpses slots. The index passed
            // in is the side number, 0 or 1.
            Corpses[i] = new CorpsRaceInfo();
            Corpses[i].Init(mInitCorpses[i], i);
        }

        Room.Instance().ActiveSkill();
    }

    public void Destroy()
    {
        // Undoes the subscription made in RaceStart, so the room stops calling into this shared
        // instance after the battle scene is gone.
        Room.Instance().TurnOver -= EventTurnOver;
    }
    //快速战斗不需要显示特效
    private void showFx(bool bShow)
    {
        // With bShow false it blanks the attack and skill effect names on each hero's
        // BaseCharacter. With true it copies them back from the template of the same name in
        // BaseCharacter.CharacterList. Heroes with no template are skipped.
        for (int i = 0; i < Corpses.Length; i++)
        {
            for (int j = 0; j < Corpses[i].Heros.Length; j++)
            {
                if (Corpses[i].Heros[j] == null || Corpses[i].Heros[j].Hero == null) { continue; }
                BaseCharacter bsc = Corpses[i].Heros[j].Hero.attribute.attribute.bsc;
                if (bShow)
                {
                    BaseCharacter tsbsc = null;
                    if (!BaseCharacter.CharacterList.TryGetValue(bsc.name, out tsbsc))
                    {
                        continue;
                    }
                    bsc.atkFx = tsbsc.atkFx;
                    bsc.atkFxCasted = tsbsc.atkFxCasted;
                    for (int k = 0; k < bsc.skills.Length; k++)
                    {
                        if (bsc.skills[k] == null) { continue; }
                        // Skills are copied by position k, so the template and the hero must list
                        // their skills in the same order.
                        bsc.skills[k].fx = tsbsc.skills[k].fx;
                    }
                }
                else
                {
                    bsc.atkFx = string.Empty;
                    bsc.atkFxCasted = string.Empty;
                    for (int k = 0; k < bsc.skills.Length; k++)
                    {
                        if (bsc.skills[k] == null) { continue; }
                        bsc.skills[k].fx = string.Empty;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 进行下一回合
    /// </summary> 
    public bool PlayRace()
    {
        CurTurnNum++;
        int indexGroup1 = -1;
        int indexGroup2 = -1;

        CorpsRaceInfo.HeroInfo hero1 = null;
        CorpsRaceInfo.HeroInfo hero2 = null;
        // Draws the next hero from both sides and repeats while neither drawn hero can attack. The
        // loop stops when either side returns null or at least one of the two can attack.
        do
        {
            hero1 = Corpses[0].GetNextHero();
            hero2 = Corpses[1].GetNextHero();
            // After the first turn, both order indices back at 0 means both sides wrapped around
            // their line-ups, so the room's turn counter advances.
            if (CurTurnNum > 1
                && Corpses[0].curHeroIndex == 0
                && Corpses[1].curHeroIndex == 0)
            {
                Room.Instance().TurnAdd();
            }
        } while (hero1 != null && hero1.canAtk == false && hero2 != null && hero2.canAtk == false);
        
        // A side with no hero left loses: null for side 0 gives RaceOver(0), which sets IsWin
        // false. Side 0 is checked first, so if both sides run out the player loses.
        if (hero1 == null)
        {
            RaceOver(0);
            return false;
        }
        if (hero2 == null)
        {
            RaceOver(1);
            return false;
        }
        //记录当前演示的英雄索引
        Corpses[0].NextTurn(ref indexGroup1, hero1);
        Corpses[1].NextTurn(ref indexGroup2, hero2);
        //重置先攻信息
        hero1.FirstAtk = false;
        hero2.FirstAtk = false;
        GuarderLogic firstAct = null;
        //调用战斗调度得到先攻英雄。
        if (hero1.canAtk && hero2.canAtk)
        {
            firstAct = Room.Instance().InBattle(hero1.Hero, indexGroup1, hero2.Hero, indexGroup2, false, true);
        }
        else if (hero1.canAtk)
        {           
            firstAct = Room.Instance().InBattle(hero1.Hero, indexGroup1, hero2.Hero, indexGroup2, true, true);
        }
        else
        {
            firstAct = Room.Instance().InBattle(hero2.Hero, indexGroup2, hero1.Hero, indexGroup1, true, true);
        }

        //设置先攻标识
        if (hero1.Hero == firstAct)
        {
            hero1.FirstAtk = true;
        }
        else if (hero2.Hero == firstAct)
        {
            hero2.FirstAtk = true;
        }

        return true;
    }

    /// <summary>
    /// 开始快速战斗
    /// </summary>
    public void FastRace()
    {
        // Resetting the count means the first PlayRace never triggers TurnAdd.
        CurTurnNum = 0;
        PlayRace();
        mRaceState = RACE_STATE.FAST_RACE;
    }
    /// <summary>
    /// 开始普通战斗
    /// </summary>
    public void NormalRace()
    {
        // CurTurnNum is not reset here, so a normal race carries on from the current count.
        showFx(true);
        PlayRace();
        mRaceState = RACE_STATE.NORMAL_RACE;
    }

    public void RaceStart()
    {
        // Must run after Init, since Reset reads mInitCorpses. Destroy removes this handler.
        Room.Instance().TurnOver += EventTurnOver;
        mRaceState = RACE_STATE.READY;
        Reset();
    }

    /// <summary>
    /// 战斗结束
    /// </summary>
    public void RaceOver(int loserGroupID)
    {
        // Only a running race changes state. From any other state, only IsWin is updated.
        if (mRaceState == RACE_STATE.FAST_RACE)
        {
            mRaceState = RACE_STATE.FAST_RACE_OVER;
        }
        else if (mRaceState == RACE_STATE.NORMAL_RACE)
        {
            mRaceState = RACE_STATE.NORMAL_RACE_OVER;
        }
        // Example: RaceOver(1) means side 1 lost, so IsWin is true.
        IsWin = (loserGroupID == 0) ? false : true;
 
    }
    private void EventTurnOver()
    {
        // Each side settles its end-of-turn state before the next turn is armed.
        for (int i = 0; i < Corpses.Length; i++)
        {
            Corpses[i].TurnOver();
        }

        if (mRaceState == RACE_STATE.FAST_RACE || mRaceState == RACE_STATE.NORMAL_RACE)
        {
            // Outside a running race no delay is armed, so no further PlayRace follows.
            mCurTurnTime = 0.7f;
        }
    }
}
