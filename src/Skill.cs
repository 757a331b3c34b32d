/*
 * Runs one skill for one combatant, the sponsor, as a state machine driven from Update. Initial
 * stores the BaseEquip data and the sponsor. Prepare resolves casting targets and, depending on
 * mSkill.condition, either casts at once or subscribes a handler to GuarderLogic or Room events
 * that later calls Casting. Casting checks the sponsor, builds one target list per effect in
 * Targets, spawns lead-in effect objects and enters CASTING; Update waits for those objects, then
 * CastingOver applies instant effects through CastNow and records lasting ones through Casted. The
 * CASTED and LASTING branches wait for or reapply those effects turn by turn, while Finish,
 * Interapted, ReSet and ClearEvent end effects on targets, remove handlers and either return the
 * skill to a waiting state or destroy its GameObject. Effect objects to remove are first queued in
 * NeedDestoryFx and NeedDestoryFxObj and freed by ReallyDelFx, because the lists they come from
 * are being walked by foreach when they are found.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lives on its own GameObject: DestorySkill destroys that whole object, and
/// SkillManager.Skill_List holds references to it that Finish and DestorySkill remove. Callers
/// configure it through Initial, the public callback fields and CastingTargets, then drive it with
/// Prepare.
/// </summary>
public class Skill : MonoBehaviour
{
    /// <summary>
    /// Stages read by Update. INITIAL and PREPARE wait for a trigger, CASTING waits for lead-in
    /// effects, CASTED waits for applied effects, LASTING reapplies effects with a duration once
    /// per turn, FINISH and PREPARE destroy the skill if its sponsor or targets are gone, DESTORY
    /// and REUSE interrupt and then destroy or prepare again. IsAvaliable treats INITIAL, PREPARE
    /// and LASTING as idle.
    /// </summary>
    private enum STATE
    {
        INITIAL,
        PREPARE,
        TARGET_SELECT,
        CASTING,
        CASTED,
        FINISH,
        LASTING,
        REUSE,
        DESTORY,
    };

    /// <summary>
    /// Anchor for area lead-in effects. Casting(Vector3) sets it from a caller position, and in
    /// auto mode Casting overwrites it with the selected target's world position; it is written as
    /// a world position in auto mode and as a local position under Panel_bg otherwise.
    /// </summary>
    public Vector3 CastingFxCenterPos
    {
        get;
        set;
    }

    private STATE state
    {
        get;
        set;
    }

    /// <summary>
    /// Result of the SuccessRate roll made in Casting. It is set before CastSkillNull fires, so
    /// listeners can read it, and a false roll stops the cast after the sponsor's animation has
    /// already started.
    /// </summary>
    public bool IsSccess
    {
        get;
        set;
    }

    /// <summary>
    /// One applied effect on one target, created by Casted and kept in m_fx_casted. The CASTED,
    /// LASTING and Finish paths read it to decide when the effect expires and whether to reapply it
    /// through CastLast.
    /// </summary>
    public class FX_CASTED
    {
        public GameObject fx_casted;
        /// <summary>
        /// Room turn after which the record expires: the effect's duration plus the turn Casted ran
        /// on, so duration 2 cast on turn 5 gives 7 and the record is dropped from turn 8.
        /// </summary>
        public int destoryTurn;
        /// <summary>
        /// Copy of the effect's duration. 0 means the record lives only while its effect object
        /// reports IsCasted; other values below 255 make LASTING reapply it each turn.
        /// </summary>
        public int duration;
        public BaseEquip.Effect ef;
        public GameObject Target;
    };

    /// <summary>
    /// Skill data from Initial. Its condition picks the trigger in Prepare and ClearEvent,
    /// castTargetType picks CastingTargets, effects gives one Targets entry each, and fx lists
    /// lead-in effect names.
    /// </summary>
    public BaseEquip mSkill;
    public ushort CurrentCoolDown;
    /// <summary>
    /// Targets the skill is cast from or watched on, chosen by castTargetType. It is never
    /// allocated in this class, so a caller must assign it before Prepare or Casting, because
    /// TargetConfirm(GameObject) calls Clear on it and refills it in place. Prepare attaches
    /// trigger handlers to these objects, and ClearEvent detaches them from whatever the list holds
    /// when it runs.
    /// </summary>
    public List<GameObject> CastingTargets;
    /// <summary>
    /// Targets the last CastNow actually processed. Created in Start and passed to the sponsor as
    /// LastSkillTarget as the same list object, so the Clear at the start of the next CastNow also
    /// empties the sponsor's view.
    /// </summary>
    private List<GameObject> LastTargets;
    private List<GameObject> SelectSymbol;
    /// <summary>
    /// One inner list per entry of mSkill.effects, in the same order, filled by the four-argument
    /// TargetConfirm, which appends. CastNow, Casted and ReSet pair effect i with Targets[i], so
    /// Casting clears it before resolving effects again. The LASTING branch keeps appending to it
    /// every frame.
    /// </summary>
    public List<List<GameObject>> Targets;
    public delegate void CallBack(BaseEquip.Effect ef, GameObject Sponsor, int leftrun);
    public delegate void CallBack2(BaseEquip.Effect ef, GameObject Sponsor);
    public delegate void CallBackNull();
    public delegate void CastOppSkill(Skill sk);
    public delegate void CastPassive(string name);
    public delegate void DropEffect(GameObject fx);
    private CallBack CastSkill;
    /// <summary>
    /// Called with this skill when an active skill ends its turn in auto mode, either from the
    /// delayed hand-off in Update or from the end of Finish.
    /// </summary>
    public CastOppSkill CastFinishOpp;
    /// <summary>
    /// Called with this skill from Finish when nothing is left to clean up, and from Interapted.
    /// </summary>
    public CastOppSkill CastFinishSkill;
    /// <summary>
    /// Called from Casting right after the success roll, whether or not the roll passed.
    /// </summary>
    public CallBackNull CastSkillNull;
    /// <summary>
    /// Called from Finish and Interapted; ResetStepPoint attaches itself here for one call so the
    /// step counter restarts when a step-triggered cast ends.
    /// </summary>
    public CallBackNull CastFinishNull;
    /// <summary>
    /// Called once when the CASTED wait ends, before the skill moves to LASTING or Finish.
    /// </summary>
    public CallBackNull CastedNull;
    /// <summary>
    /// Called by CastingOver when the lead-in effects are done, before any effect is applied.
    /// </summary>
    public CallBackNull CBCastingOver;
    /// <summary>
    /// Receives mSkill.name each time a cast passes its success roll.
    /// </summary>
    public CastPassive PassiveSkillEvent;
    /// <summary>
    /// When true, CastingOver applies the effects as soon as the lead-in ends. Prepare sets it
    /// false for active skills triggered by attacks or by being hit, and ClearEvent sets it back to
    /// true only for the attack conditions.
    /// </summary>
    private bool StrightCast = true;
    /// <summary>
    /// Raised by WaitSponerOverWork when a watched object dies; Update then waits until the
    /// sponsor's animation stops and casts once.
    /// </summary>
    private bool SponerListner = false;
    private DropEffect CastedSkill;
    public CallBack2 CastFinish;
    /// <summary>
    /// Room turn of the last cast or reapplication, written through UpdateTurnWatch. Starting at -1
    /// keeps it unequal to any real turn, so the first auto-mode cast and the first LASTING frame
    /// are not skipped.
    /// </summary>
    private int mTurnWatch = -1;
    public bool IsPassive;
    /// <summary>
    /// Percentage handed to CaculProbability in Casting; the default of 100 is used unless a caller
    /// changes it.
    /// </summary>
    public float SuccessRate = 100f;
    /// <summary>
    /// Set by Casting only when mSkill.fx is not empty; false for single-target types such as 单人,
    /// 主将, 单个副将 and 自己, true for the others. CoverSkill uses it to decide whether an older copy is
    /// replaced.
    /// </summary>
    public bool IsAoe;
    /// <summary>
    /// True from a successful Casting until the CASTED wait ends, an interruption, or a lasting
    /// effect losing its sponsor. Finish keeps a dead sponsor's skill alive while this and
    /// IgnorSponorDead are both true.
    /// </summary>
    public bool IsWork;
    public GameObject mSponsor;
    /// <summary>
    /// Damage payload that the four-argument GetProbability stores into HurtAbsorb before it casts.
    /// </summary>
    public struct Hurt
    {
        public ushort hp;
        public BaseEquip.TYPE hurttype;
        public GuarderLogic murder;
    }
    private List<GameObject> m_fx_casting;
    private List<FX_CASTED> m_fx_casted;
    /// <summary>
    /// Applied-effect records waiting for removal. Update and Finish find them while walking
    /// m_fx_casted with foreach, where removing from that list would throw, so ReallyDelFx removes
    /// them later.
    /// </summary>
    private List<FX_CASTED> NeedDestoryFx = new List<FX_CASTED>();
    /// <summary>
    /// Lead-in objects waiting for removal from m_fx_casting, deferred for the same foreach reason.
    /// </summary>
    private List<GameObject> NeedDestoryFxObj = new List<GameObject>();
    /// <summary>
    /// Last effect built by GetProbability(ushort); ReSet forgets it.
    /// </summary>
    private BaseEquip.Effect RememberEf;
    /// <summary>
    /// Set to this skill by CreateSelectSymbol. RecoverSelectSymbol only hides the selection UI
    /// when this field still points at the same skill, and then clears it.
    /// </summary>
    public Skill MakeSymbel;
    private bool CasingFxOver;
    private ushort HpRecod;
    /// <summary>
    /// Lets Casting, Finish and the LASTING branch keep going after the sponsor dies. Prepare sets
    /// it for the 自己死亡 condition and ClearEvent clears it again.
    /// </summary>
    public bool IgnorSponorDead = false;
    /// <summary>
    /// Last turn the skill lasts: Casting sets it to mSkill.SkillDuration plus the current turn,
    /// and LASTING tries Finish once the room turn passes it. The starting value of 255 is
    /// positive, so the auto-mode hand-off check in CASTED passes before any value from Casting.
    /// </summary>
    private int SkillLife = 255;
    public bool IsItem = false;
    /// <summary>
    /// Static, so all Skill instances share it; the most recent passing GetProbability with a
    /// damage type overwrites it just before Casting.
    /// </summary>
    public static Hurt HurtAbsorb;
    /// <summary>
    /// Time.time when the current CASTING or CASTED phase started; Update compares it with
    /// CastingDuration to end the phase.
    /// </summary>
    private float CastingTime;
    /// <summary>
    /// Wait length for the current phase, rebuilt every frame from the effect objects' reported
    /// durations, with 1 second used when none report any.
    /// </summary>
    private float CastingDuration;
    /// <summary>
    /// Room turn on which the 每N个回合 condition next casts; CheckTurnEvent advances it.
    /// </summary>
    private int TurnEventPoint;
    /// <summary>
    /// Room step on which the 每N步数 condition next casts; ResetStepPoint advances it.
    /// </summary>
    private int StepEventPoint;
    /// <summary>
    /// Targets whose CastSkill returned false in the current CastNow. It is created in CastNow, so
    /// Casted and CastLast, which read it, need CastNow to have run first.
    /// </summary>
    private List<GameObject> ResistanceObj;
    /// <summary>
    /// Current input mask object from CreateSkillMask; a new mask destroys the previous one.
    /// </summary>
    private GameObject SkillMask;
    /// <summary>
    /// Time.time deadline for the auto-mode turn hand-off, with 0 meaning none is pending.
    /// </summary>
    private float DelayTurnOver = 0;
    private float CastedTime = 0f;

    /// <summary>
    /// Creates the effect lists when the component is instantiated, before any caller can reach
    /// Initial or Casting; Awake runs before Start.
    /// </summary>
    void Awake()
    {
        m_fx_casting = new List<GameObject>();
        m_fx_casted = new List<FX_CASTED>();
        MakeSymbel = null;
        DelayTurnOver = 0f;
        CastingTime = 0f;
    }

    /// <summary>
    /// LastTargets is created here, so CastNow, which clears it, relies on Start having run before
    /// the first lead-in ends in Update.
    /// </summary>
    void Start()
    {
        SponerListner = false;
        CasingFxOver = false;
        LastTargets = new List<GameObject>();
    }

    /// <summary>
    /// Runs once per frame. Two checks come before the state switch: a cast deferred until the
    /// sponsor's animation ends, and the auto-mode turn hand-off scheduled by the CASTED branch.
    /// </summary>
    void Update()
    {
        // The flag is cleared before Casting so the deferred cast happens once, on the first frame
        // the sponsor's animation is no longer playing.
        if (SponerListner && !mSponsor.GetComponent<GuarderLogic>().AnimationisPlaying)
        {
            SponerListner = false;
            Casting();
        }

        // Fires once the deadline set in the CASTED branch has passed. The room's turn entry is
        // keyed by the sponsor's group number followed by its attribute name, so group 1 with name
        // X gives "1X"; passive skills never hand over the turn here.
        if (DelayTurnOver != 0 && DelayTurnOver < Time.time && Room.Instance().IsAutoMode && !IsPassive)
        {
            GuarderLogic gl = mSponsor.GetComponent<GuarderLogic>();
            Room.Instance().RemoveTurnActive(gl.Group.ToString() + gl.attribute.attribute.name);
            DelayTurnOver = 0;

            if (CastFinishOpp != null)
            {
                CastFinishOpp.Invoke(this);
            }
        }

        switch (state)
        {
            case STATE.CASTING:
                {
                    // Frees objects queued on earlier frames before the list is walked again.
                    ReallyDelFx();

                    // While lead-in objects exist, each one whose fx_state no longer reports
                    // IsCasting is queued, and the casting durations of all live objects are
                    // summed into this frame's wait.
                    if (m_fx_casting.Count != 0)
                    {
                        CastingDuration = 0f;
                        foreach (GameObject obj in m_fx_casting)
                        {
                            if (obj != null)
                            {
                                fx_state fs = obj.GetComponent<fx_state>();
                                if (obj == null || !fs.IsCasting)
                                {
                                    NeedDestoryFxObj.Add(obj);
                                }

                                if (fs.CastingDuration != 0)
                                {
                                    CastingDuration += fs.CastingDuration;
                                }
                            }
                            else
                            {
                                // A destroyed object is removed directly and the loop stops at
                                // once, because continuing a foreach after changing its list would
                                // throw; the rest of the list is checked on the next frame.
                                m_fx_casting.Remove(obj);
                                break;
                            }
                        }

                        if (CastingDuration == 0)
                        {
                            CastingDuration = 1;
                        }

                        // Example: a cast started at Time.time 10 with objects reporting 0.5 and
                        // 0.7 waits 1.2, so CastingOver runs on the first frame at or after 11.2.
                        // Both timing fields are reset first so a later phase starts from zero.
                        if (CastingDuration + CastingTime <= Time.time && CastingTime != 0)
                        {
                            CastingTime = 0;
                            CastingDuration = 0f;
                            CastingOver();
                        }
                    }
                    else
                    {
                        // No lead-in objects at all, for example when mSkill.fx is empty, so the
                        // effects apply on the first CASTING frame.
                        CastingOver();
                    }
                }
                break;
            case STATE.CASTED:
                {
                    // Same timed wait as CASTING, but measured over the applied-effect objects
                    // created by Casted, with CastingTime restarted in Casted.
                    CastingDuration = 0f;
                    foreach (FX_CASTED fx in m_fx_casted)
                    {
                        if (fx.fx_casted != null)
                        {
                            fx_state fs = fx.fx_casted.GetComponent<fx_state>();
                            bool iscasted = fs.IsCasted;
                            // A record is queued when its object stopped reporting IsCasted and
                            // the effect has no duration, or when the room turn has passed its
                            // destoryTurn.
                            if ((!iscasted && fx.duration == 0) || fx.destoryTurn < Room.Instance().Turn)
                            {
                                NeedDestoryFx.Add(fx);
                            }

                            if (fs.CastedDuration != 0)
                            {
                                CastingDuration += fs.CastedDuration;
                            }
                        }
                        else
                        {
                            // Records without an object, from an empty fxName or a failed spawn,
                            // are queued at once; they leave m_fx_casted only when ReallyDelFx
                            // next runs.
                            NeedDestoryFx.Add(fx);
                        }
                    }

                    if (CastingDuration == 0)
                    {
                        CastingDuration = 1;
                    }

                    // When the wait ends, a positive SkillDuration moves the skill to LASTING to
                    // reapply effects on later turns; otherwise Finish tries to end it.
                    if (CastingDuration + CastingTime <= Time.time)
                    {
                        CastingTime = 0;
                        CastingDuration = 0f;
                        IsWork = false;

                        if (CastedNull != null)
                        {
                            CastedNull.Invoke();
                        }

                        if (mSkill.SkillDuration > 0)
                        {
                            state = STATE.LASTING;
                        }
                        else
                        {
                            Finish();
                        }
                    }

                    // Schedules the auto-mode turn hand-off 0.8 seconds after this point.
                    // DelayTurnOver stays non-zero until Update consumes it, so later CASTED
                    // frames do not move the deadline.
                    if (Room.Instance().IsAutoMode && SkillLife > 0 && DelayTurnOver == 0)
                    {
                        DelayTurnOver = Time.time + 0.8f;
                    }
                }
                break;
            case STATE.LASTING:
                {
                  // SkillLife is the skill's last turn; once the room turn passes it Finish is
                  // tried, and the rest of this branch still runs this frame whatever Finish
                  // decided.
                  if (SkillLife < Room.Instance().Turn)
                    {
                        Finish();
                    }
                    
                   // Reapplication happens at most once per room turn: mTurnWatch holds the turn
                   // that last applied, and UpdateTurnWatch in the loop below records it.
                   if (Room.Instance().Turn == mTurnWatch)
                    {
                        break;
                    }
                
                    // Interrupts, without destroying, when the sponsor is missing or dead and
                    // IgnorSponorDead is false.
                    CheckToInterapted();

                    foreach (FX_CASTED fx in m_fx_casted)
                    {
                        // Resolves this record's effect targets again through the overload that
                        // appends a new entry to Targets on each call.
                        TargetConfirm(fx.ef.targetType, mSponsor, (int)fx.ef.effectAttrubeTargetCount, fx.ef.specifyTarget);
                        if (fx == null)
                        {
                            NeedDestoryFx.Add(fx);
                        }

                        // Reapplies while the record has not expired, has a non-zero duration
                        // other than 255, and this is not the turn Casted ran on, where duration
                        // plus turn equals destoryTurn. Example: duration 3 cast on turn 4 gives
                        // destoryTurn 7, so CastLast runs on turns 5, 6 and 7 with 2, 1 and 0
                        // turns left.
                        if (fx.destoryTurn >= Room.Instance().Turn && fx.duration != 0 &&
                             fx.duration != 255
                            && fx.duration + Room.Instance().Turn != fx.destoryTurn)
                        {
                            //延续性效果             
                            CastLast(fx.ef, fx.destoryTurn - Room.Instance().Turn, fx.Target, fx.duration == 255 ? false : true);
                            UpdateTurnWatch();

                        }
                        else if (fx.duration != 0)
                        {
                            // Records that are not reapplied this turn but have a duration are
                            // dropped when their object is gone or the sponsor is missing or dead,
                            // unless IgnorSponorDead keeps them; dropping also clears IsWork.
                            if (fx.fx_casted == null || mSponsor == null || mSponsor.GetComponent<GuarderLogic>().isLive == false)
                            {
                                if (!IgnorSponorDead)
                                {
                                    NeedDestoryFx.Add(fx);
                                    IsWork = false;
                                }
                            }
                        }
                    }
                }
                break;
            case STATE.FINISH:
                {
                    // Stays here until CheckToDestory finds the sponsor missing or dead, or
                    // CheckTarget returns false, and then destroys the skill.
                    CheckToDestory();
                }
                break;
            case STATE.PREPARE:                
                // A prepared skill waiting for its trigger is destroyed the same way once its
                // sponsor dies.
                CheckToDestory();
                break;            
            case STATE.DESTORY:
                {
                    // Set by Finish when the sponsor is dead: the skill is interrupted once more
                    // and its GameObject destroyed.
                    Interapted();
                    DestorySkill();
                }
                break;
            case STATE.REUSE:
                {
                    // Interrupts and prepares again without the check flag, so the skill
                    // re-subscribes its trigger and returns to PREPARE.
                    Interapted();
                    Prepare(false);
                }
                break;
        }

    }
    //施法前摇结果
    private void CastingOver()
    {
        // Ends the lead-in. CBCastingOver fires first; when StrightCast is true the instant
        // effects are applied by CastNow, the sponsor's IsCastSkill is cleared and Casted records
        // the lasting effects, moving the skill to CASTED. With StrightCast false nothing is
        // applied and the state stays CASTING.
        if (CBCastingOver != null)
        {
            CBCastingOver.Invoke();
        }

        if (StrightCast)
        {
            // The argument is replaced inside CastNow by mSkill.SkillDuration for each effect it
            // applies.
            CastNow(0);
            if (mSponsor != null)
            {
                mSponsor.GetComponent<GuarderLogic>().IsCastSkill = false;
            }
            // Must follow CastNow, which creates ResistanceObj and fills the resisting targets
            // that Casted skips.
            Casted();
        }
    }

    /// <summary>
    /// Used by the LASTING branch: interrupts and returns the skill to INITIAL when the sponsor is
    /// gone, when the sponsor is dead and IgnorSponorDead is false, or when CheckTarget returns
    /// false.
    /// </summary>
    private void CheckToInterapted()
    {
        if (mSponsor != null)
        {
            bool isLive = mSponsor.GetComponent<GuarderLogic>().isLive;

            if (!CheckTarget() || (!isLive && !IgnorSponorDead))
            {
                Interapted();
                
            }
        }
        else
        {
            Interapted();
        }

    }

    /// <summary>
    /// Used while PREPARE or FINISH: same tests as CheckToInterapted, but after interrupting it
    /// also removes the skill from the manager and destroys its GameObject.
    /// </summary>
    private void CheckToDestory()
    {
        if (mSponsor != null)
        {
            bool isLive = mSponsor.GetComponent<GuarderLogic>().isLive;

            if (!CheckTarget() || (!isLive && !IgnorSponorDead))
            {
                Interapted();
                DestorySkill();
            }
        }
        else
        {
            Interapted();
            DestorySkill();
        }
    }

    /// <summary>
    /// First call after the component is created. A useCount of 0 marks the skill passive, which
    /// changes how Prepare subscribes and lets Casting run more than once per turn in auto mode. It
    /// creates Targets and SelectSymbol, but CastingTargets must still be assigned by the caller.
    /// </summary>
    public void Initial(BaseEquip skill, GameObject sponsor)
    {
        mSponsor = sponsor;
        mSkill = skill;
        IsPassive = mSkill.useCount == 0 ? true : false;

        Targets = new List<List<GameObject>>();
        SelectSymbol = new List<GameObject>();

        state = STATE.INITIAL;
    }

    /// <summary>
    /// Resolves casting targets, validates them for active skills and, unless isCheck is true,
    /// attaches the trigger named by mSkill.condition. Returns false when an active skill has no
    /// usable targets or a living sponsor, and for 玩家选择 without targets, which also moves the skill
    /// to CASTED so Update finishes it; otherwise returns true. With isCheck true it still rebuilds
    /// CastingTargets and still subscribes the room events of the 玩家 target type.
    /// </summary>
    public bool Prepare(bool isCheck)
    {
        // Refreshes CastingTargets first, so both the checks and the subscriptions below use the
        // current objects.
        TargetConfirm(mSponsor);
        if (!isCheck)
        {
            // Only a real prepare changes state; in PREPARE, Update destroys the skill once its
            // sponsor dies.
            state = STATE.PREPARE;
        }

        if (mSkill != null)
        {
            if (!IsPassive)
            {
                // Active skills need at least one casting target and a living sponsor; passive
                // skills skip every check in this block.
                if (CastingTargets == null || CastingTargets.Count == 0 || mSponsor.GetComponent<GuarderLogic>().isLive == false)
                {
                    return false;
                }

                switch (mSkill.castTargetType)
                {
                    // Single-target types also need the first entry to be a live reference, since
                    // TargetConfirm can add a missing object.
                    case BaseEquip.TARGETTYPE.主将:
                    case BaseEquip.TARGETTYPE.自己:
                        if (CastingTargets[0] == null)
                        {
                            return false;
                        }
                        break;
                    case BaseEquip.TARGETTYPE.单人:                   
                    case BaseEquip.TARGETTYPE.全体:
                    case BaseEquip.TARGETTYPE.可见全体:
                    case BaseEquip.TARGETTYPE.全体副将:
                    case BaseEquip.TARGETTYPE.己方全体:
                    case BaseEquip.TARGETTYPE.横排格子:
                    case BaseEquip.TARGETTYPE.竖3排格子:
                    case BaseEquip.TARGETTYPE.竖排格子:
                    case BaseEquip.TARGETTYPE.十字型格子:
                    case BaseEquip.TARGETTYPE.九宫格:
                    case BaseEquip.TARGETTYPE.全体敌军:
                    case BaseEquip.TARGETTYPE.全体可见敌军:
                    case BaseEquip.TARGETTYPE.全体友军:
                    case BaseEquip.TARGETTYPE.全体可见友军:
                    case BaseEquip.TARGETTYPE.小十字:
                    case BaseEquip.TARGETTYPE.小交叉:
                    case BaseEquip.TARGETTYPE.工字形:
                    case BaseEquip.TARGETTYPE.H形:
                    case BaseEquip.TARGETTYPE.随机目标:
                        if (CastingTargets.Count == 0)
                        {
                            return false;
                        }
                        break;
                    case BaseEquip.TARGETTYPE.双人:
                        // 双人 needs at least two entries in CastingTargets.
                        if (CastingTargets.Count < 2)
                        {
                            return false;
                        }
                        break;
                    case BaseEquip.TARGETTYPE.玩家:
                        // The 玩家 target type subscribes StrightWorkVoid to room events for these
                        // two conditions; ClearEvent removes them by condition.
                        switch (mSkill.condition)
                        {
                            case BaseEquip.EFFECTCONDITION.每层开始:
                                Room.Instance().RoomResetEvent += StrightWorkVoid;
                                break;
                            case BaseEquip.EFFECTCONDITION.战斗开始:
                                Room.Instance().RoomBeginEvent += StrightWorkVoid;
                                break;
                        }
                        break;

                }
            }

            // A check stops here, before the condition switch, so no trigger handler is attached.
            if (isCheck)
            {
                return true;
            }

            // Each condition either casts now or attaches a handler that calls Casting later.
            // ClearEvent removes the handlers case by case, so a new condition needs a matching
            // case in both switches.
            switch (mSkill.condition)
            {
                case BaseEquip.EFFECTCONDITION.玩家选择:
                    {
                        // With targets present nothing is attached here, in either mode.
                        if (CastingTargets.Count > 0)
                        {
                            if (Room.Instance().IsAutoMode)
                            {
                                break;
                            }
                        }
                        else
                        {
                            state = STATE.CASTED;
                            return false;
                        }
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.主将死亡:
                    {
                        // Casts immediately only when the hero is already dead at prepare time; no
                        // later death is watched.
                        if (!Room.Instance().HeroDate.isLive)
                        {
                            Casting();
                        }
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.主将攻击:
                    {
                        if (Room.Instance().HeroDate != null)
                        {
                            // Attaches TowardMasterTarget to the hero's own AttackEvent, so each
                            // hero attack rolls conditionValue and casts toward the hero's current
                            // target.
                            Room.Instance().HeroDate.AttackEvent += TowardMasterTarget;
                        }
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.主将被伤害:
                    {
                        // The hero's pre-damage event gets the GetProbability overload that
                        // matches its delegate type.
                        Room.Instance().HeroDate.HurtProtectEventPre += GetProbability;
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.立即触发:
                        // Nothing is attached in either mode.
                        if (Room.Instance().IsAutoMode)
                        {
                            break;
                        }
                        
                    break;
                case BaseEquip.EFFECTCONDITION.几率:
                    {
                        // Every room turn rolls conditionValue percent and casts on a pass.
                        Room.Instance().TurnEvent += TurnGetProbability;
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.攻击后:
                case BaseEquip.EFFECTCONDITION.普通攻击:
                    {
                        // Passive skills roll GetProbability on each attack of a casting target,
                        // through the same-time event when PassiveSkillType is 同时. Active skills
                        // start their lead-in now with StrightCast false, so no effect is applied
                        // when it ends, and attach StrightWork to the target's AttackEvent.
                        foreach (GameObject tgt in CastingTargets)
                        {
                            if (IsPassive)
                            {
                                if (mSkill.PassiveSkillType == BaseEquip.PASSIVESKILL_TYPE.同时)
                                {
                                    tgt.GetComponent<GuarderLogic>().AttackSameTimeEvent += GetProbability;
                                }
                                else
                                {
                                    tgt.GetComponent<GuarderLogic>().AttackEvent += GetProbability;
                                }
                            }
                            else
                            {
                                StrightCast = false;
                                Casting();
                                tgt.GetComponent<GuarderLogic>().AttackEvent += StrightWork;
                            }
                            
                        }
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.被近战攻击:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Melee pre-damage events roll GetProbability; active skills also
                            // start their lead-in right away, once per casting target.
                            tgt.GetComponent<GuarderLogic>().NormalHurtProtectEventPre += GetProbability;

                            if (!IsPassive)
                            {
                                Casting();
                            }

                        }
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.主将击杀:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Missing targets are skipped; each kill event of a live casting
                            // target casts.
                            if (tgt == null)
                            {
                                continue;
                            }

                            tgt.GetComponent<GuarderLogic>().BeMuder += StrightWorkVoid;
                        }
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.获得血量:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Each health gain of a casting target casts.
                            tgt.GetComponent<GuarderLogic>().GetHp += StrightWorkVoid;
                        }
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.被攻击:
                    {
                        // Passive skills roll after each hit; active skills start the lead-in now
                        // with StrightCast false and attach StrightWork to the after-hit event.
                        foreach (GameObject tgt in CastingTargets)
                        {
                            if (IsPassive)
                            {
                                tgt.GetComponent<GuarderLogic>().HurtLaterEvent += GetProbability;
                            }
                            else
                            {
                                StrightCast = false;
                                Casting();
                                tgt.GetComponent<GuarderLogic>().HurtLaterEvent += StrightWork;
                            }
                        }
                    }
                    break;

                case BaseEquip.EFFECTCONDITION.自己死亡:
                    {
                        // Lets the cast proceed after the sponsor's death. The death event only
                        // raises SponerListner, and Update casts once the sponsor's animation has
                        // finished.
                        foreach (GameObject tgt in CastingTargets)
                        {
                            IgnorSponorDead = true;
                            tgt.GetComponent<GuarderLogic>().DeadEvent += WaitSponerOverWork;
                        }
                    }
                    break;
                // Nothing is attached, so ClearEvent's removal for this condition leaves the event
                // unchanged, as removing a delegate that is not attached does nothing.
                case BaseEquip.EFFECTCONDITION.被技能影响:
                    break;

                case BaseEquip.EFFECTCONDITION.被物理技能影响:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Physical skill hits cast through StrightWork; active skills also
                            // start a lead-in now.
                            tgt.GetComponent<GuarderLogic>().PhysicsSkillEvent += StrightWork;
                            if (!IsPassive)
                            {
                                Casting();
                            }

                        }
                    }
                    break;

                case BaseEquip.EFFECTCONDITION.被法术技能影响:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Magic skill hits cast through StrightWork; active skills also start
                            // a lead-in now.
                            tgt.GetComponent<GuarderLogic>().MagicSkillEvent += StrightWork;
                            if (!IsPassive)
                            {
                                Casting();
                            }

                        }
                    }
                    break;

                case BaseEquip.EFFECTCONDITION.血量减少:
                    {
                        // count is how many conditionValue-percent steps fit in full health,
                        // truncated to an int: conditionValue 25 gives 1 / 0.25 = 4.
                        // CheckHpPercent then casts at or below 1.0, 0.75, 0.5 and 0.25 as count
                        // falls.
                        count = (int)(1 / (mSkill.conditionValue * 0.01));
                        foreach (GameObject tgt in CastingTargets)
                        {
                            tgt.GetComponent<GuarderLogic>().CheckHpPercent += CheckHpPercent;

                            if (!IsPassive)
                            {
                                Casting();
                            }
                        }

                    }
                    break;
                case BaseEquip.EFFECTCONDITION.血量减少到:
                    {
                        // Only passive skills attach, on both the pre-damage and the pre-recovery
                        // events, so crossing the threshold either way is seen.
                        if (IsPassive)
                        {
                            foreach (GameObject tgt in CastingTargets)
                            {
                                tgt.GetComponent<GuarderLogic>().HurtEventPre += CheckHpPercentEquareOrLower;
                                tgt.GetComponent<GuarderLogic>().RecoverEventPre += CheckHpPercentEquareOrLower;
                            }
                            
                            
                        }
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.敌军被攻击:
                    {
                        foreach (GameObject tgt in Room.Instance().People)
                        {
                           

                        }
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.造成暴击:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Each critical hit dealt by a casting target casts.
                            tgt.GetComponent<GuarderLogic>().CriticalEvent += StrightWork;
                        }
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.被暴击:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Each critical hit taken by a casting target casts.
                            tgt.GetComponent<GuarderLogic>().BeCriticalEvent += StrightWork;
                        }
                    }
                    break;

                case BaseEquip.EFFECTCONDITION.出现:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Each appearance event of a casting target casts.
                            tgt.GetComponent<GuarderLogic>().BronEvent += StrightWork;
                        }
                    }
                    break;

                case BaseEquip.EFFECTCONDITION.格挡:
                    {
                        // Only passive skills attach to the block event.
                        if (IsPassive)
                        {
                            foreach (GameObject tgt in CastingTargets)
                            {
                                tgt.GetComponent<GuarderLogic>().BlockEvent += StrightWorkVoid;
                            }
                        }
                        break;
                    }
                case BaseEquip.EFFECTCONDITION.使用主动技:
                    {
                        // Only passive skills attach to the event raised when a casting target
                        // uses an active skill.
                        if (IsPassive)
                        {
                            foreach (GameObject tgt in CastingTargets)
                            {
                                tgt.GetComponent<GuarderLogic>().CastSkillEvent += StrightWorkVoid;
                            }
                        }
                        break;
                    }
                case BaseEquip.EFFECTCONDITION.击杀敌军:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Uses the same kill event as 主将击杀, without its null check.
                            tgt.GetComponent<GuarderLogic>().BeMuder += StrightWorkVoid;
                        }
                    }
                    break;

                case BaseEquip.EFFECTCONDITION.攻击被闪避:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Each dodge of a casting target's attack casts.
                            tgt.GetComponent<GuarderLogic>().DodgeEvent += StrightWorkVoid;
                        }
                        break;
                    }
                case BaseEquip.EFFECTCONDITION.目标降攻:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Runs CheckIsAttackLow whenever a casting target changes its current
                            // target.
                            tgt.GetComponent<GuarderLogic>().CurrentTargetChange += CheckIsAttackLow;
                        }
                        break;
                    }
                case BaseEquip.EFFECTCONDITION.攻击增加:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Runs CheckIsAttackUp whenever a casting target changes its current
                            // target.
                            tgt.GetComponent<GuarderLogic>().CurrentTargetChange += CheckIsAttackUp;
                        }
                        break;
                    }
                case BaseEquip.EFFECTCONDITION.目标血量低:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Runs CheckTargetHpIsLowerToi whenever a casting target changes its
                            // current target.
                            tgt.GetComponent<GuarderLogic>().CurrentTargetChange += CheckTargetHpIsLowerToi;
                        }
                        break;
                    }
                case BaseEquip.EFFECTCONDITION.血量增加:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Each health gain rolls conditionValue percent through
                            // TurnGetProbability.
                            tgt.GetComponent<GuarderLogic>().GetHp += TurnGetProbability;
                        }
                        break;
                    }
                case BaseEquip.EFFECTCONDITION.目标中毒:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Runs CheckDebuffDu whenever a casting target changes its current
                            // target.
                            tgt.GetComponent<GuarderLogic>().CurrentTargetChange += CheckDebuffDu;
                        }
                        break;
                    }
                case BaseEquip.EFFECTCONDITION.二级属性降低:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Runs CheckDebuffSecondaryAttributeLow whenever a casting target
                            // changes its current target.
                            tgt.GetComponent<GuarderLogic>().CurrentTargetChange += CheckDebuffSecondaryAttributeLow;
                        }
                        break;
                    }
                case BaseEquip.EFFECTCONDITION.目标中雷:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Runs CheckDebuffLei whenever a casting target changes its current
                            // target.
                            tgt.GetComponent<GuarderLogic>().CurrentTargetChange += CheckDebuffLei;
                        }
                        break;
                    }
                case BaseEquip.EFFECTCONDITION.目标中烧焦:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Runs CheckDebuffShaojiao whenever a casting target changes its
                            // current target.
                            tgt.GetComponent<GuarderLogic>().CurrentTargetChange += CheckDebuffShaojiao;
                        }
                        break;
                    }
                case BaseEquip.EFFECTCONDITION.友军被攻击:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Same melee pre-damage roll as 被近战攻击, but without starting an active
                            // lead-in.
                            tgt.GetComponent<GuarderLogic>().NormalHurtProtectEventPre += GetProbability;
                        }
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.血值以下:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // IsHpLower casts at most once per turn when a casting target's health
                            // ratio is at or below the threshold.
                            tgt.GetComponent<GuarderLogic>().CheckHpPercent_turn += IsHpLower;
                        }
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.所有伤害:
                    {
                        foreach (GameObject tgt in CastingTargets)
                        {
                            // Every damage event of a casting target rolls GetProbability.
                            tgt.GetComponent<GuarderLogic>().AnyHurtEvent += GetProbability;
                        }
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.每N个回合:
                    {
                        Room.Instance().TurnEvent += CheckTurnEvent;
                        // First trigger falls conditionValue turns after preparing: prepared on
                        // turn 3 with value 2 gives TurnEventPoint 5, and CheckTurnEvent then
                        // moves it to 7, 9 and so on.
                        TurnEventPoint = Room.Instance().Turn + mSkill.conditionValue;
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.每N步数:
                    {
                        Room.Instance().StepChangeEvent += CheckStepEvent;
                        // Example: step 10 with conditionValue 6 gives StepEventPoint 16, and the
                        // label under the sponsor's Animation child shows 6.
                        StepEventPoint = Room.Instance().Step + mSkill.conditionValue;

                        if (mSponsor != null)
                        {
                            UILabel lb = mSponsor.transform.Find("Animation").GetComponentInChildren<UILabel>();
                            if (lb != null)
                            {
                                lb.text = (StepEventPoint - Room.Instance().Step).ToString();
                            }
                        }
                    }
                    break;
                case BaseEquip.EFFECTCONDITION.敌军死亡1人:
                    {
                        // Every room member whose group differs from a casting target's group gets
                        // the handler, once per casting target, so two casting targets in the same
                        // group attach it twice to each such member.
                        foreach (GameObject myself in CastingTargets)
                        {
                            foreach (GameObject tgt in Room.Instance().People)
                            {
                                GuarderLogic tgtGl = tgt.GetComponent<GuarderLogic>();
                                if (tgtGl.Group != myself.GetComponent<GuarderLogic>().Group)
                                {
                                    tgtGl.DeadEvent += StrightWorkVoid;
                                }
                            }
                        }
                    }
                    break;
            }
    }

        // Reached by every prepare that was not refused above, including the 玩家选择 cases that
        // attach nothing.
        return true;
    }

    /// <summary>
    /// Fills CastingTargets from mSkill.castTargetType: auto mode delegates to
    /// TargetConfirmAutoMode around Room.SkillTarget_Select, manual mode picks from the room's
    /// lists. The result is built in a local list and then copied, so the types that point the
    /// local at a room list do not empty that list when CastingTargets is cleared. A missing
    /// sponsor leaves CastingTargets unchanged.
    /// </summary>
    public void TargetConfirm(GameObject MySelf)
    {
        if (mSponsor == null)
        {
            return;
        }

        List<GameObject> targets = new List<GameObject>();

        if (Room.Instance().IsAutoMode)
        {
            // The casting target set always asks for one random pick.
            TargetConfirmAutoMode(ref targets, MySelf, mSkill.castTargetType, 1);
        }
        else
        {
            switch (mSkill.castTargetType)
            {
                case BaseEquip.TARGETTYPE.主将:
                case BaseEquip.TARGETTYPE.玩家:
                    GameObject obj = null;
                    // Takes the sponsor's TargetChange when set; otherwise the first entry
                    // returned by GetAvalibleHero(1, true, false, false).
                    if (mSponsor != null)
                    {
                        obj = mSponsor.GetComponent<GuarderLogic>().TargetChange;
                    }
                    if (obj != null)
                    {
                        targets.Add(obj);
                    }
                    else
                    {
                        targets.Add(Room.Instance().GetAvalibleHero(1, true, false, false)[0].gameObject);
                    }
                    break;
                case BaseEquip.TARGETTYPE.当前目标:
                    // May add a missing object when the sponsor has no current target.
                    targets.Add(mSponsor.GetComponent<GuarderLogic>().CurrentTarget);
                    break;
                case BaseEquip.TARGETTYPE.单人:
                    targets = Room.Instance().VisibleEnemy;
                    break;
                case BaseEquip.TARGETTYPE.双人:
                    targets = Room.Instance().VisibleEnemy;
                    break;
                case BaseEquip.TARGETTYPE.可见全体:
                    targets = Room.Instance().VisibleEnemy;
                    break;
                case BaseEquip.TARGETTYPE.全体:
                    targets = Room.Instance().People;
                    break;
                case BaseEquip.TARGETTYPE.自己:
                    targets.Add(MySelf);
                    break;
                case BaseEquip.TARGETTYPE.横排格子:
                case BaseEquip.TARGETTYPE.竖3排格子:
                case BaseEquip.TARGETTYPE.竖排格子:
                case BaseEquip.TARGETTYPE.十字型格子:
                case BaseEquip.TARGETTYPE.九宫格:
                case BaseEquip.TARGETTYPE.小十字:
                case BaseEquip.TARGETTYPE.小交叉:
                case BaseEquip.TARGETTYPE.工字形:
                case BaseEquip.TARGETTYPE.H形:
                case BaseEquip.TARGETTYPE.目标与上下格:
                case BaseEquip.TARGETTYPE.目标与兵阵:
                case BaseEquip.TARGETTYPE.兵阵随机目标:
                case BaseEquip.TARGETTYPE.目标六格:
                case BaseEquip.TARGETTYPE.指定目标:
                    targets = Room.Instance().VisibleEnemy;
                    break;
                case BaseEquip.TARGETTYPE.己方全体:
                case BaseEquip.TARGETTYPE.指定职业:
                case BaseEquip.TARGETTYPE.前排将领:
                    // The object named ObjHero plus every assistant with attribute data;
                    // GameObject.Find returns null when no such object exists.
                    targets.Add(GameObject.Find("ObjHero"));
                    foreach (GuarderLogic gd in Room.Instance().AssistantDate)
                    {
                        if (gd.attribute != null)
                        {
                            targets.Add(gd.gameObject);
                        }

                    }
                    break;
                case BaseEquip.TARGETTYPE.全体副将:
                    foreach (GuarderLogic gd in Room.Instance().AssistantDate)
                    {
                        if (gd.attribute != null)
                        {
                            targets.Add(gd.gameObject);
                        }
                    }
                    break;
                case BaseEquip.TARGETTYPE.全体友军:              

                    // Group 0 sponsors get the hero and the assistants with attribute data, minus
                    // themselves; other sponsors get every other room member of their own group.
                    if (mSponsor.GetComponent<GuarderLogic>().Group == 0)
                    {
                        targets.Add(GameObject.Find("ObjHero"));
                        foreach (GuarderLogic gd in Room.Instance().AssistantDate)
                        {
                            if (gd.attribute != null)
                            {
                                targets.Add(gd.gameObject);
                            }

                        }
                        targets.Remove(mSponsor);
                    }
                    else
                    {
                        foreach (GameObject tgt in Room.Instance().People)
                        {
                            if (tgt == null || tgt.Equals(mSponsor))
                            {
                                continue;
                            }
                            if (mSponsor.GetComponent<GuarderLogic>().Group == tgt.GetComponent<GuarderLogic>().Group)
                            {
                                targets.Add(tgt);
                            }
                        }
                    }
                    
                    break;
                case BaseEquip.TARGETTYPE.出现目标:
                case BaseEquip.TARGETTYPE.全体敌军:
                    // Every room member of another group than the sponsor, skipping missing
                    // entries.
                    foreach (GameObject tgt in Room.Instance().People)
                    {
                        if (tgt == null)
                        {
                            continue;
                        }
                        if (mSponsor.GetComponent<GuarderLogic>().Group != tgt.GetComponent<GuarderLogic>().Group)
                        {
                            targets.Add(tgt);
                        }
                    }
                    break;
                case BaseEquip.TARGETTYPE.全体可见友军:
                    // Visible objects of the sponsor's own group, except the sponsor.
                    foreach (GameObject tgt in Room.Instance().VisibleEnemy)
                    {
                        if (tgt == null || tgt.Equals(mSponsor))
                        {
                            continue;
                        }
                        if (mSponsor.GetComponent<GuarderLogic>().Group == tgt.GetComponent<GuarderLogic>().Group)
                        {
                            targets.Add(tgt);
                        }
                    }
                    break;
            
                case BaseEquip.TARGETTYPE.随机友军:
                    if (mSponsor.GetComponent<GuarderLogic>().Group == 0)
                    {
                        System.Random random1 = GameHelper.RandomSource;
                        // Random.Next(0, n) yields 0 to n-1; with no assistants it returns 0 and
                        // the count check below then adds nothing.
                        int rdNums1 = random1.Next(0, Room.Instance().AssistantObj.Count);
                        if (Room.Instance().AssistantObj.Count > 0)
                            targets.Add(Room.Instance().AssistantObj[rdNums1]);

                    }
                    else
                    {
                        // Outside group 0 this takes the first visible same-group member with
                        // attribute data, not a random one.
                        foreach (GameObject tgt in Room.Instance().VisibleEnemy)
                        {
                            if (tgt.Equals(mSponsor))
                            {
                                continue;
                            }

                            if (tgt.GetComponent<GuarderLogic>().attribute != null && tgt.GetComponent<GuarderLogic>().Group == mSponsor.GetComponent<GuarderLogic>().Group)
                            {
                                targets.Add(tgt.gameObject);
                                break;
                            }

                        }
                    }
                    break;
                case BaseEquip.TARGETTYPE.随机目标:
                    // With no assistants the hero is chosen; otherwise a draw of 0 picks the hero
                    // and any other draw picks the assistant at that index.
                    if (mSponsor.GetComponent<GuarderLogic>().Group != 0)
                    {
                        System.Random random = GameHelper.RandomSource;

                        if (Room.Instance().AssistantObj.Count < 1)
                        {
                            targets.Add(Room.Instance().HeroDate.gameObject);
                            break;
                        }

                        int rdNums = random.Next(0, Room.Instance().AssistantObj.Count);
                        if (rdNums < 1)
                        {
                            targets.Add(Room.Instance().HeroDate.gameObject);
                        }
                        else
                        {
                            targets.Add(Room.Instance().AssistantObj[rdNums]);
                        }
                    }
                    else
                    {
                        // Group 0 sponsors take the first visible member of another group with
                        // attribute data.
                        foreach (GameObject tgt in Room.Instance().VisibleEnemy)
                        {
                            if (tgt.GetComponent<GuarderLogic>().attribute != null
                                 && tgt.GetComponent<GuarderLogic>().Group != mSponsor.GetComponent<GuarderLogic>().Group)
                            {
                                targets.Add(tgt.gameObject);
                                break;
                            }

                        }
                    }
                    break;
                case BaseEquip.TARGETTYPE.全体可见敌军:

                    if (mSponsor.GetComponent<GuarderLogic>().Group == 0)
                    {
                        foreach (GameObject tgt in Room.Instance().VisibleEnemy)
                        {
                            targets.Add(tgt);
                        }
                    }
                    else
                    {
                        targets.Add(GameObject.Find("ObjHero"));
                        foreach (GuarderLogic assistant in Room.Instance().AssistantDate)
                        {
                            if (assistant.attribute != null)
                            {
                                targets.Add(assistant.gameObject);
                            }

                        }
                    }

                    break;

                case BaseEquip.TARGETTYPE.技能影响目标:

                    // Living objects from the previous CastNow of this skill.
                    if (LastTargets != null && LastTargets.Count > 0)
                    {
                        foreach (GameObject go in LastTargets)
                        {
                            if (go != null && go.GetComponent<GuarderLogic>().isLive)
                            {
                                targets.Add(go);                                
                            }
                        }
                    }
                    break;
                case BaseEquip.TARGETTYPE.攻击最高敌军:
                    // Keeps one target and replaces it only on a strictly greater sum of maximum
                    // physical attack and AddtionNormalDamage, so ties keep the earlier one: sums
                    // 30, 45 and 45 keep the second.
                    if (mSponsor.GetComponent<GuarderLogic>().Group == 0)
                    {
                        foreach (GameObject tgt in Room.Instance().VisibleEnemy)
                        {
                            GuarderLogic tgtGl = tgt.GetComponent<GuarderLogic>();
                            if (targets.Count == 0)
                            {
                                targets.Add(tgt);
                            }
                            else
                            {
                                if ((tgtGl.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击) + tgtGl.AddtionNormalDamage)
                                    > (targets[0].GetComponent<GuarderLogic>().attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击) + targets[0].GetComponent<GuarderLogic>().AddtionNormalDamage))
                                {
                                    targets.Clear();
                                    targets.Add(tgt);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Outside group 0 the search starts from the hero and only assistants with
                        // attribute data can replace it.
                        targets.Add(GameObject.Find("ObjHero"));
                        foreach (GuarderLogic assistant in Room.Instance().AssistantDate)
                        {
                            if (assistant.attribute != null &&
                                assistant.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击) + assistant.AddtionNormalDamage
                                > (targets[0].GetComponent<GuarderLogic>().attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击) + targets[0].GetComponent<GuarderLogic>().AddtionNormalDamage))
                            {
                                targets.Clear();
                                targets.Add(assistant.gameObject);
                            }
                        }
                    }
                    break;

                case BaseEquip.TARGETTYPE.总血量最少敌军:
                    // Keeps the visible enemy with the strictly lowest HP, the earliest one on
                    // ties; outside group 0 the search runs over the hero and assistants.
                    if (mSponsor.GetComponent<GuarderLogic>().Group == 0)
                    {
                        foreach (GameObject tgt in Room.Instance().VisibleEnemy)
                        {
                            GuarderLogic tgtGl = tgt.GetComponent<GuarderLogic>();
                            if (targets.Count == 0)
                            {
                                targets.Add(tgt);
                            }
                            else if (tgtGl.HP < targets[0].GetComponent<GuarderLogic>().HP)
                            {
                                targets.Clear();
                                targets.Add(tgt);
                            }
                        }
                    }
                    else
                    {
                        targets.Add(GameObject.Find("ObjHero"));
                        foreach (GuarderLogic assistant in Room.Instance().AssistantDate)
                        {
                            if (assistant.attribute != null && assistant.HP < targets[0].GetComponent<GuarderLogic>().HP)
                            {
                                targets.Clear();
                                targets.Add(assistant.gameObject);
                            }
                        }
                    }
                    break;
                default:
                    break;

            }
        }

        // CastingTargets keeps its own list object; only its contents change.
        CastingTargets.Clear();
        foreach (GameObject go in targets)
        {
            CastingTargets.Add(go);
        }
    }

    /// <summary>
    /// Auto-mode picker shared by both TargetConfirm overloads. A combatant's cell position is the
    /// localPosition of its transform's grandparent, compared with the selected target's cell in
    /// loc, and 128 is used as the half-size for neighbour tests. Nothing is added when no target
    /// is selected. Target is passed by ref because 召唤目标 and 技能影响目标 replace the caller's list with
    /// another list instead of adding to it.
    /// </summary>
    private void TargetConfirmAutoMode(ref List<GameObject> Target, GameObject Myself, BaseEquip.TARGETTYPE type, int rdTargetCount)
    {
        float HalfWidth = 128;
        float HalfHeight = 128;
        GameObject enemy = Room.Instance().SkillTarget_Select;
        if (enemy == null)
        {
          return;
        }

        Vector3 loc;
        loc = enemy.transform.parent.parent.localPosition;

        switch (type)
        {
            case BaseEquip.TARGETTYPE.横排格子:
                // Members of the selected target's group whose cell has exactly the same y.
                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (Room.Instance().SkillTarget_Select.GetComponent<GuarderLogic>().Group == tgt.GetComponent<GuarderLogic>().Group )
                    {
                        if (tgt.transform.parent.parent.localPosition.y == loc.y)
                        {
                            Target.Add(tgt);
                        }
                    }
                }
                break;
            case BaseEquip.TARGETTYPE.竖排格子:
                // Members of the selected target's group whose cell has exactly the same x.
                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (Room.Instance().SkillTarget_Select.GetComponent<GuarderLogic>().Group == tgt.GetComponent<GuarderLogic>().Group)
                    {
                        if (tgt.transform.parent.parent.localPosition.x == loc.x)
                        {
                            Target.Add(tgt);
                        }   
                    }
                }
                break;
            case BaseEquip.TARGETTYPE.竖3排格子:
                // Members of the selected target's group whose cell x differs from the selected x
                // by strictly less than 128.
                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (Room.Instance().SkillTarget_Select.GetComponent<GuarderLogic>().Group == tgt.GetComponent<GuarderLogic>().Group)
                    {
                        if (Math.Abs(tgt.transform.parent.parent.localPosition.x - loc.x) < HalfWidth)
                        {
                            Target.Add(tgt);
                        }
                    }
                }  
                break;
            case BaseEquip.TARGETTYPE.十字型格子:
                // Members of the selected group that share the cell's x or its y.
                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (Room.Instance().SkillTarget_Select.GetComponent<GuarderLogic>().Group == tgt.GetComponent<GuarderLogic>().Group)
                    {
                        if (tgt.transform.parent.parent.localPosition.x == loc.x || tgt.transform.parent.parent.localPosition.y == loc.y)
                        {
                            Target.Add(tgt);
                        }   
                    }
                }  
                break;
            case BaseEquip.TARGETTYPE.小十字:
                // Same column within 256 vertically or same row within 256 horizontally: with the
                // selection at (0, 0), a cell at (0, 200) is taken and one at (0, 300) is not.
                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (Room.Instance().SkillTarget_Select.GetComponent<GuarderLogic>().Group == tgt.GetComponent<GuarderLogic>().Group
                        && (tgt.transform.parent.parent.localPosition.x == loc.x && Math.Abs(tgt.transform.parent.parent.localPosition.y - loc.y) < 2 * HalfHeight
                        || tgt.transform.parent.parent.localPosition.y == loc.y && Math.Abs(tgt.transform.parent.parent.localPosition.x-loc.x) < 2 * HalfWidth))
                    {
                        Target.Add(tgt);
                    }
                }  
                break;
            case BaseEquip.TARGETTYPE.九宫格:
                // Every same-group cell inside the box from 128 below to 128 above the selection
                // on both axes, edges included.
                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (tgt.transform.parent.parent.localPosition.x <= loc.x + HalfWidth &&
                         tgt.transform.parent.parent.localPosition.y <= loc.y + HalfHeight &&
                         tgt.transform.parent.parent.localPosition.x >= loc.x - HalfWidth &&
                         tgt.transform.parent.parent.localPosition.y >= loc.y - HalfHeight )
                    {
                        if (Room.Instance().SkillTarget_Select.GetComponent<GuarderLogic>().Group == tgt.GetComponent<GuarderLogic>().Group)
                        {
                            Target.Add(tgt);
                        } 
                    }
                }  
                break;
            case BaseEquip.TARGETTYPE.小交叉:
                // Starts from the box, then removes cells sharing exactly one coordinate with the
                // centre. With the centre at (0, 0), (0, 0) and (128, 128) stay while (128, 0) is
                // removed. Remove on an object that was not added does nothing.
                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (tgt.transform.parent.parent.localPosition.x <= loc.x + HalfWidth &&
                         tgt.transform.parent.parent.localPosition.y <= loc.y+ HalfHeight &&
                         tgt.transform.parent.parent.localPosition.x >= loc.x - HalfWidth &&
                         tgt.transform.parent.parent.localPosition.y >= loc.y - HalfHeight )
                    {

                        if (Room.Instance().SkillTarget_Select.GetComponent<GuarderLogic>().Group == tgt.GetComponent<GuarderLogic>().Group)
                        {
                            Target.Add(tgt);
                        } 

                        if ((tgt.transform.parent.parent.localPosition.y == loc.y && tgt.transform.parent.parent.localPosition.x != loc.x)
                         || (tgt.transform.parent.parent.localPosition.x == loc.x && tgt.transform.parent.parent.localPosition.y != loc.y))
                        {
                            Target.Remove(tgt);
                        }
                    }
                }  
                break;
            case BaseEquip.TARGETTYPE.目标六格:
                // Starts from the box, then removes cells with y below the centre's y.
                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (tgt.transform.parent.parent.localPosition.x <= loc.x + HalfWidth &&
                         tgt.transform.parent.parent.localPosition.y <= loc.y + HalfHeight &&
                         tgt.transform.parent.parent.localPosition.x >= loc.x - HalfWidth &&
                         tgt.transform.parent.parent.localPosition.y >= loc.y - HalfHeight )
                    {

                        if (Room.Instance().SkillTarget_Select.GetComponent<GuarderLogic>().Group == tgt.GetComponent<GuarderLogic>().Group)
                        {
                            Target.Add(tgt);
                        } 

                        if (tgt.transform.parent.parent.localPosition.y < loc.y )
                        {
                            Target.Remove(tgt);
                        }
                    }
                }  
                break;
            case BaseEquip.TARGETTYPE.H形:
                // Starts from the box, then removes cells in the centre's column other than the
                // centre.
                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (tgt.transform.parent.parent.localPosition.x <= loc.x + HalfWidth &&
                         tgt.transform.parent.parent.localPosition.y <= loc.y + HalfHeight &&
                         tgt.transform.parent.parent.localPosition.x >= loc.x - HalfWidth &&
                         tgt.transform.parent.parent.localPosition.y >= loc.y - HalfHeight )
                    {

                        if (Room.Instance().SkillTarget_Select.GetComponent<GuarderLogic>().Group == tgt.GetComponent<GuarderLogic>().Group)
                        {
                            Target.Add(tgt);
                        } 

                        if (tgt.transform.parent.parent.localPosition.x == loc.x && tgt.transform.parent.parent.localPosition.y != loc.y)
                        {
                            Target.Remove(tgt);
                        }
                    }
                }  
                break;
            case BaseEquip.TARGETTYPE.工字形:
                // Starts from the box, then removes cells in the centre's row other than the
                // centre.
                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (tgt.transform.parent.parent.localPosition.x <= loc.x + HalfWidth &&
                         tgt.transform.parent.parent.localPosition.y <= loc.y + HalfHeight &&
                         tgt.transform.parent.parent.localPosition.x >= loc.x - HalfWidth &&
                         tgt.transform.parent.parent.localPosition.y >= loc.y - HalfHeight )
                    {

                        if (Room.Instance().SkillTarget_Select.GetComponent<GuarderLogic>().Group == tgt.GetComponent<GuarderLogic>().Group)
                        {
                            Target.Add(tgt);
                        } 

                        if (tgt.transform.parent.parent.localPosition.x != loc.x && tgt.transform.parent.parent.localPosition.y == loc.y)
                        {
                            Target.Remove(tgt);
                        }
                    }
                }  
                break;
            case BaseEquip.TARGETTYPE.单人:
            case BaseEquip.TARGETTYPE.双人:
            case BaseEquip.TARGETTYPE.出现目标:
                // Only the selected target, even for 双人.
                Target.Add(Room.Instance().SkillTarget_Select);
                break;

            case BaseEquip.TARGETTYPE.当前目标:
                Target.Add(mSponsor.GetComponent<GuarderLogic>().CurrentTarget);
                break;

            case BaseEquip.TARGETTYPE.全体:
            case BaseEquip.TARGETTYPE.可见全体:
            case BaseEquip.TARGETTYPE.全体敌军:
            case BaseEquip.TARGETTYPE.全体可见敌军:
                // Every room member of another group than the sponsor, for both the visible and
                // the full-room variants.
                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (mSponsor.GetComponent<GuarderLogic>().Group != tgt.GetComponent<GuarderLogic>().Group)
                    {
                        Target.Add(tgt);
                    }
                }
                break;

            case BaseEquip.TARGETTYPE.主将:
            case BaseEquip.TARGETTYPE.玩家:
                Target.Add(Myself);
                break;
            case BaseEquip.TARGETTYPE.自己:
                Target.Add(mSponsor);
                break;
            case BaseEquip.TARGETTYPE.召唤目标:
                // The caller's list is replaced with the sponsor's CurrentSummerObjs itself, so
                // the null added when it is empty goes into the sponsor's list.
                Target = mSponsor.GetComponent<GuarderLogic>().CurrentSummerObjs;
                if (Target.Count == 0)
                {
                    Target.Add(null);
                }
                break;
            case BaseEquip.TARGETTYPE.全体副将:
            case BaseEquip.TARGETTYPE.己方全体:
            case BaseEquip.TARGETTYPE.全体友军:
            case BaseEquip.TARGETTYPE.全体可见友军:                
                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (tgt.Equals(mSponsor)) { continue; }
                    if(tgt.GetComponent<GuarderLogic>().attribute != null &&  tgt.GetComponent<GuarderLogic>().Group == mSponsor.GetComponent<GuarderLogic>().Group)
                    {
                        Target.Add(tgt.gameObject);
                    }

                }
                break;
            case BaseEquip.TARGETTYPE.随机友军:
                // Draws up to rdTargetCount distinct allies: each pick is removed from the pool so
                // it cannot repeat, and the loop stops early once the pool is empty.
                // UnityEngine.Random.Range with int bounds excludes the maximum.
                List<GameObject> FriendObj = new List<GameObject>();

                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (tgt.Equals(mSponsor)) { continue; }

                    if (tgt.GetComponent<GuarderLogic>().attribute != null && tgt.GetComponent<GuarderLogic>().Group == mSponsor.GetComponent<GuarderLogic>().Group)
                    {
                        FriendObj.Add(tgt.gameObject);
                    }
                }

                for (int i = 0; i < rdTargetCount; i++)
                {
                    if (FriendObj.Count == 0)
                    {
                        break;
                    }
                    int rdnum = UnityEngine.Random.Range(0, FriendObj.Count);
                    Target.Add(FriendObj[rdnum]);
                    FriendObj.RemoveAt(rdnum);
                }

                break;

            case BaseEquip.TARGETTYPE.随机目标:

                // Draws distinct enemies with attribute data, at most rdTargetCount of them and at
                // most as many as there are candidates.
                List<GameObject> enemyObj = new List<GameObject>();
                foreach (GameObject tgt in Room.Instance().People)
                {

                    if (tgt.GetComponent<GuarderLogic>().attribute != null && tgt.GetComponent<GuarderLogic>().Group != mSponsor.GetComponent<GuarderLogic>().Group)
                    {
                        enemyObj.Add(tgt.gameObject);
                    }
                }

                for (int i = 0; i < rdTargetCount; i++)
                {
                    if (i >= enemyObj.Count)
                    {
                        break;
                    }
                    int rdnum = UnityEngine.Random.Range(0, enemyObj.Count-1);
                    Target.Add(enemyObj[rdnum]);
                    enemyObj.RemoveAt(rdnum);
                }

                break;
            case BaseEquip.TARGETTYPE.技能影响目标:
                // Replaces the caller's list with the sponsor's LastSkillTarget itself.
                Target = mSponsor.GetComponent<GuarderLogic>().LastSkillTarget;
                break;
            case BaseEquip.TARGETTYPE.攻击最高敌军:

                // Same strict attack comparison as the manual branch, over all room members of
                // other groups.
                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (mSponsor.GetComponent<GuarderLogic>().Group != tgt.GetComponent<GuarderLogic>().Group)
                    {
                        GuarderLogic gl = tgt.GetComponent<GuarderLogic>();
                        if (Target.Count == 0)
                        {
                            Target.Add(tgt);
                        }
                        else
                        {
                            if ((gl.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击) + gl.AddtionNormalDamage)
                                  > (Target[0].GetComponent<GuarderLogic>().attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击) + Target[0].GetComponent<GuarderLogic>().AddtionNormalDamage))
                            {
                                Target.Clear();
                                Target.Add(tgt);
                            }
                        }
                    }
                }
                break;
            case BaseEquip.TARGETTYPE.总血量最少敌军:

                // Same strict lowest-HP rule as the manual branch, over all room members of other
                // groups.
                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (mSponsor.GetComponent<GuarderLogic>().Group != tgt.GetComponent<GuarderLogic>().Group)
                    {
                        GuarderLogic gl = tgt.GetComponent<GuarderLogic>();
                        if (Target.Count == 0)
                        {
                            Target.Add(tgt);
                        }
                        else if (gl.HP < Target[0].GetComponent<GuarderLogic>().HP)
                        {
                            Target.Clear();
                            Target.Add(tgt);
                        }
                    }
                }
                break;
            case BaseEquip.TARGETTYPE.目标与上下格:
                // The selection plus every room member whose cell has the same y and an x within
                // 256 of it, which the selection itself also meets.
                Target.Add(Room.Instance().SkillTarget_Select);
                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (tgt.transform.parent.parent.localPosition.y == loc.y &&  Math.Abs(tgt.transform.parent.parent.localPosition.x - loc.x) < 2 * HalfWidth)
                    {
                        Target.Add(tgt);
                    }
                }
                break;
            case BaseEquip.TARGETTYPE.兵阵随机目标:

                // Candidates share the selected target's FormGroupId, excluding the sponsor;
                // rdTargetCount picks are drawn and removed so none repeats.
                List<GameObject> soldierObj = new List<GameObject>();
                foreach (GameObject tgt in Room.Instance().People)
                {
                    if (tgt.Equals(mSponsor)) { continue; }

                    if (tgt.GetComponent<GuarderLogic>().attribute != null 
                        && tgt.GetComponent<GuarderLogic>().FormGroupId == Room.Instance().SkillTarget_Select.GetComponent<GuarderLogic>().FormGroupId)
                    {
                        soldierObj.Add(tgt.gameObject);
                    }
                }

                for (int i = 0; i < rdTargetCount; i++)
                {
                    int rdnum = UnityEngine.Random.Range(0, soldierObj.Count);
                    Target.Add(soldierObj[rdnum]);
                    soldierObj.RemoveAt(rdnum);
                }

                break;
            case BaseEquip.TARGETTYPE.目标与兵阵:

                // Every living member of the selected target's group.
                foreach (GameObject tgt in Room.Instance().People)
                {

                    GuarderLogic gl = tgt.GetComponent<GuarderLogic>();
                    if (gl.Group == Room.Instance().SkillTarget_Select.GetComponent<GuarderLogic>().Group && gl.isLive)
                    {
                        Target.Add(tgt);
                    }
                }
                break;

        }
    }
    //联机时的目标确认
    public void TargetConfirm(BaseEquip.TARGETTYPE type ,GameObject MySelf,int rdTargetCount,string specifyName)
    {
        // Resolves the targets of one effect and appends them to Targets as a new entry, so
        // repeated calls build one list per effect in call order; an early return appends nothing.
        // Unlike the one-argument overload it leaves CastingTargets alone, uses rdTargetCount and
        // specifyName, and in manual mode reads area selections from SelectMaskLg.AreaSelectEnemy.
        // Several branches store a room, sponsor or selection list itself, not a copy.
        if (mSponsor == null)
        {
            return;
    }  
       
            List<GameObject> targets = new List<GameObject>();

            if (Room.Instance().IsAutoMode)
            {
                // Auto mode uses the same picker as the casting target set, with the effect's own
                // random count.
                TargetConfirmAutoMode(ref targets, MySelf, type, rdTargetCount);
            }
            else
            {
                switch (type)
                {
                    case BaseEquip.TARGETTYPE.主将:
                    case BaseEquip.TARGETTYPE.玩家:
                        GameObject obj = null;
                        if (mSponsor != null)
                        {
                            // Same fallback as the casting target set, except that an empty hero
                            // list adds nothing.
                            obj = mSponsor.GetComponent<GuarderLogic>().TargetChange;
                        }
                        if (obj != null)
                        {
                            targets.Add(obj);
                        }
                        else
                        {
                            List<GuarderLogic> glist = Room.Instance().GetAvalibleHero(1, true, false, false);
                            if (glist.Count > 0)
                            {
                                targets.Add(glist[0].gameObject);
                            }
                        }

                        break;

                    case BaseEquip.TARGETTYPE.主将目标:
                        // The hero's current target, which may be missing.
                        targets.Add(Room.Instance().HeroDate.CurrentTarget);
                        break;

                    case BaseEquip.TARGETTYPE.横排格子:
                    case BaseEquip.TARGETTYPE.竖排格子:
                    case BaseEquip.TARGETTYPE.竖3排格子:
                    case BaseEquip.TARGETTYPE.十字型格子:
                    case BaseEquip.TARGETTYPE.九宫格:
                    case BaseEquip.TARGETTYPE.小十字:
                    case BaseEquip.TARGETTYPE.小交叉:
                    case BaseEquip.TARGETTYPE.工字形:
                    case BaseEquip.TARGETTYPE.H形:
                    case BaseEquip.TARGETTYPE.单人:
                        // Refreshes the area selection; passive skills select around the hero's
                        // current target, and the resulting AreaSelectEnemy list itself becomes
                        // this effect's entry.
                        SelectMaskLg.lg.FreshTarget();
                         if (IsPassive)
                         {
                             SelectMaskLg.lg.SelectTarget(type, Room.Instance().HeroDate.CurrentTarget, true);
                            
                         }
                        targets = SelectMaskLg.AreaSelectEnemy;
                        break;
                    case BaseEquip.TARGETTYPE.目标六格:
                        // Always selects around the hero's current target, for active and passive
                        // skills alike.
                        SelectMaskLg.lg.SelectTarget(type, Room.Instance().HeroDate.CurrentTarget, false);
                        targets = SelectMaskLg.AreaSelectEnemy;
                        break;
                    case BaseEquip.TARGETTYPE.目标与上下格:

                        foreach (GameObject tgt in Room.Instance().VisibleEnemy)
                        {
                            // Stops at once when the sponsor has no current target. Otherwise uses
                            // the attribute index grid: a hint at (2, 3) takes visible objects at
                            // (2, 2), (2, 3) and (2, 4).
                            GameObject hinted = mSponsor.GetComponent<GuarderLogic>().CurrentTarget;
                            if (hinted == null)
                            {
                                break;
                            }
                            Vector2 hintPos = hinted.GetComponent<GuarderLogic>().attribute.index;
                            Vector2 tgtPos = tgt.GetComponent<GuarderLogic>().attribute.index;
                            if (Math.Abs(hintPos.y - tgtPos.y) <= 1 && hintPos.x == tgtPos.x)
                            {
                                    targets.Add(tgt);
                            }
                        }
                        break;
                    case BaseEquip.TARGETTYPE.兵阵随机目标:

                        // Reads the FormGroupId of the first area-selected object. For any id
                        // other than 31 it gathers visible members with that id and makes
                        // rdTargetCount random draws; draws can repeat, and missing or
                        // attribute-less picks are skipped rather than redrawn, so fewer targets
                        // than requested can result.
                        List<GameObject> soldierObj = new List<GameObject>(SelectMaskLg.AreaSelectEnemy);

                        int formId = soldierObj[0].GetComponent<GuarderLogic>().FormGroupId;

                        soldierObj.Clear();

                        if (formId != 31)
                        {
                            foreach (GameObject tgt in Room.Instance().VisibleEnemy)
                            {
                                int testFormId = tgt.GetComponent<GuarderLogic>().FormGroupId;
                                if (formId == testFormId)
                                {
                                    {
                                        soldierObj.Add(tgt);                                    
                                    }
                                }
                            }   

                            System.Random random = GameHelper.RandomSource;
                            for (int i = 0; i < rdTargetCount; i++)
                            {
                                int rdNums = random.Next(0, soldierObj.Count);
                                if (soldierObj[rdNums] == null)
                                {
                                    continue;
                                }
                                else if (soldierObj[rdNums].GetComponent<GuarderLogic>().attribute != null)
                                {
                                    targets.Add(soldierObj[rdNums]);
                                }
                            }
                        }
                        break;
                    case BaseEquip.TARGETTYPE.目标与兵阵:
                        // The entry is the AreaSelectEnemy list itself, so the visible members
                        // sharing its first object's FormGroupId are added into that list.
                        targets = SelectMaskLg.AreaSelectEnemy;

                        foreach (GameObject tgt in Room.Instance().VisibleEnemy)
                        {
                            if (targets[0].Equals(tgt) || tgt == null)
                            {
                                continue;
                            }
                            int targetsFormID = targets[0].GetComponent<GuarderLogic>().FormGroupId;
                            int tgtID = tgt.GetComponent<GuarderLogic>().FormGroupId;
                            if (targetsFormID == tgtID)
                            {
                                targets.Add(tgt);
                            }
                        }

                        break;
                    
                case BaseEquip.TARGETTYPE.双人:
                    case BaseEquip.TARGETTYPE.出现目标:
                        // The selected target, or the sponsor's current target when nothing is
                        // selected; either may be missing.
                        GameObject singleSelectChange = Room.Instance().SkillTarget_Select;
                        if (singleSelectChange == null)
                        {
                            singleSelectChange = mSponsor.GetComponent<GuarderLogic>().CurrentTarget;
                        }

                        targets.Add(singleSelectChange);
                        break;

                    case BaseEquip.TARGETTYPE.当前目标:
                        // Each casting target's current target, skipping missing ones.
                        foreach (GameObject caster in CastingTargets)
                        {
                            GameObject target = caster.GetComponent<GuarderLogic>().CurrentTarget;
                            if (target != null)
                            {
                                targets.Add(target);
                            }
                        }
                         break;

                    case BaseEquip.TARGETTYPE.可见全体:
                        // Stores the room's VisibleEnemy list itself as the entry.
                        targets = Room.Instance().VisibleEnemy;
                        break;

                    case BaseEquip.TARGETTYPE.全体:
                        // Stores the room's People list itself as the entry.
                        targets = Room.Instance().People;
                        break;
                    case BaseEquip.TARGETTYPE.召唤目标:
                        // Stores the sponsor's CurrentSummerObjs itself; when empty a null is
                        // added into that list.
                        targets = mSponsor.GetComponent<GuarderLogic>().CurrentSummerObjs;
                        if (targets.Count == 0)
                        {
                            targets.Add(null);
                        }
                        break;
                    case BaseEquip.TARGETTYPE.自己:
                        targets.Add(MySelf);
                        break;

                    case BaseEquip.TARGETTYPE.己方全体:
                        GameObject heroObject = GameObject.Find("ObjHero");
                        // Unlike the casting target set, the hero is only included when it has
                        // attribute data.
                        if (heroObject.GetComponent<GuarderLogic>().attribute != null)
                        {
                            targets.Add(heroObject);
                        }

                        foreach (GuarderLogic gd in Room.Instance().AssistantDate)
                        {
                            if (gd.attribute != null)
                            {
                                targets.Add(gd.gameObject);
                            }

                        }
                        break;
                    case BaseEquip.TARGETTYPE.全体友军:

                        // Same split as the casting target set, with an attribute check on the
                        // hero for group 0.
                        if (mSponsor.GetComponent<GuarderLogic>().Group == 0)
                        {
                            GameObject heroObj = GameObject.Find("ObjHero");
                            if (heroObj.GetComponent<GuarderLogic>().attribute != null)
                            {
                                targets.Add(heroObj);
                            }

                            foreach (GuarderLogic gd in Room.Instance().AssistantDate)
                            {
                                if (gd.attribute != null)
                                {
                                    targets.Add(gd.gameObject);
                                }

                            }
                            targets.Remove(mSponsor);
                        }
                        else
                        {
                            foreach (GameObject tgt in Room.Instance().People)
                            {
                                if (tgt == null || tgt.Equals(mSponsor))
                                {
                                    continue;
                                }
                                if (mSponsor.GetComponent<GuarderLogic>().Group == tgt.GetComponent<GuarderLogic>().Group)
                                {
                                    targets.Add(tgt);
                                }
                            }
                        }
                        break;
                    case BaseEquip.TARGETTYPE.全体副将:
                        
                        foreach (GuarderLogic gd in Room.Instance().AssistantDate)
                        {
                            if (gd.attribute != null)
                            {
                                targets.Add(gd.gameObject);
                            }
                        }
                        
                        break;
                    case BaseEquip.TARGETTYPE.全体敌军:
                        // Group 0 sponsors take every room member of another group; other sponsors
                        // take the hero when it has attribute data and the assistants that have
                        // it.
                        if (mSponsor.GetComponent<GuarderLogic>().Group == 0)
                        {
                            foreach (GameObject tgt in Room.Instance().People)
                            {
                                if (mSponsor.GetComponent<GuarderLogic>().Group != tgt.GetComponent<GuarderLogic>().Group)
                                {
                                    targets.Add(tgt);
                                }
                            }

                        }
                        else
                        {
                            if (Room.Instance().HeroDate.attribute != null)
                            {
                                targets.Add(GameObject.Find("ObjHero"));
                            }

                            foreach (GuarderLogic gd in Room.Instance().AssistantDate)
                            {
                                if (gd.attribute != null)
                                {
                                    targets.Add(gd.gameObject);
                                }

                            }
                        }
                        break;
                    case BaseEquip.TARGETTYPE.全体可见友军:
                        // Group 0 sponsors take the hero and assistants; others take every visible
                        // object except themselves, without a group test.
                        if (mSponsor.GetComponent<GuarderLogic>().Group == 0)
                        {
                            targets.Add(GameObject.Find("ObjHero"));
                            foreach (GuarderLogic gd in Room.Instance().AssistantDate)
                            {
                                if (gd.attribute != null)
                                {
                                    targets.Add(gd.gameObject);
                                }

                            }
                        }
                        else
                        {
                            foreach (GameObject tgt in Room.Instance().VisibleEnemy)
                            {
                                if (tgt.Equals(mSponsor))
                                {
                                    continue;
                                }
                                targets.Add(tgt);
                            }
                        }
                        break;
                    case BaseEquip.TARGETTYPE.全体可见敌军:
                        // Group 0 sponsors take every visible object except themselves; others
                        // take the hero and assistants.
                        if (mSponsor.GetComponent<GuarderLogic>().Group == 0)
                        {
                            foreach (GameObject tgt in Room.Instance().VisibleEnemy)
                            {
                                if (tgt.Equals(mSponsor))
                                {
                                    continue;
                                }
                                targets.Add(tgt);
                            }
                        }
                        else
                        {
                            targets.Add(GameObject.Find("ObjHero"));
                            foreach (GuarderLogic gd in Room.Instance().AssistantDate)
                            {
                                if (gd.attribute != null)
                                {
                                    targets.Add(gd.gameObject);
                                }

                            }
                        }

                        break;
                    case BaseEquip.TARGETTYPE.随机友军:
                        if (mSponsor.GetComponent<GuarderLogic>().Group == 0)
                        {
                            System.Random random1 = GameHelper.RandomSource;
                            // Group 0 sponsors draw one assistant at random; Next(0, 0) returns 0
                            // and the count check then adds nothing.
                            int rdNums1 = random1.Next(0, Room.Instance().AssistantDate.Count);
                            if (Room.Instance().AssistantDate.Count > 0)
                                targets.Add(Room.Instance().AssistantDate[rdNums1].gameObject);
                        }
                        else
                        {
                            foreach (GameObject tgt in Room.Instance().VisibleEnemy)
                            {
                                if (tgt.Equals(mSponsor))
                                {
                                    continue;
                                }

                                if (tgt.GetComponent<GuarderLogic>().attribute != null && tgt.GetComponent<GuarderLogic>().Group == mSponsor.GetComponent<GuarderLogic>().Group)
                                {
                                    targets.Add(tgt.gameObject);
                                    break;
                                }

                            }
                        }
                        break;
                    case BaseEquip.TARGETTYPE.随机目标:
                        if (mSponsor.GetComponent<GuarderLogic>().Group != 0)
                        {
                            // Outside group 0 the picks come from GetAvalibleHero with the
                            // effect's count.
                            List<GuarderLogic> glist = Room.Instance().GetAvalibleHero(rdTargetCount, true, false, true);
                            foreach (GuarderLogic gd in glist)
                            {
                                targets.Add(gd.gameObject);
                            }
                        }
                        else
                        {
                            if (Room.Instance().VisibleEnemy.Count > 0)
                            {
                                System.Random random = GameHelper.RandomSource;
                               

                                // For each wanted target, makes up to one random draw per visible
                                // object and keeps the first draw that is alive, has attribute
                                // data, is in another group and is not already chosen. Draws that
                                // keep missing leave fewer targets than rdTargetCount.
                                for (int rdTgt = 0; rdTgt < rdTargetCount; rdTgt++)
                                {


                                    foreach (GameObject tgt in Room.Instance().VisibleEnemy)
                                    {

                                        int rdNums = random.Next(0, Room.Instance().VisibleEnemy.Count);


                                        if (Room.Instance().VisibleEnemy[rdNums] == null)
                                        {
                                            continue;
                                        }
                                        GuarderLogic gl = Room.Instance().VisibleEnemy[rdNums].GetComponent<GuarderLogic>();
                                        if (gl.attribute != null && gl.isLive && gl.Group != mSponsor.GetComponent<GuarderLogic>().Group &&
                                            targets.Contains(Room.Instance().VisibleEnemy[rdNums]) == false
                                            )
                                        {
                                            targets.Add(Room.Instance().VisibleEnemy[rdNums]);
                                            break;
                                        }

                                    }
                                }
                            }


                        }
                        break;
                    case BaseEquip.TARGETTYPE.技能影响目标:
                        // Stores the sponsor's LastSkillTarget itself as the entry.
                        targets = mSponsor.GetComponent<GuarderLogic>().LastSkillTarget;
                        break;
                    case BaseEquip.TARGETTYPE.攻击最高敌军:

                        // Same strict attack comparison as the other paths.
                        if (mSponsor.GetComponent<GuarderLogic>().Group == 0)
                        {
                            foreach (GameObject tgt in Room.Instance().VisibleEnemy)
                            {
                                GuarderLogic gl = tgt.GetComponent<GuarderLogic>();
                                if (targets.Count == 0)
                                {
                                    targets.Add(tgt);
                                }
                                else
                                {
                                    if ((gl.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击) + gl.AddtionNormalDamage)
                                         > (targets[0].GetComponent<GuarderLogic>().attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击) + targets[0].GetComponent<GuarderLogic>().AddtionNormalDamage))
                                    {
                                        targets.Clear();
                                        targets.Add(tgt);
                                    }
                                }
                            }
                        }
                        else
                        {
                            targets.Add(GameObject.Find("ObjHero"));
                            // Outside group 0 the search starts from the hero, which any assistant
                            // replaces when the hero has no attribute data.
                            foreach (GuarderLogic assistant in Room.Instance().AssistantDate)
                            {
                                if (assistant.attribute != null)
                                {
                                    GuarderLogic gl = targets[0].GetComponent<GuarderLogic>();
                                    if (gl.attribute == null || (assistant.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击) + assistant.AddtionNormalDamage
                   > (gl.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击) + gl.AddtionNormalDamage)))
                                    {
                                        targets.Clear();
                                        targets.Add(assistant.gameObject);
                                    }
                                }
                            }
                        }
                        break;

                    case BaseEquip.TARGETTYPE.总血量最少敌军:
                        // Group 0 keeps the visible enemy with the strictly lowest HP.
                        if (mSponsor.GetComponent<GuarderLogic>().Group == 0)
                        {
                            foreach (GameObject tgt in Room.Instance().VisibleEnemy)
                            {
                                GuarderLogic gl = tgt.GetComponent<GuarderLogic>();
                                if (targets.Count == 0)
                                {
                                    targets.Add(tgt);
                                }
                                else if (gl.HP < targets[0].GetComponent<GuarderLogic>().HP)
                                {
                                    targets.Clear();
                                    targets.Add(tgt);
                                }
                            }
                        }
                        else
                        {
                            // With more than one hero available the lowest HP among the first
                            // three wins; with exactly one, that one is taken.
                            List<GuarderLogic> glist = Room.Instance().GetAvalibleHero(3,true,false,false);
                            if (glist.Count > 1)
                            {
                                targets.Add(glist[0].gameObject);
                                foreach (GuarderLogic heroGl in glist)
                                {
                                    if (heroGl.attribute != null && heroGl.HP < targets[0].GetComponent<GuarderLogic>().HP)
                                    {
                                        targets.Clear();
                                        targets.Add(heroGl.gameObject);
                                    }
                                }
                            }
                            else
                            {
                                targets.Clear();
                                targets.Add(glist[0].gameObject);
                            }
                            

                        }
                        break;
                    case BaseEquip.TARGETTYPE.指定目标:
                        // Every room member whose GameObject name contains specifyName as a
                        // substring.
                        foreach (GameObject tgt in Room.Instance().People)
                        {
                            if (tgt.name.Contains(specifyName))
                            {
                                targets.Add(tgt);
                            }
                        }

                        break;
                    case BaseEquip.TARGETTYPE.指定职业:
                        {
                            // Heroes whose profession type, converted with ToString, equals
                            // specifyName exactly.
                            List<GuarderLogic> glist = Room.Instance().GetAvalibleHero(3, true, false, false);

                            foreach (GuarderLogic gl in glist)
                            {
                                if (gl.attribute.attribute.bsc.professionType.ToString().Equals(specifyName))
                                {
                                    targets.Add(gl.gameObject);
                                }
                            } 
                        }
                        break;
                    case BaseEquip.TARGETTYPE.前排将领:
                        {
                            // The first entry returned by GetAvalibleHero(1, true, false, false).
                            List<GuarderLogic> glist = Room.Instance().GetAvalibleHero(1, true, false, false);

                            targets.Add(glist[0].gameObject);
                        }
                        break;
                    default:
                        break;



                }
            }

            // Appended even when empty; Casting refuses only when every entry is empty.
            Targets.Add(targets);
    
    }

    /// <summary>
    /// Returns false when Targets has not been created. Otherwise it ORs each target's presence and
    /// liveness into a flag that starts as true.
    /// </summary>
    private bool CheckTarget()
    {
        if (Targets == null)
        {
            return false;
        }

        bool TargetSurvive = true;

        foreach (List<GameObject> effectTarget in Targets)
        {
            for (int targetIndex = 0; targetIndex < effectTarget.Count; targetIndex++)
            {
               TargetSurvive |= (effectTarget[targetIndex] != null && effectTarget[targetIndex].GetComponent<GuarderLogic>().isLive);
            }
        }

        return TargetSurvive;
    }

    /// <summary>
    /// Sets the area anchor and casts; in auto mode Casting then replaces the anchor with the
    /// selected target's world position when a target is selected.
    /// </summary>
    public bool Casting(Vector3 CenterPos)
    {
        CastingFxCenterPos = CenterPos;
        return Casting();
    }

    /// <summary>
    /// Starts a cast and returns true only when it started. Checks run in this order: once-per-turn
    /// guard in auto mode, one-shot spend, sponsor alive and not silenced or stunned, passive
    /// LASTING guard, then target resolution for the casting set and for each effect. After the
    /// success roll the state becomes CASTING, lead-in objects are spawned and aimed, and Update
    /// takes over. SkillManager's IsReady is cleared before any check, so it stays false even when
    /// the cast is refused.
    /// </summary>
    public bool Casting()
    {
        SkillManager.Instance().IsReady = false;

        // Under Unity's equality a destroyed component compares equal to null, so handlers still
        // attached to a destroyed skill return here.
        if (mSponsor == null || this == null)
        {
            return false;
        }

        if (Room.Instance().IsAutoMode)
        {
            // In auto mode a skill casts once per turn: the first call records the turn, and a
            // later call in the same turn is refused for active skills but allowed for passive
            // ones.
            if (mTurnWatch != Room.Instance().Turn)
            {
                UpdateTurnWatch();
            }
            else
            {
                if (!IsPassive)
                {
                    Debug.Log(gameObject.name + "重复生效");
                    return false;
                }

            }
        }

        // spend 0 places no limit. spend 1 becomes 255 on the first cast and any later cast with
        // 255 is refused, so such a skill casts once; the value is written into mSkill itself.
        if (mSkill.spend != 0)
        {
            if (mSkill.spend == 1)
            {
                mSkill.spend = 255;
            }
            else if (mSkill.spend == 255)
            {
                return false;
            }
        }

        GuarderLogic GL = mSponsor.GetComponent<GuarderLogic>();
        // With IgnorSponorDead set, both the death check and the silence or stun check are
        // skipped.
        if (!IgnorSponorDead)
        {
            if (mSponsor.GetComponent<GuarderLogic>().isLive == false)
            {
                return false;
            }

            if (GL.IsSilence || GL.isStun)
            {
                return false;
            }
        }

        // A passive skill with a duration between 1 and 254 does not restart while its previous
        // cast is still LASTING.
        if (IsPassive && mSkill.SkillDuration > 0 && mSkill.SkillDuration < 255 && state == STATE.LASTING)
        {
            return false;
        }

        // Refreshes CastingTargets; with nothing to cast from, the cast is refused.
        TargetConfirm(mSponsor);
        if (CastingTargets == null || CastingTargets.Count == 0)
        {
            return false;
        }
        // The per-effect overload appends, so Targets starts empty to keep entry i paired with
        // effect i.
        Targets.Clear();
    
        foreach (BaseEquip.Effect ef in mSkill.effects)
        {
            TargetConfirm(ef.targetType, mSponsor, (int)ef.effectAttrubeTargetCount, ef.specifyTarget);
            // Targets only grows during this loop, so this fails only when a call appended
            // nothing, which happens when mSponsor is null.
            if (Targets == null || Targets.Count == 0)
            {
                return false;
            }
        }

        // Refuses when every effect's list is empty: TargetIndex counts the empty lists, and
        // reaching Targets.Count means none had a target. Lists of sizes 0, 2 and 0 count 2 of 3,
        // so the cast continues.
        int TargetIndex = 0;
        foreach (List<GameObject> effectTargets in Targets)
        {
            if (effectTargets.Count == 0)
            {
                TargetIndex++;
                if (TargetIndex == Targets.Count)
                {
                    return false;
                }
            }
        }

        // Example: a SkillDuration of 3 cast on turn 4 gives SkillLife 7, so LASTING tries Finish
        // from turn 8.
        SkillLife = mSkill.SkillDuration + Room.Instance().Turn;

        // Same-time passive skills skip the sponsor's skill animation.
        if (mSkill.PassiveSkillType != BaseEquip.PASSIVESKILL_TYPE.同时)
        {
            mSponsor.GetComponent<GuarderLogic>().PlaySkillAnim();
        }
        // CastSkillNull fires whatever the roll gives; a failed roll returns after the animation
        // has started and, in auto mode, after the turn was recorded.
        IsSccess = GameDate.Instance().CaculProbability(SuccessRate);
        if (CastSkillNull != null)
        {
            CastSkillNull.Invoke();
        }

        if (!IsSccess)
        {
            return false;
        }

        // Cleared again by CastingOver, Interapted or Finish's callers through the sponsor.
        mSponsor.GetComponent<GuarderLogic>().IsCastSkill = true;

        // Restarting from LASTING frees the queued effect objects before the state changes.
        if (state == STATE.LASTING)
        {
            ReallyDelFx();        
        }

        state = STATE.CASTING;

        if (!Room.Instance().IsAutoMode)
        {
            // In manual mode a 0.2 second mask object is created under Panel_Wall.
            CreateSkillMask(0.2f);
        }

        // Start of the CASTING wait measured in Update.
        CastingTime = Time.time;

        // Hides the selection UI if this skill opened it.
        RecoverSelectSymbol();

        if (PassiveSkillEvent != null)
        {
            PassiveSkillEvent(mSkill.name);
        }

        if (Room.Instance().IsAutoMode && Room.Instance().SkillTarget_Select != null)
        {
            // Auto-mode area effects are centred on the selected target's world position.
            CastingFxCenterPos = Room.Instance().SkillTarget_Select.transform.position;
        }

        // mSkill.fx is a comma-separated list of effect resource names. Area shapes place their
        // effects once on Panel_bg and leave the per-target loop with break; other types attach
        // each effect to the sponsor's Fx_Anchor, or to Panel_bg for names containing _all, and
        // the generic path also ends with break, so the loop body runs once.
        if (mSkill.fx != string.Empty)
        {
            GameObject obj = null;
            //前摇特效
            if (mSkill.castTargetType == BaseEquip.TARGETTYPE.单人
                || mSkill.castTargetType == BaseEquip.TARGETTYPE.主将
                || mSkill.castTargetType == BaseEquip.TARGETTYPE.单个副将
                || mSkill.castTargetType == BaseEquip.TARGETTYPE.自己)
            {
                // Only set when the skill has lead-in effects, since this block is skipped for an
                // empty fx.
                IsAoe = false;
            }
            else
            {
                IsAoe = true;
            }
            for (int i = 0; i < CastingTargets.Count; i++)
            {

                if (mSkill.castTargetType == BaseEquip.TARGETTYPE.横排格子)
                {
                    // Placed at x 0 on the anchor's y.
                    string[] effectFx = mSkill.fx.Split(new Char[] { ',' });
                    for (int fxIndex = 0; fxIndex < effectFx.Length; fxIndex++)
                    {
                        obj = GameDate.Instance().InitGameObjWithZ(effectFx[fxIndex], GameDate.ResType.特效, GameObject.Find("Panel_bg").transform);

                        if (Room.Instance().IsAutoMode)
                        {
                            obj.transform.position = new Vector3(0f, CastingFxCenterPos.y, obj.transform.position.z);
                        }
                        else
                        {
                            obj.transform.localPosition = new Vector3(0f, CastingFxCenterPos.y, obj.transform.localPosition.z);
                        }

                        m_fx_casting.Add(obj);
                    }

                    break;
                }
                if (mSkill.castTargetType == BaseEquip.TARGETTYPE.竖排格子 ||
                    mSkill.castTargetType == BaseEquip.TARGETTYPE.竖3排格子 )
                {
                    // Placed at the anchor's x with y 0.
                    string[] effectFx = mSkill.fx.Split(new Char[] { ',' });
                    for (int fxIndex = 0; fxIndex < effectFx.Length; fxIndex++)
                    {
                        obj = GameDate.Instance().InitGameObjWithZ(effectFx[fxIndex], GameDate.ResType.特效, GameObject.Find("Panel_bg").transform);

                        if (Room.Instance().IsAutoMode)
                        {
                            obj.transform.position = new Vector3(CastingFxCenterPos.x, 0f, obj.transform.position.z);
                        }
                        else
                        {
                            obj.transform.localPosition = new Vector3(CastingFxCenterPos.x, 0f, obj.transform.localPosition.z);
                        }

                        m_fx_casting.Add(obj);
                    }

                    break;
                }
                if (mSkill.castTargetType == BaseEquip.TARGETTYPE.九宫格 || mSkill.castTargetType == BaseEquip.TARGETTYPE.小交叉 ||
                mSkill.castTargetType == BaseEquip.TARGETTYPE.小十字 || mSkill.castTargetType == BaseEquip.TARGETTYPE.工字形 ||
                mSkill.castTargetType == BaseEquip.TARGETTYPE.H形)
                {
                    // Placed on the anchor itself.
                    string[] effectFx = mSkill.fx.Split(new Char[] { ',' });
                    for (int fxIndex = 0; fxIndex < effectFx.Length; fxIndex++)
                    {
                        obj = GameDate.Instance().InitGameObjWithZ(effectFx[fxIndex], GameDate.ResType.特效, GameObject.Find("Panel_bg").transform);

                        if (Room.Instance().IsAutoMode)
                        {
                            obj.transform.position = CastingFxCenterPos;
                        }
                        else
                        {
                            obj.transform.localPosition = new Vector3(CastingFxCenterPos.x, CastingFxCenterPos.y, obj.transform.localPosition.z);
                        }

                        m_fx_casting.Add(obj);
                    }

                    break;
                }
                if (mSkill.castTargetType == BaseEquip.TARGETTYPE.十字型格子)
                {
                    // Needs at least two names: the first runs along the anchor's row at x 0, the
                    // second along its column at y 0.
                    string[] effectFx = mSkill.fx.Split(new Char[] { ',' });
                    obj = GameDate.Instance().InitGameObjWithZ(effectFx[0], GameDate.ResType.特效, GameObject.Find("Panel_bg").transform);
                    
                    if (Room.Instance().IsAutoMode)
                    {
                        obj.transform.position = new Vector3(0f, CastingFxCenterPos.y, obj.transform.position.z);
                    }
                    else
                    {
                        obj.transform.localPosition = new Vector3(0f, CastingFxCenterPos.y, obj.transform.localPosition.z);
                    }
                    m_fx_casting.Add(obj);

                    obj = GameDate.Instance().InitGameObjWithZ(effectFx[1], GameDate.ResType.特效, GameObject.Find("Panel_bg").transform);
                    if (Room.Instance().IsAutoMode)
                    {
                        obj.transform.position = new Vector3(CastingFxCenterPos.x, 0f, obj.transform.position.z);
                    }
                    else
                    {
                        obj.transform.localPosition = new Vector3(CastingFxCenterPos.x, 0f, obj.transform.localPosition.z);
                    }
                    m_fx_casting.Add(obj);

                    break;
                }

                //其他特效
                string[] fx = mSkill.fx.Split(new Char[] { ',' });

                //技能特效
                for (int fxIndex = 0; fxIndex < fx.Length; fxIndex++)
                {

                    // Names containing _all go on the shared Panel_bg; the rest follow the
                    // sponsor's Fx_Anchor.
                    if (fx[fxIndex].Contains("_all"))
                    {
                        obj = GameDate.Instance().InitGameObjWithZ(fx[fxIndex], GameDate.ResType.特效, GameObject.Find("Panel_bg").transform);
                    }
                    else
                    {
                        obj = GameDate.Instance().InitGameObjWithZ(fx[fxIndex], GameDate.ResType.特效, mSponsor.transform.FindChild("Fx_Anchor"));
                    }
                    // A failed spawn is only logged, so m_fx_casting then holds fewer objects than
                    // there are names.
                    if (obj != null)
                    {
                        m_fx_casting.Add(obj);
                    }
                    else
                    {
                        Debug.Log(fx[fxIndex] + "创建失败");
                    }

                 }
                break;
            }
            //技能飞行特效
            string[] fxS = mSkill.fx.Split(new Char[] { ',' });
            // Second pass over the same names: names containing _flyP, _flyN or _rot are aimed at
            // every distinct target across all effect lists. The object at the same index in
            // m_fx_casting serves the first target and clones are spawned for the others, which
            // relies on m_fx_casting holding one object per name in the same order.
            for (int fxIndex = 0; fxIndex < fxS.Length; fxIndex++)
            {
                if (fxS[fxIndex].Contains("_flyP") || fxS[fxIndex].Contains("_flyN") || fxS[fxIndex].Contains("_rot"))
                {
                    TweenPosition tp = m_fx_casting[fxIndex].GetComponent<TweenPosition>();
                    List<GameObject> allTarget = new List<GameObject>();
                    foreach (List<GameObject> tgts in Targets)
                    {
                        foreach (GameObject tgt in tgts)
                        {
                            if (!allTarget.Contains(tgt))
                            {
                                allTarget.Add(tgt);
                            }
                        }
                    }
                    
                    for (int i = 0; i < allTarget.Count; i++)
                    {
                        if (allTarget[i] != null)
                        {
                            // Later targets get a new object under the sponsor's Fx_Anchor, named
                            // after the effect and added to m_fx_casting, so the CASTING wait also
                            // covers it.
                            if (i > 0)
                            {
                                GameObject addObj = GameDate.Instance().InitGameObjWithZ(fxS[fxIndex], GameDate.ResType.特效, mSponsor.transform.FindChild("Fx_Anchor"));
                                tp = addObj.GetComponent<TweenPosition>();
                                m_fx_casting.Add(addObj);
                                addObj.name = fxS[fxIndex];
                                obj = addObj;
                            }
                            else
                            {
                                obj = m_fx_casting[fxIndex];
                            }
                            if (fxS[fxIndex].Contains("_fly") && tp != null)
                            {
                                tp.Reset();
                                Vector3 tgtPos;
                                Vector3 sponsorPos;
                                // Auto-mode positions add the parent and grandparent local
                                // positions; manual mode uses the objects' own local positions.
                                if (Room.Instance().IsAutoMode)
                                {
                                    tgtPos = allTarget[i].transform.parent.localPosition + allTarget[i].transform.parent.parent.localPosition;
                                    sponsorPos = mSponsor.transform.parent.localPosition + mSponsor.transform.parent.parent.localPosition;
                                }
                                else
                                {
                                    tgtPos = allTarget[i].transform.localPosition;
                                    sponsorPos = mSponsor.transform.localPosition;
                                }

                                // _flyP tweens from the sponsor's origin to the target's offset:
                                // sponsor at (100, 0) and target at (300, 100) give a destination
                                // of (200, 100), with z taken from the target. _flyN runs the same
                                // path backwards.
                                if (fxS[fxIndex].Contains("_flyP"))
                                {
                                    tp.from = new Vector3(0f, 0f, tgtPos.z);
                                    tp.to = tgtPos - sponsorPos;
                                    tp.to.z = tgtPos.z;
                                }
                                else if (fxS[fxIndex].Contains("_flyN"))
                                {
                                    tp.to = new Vector3(0f, 0f, tgtPos.z);
                                    tp.from = tgtPos - sponsorPos;
                                    tp.from.z = tgtPos.z;
                                }

                                tp.enabled = true;
                            }

                            // Turns the object about z toward the target: dx 100 and dy -100 give
                            // atan(dx / dy) = -45 degrees and a rotation of 45. When dy is not
                            // negative 180 is added to flip the direction, and a dy of 0 gives an
                            // infinite ratio whose atan is plus or minus 90 degrees.
                            if (fxS[fxIndex].Contains("_rot"))
                            {
                                Vector3 tgtPos;
                                Vector3 sponsorPos;

                                if (Room.Instance().IsAutoMode)
                                {
                                    if (allTarget[i] == null)
                                    {
                                        continue;
                                    }
                                    tgtPos = allTarget[i].transform.parent.localPosition + allTarget[i].transform.parent.parent.localPosition;

                                    sponsorPos = mSponsor.transform.parent.localPosition + mSponsor.transform.parent.parent.localPosition;
                                }
                                else
                                {
                                    tgtPos = allTarget[i].transform.FindChild("Fx_Anchor").localPosition;
                                    sponsorPos = mSponsor.transform.FindChild("Fx_Anchor").localPosition;
                                }

                                float xD = allTarget[i].transform.localPosition.x + tgtPos.x - (mSponsor.transform.localPosition.x + sponsorPos.x);
                                float yD = allTarget[i].transform.localPosition.y + tgtPos.y - (mSponsor.transform.localPosition.y + sponsorPos.y);

                                if (yD < 0)
                                {
                                    obj.transform.Rotate(new Vector3(0, 0, -(float)(Math.Atan(xD / yD) * 180 / Math.PI)));
                                }
                                else
                                {
                                    float rt = (float)(Math.Atan(xD / yD) * 180 / Math.PI);
                                    obj.transform.Rotate(new Vector3(0, 0, -rt + 180));
                                }
                            }
                        }
                    }
                }
            }


        }

        // Clears the manager's pending skill and marks this one as working.
        SkillManager.Instance().ReadySkill = null;
        IsWork = true;

        return true;
    }
    
    /// <summary>
    /// 当前回合直接释放技能
    /// </summary>
    /// <param name="TurnLeft">技能生效回合数</param>
    public void CastNow(int TurnLeft)
    {
        // Applies every effect whose duration is 0 or at least 255; durations from 1 to 254 are
        // skipped here and left to CastLast in LASTING. Targets[i] goes with effect i. A target
        // whose CastSkill returns false joins ResistanceObj and is skipped by every later effect
        // of this cast, by Casted and by CastLast.
        CasingFxOver = true;

        // A new list each cast, so a target that resisted before can be hit again.
        ResistanceObj = new List<GameObject>();

        int effect = 0;

        LastTargets.Clear();
        foreach (BaseEquip.Effect ef in mSkill.effects  )
        {
            if (ef.duration > 0 && ef.duration < 255)
            {
                effect++;
                continue;
            }

            // For each applied effect the remaining turns come from the skill's duration, not from
            // the argument.
            TurnLeft = mSkill.SkillDuration;
            //未筛选出目标
            if (Targets.Count == 0 || effect >= Targets.Count || Targets[effect].Count == 0)
            {
                effect++;
                continue;
            }

            for (int targetIndex = 0; targetIndex < Targets[effect].Count; targetIndex++)
            {
                if (Targets[effect][targetIndex] == null || ResistanceObj.Contains(Targets[effect][targetIndex]))
                {
                    continue;
                }
               
                // Every processed target is recorded, including ones that resist.
                LastTargets.Add(Targets[effect][targetIndex]);

                if (Targets[effect][targetIndex] == null)
                {
                    return;
                }
                GuarderLogic toHurt = Targets[effect][targetIndex].GetComponent<GuarderLogic>();

                bool CastedSkill = true;

                if (toHurt != null)
                {

                    // A poison effect with a negative value marks the target as poisoned by this
                    // skill before the effect is applied.
                    if (ef.effectAttrube == BaseEquip.Effect.EFFECTATTRIBUTE.中毒)
                    {
                        if (ef.Value < 0 )
                        {
                            Targets[effect][targetIndex].GetComponent<GuarderLogic>().SetPoisoned(this);
                        }
                    }

                        CastedSkill = Targets[effect][targetIndex].GetComponent<GuarderLogic>().CastSkill(ef, mSponsor, TurnLeft, mSkill.Lv, mSkill.skillType, this, true);                   
                    
                    if (!CastedSkill)
                    {
                        ResistanceObj.Add(Targets[effect][targetIndex]);
                    }

                     //记录目标
                     if (mSponsor != null)
                     {                        
                         // After the loop the sponsor's current target is the last target
                         // processed.
                         mSponsor.GetComponent<GuarderLogic>().CurrentTarget = Targets[effect][targetIndex];
                     }
                }
            }
            effect++;
        }

        if (mSponsor != null)
        {
            // Hands the same list object to the sponsor.
            mSponsor.GetComponent<GuarderLogic>().LastSkillTarget = LastTargets;
        }
    }

    /// <summary>
    /// Reapplies one lasting effect to one target for the LASTING branch; TurnLeft is the number of
    /// turns left, and showstatechange is passed to CastSkill. Targets that resisted in CastNow are
    /// skipped, so ResistanceObj must already exist.
    /// </summary>
    public void CastLast(BaseEquip.Effect ef, int TurnLeft,GameObject target,bool showstatechange)
    {
        CasingFxOver = true;

        if (target != null && !ResistanceObj.Contains(target))
        {
            if (ef.effectAttrube == BaseEquip.Effect.EFFECTATTRIBUTE.中毒)
            {
                if (ef.Value < 0)
                {
                    target.GetComponent<GuarderLogic>().SetPoisoned(this);
                }
            }

            target.GetComponent<GuarderLogic>().CastSkill(ef, mSponsor, TurnLeft, mSkill.Lv, mSkill.skillType, this,showstatechange);
        }


    }

    /// <summary>
    /// Applies an effect built at trigger time to every target in every effect list, without
    /// resistance filtering, then records this turn. A target present in several lists receives the
    /// effect once per list.
    /// </summary>
    public void CastRemember(BaseEquip.Effect ef, int TurnLeft)
    {
        foreach (List<GameObject> effectTarget in Targets)
        {
            for (int targetIndex = 0; targetIndex < effectTarget.Count; targetIndex++)
            {
                if (effectTarget[targetIndex] == null)
                {
                    continue;
                }
                    
                GuarderLogic toHurt = effectTarget[targetIndex].GetComponent<GuarderLogic>();
                if (toHurt != null)
                {
                    if (ef.effectAttrube == BaseEquip.Effect.EFFECTATTRIBUTE.中毒)
                    {
                        if (ef.Value < 0)
                        {
                            effectTarget[targetIndex].GetComponent<GuarderLogic>().SetPoisoned(this);
                        }
                    }

                    effectTarget[targetIndex].GetComponent<GuarderLogic>().CastSkill(ef, mSponsor, TurnLeft, mSkill.Lv, mSkill.skillType, this, true);
                }
            }
        }
        UpdateTurnWatch();
    }

    /// <summary>
    /// Enters CASTED and records one FX_CASTED for each effect and each target that did not resist
    /// and is present. When fxName is set, the effect's object is spawned inactive under the
    /// target's Fx_Anchor, and only records with an object are passed to the target's CastedSkill.
    /// </summary>
    public void Casted()
    {                     
            state = STATE.CASTED;

            // Restarts the timer for the CASTED wait in Update.
            CastingTime = Time.time;

            int effectIndex = 0;
            foreach (BaseEquip.Effect ef in mSkill.effects)
            {
                if (Targets.Count == 0 || Targets.Count <= effectIndex ||
                    Targets[effectIndex].Count == 0)
                {
                    effectIndex++;
                    continue;
                }

                for (int targetIndex = 0; targetIndex < Targets[effectIndex].Count; targetIndex++)
                {
                    // Targets that resisted in CastNow get no record, so LASTING never reapplies
                    // to them.
                    if (ResistanceObj.Contains( Targets[effectIndex][targetIndex])
                        || Targets[effectIndex][targetIndex] == null)
                    {
                        continue;
                    }
                    GameObject fx = null;
                    if (ef.fxName != string.Empty)
                    {
                        fx = GameDate.Instance().InitGameObjWithZ(ef.fxName, GameDate.ResType.特效, Targets[effectIndex][targetIndex].transform.FindChild("Fx_Anchor"));
                        if (fx != null)
                        {
                            fx.SetActive(false);                          
                        }
                        else
                        {
                            fx = null;
                        }                                              
                    }
                    FX_CASTED fc = new FX_CASTED();
                    fc.fx_casted = fx;
                    // Example: duration 2 on turn 5 gives destoryTurn 7.
                    fc.destoryTurn = ef.duration + Room.Instance().Turn;
                    fc.duration = ef.duration;
                    fc.ef = ef;
                    fc.Target = Targets[effectIndex][targetIndex];
                    m_fx_casted.Add(fc);

                   
                    
                    // Passed by ref, so the target's CastedSkill can change the wrapper it
                    // receives.
                    CastedFx cTemp;                  

                    cTemp = new CastedFx();

                    cTemp.fx = fc;
                    cTemp.type = mSkill.skillType;

                    if (fx != null)
                    {

                        GuarderLogic glogic = Targets[effectIndex][targetIndex].GetComponent<GuarderLogic>();
                        if (glogic != null)
                            glogic.CastedSkill(ref cTemp, mSponsor);
                    }
                   

                }
                effectIndex++;

            }
    }

    /// <summary>
    /// Tries to end the skill and may need several calls: it completes only when both effect lists
    /// are empty, otherwise it queues finished objects and returns so a later call retries. On
    /// completion a passive skill with a living sponsor is reset and returns to PREPARE with its
    /// handlers kept; an active one is reset, loses its handlers and ends in FINISH, where auto
    /// mode hands over the turn. With a dead sponsor the skill goes to DESTORY, unless
    /// IgnorSponorDead and IsWork keep it running.
    /// </summary>
    public void Finish()
    {
        // Frees what earlier calls queued, so the emptiness checks below see the current lists.
        ReallyDelFx();

        if (m_fx_casting.Count == 0)
        {
            if (m_fx_casted.Count == 0)
            {
                if (CastFinishNull != null)
                {
                    CastFinishNull.Invoke();
                }

                if (CastFinishSkill != null)
                {
                    CastFinishSkill(this);
                }

                // Removed before the state changes, so a passive skill that returns to PREPARE is
                // no longer listed in the manager.
                SkillManager.Instance().Skill_List.Remove(this);

                if (mSponsor != null && mSponsor.GetComponent<GuarderLogic>().isLive)
                {
                    if (IsPassive)
                    {
                        state = STATE.PREPARE;
                        ReSet();
                        return;
                    }

                    state = STATE.PREPARE;
                    ReSet();

                    ClearEvent();
                }
                else
                {
                    // A skill that outlives its sponsor stays untouched while it is still working.
                    if (IgnorSponorDead)
                    {
                        if (IsWork)
                        {
                            return;
                        }
                    }

                    // Interapted then sets INITIAL, but the DESTORY set here is overwritten, so
                    // nothing is destroyed on the next frame through this path.
                    state = STATE.DESTORY;
                    Interapted();
                    return;
                }
            }
            else
            {
                // Applied effects remain: finished ones are queued and freed by ReallyDelFx at the
                // start of the next call.
                foreach (FX_CASTED fx in m_fx_casted)
                {
                    if (fx.fx_casted != null)
                    {
                        bool iscasted = fx.fx_casted.GetComponent<fx_state>().IsCasted;
                        if ((!iscasted && fx.duration == 0) || fx.destoryTurn < Room.Instance().Turn)
                        {
                            NeedDestoryFx.Add(fx);
                        }
                    }
                    else
                    {
                        NeedDestoryFx.Add(fx);
                    }
                }
                return;
            }
        }
        else
        {
            // Lead-in objects remain: finished ones are queued, and a destroyed entry is removed
            // directly, with break ending the foreach as soon as the list changes.
            foreach (GameObject obj in m_fx_casting)
            {
                if (obj != null)
                {
                    fx_state fs = obj.GetComponent<fx_state>();
                    if (obj == null || !fs.IsCasting)
                    {
                        NeedDestoryFxObj.Add(obj);
                    }
                }
                else
                {
                    m_fx_casting.Remove(obj);
                    break;
                }
            }
            return;
        }

        // Reached only by an active skill with a living sponsor after its reset.
        state = STATE.FINISH;

        if (Room.Instance().IsAutoMode && !IsPassive)
        {
            GuarderLogic gl = mSponsor.GetComponent<GuarderLogic>();
            Room.Instance().RemoveTurnActive(gl.Group.ToString() + gl.attribute.attribute.name);

            if (CastFinishOpp != null)
            {
                CastFinishOpp.Invoke(this);
            }
        }
    }

    /// <summary>
    /// Removes the skill from the manager and destroys its whole GameObject; the null check uses
    /// Unity's equality, so an already destroyed component does nothing.
    /// </summary>
    public void DestorySkill()
    {
        if (this != null)
        {
            SkillManager.Instance().Skill_List.Remove(this);
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Detaches the handlers Prepare attached for mSkill.condition, walking the current
    /// CastingTargets. It returns early, leaving handlers attached, when there are no casting
    /// targets or the first one is missing. It also clears IgnorSponorDead for 自己死亡 and restores
    /// StrightCast for the attack conditions.
    /// </summary>
    private void ClearEvent()
    {
        if (CastingTargets.Count == 0 || CastingTargets[0] == null)
        {
            return;
        }
        switch (mSkill.condition)
        {
            case BaseEquip.EFFECTCONDITION.玩家选择:
                break;
            case BaseEquip.EFFECTCONDITION.主将死亡:
                break;
            case BaseEquip.EFFECTCONDITION.主将攻击:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        // Detaches TowardMasterTarget from each casting target's AttackEvent.
                        tgt.GetComponent<GuarderLogic>().AttackEvent -= TowardMasterTarget;
                    }
                }
                break;
            case BaseEquip.EFFECTCONDITION.主将被伤害:
                {
                    Room.Instance().HeroDate.HurtProtectEventPre -= GetProbability;
                }
                break;
            case BaseEquip.EFFECTCONDITION.立即触发:
                
                break;
            case BaseEquip.EFFECTCONDITION.几率:
                {
                    Room.Instance().TurnEvent -= TurnGetProbability;
                }
                break;
            case BaseEquip.EFFECTCONDITION.攻击后:
            case BaseEquip.EFFECTCONDITION.普通攻击:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        if (IsPassive)
                        {
                            if (mSkill.PassiveSkillType == BaseEquip.PASSIVESKILL_TYPE.同时)
                            {
                                tgt.GetComponent<GuarderLogic>().AttackSameTimeEvent -= GetProbability;
                            }
                            else
                            {
                                tgt.GetComponent<GuarderLogic>().AttackEvent -= GetProbability;
                            }
                        }
                        else
                        {
                            // Restores direct application for later casts of this active skill.
                            StrightCast = true;
                            tgt.GetComponent<GuarderLogic>().AttackEvent -= StrightWork;
                        }
                    }
                }
                break;
            case BaseEquip.EFFECTCONDITION.被近战攻击:
                {
                    foreach(GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().NormalHurtProtectEventPre -= GetProbability;
                    }
                }
                break;
            case BaseEquip.EFFECTCONDITION.主将击杀:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().BeMuder -= StrightWorkVoid;
                    }
                }
                break;
            case BaseEquip.EFFECTCONDITION.获得血量:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().GetHp -= StrightWorkVoid;
                    }
                }
                break;
            case BaseEquip.EFFECTCONDITION.自己死亡:
                {
                    // Stops ignoring the sponsor's death before detaching the death handler.
                    IgnorSponorDead = false;
                    foreach (GameObject tgt in CastingTargets)
                    {
                        if (tgt.GetComponent<GuarderLogic>().DeadEvent != null)
                        {
                            tgt.GetComponent<GuarderLogic>().DeadEvent -= WaitSponerOverWork;
                        }
                    }
                }
                break;
            case BaseEquip.EFFECTCONDITION.被技能影响:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        // Detaches StrightWork from the magic skill event of each casting target.
                        tgt.GetComponent<GuarderLogic>().MagicSkillEvent -= StrightWork;
                    }
                }
                break;

            case BaseEquip.EFFECTCONDITION.被物理技能影响:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().PhysicsSkillEvent -= StrightWork;
                    }
                }
                break;

            case BaseEquip.EFFECTCONDITION.被法术技能影响:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().MagicSkillEvent -= StrightWork;
                    }
                }
                break;

            case BaseEquip.EFFECTCONDITION.血量减少:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().CheckHpPercent -= CheckHpPercent;
                    }
                }
                break;


            case BaseEquip.EFFECTCONDITION.血量减少到:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().HurtEventPre -= CheckHpPercentEquareOrLower;
                        tgt.GetComponent<GuarderLogic>().RecoverEventPre -= CheckHpPercentEquareOrLower;
                    }                  
                }
                break;
            case BaseEquip.EFFECTCONDITION.格挡:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        if (IsPassive)
                        {
                            tgt.GetComponent<GuarderLogic>().BlockEvent -= StrightWorkVoid;
                        }
                        
                    }
                }
                break;
            case BaseEquip.EFFECTCONDITION.击杀敌军:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().BeMuder -= StrightWorkVoid;
                    }
                }
                break;

            case BaseEquip.EFFECTCONDITION.攻击被闪避:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().DodgeEvent -= StrightWorkVoid;
                    }

                }
                break;
            case BaseEquip.EFFECTCONDITION.使用主动技:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().CastSkillEvent -= StrightWorkVoid;
                    }
                }
                break;
            case BaseEquip.EFFECTCONDITION.目标降攻:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().CurrentTargetChange -= CheckIsAttackLow;
                    }
                    break;
                }
            case BaseEquip.EFFECTCONDITION.目标中毒:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().CurrentTargetChange -= CheckDebuffDu;
                    }
                    break;
                }
            case BaseEquip.EFFECTCONDITION.二级属性降低:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().CurrentTargetChange -= CheckDebuffSecondaryAttributeLow;
                    }
                    break;
                }
            case BaseEquip.EFFECTCONDITION.目标中雷:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().CurrentTargetChange -= CheckDebuffLei;
                    }
                    break;
                }
            case BaseEquip.EFFECTCONDITION.目标中烧焦:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().CurrentTargetChange -= CheckDebuffShaojiao;
                    }
                    break;
                }
            case BaseEquip.EFFECTCONDITION.目标血量低:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().CurrentTargetChange -= CheckTargetHpIsLowerToi;
                    }
                    break;
                }
            case BaseEquip.EFFECTCONDITION.攻击增加:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().CurrentTargetChange -= CheckIsAttackUp;
                    }
                    break;
                }
            case BaseEquip.EFFECTCONDITION.血量增加:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().GetHp -= TurnGetProbability;
                    }
                    break;
                }
            case BaseEquip.EFFECTCONDITION.友军被攻击:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        // Only passive skills detach here, and missing targets are skipped.
                        if (IsPassive && tgt != null)
                        {
                            tgt.GetComponent<GuarderLogic>().NormalHurtProtectEventPre -= GetProbability;
                        }                        
                    }
                }
                break;
            case BaseEquip.EFFECTCONDITION.被攻击:
                {
                   foreach (GameObject tgt in CastingTargets)
                   {
                        if (tgt == null)
                        {
                            continue;
                        }
                        if (IsPassive)
                        {
                            tgt.GetComponent<GuarderLogic>().HurtLaterEvent -= GetProbability;
                        }
                        else
                        {
                            tgt.GetComponent<GuarderLogic>().HurtLaterEvent -= StrightWork;
                        }
                   }
                   // A second pass also detaches GetProbability from the melee pre-damage event.
                   foreach (GameObject tgt in CastingTargets)
				   {
						if (tgt == null)
                        {
							continue;
						}
						tgt.GetComponent<GuarderLogic>().NormalHurtProtectEventPre -= GetProbability;
				   }
                }
                break;
            case BaseEquip.EFFECTCONDITION.出现:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        if (tgt == null)
                        {
                            continue;
                        }
                        tgt.GetComponent<GuarderLogic>().BronEvent -= StrightWork;
                    }
                }
                break;
            case BaseEquip.EFFECTCONDITION.每层开始:
                {
                    // Removes the room handlers that Prepare attaches under the 玩家 target type for
                    // these conditions.
                    Room.Instance().RoomResetEvent -= StrightWorkVoid;
                }
                break;
            case BaseEquip.EFFECTCONDITION.战斗开始:
                {
                    Room.Instance().RoomBeginEvent -= StrightWorkVoid;
                }
                break;
            case BaseEquip.EFFECTCONDITION.造成暴击:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().CriticalEvent -= StrightWork;
                    }
                }
                break;
            case BaseEquip.EFFECTCONDITION.被暴击:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().BeCriticalEvent -= StrightWork;
                    }
                }
                break;
            case BaseEquip.EFFECTCONDITION.血值以下:
                {
                    foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().CheckHpPercent_turn -= IsHpLower;
                    }
                }
                break;
            case BaseEquip.EFFECTCONDITION.所有伤害:
                {
                     foreach (GameObject tgt in CastingTargets)
                    {
                        tgt.GetComponent<GuarderLogic>().AnyHurtEvent -= GetProbability;
                    }
                }
                break;
            case BaseEquip.EFFECTCONDITION.每N个回合:
                {
                    Room.Instance().TurnEvent -= CheckTurnEvent;
                }
                break;
            case BaseEquip.EFFECTCONDITION.每N步数:
                {
                    Room.Instance().StepChangeEvent -= CheckStepEvent;
                }
                break;
            case BaseEquip.EFFECTCONDITION.敌军死亡1人:
                {
                    // Mirrors Prepare's nested loop, so a handler attached once per casting target
                    // is removed the same number of times.
                    foreach (GameObject myself in CastingTargets)
                    {
                        foreach (GameObject tgt in Room.Instance().People)
                        {
                            GuarderLogic tgtGl = tgt.GetComponent<GuarderLogic>();
                            if (tgtGl.Group != myself.GetComponent<GuarderLogic>().Group)
                            {
                                tgtGl.DeadEvent -= StrightWorkVoid;
                            }
                        }
                    }
                }
                break;
        }

   }

    /// <summary>
    /// True only in INITIAL, PREPARE or LASTING; false while casting, waiting on applied effects,
    /// finishing or being torn down.
    /// </summary>
    public bool IsAvaliable()
    {
        return ((state == STATE.PREPARE) || (state == STATE.INITIAL) || (state == STATE.LASTING));
    }

    /// <summary>
    /// True when any effect has a positive duration, 255 included.
    /// </summary>
    public bool IsDotSkill()
    {
        foreach (BaseEquip.Effect ef in mSkill.effects)
        {
            if (ef.duration > 0)
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Queues every applied record for removal and asks every target in each effect's list to end
    /// that effect through CastFinish. It stops at the first effect index without a target list, so
    /// effects after it are not ended on their targets.
    /// </summary>
    public void ReSet()
    {
        foreach (FX_CASTED fx in m_fx_casted)
        {
            NeedDestoryFx.Add(fx);
        }

        RememberEf = null;

        for (int effectIndex = 0; effectIndex < mSkill.effects.Count; effectIndex++)
        {
            if (Targets.Count == 0 || Targets.Count <= effectIndex || Targets[effectIndex] == null)
            {
                return;
            }
            for (int targetIndex = 0; targetIndex < Targets[effectIndex].Count; targetIndex++)
            {
                if (Targets[effectIndex][targetIndex] != null)
                {

                   GuarderLogic glogic = Targets[effectIndex][targetIndex].GetComponent<GuarderLogic>();
                   if (glogic != null)
                   Targets[effectIndex][targetIndex].GetComponent<GuarderLogic>().CastFinish(mSkill.effects[effectIndex], mSponsor, this);
                }
            }
        }
    }

    /// <summary>
    /// Drains both removal queues. Lead-in objects leave m_fx_casting and get a SelfDestory with
    /// liveTime 1; applied-effect objects leave m_fx_casted and are passed to Destroy. Unity defers
    /// Destroy to the end of the frame, so the null check after it still passes and a SelfDestory
    /// is added as well.
    /// </summary>
    private void ReallyDelFx()
    {
        foreach (GameObject obj in NeedDestoryFxObj)
        {
            m_fx_casting.Remove(obj);

            if (obj != null)
            {
                SelfDestory sd = obj.AddComponent<SelfDestory>();
                sd.liveTime = 1f;
            }
        }
        NeedDestoryFxObj.Clear();
        foreach (FX_CASTED fx in NeedDestoryFx)
        {
            GameObject.Destroy(fx.fx_casted);

            m_fx_casted.Remove(fx);
            if (fx.fx_casted != null)
            {
                SelfDestory sd2 = fx.fx_casted.AddComponent<SelfDestory>();
                sd2.liveTime = 1f;
            }
        }
        NeedDestoryFx.Clear();
    }

    /// <summary>
    /// Aborts the skill: clears the sponsor's IsCastSkill, restores the selection UI, ends applied
    /// effects on targets, detaches trigger handlers, frees queued effect objects, fires both
    /// finish callbacks and returns to INITIAL.
    /// </summary>
    public void Interapted()
    {
        

        if (mSponsor != null && mSponsor.GetComponent<GuarderLogic>() != null)
        {
            mSponsor.GetComponent<GuarderLogic>().IsCastSkill = false;
        }


        RecoverSelectSymbol();

        // ReSet runs before ReallyDelFx so the records it queues are freed in this same call.
        ReSet();

        ClearEvent();

        ReallyDelFx();

        IsWork = false;

        if (CastFinishNull != null)
        {
            CastFinishNull.Invoke();
        }

        if (CastFinishSkill != null)
        {
            CastFinishSkill(this);
        }

        state = STATE.INITIAL;
    }

    /// <summary>
    /// Adds this skill to SkillManager.Skill_List. When a listed skill has the same key and this
    /// one is area-of-effect, or both share the same first casting target, the older one's effects
    /// are ended with ReSet before the add.
    /// </summary>
    private void CoverSkill()
    {
        foreach (Skill skill in SkillManager.Instance().Skill_List)
        {
            if (skill.mSkill.key == this.mSkill.key)
            {
                if (IsAoe || (skill.CastingTargets.Count != 0 && (skill.CastingTargets[0].Equals(this.CastingTargets[0]))))
                {                     
                    skill.ReSet();
                    SkillManager.Instance().Skill_List.Add(this);
                    return;
                }
            }
        }
        SkillManager.Instance().Skill_List.Add(this);
    }
    /// <summary>
    /// 创建技能选择选取
    /// </summary>
    public void CreateSelectSymbol()
    {
        // Puts the room into skill mode and shows the SelectMask sprite. For area and
        // single-target types every selection block gets this skill's cast type and an enabled
        // collider; for other types the sprite's collider is turned off. RecoverSelectSymbol
        // undoes this only for the same skill.
        MakeSymbel = this;

        Room.Instance().SkillMode = true;

        GameObject mask = GameObject.Find("SelectMask");
        
        switch (mSkill.castTargetType)
        {
            case  BaseEquip.TARGETTYPE.双人:
                mask.transform.FindChild("sprite").gameObject.SetActive(true);
                break;
            case BaseEquip.TARGETTYPE.横排格子:
            case BaseEquip.TARGETTYPE.竖3排格子:
            case BaseEquip.TARGETTYPE.竖排格子:
            case BaseEquip.TARGETTYPE.十字型格子:
            case BaseEquip.TARGETTYPE.九宫格:
            case BaseEquip.TARGETTYPE.小十字:
            case BaseEquip.TARGETTYPE.小交叉:
            case BaseEquip.TARGETTYPE.工字形:
            case BaseEquip.TARGETTYPE.H形:
            case BaseEquip.TARGETTYPE.单人:
                foreach (GameObject slectBlock in Room.Instance().SelectBolck)
                {
                    slectBlock.GetComponent<SelectMaskLg>().casttype = mSkill.castTargetType;
                    slectBlock.GetComponent<BoxCollider>().enabled = true;
                }
                mask.transform.FindChild("sprite").gameObject.SetActive(true);
                break;
            default:
                GameObject maskSprite = mask.transform.FindChild("sprite").gameObject;
                maskSprite.SetActive(true);
                maskSprite.collider.enabled = false;
                break;
        }
    }

    /// <summary>
    /// 恢复技能选择光标为正常显示模式
    /// </summary>
    public void RecoverSelectSymbol()
    {
        // Does nothing in auto mode or when another skill, or none, opened the selection;
        // otherwise it leaves skill mode, hides the sprite, disables the block colliders for area
        // and single-target types and forgets MakeSymbel.
        if (MakeSymbel == null || true == Room.Instance().IsAutoMode)
        {
            return;
        }
        else if (MakeSymbel != this)
        {
            return;
        }

        Room.Instance().SkillMode = false;
        GameObject mask = GameObject.Find("SelectMask");

        switch (mSkill.castTargetType)
        {
            case BaseEquip.TARGETTYPE.双人:
                mask.transform.FindChild("sprite").gameObject.SetActive(false);
                break;
            case BaseEquip.TARGETTYPE.横排格子:
            case BaseEquip.TARGETTYPE.竖3排格子:
            case BaseEquip.TARGETTYPE.竖排格子:
            case BaseEquip.TARGETTYPE.十字型格子:
            case BaseEquip.TARGETTYPE.九宫格:
            case BaseEquip.TARGETTYPE.小十字:
            case BaseEquip.TARGETTYPE.小交叉:
            case BaseEquip.TARGETTYPE.工字形:
            case BaseEquip.TARGETTYPE.H形:
            case BaseEquip.TARGETTYPE.单人:

                foreach (GameObject slectBlock in Room.Instance().SelectBolck)
                {
                    slectBlock.GetComponent<BoxCollider>().enabled = false;
                }

                mask.transform.FindChild("sprite").gameObject.SetActive(false);
                break;
            default:
                mask.transform.FindChild("sprite").gameObject.SetActive(false);
                break;
        }

        MakeSymbel = null;
    }


    /// <summary>
    /// 几率生效，带入几率（有逻辑生效）
    /// </summary>
    /// <returns></returns>
    private bool GetProbability()
    {
        // conditionValue is the percentage handed to CaculProbability. A pass starts a cast when
        // casting targets exist, and the roll is returned to the event that called it.
        bool pass = GameDate.Instance().CaculProbability(mSkill.conditionValue);
        
        if (pass && CastingTargets != null && CastingTargets.Count > 0)
        {
            Casting();
        }
        return pass;
    }

    /// <summary>
    /// 几率生效，带入伤血量（有逻辑生效）
    /// </summary>
    /// <param name="hp"></param>
    /// <returns></returns>
    private bool GetProbability(ushort hp)
    {
        // On a pass it builds a 转移伤害 effect whose value is the negated damage, so 40 gives -40,
        // and applies it to all targets with mSkill.Cooldown as the turns left. The unchecked cast
        // to short wraps above 32768: 40000 gives 25536.
        bool pass = GameDate.Instance().CaculProbability(mSkill.conditionValue);

        if (pass)
        {
            RememberEf = new BaseEquip.Effect();
            RememberEf.effectAttrube = BaseEquip.Effect.EFFECTATTRIBUTE.转移伤害;
            RememberEf.Value = (short)(-hp);
            RememberEf.hurtEft = BaseEquip.Effect.HURTEFFECT.物伤;
            CastRemember(RememberEf,mSkill.Cooldown);
        }
        return pass;
    }
    
    /// <summary>
    /// 几率生效，带入伤血量及伤血类型（有逻辑生效）
    /// </summary>
    /// <param name="hp"></param>
    /// <param name="hurttype"></param>
    /// <returns></returns>
    private bool GetProbability(ushort hp,BaseEquip.TYPE hurttype,GuarderLogic murder,GuarderLogic mySelf)
    {
        // On a pass the damage, its type and its source are stored in the shared HurtAbsorb before
        // Casting, so the effects applied by this cast can read them.
        bool pass = GameDate.Instance().CaculProbability(mSkill.conditionValue);

        if (pass)
        {
            HurtAbsorb.hp = hp;
            HurtAbsorb.hurttype = hurttype;
            HurtAbsorb.murder = murder;
            Casting();
        }
        return pass;
    }
    /// <summary>
    /// Rolls conditionValue percent and casts on a pass; used for room turns and health gains.
    /// </summary>
    private void TurnGetProbability()
    {
        bool pass = GameDate.Instance().CaculProbability(mSkill.conditionValue);
        if (pass)
        {
            Casting();
        }
    }


    /// <summary>
    /// Called before health changes with current, maximum and signed change dp. Above the threshold
    /// with a positive result it casts when the new ratio falls below it and returns true whether
    /// or not it cast. At or below the threshold it calls Finish when the change lifts health back
    /// above it. Example: conditionValue 30, max 1000, cur 400 and dp -150 give 250 / 1000 = 0.25,
    /// below 0.30, so it casts.
    /// </summary>
    private bool CheckHpPercentEquareOrLower(ushort cur, ushort max, int dp)
    {     
        if ((float)cur / (float)max > mSkill.conditionValue * 0.01)
        {
            if (cur + dp > 0)
            {
                if ((float)(cur + dp) / (float)max < mSkill.conditionValue * 0.01)
                {
                    Casting();
                }

                return true; 
            }
        }
        else
        {
            if (cur + dp > 0 && (float)(cur + dp) / (float)max > mSkill.conditionValue * 0.01)
            {
                Finish();
            }
        }
        return false;
    }

    //血值一次性以下触发，当前回合只触发一次
     private bool IsHpLower(float percent)
    {
        // At most one cast per turn: mTurnWatch blocks a second trigger until the room turn
        // changes.
        if (percent <= mSkill.conditionValue * 0.01 && mTurnWatch != Room.Instance().Turn)
        {
            Casting();
            UpdateTurnWatch();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Casts when health after dp is below conditionValue percent of the maximum, and calls Finish
    /// when dp would take all of the current health.
    /// </summary>
    private bool CheckHpPercentEquareOrHigher(ushort cur, ushort max, ushort dp)
    {
        if (cur > dp)
        {
            if ((float)(cur - dp) / (float)max < mSkill.conditionValue * 0.01)
            {
                Casting();
            }
        }
        else
        {
            Finish();
        }
        return true;
    }
 
    /// <summary>
    /// Remaining thresholds for the 血量减少 condition, set in Prepare.
    /// </summary>
    private int count;
    /// <summary>
    /// 根据血量基数多次触发
    /// </summary>
    /// <param name="percent">当前奴隶血量，</param>
    /// <returns></returns>
    private bool CheckHpPercent(float percent)
    {
        // Casts at or below conditionValue times count percent and lowers count. With
        // conditionValue 25 and count 4 the first threshold is 1.0, then 0.75, 0.5 and 0.25; above
        // the threshold it calls Finish instead.
        if (percent <= mSkill.conditionValue * 0.01 * count)
        {
            Casting();
            count--;
        }
        else
        {
            Finish();
        }
        return true;

    }

    /// <summary>
    /// 目标攻击力降低
    /// </summary>
    private void CheckIsAttackLow()
    {
        // Looks at the first casting target's current target and casts when its ATK is below its
        // maximum physical attack; needs that current target to exist.
        GuarderLogic guarderLogic = CastingTargets[0].GetComponent<GuarderLogic>().CurrentTarget.GetComponent<GuarderLogic>();
        if (guarderLogic.ATK < guarderLogic.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击))
        {
           Casting();
        }
    }

    /// <summary>
    /// Casts when the first casting target's own ATK is above its maximum physical attack.
    /// </summary>
    private void CheckIsAttackUp()
    {
        GuarderLogic guarderLogic = CastingTargets[0].GetComponent<GuarderLogic>();
        if (guarderLogic.ATK > guarderLogic.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击))
        {
            Casting();
        }
    }

    /// <summary>
    /// Returns true whether or not the cast started.
    /// </summary>
    private bool StrightWork()
    {
        Casting();
        return true;
    }

    private void StrightWorkVoid()
    {
        Casting();        
    }

    /// <summary>
    /// Casts when the first casting target's current target carries the given hurt effect.
    /// </summary>
    private void CheckDebuffEvent(BaseEquip.Effect.HURTEFFECT eff)
    {
        GuarderLogic guarderLogic = CastingTargets[0].GetComponent<GuarderLogic>().CurrentTarget.GetComponent<GuarderLogic>();
        if (guarderLogic.HurtEffect == eff)
        {
            Casting();
        }
    }

    /// <summary>
    /// Casts when the first casting target's current target carries the 雷 hurt effect.
    /// </summary>
    private void CheckDebuffLei()
    {
        GuarderLogic guarderLogic = CastingTargets[0].GetComponent<GuarderLogic>().CurrentTarget.GetComponent<GuarderLogic>();
        if (guarderLogic.HurtEffect == BaseEquip.Effect.HURTEFFECT.雷)
        {
            Casting();
        }
    }

    /// <summary>
    /// Casts when the first casting target's current target carries the 毒伤 hurt effect.
    /// </summary>
    private void CheckDebuffDu()
    {
        GuarderLogic guarderLogic = CastingTargets[0].GetComponent<GuarderLogic>().CurrentTarget.GetComponent<GuarderLogic>();
        if (guarderLogic.HurtEffect == BaseEquip.Effect.HURTEFFECT.毒伤)
        {
            Casting();
        }
    }

    /// <summary>
    /// Casts when the first casting target's current target carries the 烧焦 hurt effect.
    /// </summary>
    private void CheckDebuffShaojiao()
    {
        GuarderLogic guarderLogic = CastingTargets[0].GetComponent<GuarderLogic>().CurrentTarget.GetComponent<GuarderLogic>();
        if (guarderLogic.HurtEffect == BaseEquip.Effect.HURTEFFECT.烧焦)
        {
            Casting();
        }
    }

    /// <summary>
    /// Casts when any of seven stats of the first casting target is below its attribute maximum.
    /// </summary>
    private void CheckDebuffSecondaryAttributeLow()
    {
        GuarderLogic guarderLogic = CastingTargets[0].GetComponent<GuarderLogic>();
        if (guarderLogic.DODGE < guarderLogic.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理闪避) ||
            guarderLogic.HIT < guarderLogic.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理命中) ||
            guarderLogic.CRI < guarderLogic.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理暴击) ||
            guarderLogic.SPD < guarderLogic.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.出手速度) ||

            guarderLogic.DEF < guarderLogic.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理防御) ||
            guarderLogic.MAGC < guarderLogic.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.法术抗性) ||
            guarderLogic.CON < guarderLogic.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理韧性)
            )
        {
            Casting();
        }
    }

    //target 血量较低
    private void CheckTargetHpIsLowerToi()
    {
        // Casts when the first casting target's current target has less HP than the casting target
        // itself.
        GuarderLogic guarderLogic = CastingTargets[0].GetComponent<GuarderLogic>().CurrentTarget.GetComponent<GuarderLogic>();
        if (guarderLogic.HP < CastingTargets[0].GetComponent<GuarderLogic>().HP)
        {
            Casting();
        }
    }

    /// <summary>
    /// 指定目标施法
    /// </summary>
    private bool TowardMasterTarget()
    {
        // Rolls conditionValue percent and, when the hero has a current target, casts with that
        // target's local position as the area anchor.
        bool pass = GameDate.Instance().CaculProbability(mSkill.conditionValue);

        if (pass && Room.Instance().HeroDate.CurrentTarget != null)
        {            
            return Casting(Room.Instance().HeroDate.CurrentTarget.transform.localPosition);
        }

        return false;
    }

    /// <summary>
    /// Rolls conditionValue percent and casts centred on the first casting target's local position.
    /// </summary>
    private bool TowardCastingTarget()
    {
        bool pass = GameDate.Instance().CaculProbability(mSkill.conditionValue);

        if (pass && CastingTargets != null && CastingTargets.Count > 0)
        {
            return Casting(CastingTargets[0].transform.localPosition);
        }

        return false;
    }

    /// <summary>
    /// Only raises the flag; the cast itself waits in Update until the sponsor's animation stops.
    /// </summary>
    private void WaitSponerOverWork()
    {
        SponerListner = true;
    }

    /// <summary>
    /// Uses equality, so the cast happens only on the exact turn stored, then moves the point
    /// conditionValue turns ahead.
    /// </summary>
    private void CheckTurnEvent()
    {
        if (TurnEventPoint == Room.Instance().Turn)
        {          
            Casting();
            TurnEventPoint = Room.Instance().Turn + mSkill.conditionValue;
        }

    }

    /// <summary>
    /// Replaces any previous mask with an empty object under Panel_Wall carrying a BoxCollider,
    /// scaled 4000 by 4000 at z -500 and named after the skill, which removes itself after life
    /// seconds through SelfDestory.
    /// </summary>
    private void CreateSkillMask(float life)
    {
        if (SkillMask != null)
        {
            Destroy(SkillMask);
        }

        SkillMask = new GameObject();

        SkillMask.transform.parent = GameObject.Find("Panel_Wall").transform;
        SkillMask.transform.localPosition = new Vector3(0f, 0f, -500f);
        SkillMask.transform.localScale = new Vector3(4000f, 4000f, 0f);
        SkillMask.AddComponent<BoxCollider>();
        SkillMask.name = mSkill.name;

        SelfDestory sd = SkillMask.AddComponent<SelfDestory>();
        sd.liveTime = life;
    }

    /// <summary>
    /// Runs on each step change. Once the step count reaches StepEventPoint it casts and attaches
    /// ResetStepPoint to CastFinishNull so the counter restarts when the cast ends. It then shows
    /// the steps left on a label named daojishi under the sponsor, creating it from the UI resource
    /// of that name if missing, pulses its scale and, below 4 steps, its colour.
    /// </summary>
    private void CheckStepEvent()
    {
        // Unity's equality makes a destroyed component compare equal to null, so a step event
        // still attached to a destroyed skill stops here.
        if (this == null)
        {
            return;
        }
        if (StepEventPoint <= Room.Instance().Step)
        {
            Casting();
            CastFinishNull +=  ResetStepPoint;
            if (!Room.Instance().IsAutoMode)
            {
                CreateSkillMask(2f);
            }            
        }

        if (mSponsor != null)
        {
            Transform backGround = mSponsor.transform.FindChild("daojishi");
            if (backGround == null)
            {
                GameObject BarName = GameDate.Instance().InitGameObjWithZ("daojishi", GameDate.ResType.UI, mSponsor.transform);
                BarName.transform.localScale = new Vector3(1f, 1f, 1f);
                BarName.transform.localPosition = new Vector3(0f, 30f, 0f);
                BarName.name = "daojishi";
                backGround = BarName.transform;
            }

            UILabel lb = backGround.GetComponent<UILabel>();
            if (lb != null)
            {
                lb.gameObject.SetActive(true);
                int tempStep = StepEventPoint - Room.Instance().Step;
                lb.text = tempStep.ToString();

                TweenScale ts = lb.GetComponent<TweenScale>();
                if (ts != null)
                {
                    ts.Reset();
                    ts.enabled = true;
                }

                if (tempStep < 4)
                {
                    TweenColor tc = lb.GetComponent<TweenColor>();
                    if (tc != null)
                    {
                        tc.Reset();
                        tc.enabled = true;
                    }
                }

                

                // IsStepDec is consumed here: the flag is cleared and one effect is spawned on the
                // sponsor's Fx_Anchor.
                if (Room.Instance().IsStepDec)
                {
                    Room.Instance().IsStepDec = false;
                    GameDate.Instance().InitGameObjWithZ("FX_FengMenMoYanDropNumber+", GameDate.ResType.特效, mSponsor.transform.FindChild("Fx_Anchor"));
                        
                }
            }
        }
    }

    /// <summary>
    /// Detaches itself first so it runs once per trigger, then sets the next point conditionValue
    /// steps ahead and refreshes the label through CheckStepEvent.
    /// </summary>
    private void ResetStepPoint()
    {
        CastFinishNull -= ResetStepPoint;
        StepEventPoint = Room.Instance().Step + mSkill.conditionValue;
        CheckStepEvent();
    }

    /// <summary>
    /// Records the current room turn, which both the auto-mode once-per-turn guard in Casting and
    /// the LASTING branch compare against.
    /// </summary>
    private void UpdateTurnWatch()
    {
        if (Room.Instance().Turn != mTurnWatch)
        {
            mTurnWatch = Room.Instance().Turn;
        }
    }


}
