/*
 * Runs one combatant on the battle grid: it holds the unit's current stats, plays its attack,
 * hurt, skill and death animations, and applies damage, healing and timed skill effects. Start
 * copies maximum stats from the attached attribute data, hooks turn-driven attackers and the
 * escape AI into Room.TurnEvent, and locates the Animation. Update then advances an ACTION_STATE
 * machine each frame: ATTACK picks targets and spawns attack fx, deals damage through Hurt once
 * those fx objects are gone, and DEAD runs the removal after death. Skills call CastSkill to queue
 * DelayEffect entries, Update hands each due entry to CaculateEffect, and CastFinish later undoes
 * the same effect. Attribute buffs are kept per sponsor name in Hashtables so AttributeChange and
 * AttributeRecover add and remove the same amount, while the many delegate fields let skills react
 * to hits, heals, criticals, kills and attack ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GuarderLogic : MonoBehaviour
{
    /// <summary>
    /// Character data this unit is built from. Start stops early while it or its inner attribute is
    /// null, GetMaxValue on it supplies every maximum stat, and its index field is the grid cell
    /// used for targeting, wall locking, formation groups and Room lookups.
    /// </summary>
    public AssignLiving attribute;

    /// <summary>
    /// Current HP. Everywhere in this class it is measured against GetMaxValue(生命) + ADDTIONHP.
    /// InitAttribute fills it and the stats below with their maximums, Hurt lowers it and Recover
    /// raises it up to that cap.
    /// </summary>
    public ushort HP;
    /// <summary>
    /// ATK to MAGC hold live values. Buff effects rewrite them through AttributeChange as the base
    /// maximum plus the sum of all sponsors' entries in the matching Addtion table, and CastFinish
    /// subtracts one sponsor's entry again.
    /// </summary>
    public ushort ATK;
    public ushort DEF;
    public ushort CON;
    public ushort HIT;
    public ushort DODGE;
    public ushort CRI;
    public ushort SPD;
    public ushort MAGP;
    public ushort MAGC;

    //show state UI
    public GameObject AnimSlot;
    /// <summary>
    /// These UI references are optional. Every use below checks for null first, so a unit without a
    /// given label or slider just skips that display.
    /// </summary>
    public UILabel Attack_LB;
    public UISprite Attack_IC;
    public UILabel HP_LB;
    public UISprite HP_IC;
    public UILabel Speed_LB;
    public UILabel Name_LB;
    public UILabel Lv_LB;
    public UISlider HP_SLD;
    public UISlider EXP_SLD;
    public UISlider ENERGY_SLD;
    public UILabel StepRecoder;

    // battle states
    public GameObject ObjBattleStateCritical;
    public GameObject ObjBattleStateBlock;
    public UILabel BS_Rare;

    public GameObject FxPerfbCritical;
    public GameObject FxPerfbBlock;

    /// <summary>
    /// SetFormGroupSymble indexes entries 0 to 4, so this list needs at least five sprites whenever
    /// a symbol is shown outside auto mode.
    /// </summary>
    public List<UISprite> FormGroupSymbel;

    public List<GameObject> LastSkillTarget;

    /// <summary>
    /// The 阵营 effect flips it between 0 and 1, and CastFinish flips it back. Friend-or-foe tests in
    /// CastSkill, CastedSkill, the ATTACK state and GetAvaliableTarget all compare Group values.
    /// </summary>
    public ushort Group = 1; //默认是主角敌人组，英雄是0
    /// <summary>
    /// 31 is the value this class treats as not belonging to a formation group. Start then
    /// registers the unit through Room.ActiveFormGroup, death leaves a tomb only for other values,
    /// CheckFormGroupBroken takes its simpler wall branch, and the 位置 effect resets the id to 31.
    /// </summary>
    public int FormGroupId = 31;
    /// <summary>
    /// Cleared by the 虚无化 and 束缚 hurt effects and set again by CastFinish. While it is false,
    /// Attack refuses to start and AttackAction3turn skips its strike.
    /// </summary>
    public bool IsCanAttack = true;
    /// <summary>
    /// Skill charge. GrowEnergy adds to it and clamps it at skill[0]'s Cooldown, AutoCastSkill
    /// spends a full Cooldown, and ENERGY_SLD shows Energy divided by Cooldown.
    /// </summary>
    public int Energy;
    /// <summary>
    /// Last non-empty cast fx name passed to Hurt. It is cleared when a living unit with no clip
    /// playing returns to idle from NONE.
    /// </summary>
    private string mLastAtkCastFx;
    /// <summary>
    /// Only escape changes behaviour. Start picks it for the 逃跑 role type and subscribes
    /// RandomMoveNotBreakwall to TurnEvent, and OnDestroy removes that subscription.
    /// </summary>
    private enum AI
    {
        None,
        escape,
    };
    #region attribute
    private int m_turn;
    /// <summary>
    /// Main model. The 变换形态 effect hides it and puts a spawned form in TempAvator. While it is
    /// inactive and TempAvator exists, Update, PlayAttackAnim and PlaySkillAnim read animations
    /// from TempAvator instead of GDAnimation.
    /// </summary>
    public GameObject Avator;
    private GameObject TempAvator;
    /// <summary>
    /// Cast fx that CastedSkill accepted for display on this unit. IsAllSkillOver also walks this
    /// list.
    /// </summary>
    private List<Skill.FX_CASTED> CastedFxes;

    private GameObject HurtChangeTarget;
    /// <summary>
    /// Skill recorded by SetPoisoned. A 中毒 effect with a non-negative value calls Finish on it, and
    /// IsPoisoned reports whether one is set.
    /// </summary>
    private Skill m_BePoisoned;
    /// <summary>
    /// Set to true in Update once Room is initialised, which also fires BronEvent once. For a hero
    /// in manual mode this waits until its HeroLogic finishes init. Death cleanup in the DEAD state
    /// requires it and clears it after Room.RemoveGuarder succeeds.
    /// </summary>
    private bool m_IsBorn;

    // attribute attachment
    public ushort CriticalReduce;//减免暴击
    public ushort AddtionSkillHurt;//技能伤害力加成
    public ushort AddtionNormalHurt;//减免普通伤害值
    /// <summary>
    /// Added to incoming normal-attack damage for one hit only. Hurt zeroes it right after adding
    /// it.
    /// </summary>
    public ushort TempAddtionNormalHurt;//减免普通攻击伤害
    /// <summary>
    /// Read from the sponsor, not the target, when a 血量 effect deals damage. It is added on top of
    /// the effect's flat or percent amount.
    /// </summary>
    public ushort AddtionSkillDamage;//增加的某回合技能伤害
    public ushort AddtionNormalDamage;//普通攻击伤害加成
    /// <summary>
    /// Added to every target's damage for the current swing in the ATTACK state. It is reset to 0
    /// when the attack animations finish in ATTACKOVER, and the 下次普攻伤害 effect raises it.
    /// </summary>
    public ushort TempAddtionNormalDamage;//增加的某回合普通攻击伤害
    /// <summary>
    /// Bonus added to base max HP. The 原血量 effect writes base max plus the summed AddtionHP entries
    /// into this field and then subtracts base max, so the field ends up holding only the bonus.
    /// For example, base 1000 with entries totalling 200 is written as 1200 and then reduced to
    /// 200.
    /// </summary>
    public ushort ADDTIONHP;//最大血量的加成

    /// <summary>
    /// Used when it is set and an incoming 普通攻击 comes from an attacker whose AttackType shares a
    /// bit with atkType. Hurt then passes the raw hit to the bearer's Hurt and this unit takes
    /// nothing. It is cleared when the 承担远程伤害 effect finishes.
    /// </summary>
    private HurtBears BearPeople;//承担队友受到的器械伤害
    /// <summary>
    /// Absorbs damage before HP in Hurt. A hit smaller than the remaining shield only lowers the
    /// shield and deals nothing. A larger hit empties the shield and the rest goes through. The
    /// 减免伤害 effect sets it outright rather than adding to it.
    /// </summary>
    private ushort ShieldValue;//减免伤害值
    /// <summary>
    /// OR of the results of every Hurt call in the current attack. Hurt returns 1 only when the
    /// target survived with its HP lowered, so the attacker gains 1 energy at the end of the swing
    /// only if at least one target took damage and lived. Misses, absorbed hits and kills add
    /// nothing.
    /// </summary>
    private int AttackRes;
    /// <summary>
    /// Set on summoned units. When such a unit without a formation group leaves its cell,
    /// CheckFormGroupBroken calls SetEnableNeighborWall instead of SetLockNeighborWall.
    /// </summary>
    public bool DirectAppear;//直接显示
    #endregion
    /// <summary>
    /// Target given to Attack. The player-side branch of the ATTACK state builds every target
    /// around it and dereferences it, so that branch needs it to be non-null. GetAvaliableTarget
    /// sets it in auto mode.
    /// </summary>
    private GameObject AttackClickTarget;
    /// <summary>
    /// Effects waiting to apply. CastSkill appends entries, Update applies each one once its
    /// DelayTime has passed, and applied entries are then removed.
    /// </summary>
    public List<DelayEffect> DelayEffects;
    /// <summary>
    /// Update chooses its per-frame behaviour by this value, and the State setter restricts which
    /// transitions are allowed.
    /// </summary>
    public enum ACTION_STATE
    {
        NONE,
        IDEL,
        PASSIVESKILL,
        HURT,
        DEAD,
        ATTACK,
        ATTACKOVER,
        RELIVE,
    };
    /// <summary>
    /// Start and PlaySkillAnim write this field directly, which bypasses the State setter's guards.
    /// </summary>
    private ACTION_STATE m_state=ACTION_STATE.NONE;
    /// <summary>
    /// Swings still owed by the current attack. Each ATTACK pass that finds swings left takes one
    /// from ATKTimes first and only then from AddtionAtkTs. AddtionAtkTs is filled by the 攻击次数
    /// effect and zeroed when that effect ends.
    /// </summary>
    public byte ATKTimes;//用于范围攻击
    public byte AddtionAtkTs;//状态增加的伤害次数，可以清零
    /// <summary>
    /// Most recent floating damage number created by Hurt.
    /// </summary>
    private GameObject fx_number;
    /// <summary>
    /// Start resets it to 无 with a rate of 0.
    /// </summary>
    public BATTLESTATE BattleState = new BATTLESTATE();
    /// <summary>
    /// Set by the 姿态增长 and 姿态消耗 effects and zeroed again by CastFinish.
    /// </summary>
    private float BattleStateAddtionGrow = 0;
    private float BattleStateSave = 0;

    /// <summary>
    /// Reads GDAnimation only, even while a TempAvator form is active.
    /// </summary>
    public bool AnimationisPlaying
    {
        get
        {
            return GDAnimation.isPlaying;
        }
    }
    public List<GameObject> AvaibleTarget { get; set; }
    /// <summary>
    /// Found under AnimSlot in Start or, if still missing, in Update. Update returns at its first
    /// check every frame until it is found.
    /// </summary>
    public Animation GDAnimation { get; set; }
    /// <summary>
    /// AttackAction sets it to the first available hero. It is the target when the 强制行动 effect
    /// forces an attack.
    /// </summary>
    public GameObject DefaultTarget { get; set; }
    /// <summary>
    /// Override target. While it is set, SetCurrentTargetConfirm ignores the object it is given and
    /// uses this one instead. The 目标 effect sets it and CastFinish clears it.
    /// </summary>
    public GameObject TargetChange { get; set; }

    public bool IsBorn 
    {
        get
        {
            return m_IsBorn;
        }
        set
        {
            m_IsBorn = value;
        }
    }
    /// <summary>
    /// Type of the last hit that got past HurtProtectEventPre. Start initialises it to 普通攻击.
    /// </summary>
    public BaseEquip.TYPE LastHurtType { get; set; }
    /// <summary>
    /// Hurt effect of the last applied skill effect, recorded only when a BodyControl exists.
    /// CastFinish resets it to 无, and Hurt passes it to HasDebuffEvent after each hit that reaches
    /// the end of Hurt.
    /// </summary>
    public BaseEquip.Effect.HURTEFFECT HurtEffect { get; set; }//受伤方带来的DEBUFF效果
    public ushort AddtionHpGain { get; set; }//%
    private bool m_isLive = true;
    /// <summary>
    /// Becomes false at the lethal blow in Hurt and true again only through the 重生 effect. Update
    /// switches the unit to DEAD when it turns false.
    /// </summary>
    public bool isLive 
    {
        get
        {
            return m_isLive;
        }
        set
        {
            m_isLive = value;
        }
    }
    /// <summary>
    /// Transitions are filtered. Once the state is DEAD only RELIVE is accepted, and while it is
    /// ATTACK only ATTACKOVER is accepted. Any other assignment is silently ignored: a hit taken
    /// during an attack assigns HURT, but the unit stays in ATTACK.
    /// </summary>
    public ACTION_STATE State
    {
        get
        {
            return m_state;
        }
        set
        {
            if (m_state == ACTION_STATE.DEAD && value != ACTION_STATE.RELIVE)
                return;
            if (m_state == ACTION_STATE.ATTACK && value != ACTION_STATE.ATTACKOVER)
                return;
            m_state = value;
        }
    }
    /// <summary>
    /// Floating numbers created hidden by Hurt and Recover. Update reveals one hidden entry at a
    /// time, and Hurt and Recover drop entries that have since been destroyed.
    /// </summary>
    private List<GameObject> m_list_dropNumber = new List<GameObject>();
    public string DropItem { get; set; }
    /// <summary>
    /// Despite its name, this holds the Time.time of the last reveal. Update shows the next hidden
    /// number only when more than 0.4 s have passed since then, so numbers queued in one frame
    /// appear in sequence. For example, after a reveal at 10.0 s the next waits until after 10.4 s.
    /// </summary>
    private float dropNumberDelay = 0.8f;  
    /// <summary>
    /// The getter hides dead or missing targets by returning null. The setter raises
    /// CurrentTargetChange on every assignment, even when the same object is assigned again.
    /// </summary>
    public GameObject CurrentTarget
    {
        get
        {
            if (m_current != null && m_current.GetComponent<GuarderLogic> ().isLive)
                return m_current;
            else
                return null;
        }
        set
        {
            m_current = value;
            if (CurrentTargetChange != null)
                CurrentTargetChange();
        }
    }

    #region Skill delagate
    // 我方
    public SkillListener_3 HurtEventPre;
    /// <summary>
    /// HurtEventPre receives current HP, full max HP including ADDTIONHP, and the damage as a
    /// negative number. RecoverEventPre receives current HP, base max HP without the bonus, and the
    /// heal amount.
    /// </summary>
    public SkillListener_3 RecoverEventPre;
    public SkillListener HurtLaterEvent;
    /// <summary>
    /// CheckHpPercent gets HP divided by full max HP after each surviving hit or heal.
    /// CheckHpPercent_turn gets the same ratio every frame while the unit is alive.
    /// </summary>
    public SkillListener_2 CheckHpPercent;
    public SkillListener_2 CheckHpPercent_turn;

    public SkillListener_UInt16 CheckHp;
    public Skill_void AttackChange;
    public SkillListener MagicSkillEvent;// 使用技能时
    public SkillListener PhysicsSkillEvent;// 使用技能时
    public SkillListener AttackSameTimeEvent;// 使用攻击时
    public SkillListener AttackEvent;// 使用攻击时
    public ToOppEvent AttackOverEvent;//攻击结束事件

    /// <summary>
    /// Returning true cancels the hit, and Hurt returns 0. HurtProtectEventPre runs first for every
    /// damage type. NormalHurtProtectEventPre runs only for 普通攻击, after the hit and critical rolls.
    /// </summary>
    public HurtEvent NormalHurtProtectEventPre;
    public HurtEvent HurtProtectEventPre;//受击时
    public SkillListener SkillRisistent;//技效免疫是


    // 敌人
    public SkillListener BeCriticalEvent;// 被暴击时
    /// <summary>
    /// Fired on the attacker when Hurt rolls a critical. BeCriticalEvent fires on the unit being
    /// hit.
    /// </summary>
    public SkillListener CriticalEvent;// 暴击时
    /// <summary>
    /// Update invokes it once when the unit is first marked born, with SkillTarget_Select pointing
    /// at this unit, and then sets it to null.
    /// </summary>
    public SkillListener BronEvent;// 出生时

    public Skill_void BlockEvent;// 闪避时
    /// <summary>
    /// Invoked on the killer, not the victim, when the victim's Update first handles its death.
    /// </summary>
    public Skill_void BeMuder;// 杀敌时

    /// <summary>
    /// IsHurt fires when a hit lowers HP without killing. IsDead fires during death cleanup in the
    /// DEAD state. DeadEvent fires inside Hurt at the lethal blow, and a non-null DeadEvent also
    /// lets CastSkill accept an effect from a dead sponsor that shares this unit's attribute data.
    /// </summary>
    public StateListener IsHurt;//受击时
    public StateListener IsDead;//死亡时
    public StateListener DeadEvent;//死亡前
    public StateListener GetHp;//恢复时
    /// <summary>
    /// Invoked on the attacker when this unit dodges a normal attack.
    /// </summary>
    public StateListener DodgeEvent;// 技能闪避时
    public Skill_void CastSkillEvent;
    /// <summary>
    /// Raised by the CurrentTarget setter.
    /// </summary>
    public Skill_void CurrentTargetChange; // 当你攻击的对象发生变化后
    /// <summary>
    /// Called at the end of Hurt with the current HurtEffect.
    /// </summary>
    public EffectAbout HasDebuffEvent;
    public SkillListener AnyHurtEvent;
    #endregion

    /// <summary>
    /// The lists are created here rather than in Start because Awake runs first. Buff icons,
    /// delayed effects and drop numbers therefore have storage as soon as the component exists.
    /// </summary>
    private void Awake()
    {
        sd = GetComponent<SkillDialogConfirm>();
        m_list_dropNumber = new List<GameObject>();
        CastedFxes = new List<Skill.FX_CASTED>();
        DelayEffects = new List<DelayEffect>();
        BuffList = new List<Buff>();
    }
    
    /// <summary>
    /// True only for an idle, living unit that is not casting a skill.
    /// </summary>
    public bool IsAvailble
    {
        get
        {
            return State == ACTION_STATE.IDEL && !IsCastSkill && isLive;
        }
    }

    private void Start()
    {
        checkAttTime = Time.time;
        SkillDialogConfirm skfm = new SkillDialogConfirm();
        moveCount = 0;
        AddtionHpGain = 0;

        BattleState.state = BATTLE_STATE.无;
        BattleState.rate = 0f;

        LastHurtType = BaseEquip.TYPE.普通攻击;

        // Without attribute data, Start stops here, before any TurnEvent subscription or stat
        // setup.
        if (attribute == null || attribute.attribute == null)
            return;
        AttackType = attribute.attribute.bsc.atkType;
        // Units with the automatic attack types strike on Room's turn events rather than by
        // command. The DEAD cleanup removes these subscriptions.
        if (AttackType == BaseCharacter.ATK_TYPE.每回合自动)
            Room.Instance().TurnEvent += AttackAction;
        if (AttackType == BaseCharacter.ATK_TYPE.三回合自动)
            Room.Instance().TurnEvent += AttackAction3turn;
        InitAttribute();
        // If no Animation is found, Start ends here. UpdateInfo, skill preparation, the AI hook
        // and formation setup below then do not run for this unit.
        if (AnimSlot != null && GDAnimation == null)
        {
            GDAnimation = AnimSlot.GetComponentInChildren<Animation>();
            if (GDAnimation != null)
            {
                m_state = ACTION_STATE.IDEL;
                GDAnimation.PlayQueued("idel", QueueMode.CompleteOthers);
            }
            else
            {
                Debug.Log("animation Load fail");
                return;
            }
        }
        UpdateInfo();
        
        // skill must be assigned before Start. Every non-null skill is prepared once here.
        foreach (Skill skl in skill)
        {
            if(skl!=null)
                skl.Prepare(false);
        }
        Room.Instance().SkillTarget_Select = gameObject;
        // NPCs whose names are in the stage's first-face list get an info card under
        // Room.FirstFaceCharacter the first time they appear. Removing the name from the list
        // keeps the card from being created again.
        if (Assign.Instance().CurStagte != null && Assign.Instance().CurStagte.stage != null && Assign.Instance().CurStagte.stage.FirstFaceNpces.Contains(attribute.attribute.bsc.name))
        {
            GameObject go = GameDate.Instance().InitGameObjWithZ("NPC-info", GameDate.ResType.UI, Room.Instance().FirstFaceCharacter.transform);
            Room.Instance().OldFace.Add(attribute.attribute.bsc.name);
            go.GetComponent<UICharacter>().InstChar = attribute.attribute;
            go.transform.FindChild("Item-icon").gameObject.SetActive(false);
            go.GetComponent<UIItem>().enabled = false;
            Assign.Instance().CurStagte.stage.FirstFaceNpces.Remove(attribute.attribute.bsc.name);
        }

        if (attribute.attribute.bsc.roleType == BaseCharacter.ROLE_TYPE.逃跑)
            ai = AI.escape;

        switch (ai)
        {
            case AI.escape:
                Room.Instance().TurnEvent += RandomMoveNotBreakwall;
                break;
            default:
                break;
        }


        // Units without a formation group (31) are registered through Room.ActiveFormGroup and
        // show the default symbol.
        if (FormGroupId == 31)
        {
            Room.Instance().ActiveFormGroup(attribute.index, this);
            SetFormGroupSymble(FormGroupId);
        }
    }
    /// <summary>
    /// Shows exactly one of the five symbols. Ids 0 to 3 light entries 1 to 4, and any other id,
    /// including 31, lights entry 0; for example, id 2 shows FormGroupSymbel[3]. Nothing changes in
    /// auto mode.
    /// </summary>
    private void SetFormGroupSymble(int id)
    {
        if (Room.Instance().IsAutoMode == true)
            return;
        switch (id)
        {
            case 0:
                FormGroupSymbel[1].gameObject.SetActive(true);
                FormGroupSymbel[2].gameObject.SetActive(false);
                FormGroupSymbel[3].gameObject.SetActive(false);
                FormGroupSymbel[4].gameObject.SetActive(false);
                FormGroupSymbel[0].gameObject.SetActive(false);
                break;
            case 1:
                FormGroupSymbel[2].gameObject.SetActive(true);
                FormGroupSymbel[3].gameObject.SetActive(false);
                FormGroupSymbel[4].gameObject.SetActive(false);
                FormGroupSymbel[1].gameObject.SetActive(false);
                FormGroupSymbel[0].gameObject.SetActive(false);
                break;
            case 2:
                FormGroupSymbel[3].gameObject.SetActive(true);
                FormGroupSymbel[4].gameObject.SetActive(false);
                FormGroupSymbel[2].gameObject.SetActive(false);
                FormGroupSymbel[1].gameObject.SetActive(false);
                FormGroupSymbel[0].gameObject.SetActive(false);
                break;
            case 3:
                FormGroupSymbel[4].gameObject.SetActive(true);
                FormGroupSymbel[3].gameObject.SetActive(false);
                FormGroupSymbel[2].gameObject.SetActive(false);
                FormGroupSymbel[1].gameObject.SetActive(false);
                FormGroupSymbel[0].gameObject.SetActive(false);
                break;
            default:
                FormGroupSymbel[0].gameObject.SetActive(true);
                FormGroupSymbel[4].gameObject.SetActive(false);
                FormGroupSymbel[3].gameObject.SetActive(false);
                FormGroupSymbel[2].gameObject.SetActive(false);
                FormGroupSymbel[1].gameObject.SetActive(false);
                break;
        }
    }
    /// <summary>
    /// Only the escape hook is removed here. The turn-attack subscriptions are removed in the DEAD
    /// cleanup.
    /// </summary>
    private void OnDestroy()
    {
        switch (ai)
        {
            case AI.escape:
                Room.Instance().TurnEvent -= RandomMoveNotBreakwall;
                break;
            default:
                break;
        }
    }

    #region 角色基本属性
    /// <summary>
    /// Resets every stat to its maximum from the attribute data. The int results are cast to
    /// ushort, which keeps only the low 16 bits of values outside 0 to 65535.
    /// </summary>
    public void InitAttribute()
    {
        HP = (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命);
        ATK = (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击);
        DEF = (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理防御);
        CON = (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理韧性);
        HIT = (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理命中);
        DODGE = (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理闪避);
        CRI = (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理暴击);
        SPD = (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.出手速度);
        MAGP = (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.法术强度);
        MAGC = (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.法术抗性);
    }
    /// <summary>
    /// Refreshes labels, icons and sliders from current values. Update calls it every frame unless
    /// per-unit auto mode is on.
    /// </summary>
    public void UpdateInfo()
    {
        if (Name_LB != null)
        {
            Name_LB.text = attribute.attribute.bsc.name;
            // Non-BOSS names are coloured by QualityColor[qualityGrade - 1], so qualityGrade is
            // expected to start at 1.
            if (attribute.attribute.bsc.roleType != BaseCharacter.ROLE_TYPE.BOSS)
                Name_LB.color = UIPrepareGame.Instance.QualityColor[attribute.attribute.qualityGrade - 1];
        }
        if (Attack_LB != null)
        {
            Attack_LB.text = ATK.ToString();
        }
        if (Attack_IC != null)
        {
            // The four basic attack types use their own name as the sprite. 每回合自动 borrows the 远程
            // icon, and 三回合自动 borrows the 群攻 icon.
            switch (AttackType)
            {
                case BaseCharacter.ATK_TYPE.近战:
                case BaseCharacter.ATK_TYPE.远程:
                case BaseCharacter.ATK_TYPE.中程:
                case BaseCharacter.ATK_TYPE.群攻:
                    Attack_IC.spriteName = AttackType.ToString();
                    break;
                case BaseCharacter.ATK_TYPE.每回合自动:
                    Attack_IC.spriteName = BaseCharacter.ATK_TYPE.远程.ToString();
                    break;
                case BaseCharacter.ATK_TYPE.三回合自动:
                    Attack_IC.spriteName = BaseCharacter.ATK_TYPE.群攻.ToString();
                    break;
            }
        }
        if (HP_IC != null)
        {
            switch (AttackType)
            {
                case BaseCharacter.ATK_TYPE.每回合自动:
                case BaseCharacter.ATK_TYPE.三回合自动:
                    HP_IC.spriteName = "设施血标志";
                    break;
            }
        }
        if (HP_LB != null)
        {
            HP_LB.text = HP.ToString()+ADDTIONHP;
        }
        if (Lv_LB != null)
        {
            Lv_LB.text = attribute.attribute.Lv.ToString();
        }
        if (Speed_LB != null)
        {
            Speed_LB.text = SPD.ToString();
        }
        if (EXP_SLD != null)
        {
            EXP_SLD.sliderValue = (float)(attribute.attribute.Exp) / (float)(attribute.attribute.ExpMax);
        }
        // The energy bar appears only when the first skill has a useCount of 1. Because UpdateInfo
        // runs every frame, the AutoCastSkill call here casts that skill as soon as Energy reaches
        // its Cooldown.
        if (ENERGY_SLD != null && skill.Count > 0)
        {
            if(skill[0].mSkill!=null && skill[0].mSkill.useCount==1)
            {
                ENERGY_SLD.gameObject.SetActive(true);
                ENERGY_SLD.sliderValue = (float)Energy / (float)skill[0].mSkill.Cooldown;
                AutoCastSkill();
                sd.checkSlashFx();
            }
            else
            {
                ENERGY_SLD.gameObject.SetActive(false);
            }
        }
        UICharacter _UIChar = GetComponent<UICharacter>();
        if (_UIChar != null)
            _UIChar.InstChar = attribute.attribute;
        CheckHPState();
    }

    /// <summary>
    /// TurnEvent handler for 每回合自动 units. Each turn it aims at the first hero Room.GetAvalibleHero
    /// returns and attacks once. The null target works for enemy units, whose ATTACK branch chooses
    /// victims itself. Stunned or busy units, and an empty hero list, skip the turn.
    /// </summary>
    public void AttackAction()
    {
        if (isStun || isBusy)
            return;
        List<GuarderLogic> targetL = Room.Instance().GetAvalibleHero(1,true,false,true);
        if (targetL.Count == 0)
            return;
        DefaultTarget = targetL[0].gameObject;
        Attack(null, 1);
    }
    /// <summary>
    /// TurnEvent handler for 三回合自动 units. Every turn it pulses the StunCount counter, and it
    /// attacks on turns divisible by 3 when not stunned and allowed to attack. The counter shows
    /// turns left: on turn 7 it reads 3 - 1 = 2, and on turn 9 the unit attacks and the label reads
    /// 0.
    /// </summary>
    public void AttackAction3turn()
    {
        GameObject go = null;
        Transform anchor = transform.FindChild("Fx_Anchor");
        if (anchor != null)
        {
            Transform fx = anchor.FindChild("StunCount");
            if (fx != null)
            {
                go = fx.gameObject;
                go.SetActive(true);
                go.GetComponent<TweenScale>().Reset();
                go.GetComponent<TweenScale>().enabled = true;
            }
        }
        if (isStun == false && IsCanAttack == true && Room.Instance().Turn % 3 == 0)
        {
            Attack(null, 1);
            go.GetComponentInChildren<UILabel>().text = (Room.Instance().Turn % 3).ToString();
        }
        else
        {
            go.GetComponentInChildren<UILabel>().text = (3 - Room.Instance().Turn % 3).ToString();
        }
    }
    #endregion

    /// <summary>
    /// Set by the 眩晕 hurt effect. Until CastFinish clears it, it blocks Attack, PlayAttackAnim,
    /// AttackAction and the strike in AttackAction3turn.
    /// </summary>
    public bool isStun = false;
    /// <summary>
    /// When true, Hurt returns 0 for every 普通攻击 before any roll. It is set and cleared by 虚无化.
    /// </summary>
    public bool isNromalAttackResistance = false;

    /// <summary>
    /// The resistance flags block hostile effects in CastSkill and CastedSkill. Each Fx string
    /// names the prefab shown when a blocked effect arrives. An effect whose attribute is the
    /// immunity itself still passes.
    /// </summary>
    private bool IsMagicResistance = false;// 魔法免疫
    private string FxMR;
    private bool IsPhysicResistance = false;// 物理免疫
    private string FxPR;
    private bool IsSkillResistance = false;// 技能免疫
    private bool IsPositonChangeResisitance = false;// 位置变换免疫
    private string FxSR;
    /// <summary>
    /// Checked by AttackAction. The IDEL state clears it every frame.
    /// </summary>
    public bool isBusy = false;
    /// <summary>
    /// While true, IsAvailble reports the unit as unavailable.
    /// </summary>
    public bool IsCastSkill = false;
    /// <summary>
    /// Set by the 雷 hurt effect on a living unit and cleared by CastFinish.
    /// </summary>
    public bool IsSilence = false;
    private UILabel StunTurn;
    private GuarderLogic Murder;
    /// <summary>
    /// Per-unit auto mode, separate from Room.IsAutoMode. It stops Update's per-frame UpdateInfo
    /// call, makes Attack try AutoCastSkill first, and sends the ATTACK state to the branch that
    /// builds targets around AttackClickTarget.
    /// </summary>
    public bool IsAutoMode = false;
    /// <summary>
    /// When Room.AddtionHurtPercent is non-zero, Hurt reduces damage by that percentage of the raw
    /// hit.
    /// </summary>
    public bool IsMasterSkilleffect = false;
    /// <summary>
    /// Set by 虚无化. 法术 damage is then doubled and shown as a critical.
    /// </summary>
    public bool IsMagicHurtDouble = false;
    /// <summary>
    /// Runs the unit each frame. It refreshes UI, reveals queued numbers, advances the action
    /// state, detects death, handles the born flag, applies due delayed effects and staggers buff
    /// text. Some branches return or break early, so the later steps do not all run in every frame.
    /// </summary>
    private void Update()
    {
        // Until attribute and GDAnimation both exist, each frame only retries finding the
        // Animation.
        if (attribute == null || GDAnimation == null)
        {
            if (AnimSlot != null)
                GDAnimation = AnimSlot.GetComponentInChildren<Animation>();
            return;
        }
        if (IsAutoMode == false)
        {
            if (attribute != null)
                UpdateInfo();
        }
        // Animations are read from the temporary form while 变换形态 hides the main avatar.
        Animation tempGD;
        if (Avator != null && Avator.activeInHierarchy == false && TempAvator != null)
        {
            tempGD = TempAvator.GetComponentInChildren<Animation>();
        }
        else
        {
            tempGD = GDAnimation;
        }

        // Only one hidden number is revealed per 0.4 s gap, because each reveal stores the current
        // time in dropNumberDelay.
        foreach (GameObject go in m_list_dropNumber)
        {
            if (go != null && (Time.time - dropNumberDelay) > 0.4f && go.activeInHierarchy == false)
            {
                go.SetActive(true);
                dropNumberDelay = Time.time;
            }
        }

        switch (State)
        {
            case ACTION_STATE.ATTACK:
                List<GameObject> tempTargets = new List<GameObject>();
                // A swing is still owed, so one is consumed, the target list is cleared and
                // rebuilt, and fresh attack fx are spawned. Damage is not dealt here. It waits for
                // the block below, which runs once the spawned fx objects have destroyed
                // themselves.
                if (ATKTimes + AddtionAtkTs != 0)
                {
                    Targets.Clear();
                    caulHurt = false;
                    if (ATKTimes != 0)
                        ATKTimes -= 1;
                    else if (AddtionAtkTs != 0)
                        AddtionAtkTs -= 1;
                    // The raw damage is the current ATK. Hurt applies defence and modifiers per
                    // target.
                    damage = ATK;
                    string fxShow = attribute.attribute.bsc.atkFxShow;

                    // Enemy units outside per-unit auto mode choose their own victims by attack
                    // type, passing different GetAvalibleHero arguments for each type. The flying
                    // fx starts at the first victim's position at z -200.
                    if (Group != 0 && IsAutoMode == false) // 英雄自动按各自的类别
                    {
                        List<GuarderLogic> avaTarget = new List<GuarderLogic>();
                        switch (AttackType)
                        {
                            case BaseCharacter.ATK_TYPE.近战:
                                avaTarget = Room.Instance().GetAvalibleHero(1,true,false,false);
                                break;
                            case BaseCharacter.ATK_TYPE.中程:
                                avaTarget = Room.Instance().GetAvalibleHero(2, true, false, false);
                                break;
                            case BaseCharacter.ATK_TYPE.远程:
                            case BaseCharacter.ATK_TYPE.每回合自动:
                                avaTarget = Room.Instance().GetAvalibleHero(1,false,false,true);
                                break;
                            case BaseCharacter.ATK_TYPE.群攻:
                            case BaseCharacter.ATK_TYPE.三回合自动:
                                avaTarget = Room.Instance().GetAvalibleHero(3,false,true,false);
                                break;
                        }
                        foreach (GuarderLogic gl in avaTarget)
                        {
                            Targets.Add(gl.gameObject);
                            tempTargets.Add(gl.gameObject);
                        }
                        if (Targets.Count > 0)
                        {
                            atkfxFly = GameDate.Instance().InitGameObjWithZ(attribute.attribute.bsc.atkFxShow, GameDate.ResType.特效, Targets[0].transform.parent);
                            if (atkfxFly != null)
                                atkfxFly.transform.localPosition = new Vector3(Targets[0].transform.localPosition.x, Targets[0].transform.localPosition.y, -200);
                        }
                    }
                    else
                    {
                        // Other units, meaning heroes or any unit in per-unit auto mode, strike
                        // around AttackClickTarget. temp is the pool searched for extra victims:
                        // Room.People in auto mode and Room.VisibleEnemy otherwise.
                        List<GameObject> temp = new List<GameObject>();

                        if (Room.Instance().IsAutoMode) // 自动的从敌人队列中选择
                            temp = Room.Instance().People;
                        else
                            temp = Room.Instance().VisibleEnemy;
                        atkfxFly = GameDate.Instance().InitGameObjWithZ(attribute.attribute.bsc.atkFxShow, GameDate.ResType.特效, GameObject.Find("Panel_bg").transform);
                        if (atkfxFly != null)
                        {
                            if (IsAutoMode)
                                atkfxFly.transform.localPosition = AttackClickTarget.transform.parent.localPosition + AttackClickTarget.transform.parent.parent.localPosition;
                            else
                                atkfxFly.transform.localPosition = AttackClickTarget.transform.localPosition;
                        }
                        
                        GuarderLogic gl_target = AttackClickTarget.GetComponent<GuarderLogic>();
                        switch (AttackType)
                        {
                            case BaseCharacter.ATK_TYPE.近战:
                                Targets.Add(AttackClickTarget);
                                tempTargets.Add(AttackClickTarget);// for fx
                                break;
                            // 中程 also hits a live opponent one row away from the clicked target in
                            // y. For a group-0 attacker in manual mode, the extra cell is the
                            // target index minus (0, -1), so target (2, 3) adds (2, 4). Auto mode
                            // adds the offset instead, which gives (2, 2).
                            case BaseCharacter.ATK_TYPE.中程:
                                {

                                    Targets.Add(AttackClickTarget);
                                    tempTargets.Add(AttackClickTarget);// for fx
                                    bool flip = false;
                                    foreach (GameObject go_core in temp)//检测是否有设施的存在
                                    {
                                        if (go_core == null)
                                            continue;
                                        GuarderLogic Glcore = go_core.GetComponent<GuarderLogic>();
                                        if (Glcore.Group != Group && Glcore.isLive)
                                        {
                                            Vector2 offset;
                                            if (Group == 0)
                                            {
                                                offset = new Vector2(0, -1);
                                            }
                                            else
                                            {
                                                offset = new Vector2(0, 1);
                                                flip = true;
                                            }
                                            if (Room.Instance().IsAutoMode)
                                            {
                                                if (Glcore.attribute.index == gl_target.attribute.index + offset)//前排
                                                    Targets.Add(Glcore.gameObject);
                                            }
                                            else
                                            {
                                                if (Glcore.attribute.index == gl_target.attribute.index - offset)    //前排
                                                    Targets.Add(Glcore.gameObject);
                                            }
                                        }
                                    }
                                    // flip is set when this unit is not in group 0 and at least
                                    // one live opponent was scanned. The flying fx is then turned
                                    // 180 degrees about x.
                                    if (flip)
                                        atkfxFly.transform.Rotate(new Vector3(180, 0, 0));
                                    break;
                                }
                            case BaseCharacter.ATK_TYPE.远程:
                                Targets.Add(AttackClickTarget);
                                tempTargets.Add(AttackClickTarget);// for fx
                                break;
                            // 群攻 adds the live opponents directly left and right of the clicked
                            // target, so target (2, 3) also hits (1, 3) and (3, 3). Only the
                            // clicked target gets fx.
                            case BaseCharacter.ATK_TYPE.群攻:
                                {
                                    tempTargets.Add(AttackClickTarget);// for fx
                                    Targets.Add(AttackClickTarget);

                                    foreach (GameObject go_ava in temp) //搜索攻击目标
                                    {
                                        if (go_ava == null)
                                            continue;
                                        GuarderLogic Gl = go_ava.GetComponent<GuarderLogic>();
                                        if (Gl.attribute.index == gl_target.attribute.index - new Vector2(-1, 0) || Gl.attribute.index == gl_target.attribute.index - new Vector2(1, 0))
                                        {
                                            if (Gl.isLive && Gl.Group != Group)
                                                Targets.Add(Gl.gameObject);
                                        }
                                    }
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                    // parse Tween fly
                    string[] flys = fxShow.Split(',');
                    // atkFxShow is a comma-separated tag list. A tag containing _fly tweens the
                    // flying fx from this unit to each fx target, and a tag containing _rot turns
                    // it toward them.
                    for (int i = 0; i < flys.Length; i++)
                    {
                        if (flys[i].Contains("_fly"))
                        {
                            TweenPosition tp = atkfxFly.GetComponent<TweenPosition>();
                            // The first fx target reuses atkfxFly. Every further target gets a
                            // clone placed at that target, with its own TweenPosition.
                            int single = 0;//单体特效
                            foreach (GameObject go in tempTargets)
                            {
                                if (tp != null)
                                {
                                    if (single > 0)
                                    {
                                        GameObject fx_clone = UnityEngine.Object.Instantiate(atkfxFly) as GameObject;
                                        fx_clone.transform.parent = go.transform.parent;
                                        fx_clone.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, -200);
                                        fx_clone.transform.localScale = new Vector3(1, 1, 1);
                                        tp = fx_clone.GetComponent<TweenPosition>();
                                    }
                                    single++;
                                    tp.Reset();
                                    // In auto mode a unit's position is its parent's plus its
                                    // grandparent's local position. Otherwise its own local
                                    // position is used.
                                    if (Room.Instance().IsAutoMode)
                                    {
                                        tp.to = go.transform.parent.localPosition + go.transform.parent.parent.localPosition;
                                        tp.from = transform.parent.localPosition + transform.parent.parent.localPosition;
                                    }
                                    else
                                    {
                                        tp.to = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, -200);
                                        tp.from = this.transform.localPosition;
                                    }
                                    tp.enabled = true;
                                }
                            }
                        }
                        if (flys[i].Contains("_rot"))
                        {
                            foreach (GameObject go in tempTargets)
                            {
                                Vector3 ft = go.transform.FindChild("Fx_Anchor").localPosition;
                                Vector3 fs = transform.FindChild("Fx_Anchor").localPosition;
                                float dx, dy;
                                if (Room.Instance().IsAutoMode)
                                {
                                    dx = go.transform.parent.localPosition.x + go.transform.parent.parent.localPosition.x - transform.parent.localPosition.x - transform.parent.parent.localPosition.x;
                                    dy = go.transform.parent.localPosition.y + go.transform.parent.parent.localPosition.y - transform.parent.localPosition.y - transform.parent.parent.localPosition.y;
                                }
                                else
                                {
                                    dx = go.transform.localPosition.x + ft.x - (transform.localPosition.x + fs.x);
                                    dy = go.transform.localPosition.y + ft.y - (transform.localPosition.y + fs.y);
                                }
                                // The angle is atan(dx / dy) in degrees. When dy is below 0 the fx
                                // turns by the negative angle, otherwise by 180 minus it: dx 100
                                // and dy -100 give -45 and a +45 turn, while dx 100 and dy 100
                                // give 45 and a 135 turn. A dy of 0 with a non-zero dx makes the
                                // division infinite, so the angle is ±90 degrees.
                                if (dy < 0)
                                {
                                    atkfxFly.transform.Rotate(new Vector3(0, 0, -(float)(Math.Atan(dx / dy) * 180.0 / Math.PI)));
                                }
                                else
                                {
                                    float tempangle = (float)(Math.Atan(dx / dy) * 180.0 / Math.PI);
                                    if (tempangle != 180)
                                        atkfxFly.transform.Rotate(new Vector3(0, 0, -tempangle + 180));
                                }

                            }
                        }
                    }
                    // Cast fx at the attacker's own Fx_Anchor, mirrored on x for group 0.
                    atkfx = GameDate.Instance().InitGameObjWithZ(attribute.attribute.bsc.atkFx, GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                    if (Group == 0 && atkfx != null)
                        atkfx.transform.localScale = new Vector3(-1, 1, 1);
                    // The first victim becomes the current target unless a 目标 override is active.
                    if (Targets.Count > 0)
                        SetCurrentTargetConfirm(Targets[0]);
                    if (AttackSameTimeEvent != null)
                        AttackSameTimeEvent();

                }
                else if (caulHurt == true)
                {
                    // This swing has dealt its damage and no swings remain. The unit moves to
                    // ATTACKOVER and gains 1 energy when AttackRes shows a surviving hit. Heroes
                    // in manual mode show the number at Energy_Anchor; all others use Fx_Anchor.
                    State = ACTION_STATE.ATTACKOVER;
                    if (AttackRes != 0)
                    {
                        if (Room.Instance().IsAutoMode)
                            GrowEnergy(1, transform.FindChild("Fx_Anchor"));
                        else if (Group == 0)
                            GrowEnergy(1, transform.FindChild("Energy_Anchor"));
                        else
                            GrowEnergy(1, transform.FindChild("Fx_Anchor"));
                    }
                }
                // Damage is dealt once, after both attack fx objects are gone; a destroyed Unity
                // object compares equal to null. If the fx names produce no object at all, damage
                // follows in the same frame.
                if (atkfx == null && atkfxFly == null && caulHurt == false)
                {
                    //计算伤害
                    caulHurt = true;
                    int cnt = 0;
                    // Every live target gets its own Hurt call with ATK plus the one-swing bonus,
                    // cast to ushort. The returned 0 or 1 values are OR-ed into AttackRes.
                    foreach (GameObject go in Targets)//这是为了攻击多个目标不会连续受击 
                    {
                        if (go != null && go.GetComponent<GuarderLogic>().isLive)
                        {
                            // For 中程, every target after the first has its reduce divisor doubled,
                            // so Hurt halves its mitigated damage: 80 becomes 40.
                            if (cnt != 0 && AttackType == BaseCharacter.ATK_TYPE.中程)
                            {
                                go.GetComponent<GuarderLogic>().PhysicReduceRateTemp *= 2;
                            }
                            AttackRes |= go.GetComponent<GuarderLogic>().Hurt((ushort)(damage + TempAddtionNormalDamage), BaseEquip.TYPE.普通攻击, attribute.attribute.bsc.atkFxCasted, false, this);
                        }
                        cnt++;
                    }
                    if (CurrentTarget == null)
                    {
                        State = ACTION_STATE.IDEL;
                        break;
                    }
                    GuarderLogic gl = CurrentTarget.GetComponent<GuarderLogic>();
                    if (!gl.isLive)
                    {
                        tempGD.Stop("attack");
                        State = ACTION_STATE.NONE;
                        break;
                    }
                }
                break;
            // Waits until both attack clips stop. If swings are still owed and the current target
            // is alive, another attack starts at it with a count of 0; without a target, the owed
            // swings are dropped. With none owed, the turn ends: AttackEvent fires and Room
            // removes this unit's turn entry, keyed by Group followed by the character name.
            case ACTION_STATE.ATTACKOVER:
                if (!tempGD.IsPlaying("attack") && !tempGD.IsPlaying("attack_2"))
                {
                    if (ATKTimes + AddtionAtkTs != 0)
                    {
                        SetCurrentTargetConfirm(null);
                        if (CurrentTarget != null && CurrentTarget.GetComponent<GuarderLogic>().isLive)
                        {
                            Attack(CurrentTarget, 0);
                            break;
                        }
                        else
                        {
                            ATKTimes = 0;
                            AddtionAtkTs = 0;
                        }
                    }
                    else
                    {
                        State = ACTION_STATE.NONE;
                        if (AttackEvent != null)
                            AttackEvent();
                        Room.Instance().RemoveTurnActive(Group.ToString() + attribute.attribute.name);
                    }
                    // The next-attack bonus lasts until this attack's animation is over.
                    TempAddtionNormalDamage = 0;
                }
                break;
            // HURT and PASSIVESKILL end when their clip stops, and NONE then hands over to IDEL.
            case ACTION_STATE.HURT:
                if (!tempGD.IsPlaying("hurted"))
                    State = ACTION_STATE.NONE;
                break;
            case ACTION_STATE.PASSIVESKILL:
                if (!tempGD.IsPlaying("skill"))
                    State = ACTION_STATE.NONE;
                break;
            // RELIVE is reached only from DEAD, which the setter allows, and returns to idle at
            // once.
            case ACTION_STATE.RELIVE:
                tempGD.PlayQueued("idel", QueueMode.CompleteOthers);
                State = ACTION_STATE.IDEL;
                break;
            // Both branches move to IDEL. Only when no clip is playing on a living unit does it
            // also clear the last cast fx and raise AttackOverEvent.
            case ACTION_STATE.NONE:
                if (!tempGD.isPlaying && isLive)
                {
                    mLastAtkCastFx = String.Empty;
                    State = ACTION_STATE.IDEL;
                    if (AttackOverEvent != null)
                        AttackOverEvent(this);
                }
                else
                {
                    State = ACTION_STATE.IDEL;
                }

                break;
            // Queues the idle clip each frame after the current clips complete, and marks the unit
            // free for AttackAction.
            case ACTION_STATE.IDEL:
                tempGD.PlayQueued("idel", QueueMode.CompleteOthers);
                isBusy = false;
                break;
            // Removal after death. It waits at least 1 s after the lethal hit, for all non-DOT
            // skills to finish, and for the born flag, and it runs only outside battle or in auto
            // mode.
            case ACTION_STATE.DEAD:
                if (!isLive && (Time.time - deadTime) > 1 && IsAllSkillOver() && m_IsBorn)
                {
                    if (!Room.Instance().IsInBattle || Room.Instance().IsAutoMode)
                    {
                        GuarderBattle gb = GetComponent<GuarderBattle>();
                        // A GuarderBattle still in progress delays removal. Returning ends this
                        // Update, so delayed effects and buff text wait too.
                        if (gb != null && !gb.IsBattleOver())
                            return;
                        Room.Instance().RemoveTurnActive(Group.ToString() + attribute.attribute.name);

                        if (AttackOverEvent != null)
                            AttackOverEvent(this);

                        // The death is recorded with a 1-based cell index: BaseStage.GetIndex
                        // receives row y + 1 and column x + 1.
                        BaseStage.NpcInfo deader = new BaseStage.NpcInfo();
                        deader.name = attribute.attribute.bsc.name;
                        deader.index = (byte)BaseStage.GetIndex((int)attribute.index.y + 1,(int)attribute.index.x + 1);
                        deader.type = attribute.type;
                        Room.Instance().Deaders.Add(deader);
                        // Skills are interrupted and destroyed before IsDead fires. The
                        // turn-attack subscriptions made in Start are removed afterwards.
                        foreach (var skl in skill)
                        {
                            if (skl != null)
                            {
                                skl.Interapted(); // 打掉技能
                                
                                skl.DestorySkill();
                            }
                        }

                        if (IsDead != null)
                            IsDead();

                        if (AttackType == BaseCharacter.ATK_TYPE.每回合自动)
                            Room.Instance().TurnEvent -= AttackAction;
                        if (AttackType == BaseCharacter.ATK_TYPE.三回合自动)
                            Room.Instance().TurnEvent -= AttackAction3turn;

                        Room.Instance().SendMessage("CheckIsClear");
                        
                        // In auto mode the avatar and every fx under Fx_Anchor are destroyed. An
                        // ObjDead marker is then moved up to the anchor's parent and the anchor is
                        // hidden.
                        if (Room.Instance().IsAutoMode)
                        {
                            GameObject.Destroy(Avator);
                            Transform anchor = transform.FindChild("Fx_Anchor");
                            for (int i = 0; i < anchor.childCount; i++)
                            {
                                GameObject.Destroy(anchor.GetChild(i).gameObject);
                            }
                            GameObject go_dead = GameDate.Instance().InitGameObj("ObjDead", GameDate.ResType.道具, anchor);
                            go_dead.transform.parent = anchor.parent;
                            anchor.gameObject.SetActive(false);
                        }
                        else if (Group != 0)
                        {
                            // An enemy in manual mode calls StepDec(2). A grouped enemy also
                            // leaves a tomb NPC in its cell, recorded in Room.Tombs under its
                            // group id, before the group's walls are re-checked and the unit
                            // leaves its formation group.
                            Room.Instance().StepDec(2);

                            if (FormGroupId != 31)
                            {
                                AssignLiving newNpc;
                                BaseStage.NpcInfo tomb = new BaseStage.NpcInfo();
                                tomb.type = BaseStage.NPC_TYPE.坟墓;
                                tomb.name = "坟墓";
                                newNpc = Assign.Instance().CreatNpc(tomb);
                                newNpc.index = attribute.index;
                                GameObject go_tomb = Room.Instance().CreateNpc(newNpc, true);
                                if (Room.Instance().Tombs[FormGroupId] == null)
                                {
                                    Room.Instance().Tombs[FormGroupId] = new List<GameObject>();
                                }
                                Room.Instance().Tombs[FormGroupId].Add(go_tomb);
                            }
                            CheckFormGroupBroken();
                            Room.Instance().RemoveformFormGroup(FormGroupId, attribute.index, this.gameObject);
                        }
                        else
                        {
                            // A hero is removed through HeroLogic and leaves an ObjDead marker at
                            // its anchor.
                            HeroLogic hl = GetComponent<HeroLogic>();
                            if (hl != null) 
                            {
                                hl.RemoveHero();
                            }
                            GameDate.Instance().InitGameObj("ObjDead", GameDate.ResType.道具, transform.FindChild("Fx_Anchor"));
                        }
                        ClearBuffIcon();
                        // Non-hero units are removed from Room, and the born flag is cleared only
                        // when that succeeds. On failure Update returns here.
                        if (attribute.type != BaseStage.NPC_TYPE.英雄)
                        {
                            bool res = Room.Instance().RemoveGuarder(attribute.index, attribute.attribute);
                            if (res)
                                m_IsBorn = false;
                            else
                                return;
                        }
                    }
                }
                break;
        }


        //命数为零，死亡
        if (!isLive && State != ACTION_STATE.DEAD)
        {
            // Death is handled here. The dead clip plays if one exists, and the killer gets
            // BeMuder; a group-0 killer also gains 3 energy, shown with the kill fx.
            if (tempGD != null && tempGD.GetClip("dead")!=null)
                tempGD.Play("dead");
            State = ACTION_STATE.DEAD;

            if (Murder != null)
            {
                if (Murder.BeMuder != null)
                    Murder.BeMuder();
                if (Murder.Group == 0)
                    Murder.GrowEnergy(3, Murder.transform.FindChild("Energy_Anchor"));
            }
        }

        // Reports the HP ratio every frame while the unit is alive.
        if (CheckHpPercent_turn != null && isLive)
        {
            CheckHpPercent_turn((float)HP / (float)(attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) + ADDTIONHP));
        }
        // The ATK label turns green above the maximum from attribute data, red below it, and white
        // when equal.
        if (Attack_LB != null)
        {
            Attack_LB.text = ATK.ToString();
            if (ATK > attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击))
                Attack_LB.color = Color.green;
            else if (ATK < attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击))
                Attack_LB.color = Color.red;
            else
                Attack_LB.color = Color.white;
        }
        // Born handling waits for Room.IsInit. Heroes in manual mode also wait for
        // HeroLogic.isInit, while other units are born at once. BronEvent then fires once with
        // this unit as the skill target.
        if (m_IsBorn == false && Room.Instance().IsInit)
        {
            HeroLogic hl = null;
            if ((Room.Instance().IsAutoMode == false && Group == 0))
                hl = GetComponent<HeroLogic>();
            if (hl != null)
            {
                if (hl.isInit)
                    m_IsBorn = true;
            }
            else
            {
                m_IsBorn = true;
            }
            if (BronEvent != null && this != null)
            {
                Room.Instance().SkillTarget_Select = this.gameObject;
                BronEvent(); BronEvent = null;
            }
        }
        // Due effects are applied in this frame. Entries with no sponsor are marked applied but
        // skipped.
        foreach (var de in DelayEffects)
        {
            if (de.DelayTime <= Time.time && de.IsCast == false)
            {
                de.IsCast = true;
                if (de.sponser != null)
                    CaculateEffect(de);
            }
        }
        // Only one applied entry is removed per frame, because removing during the foreach would
        // break its enumerator. Three effects that fall due together are all applied at once, but
        // they leave the list over the next three frames.
        foreach (var de in DelayEffects)
        {
            if (de.IsCast == true)
            {
                DelayEffects.Remove(de);
                break;
            }
        }

        UpdateBuffstateShow();
        if(isLive && Room.Instance().IsAutoMode)
            sd.checkSlashFx();
    }

    /// <summary>
    /// Updates walls and tombs after this unit leaves its cell. A grouped unit records its cell in
    /// Room.FormGroupsTomb, and if another live visible enemy still shares its group id nothing
    /// else happens. When it was the last one, every recorded cell releases its neighbour walls and
    /// the record is cleared. Each tomb of the group is then destroyed after unlocking the NPC with
    /// the same index.
    /// </summary>
    private void CheckFormGroupBroken()
    {
        if (FormGroupId != 31)
        {
            bool blocked = true;
            foreach (GameObject go in Room.Instance().VisibleEnemy)
            {
                if (go == null)
                    continue;
                GuarderLogic GLG = go.GetComponent<GuarderLogic>();
                if (GLG.FormGroupId == FormGroupId && GLG != this && GLG.isLive)
                {
                    Room.Instance().FormGroupsTomb.Add(attribute.index);
                    blocked = false;
                    break;
                }
            }
            // The cell is added only once, even when the loop above has already added it.
            if (!Room.Instance().FormGroupsTomb.Contains(attribute.index))
                Room.Instance().FormGroupsTomb.Add(attribute.index);
            if (blocked)
            {
                foreach (Vector2 v2 in Room.Instance().FormGroupsTomb)
                {
                    Room.Instance().SetLockNeighborWall(v2.x, v2.y, true, false);
                }
                Room.Instance().FormGroupsTomb.Clear();
                if (Room.Instance().Tombs[FormGroupId] != null)
                {
                    foreach (GameObject go in Room.Instance().Tombs[FormGroupId])
                    {
                        foreach (GameObject go_npc in Room.Instance().mNpc)
                        {
                            if (go_npc == null || go == null)
                                continue;
                            NpcLogic NL = go_npc.GetComponentInChildren<NpcLogic>();
                            NpcLogic NL_t = go.GetComponentInChildren<NpcLogic>();
                            if (NL != null && NL_t != null && NL.InstNpc.index == NL_t.InstNpc.index)
                            {
                                NL.SetLock(false);
                            }
                        }
                        Destroy(go);
                    }
                    Room.Instance().Tombs[FormGroupId].Clear();
                }
            }
        }
        else
        {
            // 取消守墙
            if (DirectAppear)
            {
                // An ungrouped unit frees its own neighbour walls. Summoned units (DirectAppear)
                // do this through SetEnableNeighborWall, and others through SetLockNeighborWall.
                Room.Instance().SetEnableNeighborWall(attribute.index.x, attribute.index.y, true);
            }
            else
            {
                Room.Instance().SetLockNeighborWall(attribute.index.x, attribute.index.y, true, false);
            }
        }
    }

    /// <summary>
    /// Earliest time at which UpdateBuffstateShow may reveal the next stat text.
    /// </summary>
    float checkAttTime = 0;
    /// <summary>
    /// Reveals queued stat texts one at a time, 0.5 s apart, so texts added in one frame appear at
    /// t, t + 0.5 and t + 1.0. Once none are hidden, the list is cleared at the next check, while
    /// the texts themselves stay.
    /// </summary>
    private void UpdateBuffstateShow()
    {
        if (checkAttTime <= Time.time)
        {
            foreach (var go in Fx_ATT_ls)
            {
                if (go != null && go.activeSelf == false)
                {
                    go.SetActive(true);
                    checkAttTime = Time.time + 0.5f;
                    return;
                }
            }
            Fx_ATT_ls.Clear();
        }
    }
    /// <summary>
    /// 技能中储存单个特效
    /// </summary>
    public class DelayEffect
    {
        /// <summary>
        /// One queued skill effect. DelayTime is an absolute Time.time, turnleft is shown on the
        /// stun counter, skillLv feeds InitEffectValue, and ShowStateChange decides whether a stat
        /// change shows its text fx.
        /// </summary>
        public float DelayTime;
        public BaseEquip.Effect effect;
        public GameObject sponser;
        public BaseEquip.TYPE hurttype;
        public Skill SkillLogic;
        public int turnleft;
        public bool IsCast;
        public bool ShowStateChange;
        public GameObject Fx;
        public int skillLv;
    }
    /// <summary>
    /// Reference-counts the buff and debuff text fx for one attribute or resistance. Each Add hides
    /// the fx, keeps it and queues it on the owner's Fx_ATT_ls for staggered display. Each Remove
    /// lowers the matching count and destroys every kept fx of that kind only when the count
    /// reaches 0, so two stacked attack buffs keep both texts until the second ends.
    /// </summary>
    public class ATT_CNG
    {
        int Ref_Add;
        List<GameObject> Fx_Add;
        int Ref_Dec;
        List<GameObject> Fx_Dec;
        public ATT_CNG()
        {
            Fx_Add = new List<GameObject>();
            Fx_Dec = new List<GameObject>();
        }
        public void Add_ad(GameObject Fx,GuarderLogic gl)
        {
            Ref_Add++;
            Fx_Add.Add(Fx);
            Fx.SetActive(false);
            gl.Fx_ATT_ls.Add(Fx);
        }
        public void Remove_ad()
        {
            Ref_Add--;
            if (Ref_Add == 0)
            {
                foreach (GameObject go in Fx_Add)
                {
                    Destroy(go);
                }
                Fx_Add.Clear();
            }
        } 
        public void Add_dc(GameObject Fx, GuarderLogic gl)
        {
            Ref_Dec++;
            Fx_Dec.Add(Fx);
            Fx.SetActive(false);
            gl.Fx_ATT_ls.Add(Fx);
        }
        public void Remove_dc()
        {
            Ref_Dec--;
            if (Ref_Dec == 0)
            {
                foreach (GameObject go in Fx_Dec)
                {
                    Destroy(go);
                }
                Fx_Dec.Clear();
            }
        } 
    }
    /// <summary>
    /// Redirect rule stored in BearPeople. atkType is used as a bit mask against the attacker's
    /// AttackType.
    /// </summary>
    public class HurtBears
    {
        public GameObject bearer;
        public BaseEquip.TYPE hurtType;
        public BaseCharacter.ATK_TYPE atkType;
    }

    /// <summary>
    /// Queues one skill effect on this unit. It returns false when a resistance or the dead-sponsor
    /// rule blocks the effect, and true once a DelayEffect is stored. Nothing is applied until
    /// Update finds the entry due.
    /// </summary>
    public bool CastSkill(BaseEquip.Effect effect,GameObject sponser,int turnleft,int skillLv,BaseEquip.TYPE hurttype,Skill SkillLogic,bool ShowStateChange)
    {
        //us state check
        bool us = true;
        // Resistances apply only to effects from an opposing unit or from no sponsor. Effects from
        // this unit or from its own group pass every check below.
        if (sponser != null)
        {
            if (sponser != this.gameObject && sponser.GetComponent<GuarderLogic>().Group != Group)
                us = true;
            else
                us = false;
        }
        if (us == true)
        {
            // Each resistance rejects matching effects except the effect that grants that same
            // resistance. A blocked effect shows the stored fx prefab and a text fx only when the
            // Fx name is not empty, but it is rejected either way.
            if ((IsSkillResistance == true) && (effect.effectAttrube != BaseEquip.Effect.EFFECTATTRIBUTE.技能免疫))
            {
                if (FxSR != String.Empty)
                {
                    GameDate.Instance().InitGameObjWithZ(FxSR, GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                    GameObject fx_number = GameDate.Instance().InitGameObjWithZ("FX_MianYiText", GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                    SkillRe.Add_ad(fx_number, this);
                    UILabel fx_numbert = fx_number.transform.FindChild("Anchor").FindChild("Text").GetComponent<UILabel>();
                    if (fx_numbert != null)
                    {
                        fx_numbert.text = "技能免疫";
                    }
                }
                return false;
            }
            if ((IsMagicResistance == true) && (hurttype == BaseEquip.TYPE.法术) && (effect.effectAttrube != BaseEquip.Effect.EFFECTATTRIBUTE.法术免疫))
            {
                if (FxMR != String.Empty)
                {
                    GameDate.Instance().InitGameObjWithZ(FxMR, GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                    GameObject fx_number = GameDate.Instance().InitGameObjWithZ("FX_MianYiText", GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                    MagicRe.Add_ad(fx_number, this);
                    UILabel fx_numbert = fx_number.transform.FindChild("Anchor").FindChild("Text").GetComponent<UILabel>();
                    if (fx_numbert != null)
                    {
                        fx_numbert.text = "法术免疫";
                    }
                }
                return false;
            }
            if ((IsPhysicResistance == true) && (hurttype == BaseEquip.TYPE.物理) && (effect.effectAttrube != BaseEquip.Effect.EFFECTATTRIBUTE.物理免疫))
            {
                if (FxPR != String.Empty)
                {
                    GameDate.Instance().InitGameObjWithZ(FxPR, GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                    GameObject fx_number = GameDate.Instance().InitGameObjWithZ("FX_MianYiText", GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                    PhysicRe.Add_ad(fx_number, this);
                    UILabel fx_numbert = fx_number.transform.FindChild("Anchor").FindChild("Text").GetComponent<UILabel>();
                    if (fx_numbert != null)
                    {
                        fx_numbert.text = "物理免疫";
                    }
                }
                return false;
            }
            // Position-change immunity reuses the physical immunity's fx name and text counter.
            if ((IsPositonChangeResisitance == true) && (effect.effectAttrube == BaseEquip.Effect.EFFECTATTRIBUTE.位置))
            {
                if (FxPR != String.Empty)
                {
                    GameDate.Instance().InitGameObjWithZ(FxPR, GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                    GameObject fx_number = GameDate.Instance().InitGameObjWithZ("FX_MianYiText", GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                    PhysicRe.Add_ad(fx_number, this);
                    UILabel fx_numbert = fx_number.transform.FindChild("Anchor").FindChild("Text").GetComponent<UILabel>();
                    if (fx_numbert != null)
                    {
                        fx_numbert.text = "位移免疫";
                    }
                }
                return false;
            }
        }

        // Both skill events fire for every accepted effect, whatever its hurt type.
        if (MagicSkillEvent != null)
            MagicSkillEvent();
        if (PhysicsSkillEvent != null)
            PhysicsSkillEvent();
        
        // An effect is dropped when its sponsor is dead and shares this unit's attribute data,
        // unless something listens to DeadEvent.
        if ((sponser != null) && (sponser.GetComponent<GuarderLogic>().isLive == false) && (sponser.GetComponent<GuarderLogic>().attribute == attribute) && (DeadEvent == null))
            return false;

        DelayEffect tempde = new DelayEffect();
        // SkillLogic must be non-null, because its delayCast sets how long after now the effect
        // applies.
        tempde.DelayTime = Time.time + SkillLogic.mSkill.delayCast;
        tempde.effect = effect;
        tempde.sponser = sponser;
        tempde.hurttype = hurttype;
        tempde.SkillLogic = SkillLogic;
        tempde.IsCast = false;
        tempde.turnleft = turnleft;
        tempde.ShowStateChange = ShowStateChange;
        tempde.skillLv = skillLv;
        DelayEffects.Add(tempde);
        return true;
    }
    /// <summary>
    /// Adds skill energy and clamps it at skill[0]'s Cooldown: Cooldown 5, Energy 4 and v 3 give 7,
    /// which is stored as 5. The +v number appears only while energy is below the cap and outside
    /// auto mode, using the kill variant when v is 3. A null anchor or an empty skill list skips
    /// everything.
    /// </summary>
    public void GrowEnergy(int v,Transform Anchor)
    {
        if (Anchor == null || skill.Count < 1)
            return;
        if (skill[0].mSkill.Cooldown > Energy && Room.Instance().IsAutoMode == false)
        {
            GameObject fx = null;
            if (v != 3)
                fx = GameDate.Instance().InitGameObjWithZ("UI-FX_DropHuiHeNumber", GameDate.ResType.特效,Anchor);
            else
                fx = GameDate.Instance().InitGameObjWithZ("UI-FX_DropHuiHeJiShaNumber", GameDate.ResType.特效, Anchor);
            UILabel lb_num = fx.GetComponentInChildren<UILabel>();
            lb_num.text = "+ "+v.ToString();
        }
        Energy += v;
        if (skill[0].mSkill.Cooldown < Energy)
            Energy = skill[0].mSkill.Cooldown;
    }

    /// <summary>
    /// When the effect has weights, this recomputes eft.Value on the passed effect object. The
    /// sponsor's chosen stat times |CharacterWight| is rounded to nearest, |SkillWight| times skill
    /// level is truncated, and each part takes its weight's sign. Sponsor ATK 200, CharacterWight
    /// -0.3, SkillWight -5 and level 3 give -60 and -15, so Value is -75. 韧性 and 物理防御 use a base of
    /// 0.
    /// </summary>
    void InitEffectValue(byte skillLv,BaseEquip.Effect eft,GameObject sponer)
    {
        GuarderLogic gl = sponer.GetComponent<GuarderLogic>();
        if (eft.CharacterWight != 0 || eft.SkillWight != 0)
        {
            int BaseValue = 0;
            switch (eft.ReferAttribute)
            {                
                case BaseEquip.Effect.EFFECTATTRIBUTE.血量:
                    BaseValue = gl.HP;
                    break;
                case BaseEquip.Effect.EFFECTATTRIBUTE.原血量:
                    BaseValue = gl.HP+gl.ADDTIONHP;
                    break;
                case BaseEquip.Effect.EFFECTATTRIBUTE.攻击:
                    BaseValue = gl.ATK;
                    break;
                case BaseEquip.Effect.EFFECTATTRIBUTE.速度:
                    BaseValue = gl.SPD;
                    break;
                case BaseEquip.Effect.EFFECTATTRIBUTE.暴击:
                    BaseValue = gl.CRI;
                    break;
                case BaseEquip.Effect.EFFECTATTRIBUTE.闪避:
                    BaseValue = gl.DODGE;
                    break;
                case BaseEquip.Effect.EFFECTATTRIBUTE.命中:
                    BaseValue = gl.HIT;
                    break;
                case BaseEquip.Effect.EFFECTATTRIBUTE.法术强度:
                    BaseValue = gl.MAGP;
                    break;
                case BaseEquip.Effect.EFFECTATTRIBUTE.法术抗性:
                    BaseValue = gl.MAGC;
                    break;
                case BaseEquip.Effect.EFFECTATTRIBUTE.韧性:
                    break;
                case BaseEquip.Effect.EFFECTATTRIBUTE.物理防御:
                    break;
            }
            int temp1 = (int)(BaseValue * Math.Abs(eft.CharacterWight)+0.5f);
            int temp2 = (int)(Math.Abs(eft.SkillWight) * skillLv);
            if (eft.CharacterWight < 0)
                temp1 = -temp1;
            if (eft.SkillWight < 0)
                temp2 = -temp2;
            eft.Value = (short)(temp1 + temp2);
        }
    }

    /// <summary>
    /// Applies one due effect. It first recomputes the value from the sponsor, then shows a buff
    /// icon for long-lasting skills, acts on the effect attribute, and finally plays the hurt
    /// visual if the body has a BodyControl.
    /// </summary>
    private void CaculateEffect(DelayEffect de)
    {
        BaseEquip.Effect effect = de.effect;
        GameObject sponser = de.sponser;
        InitEffectValue((byte)de.skillLv, effect,sponser);
        BaseEquip.TYPE hurtType = de.hurttype;
        Skill skill = de.SkillLogic;
        int turn = de.turnleft;
        GuarderLogic gl = null;
        ushort damageAtt = 0;
        if (sponser != null)
        {
            gl = sponser.GetComponent<GuarderLogic>();
            damageAtt = gl.AddtionSkillDamage;
        }
        ushort OldValue = 0;
        #region show buff icon
        // Icons are shown only for skills whose SkillDuration is 255. If all their effect
        // durations add up to 255 or more, each effect whose own duration is 255 adds an icon;
        // otherwise only effects[0] does. Durations 255 and 2 give one icon, from the 255 effect,
        // and durations 1 and 2 give one from effects[0]. AddBuffIcon ignores repeated names.
        if (de.SkillLogic.mSkill.SkillDuration == 255)
        {
            int t=0;
            foreach (var tefct in de.SkillLogic.mSkill.effects)
                t += tefct.duration;
            if (t >= 255)
            {
                if(effect.duration==255)
                {
                    if (effect.Value > 0)
                        AddBuffIcon(de.SkillLogic.mSkill.name, "TuBiaoTongYong_BuffZengYi");
                    else
                        AddBuffIcon(de.SkillLogic.mSkill.name, "TuBiaoTongYong_BuffJianYi");
                }
                    
            }
            else
            {

                if (effect.Equals(de.SkillLogic.mSkill.effects[0]))
                {
                    if (effect.Value > 0)
                        AddBuffIcon(de.SkillLogic.mSkill.name, "TuBiaoTongYong_BuffZengYi");
                    else
                        AddBuffIcon(de.SkillLogic.mSkill.name, "TuBiaoTongYong_BuffJianYi");
                }
            }
        }
        #endregion
        switch (effect.effectAttrube)
        {
            // A dead unit is neither healed nor hurt. Positive values heal by a flat amount or by
            // a percent of base max HP. Negative values deal damage of the effect's hurt type plus
            // the sponsor's skill damage bonus: Percent -10 on base max 2000 with a bonus of 5
            // deals 205 before Hurt's own rules.
            case BaseEquip.Effect.EFFECTATTRIBUTE.血量:
                if (isLive == false)
                    break;
                OldValue = HP;
                if (effect.Value > 0)
                {
                    switch (effect.modifier)
                    {
                        case BaseEquip.Effect.MODIFIER.Added:
                            Recover((ushort)effect.Value);
                            break;
                        case BaseEquip.Effect.MODIFIER.Percent:
                            Recover((ushort)((ushort)(effect.Value) * 0.01f * attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命)));
                            break;
                    }
                }
                else
                {
                    int res = 0;
                    switch (effect.modifier)
                    {
                        case BaseEquip.Effect.MODIFIER.Added:
                            res = Hurt((ushort)(Math.Abs(effect.Value)+ damageAtt), hurtType, String.Empty, false, gl);
                            break;
                        case BaseEquip.Effect.MODIFIER.Percent:
                            res = Hurt((ushort)((ushort)Math.Abs(effect.Value) * 0.01f * attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命)+ damageAtt), hurtType, String.Empty, false, gl);
                            break;
                    }

                }
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.原血量:
                {
                    ATT_CNG att_cng = null;
                    if (de.ShowStateChange == true)
                        att_cng = this.HP_Cg;
                    // AttributeChange writes base max plus all bonuses, and the next line removes
                    // base max again.
                    AttributeChange(de, (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命), ref this.ADDTIONHP, AddtionHP, att_cng);
                    ADDTIONHP -= (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命);
                    break;
                }
            case BaseEquip.Effect.EFFECTATTRIBUTE.攻击:
                {
                    ATT_CNG att_cng = null;
                    if (de.ShowStateChange == true)
                        att_cng = this.ATK_Cg;
                    AttributeChange(de, (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击), ref this.ATK, AddtionATK, att_cng);
                    // Listeners are told after ATK changes.
                    if (AttackChange != null)
                        AttackChange();
                    break;
                }
            case BaseEquip.Effect.EFFECTATTRIBUTE.速度:
                {
                    ATT_CNG att_cng = null;
                    if (de.ShowStateChange == true)
                        att_cng = this.SPD_Cg;
                    AttributeChange(de, (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.出手速度), ref this.SPD, AddtionSPD, att_cng);
                    break;
                }
            case BaseEquip.Effect.EFFECTATTRIBUTE.暴击:
                {
                    ATT_CNG att_cng = null;
                    if (de.ShowStateChange == true)
                        att_cng = this.CRI_Cg;
                    AttributeChange(de, (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理暴击), ref this.CRI, AddtionCRI, att_cng);
                    break;
                }
            case BaseEquip.Effect.EFFECTATTRIBUTE.命中:
                {
                    ATT_CNG att_cng = null;
                    if (de.ShowStateChange == true)
                        att_cng = this.HIT_Cg;
                    AttributeChange(de, (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理命中), ref this.HIT, AddtionHIT, att_cng);
                    break;
                }
            case BaseEquip.Effect.EFFECTATTRIBUTE.闪避:
                {
                    ATT_CNG att_cng = null;
                    if (de.ShowStateChange == true)
                        att_cng = this.DODGE_Cg;
                    AttributeChange(de, (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理闪避), ref this.DODGE, AddtionDODGE, att_cng);
                    break;
                }
            case BaseEquip.Effect.EFFECTATTRIBUTE.法术强度:
                {
                    ATT_CNG att_cng = null;
                    if (de.ShowStateChange == true)
                        att_cng = this.MAGP_Cg;
                    AttributeChange(de, (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.法术强度), ref this.MAGP, AddtionMAGP, att_cng);
                    break;
                }
            case BaseEquip.Effect.EFFECTATTRIBUTE.韧性:
                {
                    ATT_CNG att_cng = null;
                    if (de.ShowStateChange == true)
                        att_cng = this.CON_Cg;
                    AttributeChange(de, (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理韧性), ref this.CON, AddtionCON, att_cng);
                    break;
                }
            case BaseEquip.Effect.EFFECTATTRIBUTE.物理防御:
                {
                    ATT_CNG att_cng = null;
                    if (de.ShowStateChange == true)
                        att_cng = this.DEF_Cg;
                    AttributeChange(de, (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理防御), ref this.DEF, AddtionDEF, att_cng);
                    break;
                }
            case BaseEquip.Effect.EFFECTATTRIBUTE.法术抗性:
                {
                    ATT_CNG att_cng = null;
                    if (de.ShowStateChange == true)
                        att_cng = this.MAGC_Cg;
                    AttributeChange(de, (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.法术抗性), ref this.MAGC, AddtionMAGC, att_cng);
                    break;
                }

            // 目标 redirects attacks. For 敌人, TargetChange is drawn at random from the visible
            // enemies other than the one in this cell; for 自己, it points at the sponsor.
            // CastFinish clears it.
            case BaseEquip.Effect.EFFECTATTRIBUTE.目标:
                switch (effect.effectAttrubeTarget)
                {
                    case BaseEquip.Effect.EFFECTATTRIBUTE_TARGET.敌人:
                        List<GameObject> goL = new List<GameObject>();
                        foreach (var go in Room.Instance().VisibleEnemy)
                        {
                            if (go.GetComponent<GuarderLogic>().attribute.index == attribute.index)
                                continue;
                            goL.Add(go);
                        }
                        if (goL.Count != 0)
                            TargetChange = goL[UnityEngine.Random.Range(0, goL.Count - 1)];
                        break;
                    case BaseEquip.Effect.EFFECTATTRIBUTE_TARGET.自己:
                        if (sponser != null)
                            TargetChange = sponser;
                        break;
                }
                break;
            // Position change: the unit leaves its formation group, re-checking walls, becomes
            // ungrouped (31) and moves to an empty cell. In auto mode the move goes through
            // UICorpsRaceMgr; otherwise RandomMove runs without breaking walls.
            case BaseEquip.Effect.EFFECTATTRIBUTE.位置:
                CheckFormGroupBroken();
                Room.Instance().RemoveformFormGroup(FormGroupId, attribute.index, this.gameObject);
                FormGroupId = 31;
                SetFormGroupSymble(FormGroupId);
                if (Room.Instance().IsAutoMode)
                {
                    Vector2 instPos = Room.Instance().GetPosIndexEmpty();
                    UICorpsRaceMgr.Instance.ChangePos(this, (int)instPos.y, (int)instPos.x);
                }
                else
                    RandomMove(false);
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.转移伤害:
                {
                    // Damage recorded in Skill.HurtAbsorb is taken as 真实 damage and attributed to
                    // the recorded killer.
                    skill.IgnorSponorDead = true;
                    Hurt(Skill.HurtAbsorb.hp, BaseEquip.TYPE.真实, String.Empty, false, Skill.HurtAbsorb.murder);
                    break;
                }
            case BaseEquip.Effect.EFFECTATTRIBUTE.强制行动:
                // Forces one swing at DefaultTarget.
                Attack(DefaultTarget, 1);
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.禁止行动:
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.中毒:
                // A negative value is damage for this tick. A non-negative one ends the recorded
                // poisoning skill.
                if (effect.Value < 0)
                {
                    Hurt((ushort)Math.Abs(effect.Value), hurtType, String.Empty, false, gl);
                }
                else if (m_BePoisoned != null)
                {
                    m_BePoisoned.Finish();
                }
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.视野:
                Room.Instance().SetLockNeighborWall(attribute.index.x, attribute.index.y, true, true);
                break;
            // The stance, heal-gain, experience and gold effects store values that CastFinish
            // later zeroes. 经验 and 金钱 write Room-wide fields shared by every unit.
            case BaseEquip.Effect.EFFECTATTRIBUTE.姿态增长:
                BattleStateAddtionGrow = effect.Value;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.姿态消耗:
                BattleStateSave = effect.Value;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.血量获取:
                AddtionHpGain = (ushort)effect.Value;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.经验:
                Room.Instance().FightResult.expAddRate = effect.Value;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.金钱:
                Room.Instance().additonGoldGain_percent = effect.Value;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.攻击次数:
                // Extra swings, started with a null target.
                AddtionAtkTs = (byte)effect.Value;
                Attack(null, 0);
                break;
            // State must become RELIVE first, because while the unit is DEAD the setter's guard
            // accepts nothing else. HP is refilled to full max, including the bonus.
            case BaseEquip.Effect.EFFECTATTRIBUTE.重生:
                State = ACTION_STATE.RELIVE;
                isLive = true;
                HP = (ushort)(attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) + ADDTIONHP);
                skill.CastFinishSkill += destorySkill;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.锁定:
            case BaseEquip.Effect.EFFECTATTRIBUTE.无法使用所有技能:
            case BaseEquip.Effect.EFFECTATTRIBUTE.控制免疫:
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.减免暴击:
                CriticalReduce = (ushort)effect.Value;
                break;
            // Summons Value + 1 monsters named by SummonObj on the sponsor's side, so Value 1
            // creates two. Each goes to the first empty cell within one step in x and y of this
            // unit, or else the first empty cell. With no empty cell, a wall cell near this unit
            // is broken open, and a result of (-1, -1) stops summoning. Summons are kept in
            // CurrentSummerObjs for CastFinish, and group-0 summons are taken out of VisibleEnemy.
            case BaseEquip.Effect.EFFECTATTRIBUTE.召唤:
                CurrentSummerObjs = new List<GameObject>();
                for (int j = 0; j < effect.Value + 1; j++)
                {
                    Vector2 creatLoc = Vector2.zero;
                    List<Vector2> retVec2 = Room.Instance().GetAllPosIndexEmpty();
                    if (retVec2.Count == 0)
                    {
                        creatLoc = Room.Instance().GetPosIndexEmptyWall(attribute.index.x, attribute.index.y);
                        if (creatLoc == new Vector2(-1, -1))
                            break;
                    }
                    else
                    {
                        creatLoc = retVec2[0];
                        foreach (Vector2 v2 in retVec2)
                        {
                            if (Math.Abs(v2.x - attribute.index.x) <= 1 && Math.Abs(v2.y - attribute.index.y) <= 1)
                            {
                                creatLoc = v2;
                                break;
                            }
                        }
                    }
                    Room.Instance().SetWallBroken(creatLoc.x, creatLoc.y);
                    BaseStage.NpcInfo SummerNpc = new BaseStage.NpcInfo();
                    SummerNpc.type = BaseStage.NPC_TYPE.怪物;
                    SummerNpc.name = effect.SummonObj;
                    // The NPC index is 1-based: cell (x, y) becomes GetIndex(y + 1, x + 1), and
                    // the GameObject name ends with those two numbers.
                    SummerNpc.index = (byte)BaseStage.GetIndex((int)creatLoc.y + 1, (int)creatLoc.x + 1);
                    GameObject go = Room.Instance().CreateCharacter(Assign.Instance().CreatNpc(SummerNpc), true);
                    if (go != null)
                    {
                        go.SetActive(true);
                        go.name = SummerNpc.name + (creatLoc.y + 1) + (creatLoc.x + 1);
                    }
                    else
                        go = null;

                    GuarderLogic gl_new = go.GetComponent<GuarderLogic>();
                    gl_new.DirectAppear = true;
                    gl_new.IsBorn = true;
                    gl_new.Group = sponser.GetComponent<GuarderLogic>().Group;
                    CurrentSummerObjs.Add(go);
                    if (skill.mSkill.effects.Count > 1)
                    {
                        GameDate.Instance().InitGameObjWithZ(skill.mSkill.effects[1].fxName, GameDate.ResType.特效, go.transform.FindChild("Fx_Anchor"));
                    }
                    if (gl_new.Group == 0)
                        Room.Instance().VisibleEnemy.Remove(go);
                    if (Room.Instance().IsAutoMode)
                    {
                        UICorpsRaceMgr.Instance.ChangePos(gl_new, (int)gl_new.attribute.index.x, (int)gl_new.attribute.index.y);
                    }
                }
                break;

            // Uses the same placement as 召唤, but the summons are always removed from VisibleEnemy
            // and the fx always comes from effects[1], so this skill needs at least two effects.
            case BaseEquip.Effect.EFFECTATTRIBUTE.召唤友军:
                CurrentSummerObjs = new List<GameObject>();
                for (int j = 0; j < effect.Value + 1; j++)
                {
                    Vector2 creatLoc = Vector2.zero;
                    List<Vector2> retVec2 = Room.Instance().GetAllPosIndexEmpty();
                    if (retVec2.Count == 0)
                    {
                        creatLoc = Room.Instance().GetPosIndexEmptyWall(attribute.index.x, attribute.index.y);
                        if (creatLoc == new Vector2(-1, -1))
                            break;
                    }
                    else
                    {
                        creatLoc = retVec2[0];
                        foreach (Vector2 v2 in retVec2)
                        {
                            if (Math.Abs(v2.x - attribute.index.x) <= 1 && Math.Abs(v2.y - attribute.index.y) <= 1)
                            {
                                creatLoc = v2;
                                break;
                            }
                        }
                    }
                    Room.Instance().SetWallBroken(creatLoc.x, creatLoc.y);
                    BaseStage.NpcInfo SummerNpc = new BaseStage.NpcInfo();
                    SummerNpc.type = BaseStage.NPC_TYPE.怪物;
                    SummerNpc.name = effect.SummonObj;
                    SummerNpc.index = (byte)BaseStage.GetIndex((int)creatLoc.y + 1, (int)creatLoc.x + 1);
                    GameObject go = Room.Instance().CreateCharacter(Assign.Instance().CreatNpc(SummerNpc), true);
                    go.SetActive(true);
                    go.name = SummerNpc.name + (creatLoc.y + 1) + (creatLoc.x + 1);
                    GuarderLogic gl_new = go.GetComponent<GuarderLogic>();
                    gl_new.Group = sponser.GetComponent<GuarderLogic>().Group;
                    gl_new.DirectAppear = true;
                    gl_new.IsBorn = true;
                    CurrentSummerObjs.Add(go);
                    GameDate.Instance().InitGameObjWithZ(skill.mSkill.effects[1].fxName, GameDate.ResType.特效, go.transform.FindChild("Fx_Anchor"));
                    Room.Instance().VisibleEnemy.Remove(go);//移除敌人组
                }
                break;
            // 召唤战 and 召唤血 each place one puppet in the first empty cell. They are not added to
            // CurrentSummerObjs, so CastFinish does not remove them.
            case BaseEquip.Effect.EFFECTATTRIBUTE.召唤战:
                {
                    Vector2 creatLoc = Room.Instance().GetPosIndexEmpty();
                    if (creatLoc == new Vector2(-1, -1))
                        break;

                    BaseStage.NpcInfo Zhan = new BaseStage.NpcInfo();
                    Zhan.type = BaseStage.NPC_TYPE.怪物;
                    Zhan.name = "战傀儡";
                    Zhan.index = (byte)BaseStage.GetIndex((int)creatLoc.y + 1, (int)creatLoc.x + 1);
                    GameObject go = Room.Instance().CreateCharacter(Assign.Instance().CreatNpc(Zhan), true);
                    go.SetActive(true);
                    GameDate.Instance().InitGameObjWithZ(skill.mSkill.effects[0].fxName, GameDate.ResType.特效, transform);
                    break;
                }
            case BaseEquip.Effect.EFFECTATTRIBUTE.召唤血:
                {
                    Vector2 creatLoc = Room.Instance().GetPosIndexEmpty();
                    if (creatLoc == new Vector2(-1, -1))
                        break;

                    BaseStage.NpcInfo Xue = new BaseStage.NpcInfo();
                    Xue.type = BaseStage.NPC_TYPE.怪物;
                    Xue.name = "血傀儡";
                    Xue.index = (byte)BaseStage.GetIndex((int)creatLoc.y + 1, (int)creatLoc.x + 1);
                    GameObject go = Room.Instance().CreateCharacter(Assign.Instance().CreatNpc(Xue), true);
                    go.SetActive(true);
                    GameDate.Instance().InitGameObjWithZ(skill.mSkill.effects[0].fxName, GameDate.ResType.特效, transform);
                    break;
                }
            case BaseEquip.Effect.EFFECTATTRIBUTE.减伤:
                Room.Instance().AddtionHurtPercent = effect.Value;
                break;
            // 技能伤害 raises or lowers AddtionSkillDamage, which is clamped at 0. Lowering uses
            // unchecked ushort arithmetic: 30 plus (ushort)-10 wraps to 20, while -30 or lower
            // sets 0.
            case BaseEquip.Effect.EFFECTATTRIBUTE.技能伤害:
                if (effect.Value > 0)
                {
                    AddtionSkillDamage += (ushort)effect.Value;
                }
                else
                {
                    if (AddtionSkillDamage > Math.Abs(effect.Value))
                    {
                        AddtionSkillDamage += (ushort)effect.Value;
                    }
                    else
                    {
                        AddtionSkillDamage = 0;
                    }
                }
                AddBuffIcon("法术增益", "TuBiao_FaLiBuff");
                break;
            // Replaces the current shield rather than adding to it.
            case BaseEquip.Effect.EFFECTATTRIBUTE.减免伤害:
                ShieldValue = (ushort)effect.Value;
                break;
            // Each immunity is granted only once. A second grant while it is active shows nothing
            // and keeps the first fx name. The text fx is counted in MagicRe, PhysicRe or SkillRe
            // so that CastFinish can remove it.
            case BaseEquip.Effect.EFFECTATTRIBUTE.法术免疫:
                if (IsMagicResistance != true)
                {
                    GameObject fx_number = null;
                    IsMagicResistance = true;
                    if (string.IsNullOrEmpty(FxMR))
                        FxMR = effect.fxName;
                    fx_number = GameDate.Instance().InitGameObjWithZ("FX_MianYiText", GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                    MagicRe.Add_ad(fx_number, this);
                    UILabel fx_numbert = fx_number.transform.FindChild("Anchor").FindChild("Text").GetComponent<UILabel>();
                    if (fx_numbert != null)
                    {
                        fx_numbert.text = "法术免疫";
                    }
                }
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.位移免疫:
                IsPositonChangeResisitance = true;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.物理免疫:
                if (IsPhysicResistance != true)
                {
                    GameObject fx_number = null;
                    IsPhysicResistance = true;
                    if (string.IsNullOrEmpty(FxPR))
                        FxPR = effect.fxName;
                    fx_number = GameDate.Instance().InitGameObjWithZ("FX_MianYiText", GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                    PhysicRe.Add_ad(fx_number, this);
                    UILabel fx_numbert = fx_number.transform.FindChild("Anchor").FindChild("Text").GetComponent<UILabel>();
                    if (fx_numbert != null)
                    {
                        fx_numbert.text = "物理免疫";
                    }
                }
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.技能免疫:
                if (IsSkillResistance != true)
                {
                    GameObject fx_number = null;
                    IsSkillResistance = true;
                    if (string.IsNullOrEmpty(FxSR))
                        FxSR = effect.fxName;
                    fx_number = GameDate.Instance().InitGameObjWithZ("FX_MianYiText", GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                    SkillRe.Add_ad(fx_number, this);
                    UILabel fx_numbert = fx_number.transform.FindChild("Anchor").FindChild("Text").GetComponent<UILabel>();
                    if (fx_numbert != null)
                    {
                        fx_numbert.text = "技能免疫";
                    }
                }
                break;
            // The new form is spawned under the Animation child, and the avatar stays hidden until
            // CastFinish destroys the form.
            case BaseEquip.Effect.EFFECTATTRIBUTE.变换形态:
                GameObject tempG = GameDate.Instance().InitGameObj(effect.SummonObj, GameDate.ResType.角色, transform.FindChild("Animation"));
                Avator.SetActive(false);
                TempAvator = tempG;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.能量:
                GrowEnergy((int)effect.Value, transform.FindChild("Energy_Anchor"));
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.下次普攻伤害:
                TempAddtionNormalDamage += (ushort)effect.Value;
                break;
            // The sponsor takes this unit's 普通攻击 hits from attackers whose AttackType shares a bit
            // with 远程 | 每回合自动.
            case BaseEquip.Effect.EFFECTATTRIBUTE.承担远程伤害:
                {
                    HurtBears hb = new HurtBears();
                    hb.bearer = sponser;
                    hb.atkType = BaseCharacter.ATK_TYPE.远程 | BaseCharacter.ATK_TYPE.每回合自动;
                    hb.hurtType = BaseEquip.TYPE.普通攻击;
                    BearPeople = hb;
                    break;
                }
            // Doubles the divisor that Hurt uses once. Damage 100 with divisor 2 loses 50; two
            // parries before a hit make the divisor 4, which loses only 25. Hurt resets the
            // divisor to 1 after use.
            case BaseEquip.Effect.EFFECTATTRIBUTE.招架:
                PhysicReduceRateTemp *= 2;
                break;
            // Switches side and mirrors the model on x. CastFinish does the same again, which
            // restores both.
            case BaseEquip.Effect.EFFECTATTRIBUTE.阵营:
                Group = (Group == 0 ? (ushort)1 : (ushort)0);
                Transform animControl = gameObject.transform.FindChild("Animation");
                float Sx = animControl.transform.localScale.x * -1;
                Vector3 v3 = animControl.transform.localScale;
                v3.x = Sx;
                animControl.transform.localScale = v3;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.攻击类型:
                AttackType = (BaseCharacter.ATK_TYPE)de.effect.AtkTypeChange;
                break;
            default:
                break;
        }

        // Fx
        BodyControl bc = null;
        // Hurt visuals need a BodyControl under AnimSlot. Without one, the flags below, such as
        // stun and slow, are not set either.
        if (AnimSlot != null)
        {
            bc = AnimSlot.GetComponentInChildren<BodyControl>();
        }
        if (bc != null)
        {
            HurtEffect = effect.hurtEft;
            switch (effect.hurtEft)
            {
                case BaseEquip.Effect.HURTEFFECT.物伤:
                    bc.SetHurt();
                    break;
                case BaseEquip.Effect.HURTEFFECT.烧焦:
                    bc.SetBurned();
                    AddBuffIcon("灼烧", "TuBiao_ZhuoShao");
                    break;
                case BaseEquip.Effect.HURTEFFECT.毒伤:
                    bc.StartPoison(-1);
                    AddBuffIcon("毒", "TuBiao_Du");
                    break;
                case BaseEquip.Effect.HURTEFFECT.雷:
                    if (isLive)
                        IsSilence = true;
                    AddBuffIcon("沉默", "TuBiao_ChenMo");
                    break;
                case BaseEquip.Effect.HURTEFFECT.冰冻:
                    {
                        // 冰冻 sets IsSlow to 1, so Attack refuses every other call. Because 1 is
                        // odd, the first call is refused and IsSlow becomes 2; the next is allowed
                        // and makes it 3. CastFinish sets it to -1 to end this.
                        bc.SetFrezon(true);
                        IsSlow = 1;
                        GameDate.Instance().InitGameObjWithZ(FxSR, GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                        GameObject fx_number = GameDate.Instance().InitGameObjWithZ("FX_MianYiText", GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                        SkillRe.Add_ad(fx_number, this);
                        UILabel fx_numbert = fx_number.transform.FindChild("Anchor").FindChild("Text").GetComponent<UILabel>();
                        if (fx_numbert != null)
                        {
                            fx_numbert.text = "减速";
                            fx_numbert.color = new Color(0.176f, 0.517f, 1, 1);
                        }
                        AddBuffIcon("减速", "TuBiao_JianSu");
                        break;
                    }
                case BaseEquip.Effect.HURTEFFECT.流血:
                    {
                        GameDate.Instance().InitGameObjWithZ("FX_LieShang", GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                        GameObject fx_number = GameDate.Instance().InitGameObjWithZ("FX_MianYiText", GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                        SkillRe.Add_ad(fx_number, this);
                        UILabel fx_numbert = fx_number.transform.FindChild("Anchor").FindChild("Text").GetComponent<UILabel>();
                        if (fx_numbert != null)
                        {
                            fx_numbert.text = "流血";
                        }

                        AddBuffIcon("易伤", "TuBiao_LiouXue");
                        break;
                    }
                case BaseEquip.Effect.HURTEFFECT.眩晕:
                    // Stun shows the StunCount counter with the effect's remaining turns.
                    isStun = true;
                    bc.SetStun(true);
                    Transform anchor = transform.FindChild("Fx_Anchor");
                    if (anchor != null)
                    {
                        Transform fx = anchor.FindChild("StunCount");
                        if (fx != null)
                        {
                            GameObject go = fx.gameObject;
                            go.SetActive(true);
                            go.GetComponent<TweenScale>().Reset();
                            go.GetComponent<TweenScale>().enabled = true;
                            go.GetComponentInChildren<UILabel>().text = turn.ToString();
                        }
                    }
                    break;
                case BaseEquip.Effect.HURTEFFECT.自爆:
                    bc.SetExplor(true);
                    break;
                // 虚无化 makes the unit immune to physical and normal hits, doubles magic damage and
                // stops attacks until CastFinish.
                case BaseEquip.Effect.HURTEFFECT.虚无化:
                    bc.SetXuWuHua(true);
                    IsMagicHurtDouble = true;
                    isNromalAttackResistance = true;
                    IsPhysicResistance = true;
                    IsCanAttack = false;
                    break;
                case BaseEquip.Effect.HURTEFFECT.束缚:
                    IsCanAttack = false;
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// TurnEvent handler for escaping units.
    /// </summary>
    private void RandomMoveNotBreakwall()
    {
        RandomMove(false);
    }
    /// <summary>
    /// Moves this unit to a random empty cell. If there is none, it breaks open a wall cell when
    /// breakWall is set, or else returns false without moving. On a normal move the walls at the
    /// old cell are released and those at the new cell are locked; a move into a broken wall skips
    /// this. Room and attribute.index are updated and moveCount grows.
    /// </summary>
    private bool RandomMove(bool breakWall)
    {
        Vector2 dest = Room.Instance().GetPosIndexEmpty();
        if (dest == new Vector2(-1, -1))
        {
            if (breakWall)
            {
                dest = Room.Instance().GetPosIndexEmptyWall();
                Room.Instance().SetWallBroken(dest.x, dest.y);
            }
            else
            {
                return false;
            }
        }
        else
        {
            Room.Instance().SetLockNeighborWall(attribute.index.x, attribute.index.y, true, false);
            Room.Instance().SetLockNeighborWall(dest.x, dest.y, false, false);
        }

        Room.Instance().ResetGuarderPos(attribute.index, dest, false);
        attribute.index = dest;
        moveCount++;
        return true;
    }
    public struct BATTLESTATE
    {
        public BATTLE_STATE state;
        public float rate;
    }
    /// <summary>
    /// 普通 is another name for 无, and both are 0.
    /// </summary>
    public enum BATTLE_STATE
    {
        无 = 0,
        暴击姿态,
        格挡姿态,
        普通 = 无,
    }

    /// <summary>
    /// Shows a skill's cast fx on this unit. The fx is destroyed instead when this unit is dead
    /// with no animation, or when a resistance blocks it under the same sponsor rule as CastSkill.
    /// Accepted fx are kept in CastedFxes and may fly or rotate according to their name tag.
    /// </summary>
    public void CastedSkill(ref CastedFx csfx, GameObject sponser)
    {
        if (!isLive && GDAnimation == null)
        {
            Destroy(csfx.fx.fx_casted);
            return;
        }
        //us state check
        bool us = true;
        if (sponser != null)
        {
            if (sponser != this.gameObject && sponser.GetComponent<GuarderLogic>().Group != Group)
                us = true;
            else
                us = false;
        }
        if (us == true)
        {
            if (((IsSkillResistance == true) && (csfx.fx.ef.effectAttrube != BaseEquip.Effect.EFFECTATTRIBUTE.技能免疫))
                || ((IsMagicResistance == true) && (csfx.type == BaseEquip.TYPE.法术) && (csfx.fx.ef.effectAttrube != BaseEquip.Effect.EFFECTATTRIBUTE.法术免疫))
                || ((IsPhysicResistance == true) && (csfx.type == BaseEquip.TYPE.物理) && (csfx.fx.ef.effectAttrube != BaseEquip.Effect.EFFECTATTRIBUTE.物理免疫)))
            {
                Destroy(csfx.fx.fx_casted);
                return;
            }
        }
        if (CastedFxes == null)
            CastedFxes = new List<Skill.FX_CASTED>();
        CastedFxes.Add(csfx.fx);

        csfx.fx.fx_casted.SetActive(true);
        // _flyP tweens from the sponsor's offset to this unit's origin, and _flyN goes the other
        // way. With this unit at (100, 0) and the sponsor at (-200, 0), _flyP starts at (-300, 0)
        // and ends at (0, 0).
        if (csfx.fx.fx_casted.name.Contains("_flyP"))
        {
            TweenPosition tp = csfx.fx.fx_casted.GetComponent<TweenPosition>();
            if (tp != null)
            {
                tp.Reset();
                Vector3 pp, cp;
                if (Room.Instance().IsAutoMode)
                {
                    pp = transform.parent.localPosition;
                    cp = sponser.transform.parent.localPosition;
                }
                else
                {
                    pp = transform.localPosition;
                    cp = sponser.transform.localPosition;
                }
                tp.to = new Vector3(0, 0, pp.z);
                tp.from = cp - pp;
                tp.from.z = pp.z;
                tp.enabled = true;
            }
        }
        else if (csfx.fx.fx_casted.name.Contains("_flyN"))
        {
            TweenPosition tp = csfx.fx.fx_casted.GetComponent<TweenPosition>();
            if (tp != null)
            {
                tp.Reset();
                Vector3 pp, cp;
                if (Room.Instance().IsAutoMode)
                {
                    pp = transform.parent.localPosition;
                    cp = sponser.transform.parent.localPosition;
                }
                else
                {
                    pp = transform.localPosition;
                    cp = sponser.transform.localPosition;
                }
                tp.from = new Vector3(0, 0, pp.z);
                tp.to = cp - pp;
                tp.to.z = pp.z;
                tp.enabled = true;
            }
        }
        // Turns the fx with the same atan(dx / dy) rule as the attack fx, here with dx and dy
        // measured from the sponsor to this unit.
        if (csfx.fx.fx_casted.name.Contains("_rot"))
        {
            Vector3 it, os;
            if (Room.Instance().IsAutoMode)
            {
                it = transform.parent.localPosition;
                os = sponser.transform.parent.localPosition;
            }
            else
            {
                it = transform.FindChild("Fx_Anchor").localPosition;
                os = sponser.transform.FindChild("Fx_Anchor").localPosition;
            }
            float dx = transform.localPosition.x + it.x - (sponser.transform.localPosition.x + os.x);
            float dy = transform.localPosition.y + it.y - (sponser.transform.localPosition.y + os.y);
            if (dy < 0)
            {
                csfx.fx.fx_casted.transform.Rotate(new Vector3(0, 0, -(float)(Math.Atan(dx / dy) * 180.0 / Math.PI)));
            }
            else
            {
                float tempangle = (float)(Math.Atan(dx / dy) * 180.0 / Math.PI);
                csfx.fx.fx_casted.transform.Rotate(new Vector3(0, 0, -tempangle + 180));
            }
        }
    }
    /// <summary>
    /// Undoes one effect when its skill ends. It removes the icon by the same rule that added it,
    /// resets the hurt effect, restores stats and flags for the effect attribute, and then reverses
    /// the hurt visual. AnimSlot must be non-null here.
    /// </summary>
    public void CastFinish(BaseEquip.Effect effect,GameObject sponser,Skill sk)
    {
        if (sk.mSkill.SkillDuration == 255)
        {
            int t = 0;
            foreach (var tefct in sk.mSkill.effects)
                t += tefct.duration;
            if (t >= 255)
            {
                if (effect.duration == 255)
                {
                    RemoveBuffIcon(sk.mSkill.name);
                }
            }
            else
            {
                if (effect.Equals(sk.mSkill.effects[0]))
                {
                    RemoveBuffIcon(sk.mSkill.name);
                }
            }
        }
        if (effect == null)
            return;
        HurtEffect = BaseEquip.Effect.HURTEFFECT.无;
        switch (effect.effectAttrube)
        {
            case BaseEquip.Effect.EFFECTATTRIBUTE.血量:
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.目标:
                TargetChange = null;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.位置:
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.原血量:
                // Stat effects subtract the sponsor's stored entry, so the restore matches what
                // was added under that sponsor name.
                AttributeRecover(ref this.ADDTIONHP, AddtionHP, HP_Cg, effect, sponser);
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.攻击:
                AttributeRecover(ref this.ATK, AddtionATK, ATK_Cg, effect, sponser);
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.命中:
                AttributeRecover(ref this.HIT, AddtionHIT, HIT_Cg, effect, sponser);
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.速度:
                AttributeRecover(ref this.SPD, AddtionSPD, SPD_Cg, effect, sponser);
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.闪避:
                AttributeRecover(ref this.DODGE, AddtionDODGE, DODGE_Cg, effect, sponser);
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.暴击:
                AttributeRecover(ref this.CRI, AddtionCRI, CRI_Cg, effect, sponser);
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.法术强度:
                AttributeRecover(ref this.MAGP, AddtionMAGP, MAGP_Cg, effect, sponser);
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.韧性:
                AttributeRecover(ref this.CON, AddtionCON, CON_Cg, effect, sponser);
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.物理防御:
                AttributeRecover(ref this.DEF, AddtionDEF, DEF_Cg, effect, sponser);
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.法术抗性:
                AttributeRecover(ref this.MAGC, AddtionMAGC, MAGC_Cg, effect, sponser);
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.禁止行动:
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.视野:
                Room.Instance().SetLockNeighborWall(attribute.index.x, attribute.index.y, false, true);
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.姿态增长:
                BattleStateAddtionGrow = 0;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.姿态消耗:
                BattleStateSave = 0;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.血量获取:
                AddtionHpGain = 0;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.减免暴击:
                CriticalReduce = 0;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.重生:
                State = ACTION_STATE.NONE;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.攻击次数:
                AddtionAtkTs = 0;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.减伤:
                Room.Instance().AddtionHurtPercent = 0;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.经验:
                Room.Instance().FightResult.expAddRate = 0;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.金钱:
                Room.Instance().additonGoldGain_percent = 0;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.技能伤害:
                AddtionSkillDamage = 0;
                RemoveBuffIcon("法术增益");
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.减免伤害:
                ShieldFxName = String.Empty;
                ShieldValue = 0;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.法术免疫:
                IsMagicResistance = false;
                FxMR = String.Empty;
                MagicRe.Remove_ad();
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.位移免疫:
                IsPositonChangeResisitance = false;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.物理免疫:
                IsPhysicResistance = false;
                FxPR = String.Empty;
                PhysicRe.Remove_ad();
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.技能免疫:
                IsSkillResistance = false;
                FxSR = String.Empty;
                SkillRe.Remove_ad();
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.变换形态:
                Avator.SetActive(true);
                Destroy(TempAvator);
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.承担远程伤害:
                BearPeople = null;
                break;
            // Summons from 召唤 are destroyed. Group-0 summons are also taken out of Room.People and
            // VisibleEnemy.
            case BaseEquip.Effect.EFFECTATTRIBUTE.召唤:
                foreach (var go in CurrentSummerObjs)
                {
                    if (go == null)
                        continue;
                    if (go.GetComponent<GuarderLogic>().Group == 0)
                    {
                        Room.Instance().People.Remove(go);
                        Room.Instance().VisibleEnemy.Remove(go);
                    }
                    Destroy(go);
                }
                CurrentSummerObjs.Clear();
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.阵营:
                Group = (Group == 0 ? (ushort)1 : (ushort)0);
                Transform animControl = gameObject.transform.FindChild("Animation");
                float Sx = animControl.transform.localScale.x * -1;
                Vector3 v3 = animControl.transform.localScale;
                v3.x = Sx;
                animControl.transform.localScale = v3;
                break;
            case BaseEquip.Effect.EFFECTATTRIBUTE.攻击类型:
                AttackType = attribute.attribute.bsc.atkType;
                break;
            default:
                break;
        }

        BodyControl bc = AnimSlot.GetComponentInChildren<BodyControl>();
        if (bc == null)
            return;
        switch (effect.hurtEft)
        {
            case BaseEquip.Effect.HURTEFFECT.毒伤:
                bc.PosionOver();
                RemoveBuffIcon("毒");
                break;
            case BaseEquip.Effect.HURTEFFECT.眩晕:
                isStun = false;
                bc.SetStun(false);
                break;
            case BaseEquip.Effect.HURTEFFECT.自爆:
                bc.SetExplor(false);
                break;
            case BaseEquip.Effect.HURTEFFECT.雷:
                IsSilence = false;
                RemoveBuffIcon("沉默");
                break;
            case BaseEquip.Effect.HURTEFFECT.冰冻:
                bc.SetFrezon(false);
                IsSlow = -1;
                RemoveBuffIcon("减速");
                break;
            case BaseEquip.Effect.HURTEFFECT.流血:
                RemoveBuffIcon("易伤");
                break;
            case BaseEquip.Effect.HURTEFFECT.烧焦:
                RemoveBuffIcon("灼烧");
                break;
            case BaseEquip.Effect.HURTEFFECT.虚无化:
                bc.SetXuWuHua(false);
                IsMagicHurtDouble = false;
                isNromalAttackResistance = false;
                IsPhysicResistance = false;
                IsCanAttack = true;
                break;
            case BaseEquip.Effect.HURTEFFECT.束缚:
                IsCanAttack = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returning true cancels the hit.
    /// </summary>
    public delegate bool HurtEvent(ushort hp, BaseEquip.TYPE hurttype, GuarderLogic murder, GuarderLogic mySelf);
    public delegate void EffectAbout(BaseEquip.Effect.HURTEFFECT ef);
    /// <summary>
    /// Applies one hit and returns 1 only when the unit survives with HP lowered. Dodges,
    /// cancelled, absorbed and redirected hits, and kills, return 0. Each hurt type has its own
    /// formula; cast fx, percent reduction, shield, the floating number and the HP change then
    /// follow in that order.
    /// </summary>
    public int Hurt(ushort hp, BaseEquip.TYPE hurtType, string AtkFxCasted, bool unused, GuarderLogic murder)
    {
        if (State == ACTION_STATE.DEAD)
        {
            return 0;
        }
        bool isShield = false;

        bool isCritical = false;
        bool Protected = false;
        float damage = 0;
        int res = 0;
        if (HurtProtectEventPre != null)
        {
            Protected = HurtProtectEventPre(hp, hurtType, murder,this);
            if (Protected)
                return res;
        }
        LastHurtType = hurtType;

        // A 普通攻击 is resisted outright under 虚无化. Otherwise it is rolled to hit, using attacker HIT
        // against own DODGE (5000 when there is no attacker), and to crit, using attacker CRI
        // against own CON.
        if (hurtType == BaseEquip.TYPE.普通攻击)
        {
            if (isNromalAttackResistance) return res;
            int defHit = DODGE;
            int attHit;
            if (murder != null)
                attHit = murder.HIT;
            else
                attHit = 5000;  
            Protected = GameDate.Instance().GetIsHit(attHit, defHit);
            if (Protected == false)
            {
                GameDate.Instance().InitGameObjWithZ("FX_ShanBi", GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                if (murder != null && murder.DodgeEvent != null)
                    murder.DodgeEvent();
                return res;

            }
            if (murder != null)
                isCritical = GameDate.Instance().GetIsHit(murder.CRI, CON);         
            else
                isCritical = false;

            if (NormalHurtProtectEventPre != null)
            {
                bool prot = NormalHurtProtectEventPre(hp, hurtType, murder,this);
                if (prot == true)
                    return res;
            }               

            // Defence mitigation equals hp² / (hp + 2·DEF). hp 100 with DEF 50 gives 100 / (1 + 50
            // / 50) = 50, and DEF 0 leaves the full 100. A larger hit loses a smaller share to the
            // same defence.
            damage = (float)(hp) * 1.0f / (1f + DEF / ((float)hp / 2f));
            if (isCritical == true)
            {
                if (BeCriticalEvent != null)
                    BeCriticalEvent();
                if (murder.CriticalEvent != null)
                    murder.CriticalEvent();
                // A critical hit rounds the mitigated damage up, doubles it, then subtracts
                // CriticalReduce. For example, 50.4 becomes 51 × 2 = 102, and with CriticalReduce
                // 10 that leaves 92. The result is floored at 0.
                damage = (ushort)Math.Ceiling((double)(damage)) * 2;
                damage -= CriticalReduce;
                if (damage < 0)
                    damage = 0;

                //terrian effect
                if (Room.Instance().IsAutoMode == false && Group == 0)
                {
                    TweenPosition tp = GameObject.Find("Panel_Wall").GetComponent<TweenPosition>();
                    if (tp != null)
                    {
                        tp.Reset();
                        tp.enabled = true;
                    }
                }
            }
            // Flat bonuses come after the critical doubling, and this hit uses up the temporary
            // one.
            damage = damage + AddtionNormalHurt;
            damage = damage + TempAddtionNormalHurt;
            TempAddtionNormalHurt = 0;
            #region 战死沙场
            // A matching bearer takes the raw hp, before this unit's defence, and this hit ends
            // here with 0.
            if (BearPeople != null && BearPeople.hurtType == hurtType && (BearPeople.atkType & murder.AttackType) != 0)
            {
                BearPeople.bearer.GetComponent<GuarderLogic>().Hurt(hp, hurtType, AtkFxCasted, unused, murder);
                return 0;
            }
            #endregion
            if (HurtLaterEvent != null)
                HurtLaterEvent();
            // A divisor above 1 removes damage / divisor (truncated), leaves at least 1 and marks
            // the hit as blocked for the number style. The divisor is then reset to 1.
            if (PhysicReduceRateTemp != 1)
            {
                damage -= (ushort)(damage / PhysicReduceRateTemp);
                if (damage <= 1)
                    damage = 1f;
                PhysicReduceRateTemp = 1;
                isShield = true;
            }
            // The victim turns on its attacker, unless a 目标 override is set.
            if (murder != null)
                SetCurrentTargetConfirm(murder.gameObject);
        }
        else if (hurtType == BaseEquip.TYPE.物理) // 物理
        {
            // Skill hits add AddtionSkillHurt to the raw value and are mitigated by the maximum
            // 物理防御 from attribute data rather than the live DEF. The parry divisor applies here
            // without the minimum of 1.
            hp += AddtionSkillHurt;
            damage = hp * 1f / (1f + attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理防御) / ((float)hp / 2f));

            if (PhysicReduceRateTemp != 1)
            {
                damage -= ((damage / PhysicReduceRateTemp));
                isShield = true;
                PhysicReduceRateTemp = 1;
            }
        }
        else if (hurtType == BaseEquip.TYPE.法术) // 魔法
        {
            
            // 法术 uses the maximum 法术抗性 in the same way. Under 虚无化 the damage doubles and shows as
            // a critical.
            hp += AddtionSkillHurt;
            damage = hp * 1f / (1f + attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.法术抗性) / ((float)hp / 2f));

            if (IsMagicHurtDouble == true)
            {
                damage = damage * 2f;
                isCritical = true;
            }
        }
        else if (hurtType == BaseEquip.TYPE.真实)
        {
            // 真实 damage ignores every defence.
            damage = hp;
        }

        if (AtkFxCasted != string.Empty)
        {
            mLastAtkCastFx = AtkFxCasted;
            GameObject fx = GameDate.Instance().InitGameObjWithZ(AtkFxCasted, GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
        }

        // Room.AddtionHurtPercent of the raw hit is removed, at least 1: hp 200 at 15 removes 30.
        if (IsMasterSkilleffect && Room.Instance().AddtionHurtPercent != 0)
        {
            float v = hp * (Room.Instance().AddtionHurtPercent / 100f);
            ushort tempushort = (ushort)v;
            if (tempushort < 1)
                tempushort = 1;
            damage -= tempushort;
        }

        // The hurt clip replaces only the idle clip, so a hit does not cut an attack or skill
        // animation short.
        if (GDAnimation != null && GDAnimation.IsPlaying("idel"))
        {
            AnimationClip clip = GDAnimation.GetClip("hurted");
            if (clip != null)
            {
                GDAnimation.Play("hurted");
            }
            State = ACTION_STATE.HURT;
        }
        // Shields are compared against the rounded-up damage. Shield 60 against 50 leaves 10 and
        // deals nothing. Shield 30 against 50 leaves 20 damage, empties the shield and removes its
        // fx.
        if (ShieldValue > (ushort)Math.Ceiling((double)(damage)))
        {
            ShieldValue -= (ushort)Math.Ceiling((double)(damage));
            return res;
        }
        else if (ShieldValue > 0)
        {
            damage -= ((ShieldValue));
            ShieldValue = 0;
            if (ShieldFxName != null)
                Destroy(ShieldFx);
            isShield = true;
        }

        // Number style priority is critical, then blocked, then normal. The number starts hidden
        // and Update reveals it.
        if (isCritical)
        {
            fx_number = GameDate.Instance().InitGameObjWithZ("UI-FX_DropBJNumber", GameDate.ResType.特效,transform.FindChild("Fx_Anchor"));
        }
        else if (isShield)
        {
            fx_number = GameDate.Instance().InitGameObjWithZ("UI-FX_DropGeDangNumber", GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
        }
        else
        {
            fx_number = GameDate.Instance().InitGameObjWithZ("UI-FX_DropPtNumber", GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
        }
		m_list_dropNumber.Add(fx_number);

        // Facility units (设施) lose exactly 1 HP for each hit that reaches this point.
        if (attribute.attribute.bsc.charType == BaseCharacter.CHAR_TYPE.设施)
        {
            damage = 1;
        }


        UILabel fx_nb = fx_number.GetComponentInChildren<UILabel>();
		// Everything below, including the HP change, depends on the number fx having a UILabel.
		if (fx_nb == null)
			return 0;
        fx_nb.text = "-" + ((ushort)Math.Ceiling((double)damage)).ToString();
        // The number is offset by up to 40 units left or right and up to 10 units up.
        float fx_x = UnityEngine.Random.Range(-1f, 1);
        float fx_y = UnityEngine.Random.Range(0, 1f);
        fx_number.transform.localPosition += new Vector3(40 * fx_x, 10 * fx_y, 0);
        fx_number.SetActive(false);
        if (HurtEventPre != null)
            HurtEventPre(HP, (ushort)(attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) + ADDTIONHP), -(int)Math.Ceiling(damage));
        // HP must stay above the rounded-up damage to survive: HP 50 against 49.2 rounds to 50 and
        // kills. A surviving hit fires the hurt listeners and gives this unit 1 energy.
        if (HP > (ushort)Math.Ceiling((double)(damage)))
        {
            HP -= (ushort)Math.Ceiling((double)(damage));
            if (CheckHpPercent != null)
            {
                CheckHpPercent((float)HP / (float)(attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) + ADDTIONHP));
            }
            if (AnyHurtEvent != null)
                AnyHurtEvent();
            if (IsHurt != null)
                IsHurt();
            if (Room.Instance().IsAutoMode)
                GrowEnergy(1, transform.FindChild("Fx_Anchor"));
            else
                GrowEnergy(1, transform.FindChild("Energy_Anchor"));
            res = 1;
        }
        else
        {
            // On a lethal hit, HP becomes 0, isLive becomes false and DeadEvent fires immediately.
            // Update later plays the death clip and runs cleanup no sooner than deadTime plus 1 s.
            // Outside auto mode, a 4000-wide BoxCollider is placed in front of Panel_Wall for 0.2
            // s.
            HP = 0;
            isLive = false;
            if (DeadEvent != null)
                DeadEvent();
            deadTime = Time.time;
            Murder = murder;
            if (Room.Instance().IsAutoMode == false)
            {
                GameObject go = new GameObject();
                go.transform.parent = GameObject.Find("Panel_Wall").transform;
                go.transform.localPosition = new Vector3(0, 0, -500);
                go.transform.localScale = new Vector3(4000, 4000, 0);
                go.AddComponent<BoxCollider>();
                go.name = attribute.attribute.name;
                SelfDestory sd = go.AddComponent<SelfDestory>();
                sd.liveTime = 0.2f;
            }
            
        }
        // Destroyed numbers are pruned. Stepping the index back after RemoveAt keeps the next
        // element from being skipped.
        for (int i_dn = 0; i_dn < m_list_dropNumber.Count; i_dn++)
        {
            if(m_list_dropNumber[i_dn]==null)
            {
                m_list_dropNumber.RemoveAt(i_dn);
                i_dn--;
            }
        }
        if (HasDebuffEvent != null)
            HasDebuffEvent(HurtEffect);
        // The HP label flashes from red to white and shrinks from double size over 0.5 s, and
        // CheckHPState then runs through callWhenFinished. Without a label, CheckHPState runs at
        // once.
        if (HP_LB != null)
        {
            TweenColor tc = HP_LB.gameObject.GetComponent<TweenColor>();
            if (tc == null)
            {
                tc = HP_LB.gameObject.AddComponent<TweenColor>();
            }
            tc.Reset();
            tc.from = Color.red;
            tc.to = Color.white;
            tc.duration = 0.5f;
            tc.enabled = true;
            tc.eventReceiver = this.gameObject;
            tc.callWhenFinished = "CheckHPState";

            TweenScale ts = HP_LB.gameObject.GetComponent<TweenScale>();
            if (ts == null)
            {
                ts = HP_LB.gameObject.AddComponent<TweenScale>();
            }
            ts.Reset();
            ts.from = Lb_HpSize*2;
            ts.to = Lb_HpSize;
            ts.duration = 0.5f;
            ts.enabled = true;
        }
        else
        {
            CheckHPState();
        }

        return res;
    }

    /// <summary>
    /// Refreshes the HP, attack and level labels. Here the level gets an Lv prefix, unlike in
    /// UpdateInfo.
    /// </summary>
    public void UpdateShow()
    {
        if (HP_LB != null)
        {
            HP_LB.text = HP.ToString() + ADDTIONHP;
        }
        if (Attack_LB != null)
        {
            Attack_LB.text = ATK.ToString();
        }
        if (Lv_LB != null)
        {
            Lv_LB.text = "Lv" + attribute.attribute.Lv.ToString();
        }
        CheckHPState();
    }

    /// <summary>
    /// Heals with a bonus. The percent held in AddtionHpGain is turned into an amount for this
    /// heal; for example, 200 at 10 gives 20. The field keeps the percent afterwards. The total is
    /// capped at max HP including the bonus.
    /// </summary>
    public void Recover(ushort hp)
    {
        // Listeners run before the heal, even when HP is already full.
        if (GetHp != null)
            GetHp();
        if (RecoverEventPre != null)
            RecoverEventPre(HP, (ushort)attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命), hp);
        ushort hpGainBonus = (ushort)(hp * AddtionHpGain * 0.01);
        if (hpGainBonus > 0 && hpGainBonus < 1)
            hpGainBonus = 1;

        // When the heal would exceed the cap, hp is cut to the amount actually restored. Base max
        // 1000, HP 950 and a heal of 100 leave HP at 1000 and hp at 50.
        if (HP + hp + hpGainBonus > attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) + ADDTIONHP)
        {
            hp = (ushort)(attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) + ADDTIONHP - HP);
            HP = (ushort)(attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) + ADDTIONHP);
        }
        else
        {
            HP += (ushort)(hp + hpGainBonus);
        }
        if (CheckHpPercent != null)
        {
            CheckHpPercent((float)HP / (float)(attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) + ADDTIONHP));
        }
        if (HP_LB != null)
        {
            TweenColor tc = HP_LB.gameObject.GetComponent<TweenColor>();
            if (tc == null)
            {
                tc = HP_LB.gameObject.AddComponent<TweenColor>();
            }
            tc.Reset();
            tc.from = Color.green;
            tc.to = Color.white;
            tc.duration = 0.5f;
            tc.enabled = true;
            tc.eventReceiver = this.gameObject;
            tc.callWhenFinished = "CheckHPState";


            TweenScale ts = HP_LB.gameObject.GetComponent<TweenScale>();
            if (ts == null)
            {
                ts = HP_LB.gameObject.gameObject.AddComponent<TweenScale>();
            }
            ts.Reset();
            ts.from = Lb_HpSize*2;
            ts.to = Lb_HpSize;
            ts.duration = 0.5f;
            ts.enabled = true;
        }
        else
        {
            CheckHPState();
        }

        for (int i_dn = 0; i_dn < m_list_dropNumber.Count; i_dn++)
        {
            if (m_list_dropNumber[i_dn] == null)
            {
                m_list_dropNumber.RemoveAt(i_dn);
                i_dn--;
            }
        }
        // Heal numbers stack upward by 20 units for each live number, and each floats 100 units
        // up.
        GameObject fx_number = GameDate.Instance().InitGameObj("fx_dropNumber", GameDate.ResType.特效, null);
		m_list_dropNumber.Add(fx_number);
        fx_number.transform.parent = AnimSlot.transform.parent;
        fx_number.transform.localPosition = new Vector3(0, m_list_dropNumber.Count*20, -101);
        fx_number.transform.localScale = new Vector3(1, 1, 1);

        UILabel fx_nb = fx_number.GetComponentInChildren<UILabel>();
        if (fx_nb != null)
        {
            fx_nb.text = "+" + (hp + hpGainBonus).ToString();
            fx_nb.color = Color.green;
            fx_number.GetComponent<TweenPosition>().from = fx_number.transform.localPosition + new Vector3(0, 0, -100);
            fx_number.GetComponent<TweenPosition>().to = fx_number.transform.localPosition + new Vector3(0, 100, -100);
        }
    }

    /// <summary>
    /// Starts the attack animation. Enemies in manual mode queue their own attack clip. All other
    /// units alternate: odd-numbered calls play attack, while even ones borrow a shared clip for
    /// their animType from the AnimationSet object and play it as attack_2, falling back to attack
    /// when none exists. ATTACKOVER waits for both names.
    /// </summary>
    public void PlayAttackAnim()
    {
        if (!isLive || isStun || this == null)
            return;
        AttackCount++;
        Animation tempGD;
        if (Avator.activeInHierarchy == false && TempAvator != null)
        {
            tempGD = TempAvator.GetComponentInChildren<Animation>();
        }
        else
        {
            tempGD = GDAnimation;
        }
        if (tempGD != null)
        {
            tempGD.Stop();
            if(Room.Instance().IsAutoMode == false && Group != 0)
            {
                if (tempGD.GetClip("attack") != null)
                {
                    tempGD.PlayQueued("attack");
                }
            }
            else if (AttackCount % 2 == 0)
            {
                // AnimationSet is created once from the Animation UI prefab and found by name
                // afterwards.
                GameObject animationSet = GameObject.Find("AnimationSet");
                if (animationSet == null)
                {
                    animationSet = GameDate.Instance().InitGameObj("Animation", GameDate.ResType.UI, null);
                    animationSet.name = "AnimationSet";
                }
                Animation animationComponent = animationSet.GetComponent<Animation>();
                if (animationComponent != null)
                {
                    string aniType = string.Empty;
                    switch (attribute.attribute.bsc.animType)
                    {
                        case BaseCharacter.ANIM_TYPE.主公:
                            aniType = "attack-zhugong";
                            break;
                        case BaseCharacter.ANIM_TYPE.法器:
                            aniType = "attack-faqi";
                            break;
                        case BaseCharacter.ANIM_TYPE.爪:
                            aniType = "attack-zhua";
                            break;
                        case BaseCharacter.ANIM_TYPE.短兵:
                            aniType = "attack-duanbing";
                            break;
                        case BaseCharacter.ANIM_TYPE.长兵:
                            aniType = "attack-changbing";
                            break;
                        case BaseCharacter.ANIM_TYPE.弓箭:
                            aniType = "attack-gong";
                            break;
                        case BaseCharacter.ANIM_TYPE.双扇:
                            aniType = "attack-shuangshan";
                            break;
                    }

                    AnimationClip actSkill_other = animationComponent.GetClip(aniType);
                    if (actSkill_other != null)
                    {
                        tempGD.AddClip(actSkill_other, "attack_2");
                        tempGD.Stop();
                        tempGD.Play("attack_2");
                    }
                    else
                    {
                        tempGD.Stop();
                        tempGD.Play("attack");
                    }
                }
            }
            else
            {
                tempGD.Stop();
                tempGD.Play("attack");
            }
        }
    }
    private int AttackCount;

    /// <summary>
    /// Plays the skill clip borrowed from AnimationSet for this unit's animType and enters
    /// PASSIVESKILL directly, so Update returns to NONE when the skill clip stops. animType 无 plays
    /// the attack animation instead, and a missing clip plays nothing.
    /// </summary>
    public void PlaySkillAnim()
    {
        Animation tempGD;
        if (Avator.activeInHierarchy == false && TempAvator != null)
        {
            tempGD = TempAvator.GetComponentInChildren<Animation>();
        }
        else
        {
            tempGD = GDAnimation;
        }
        if (tempGD != null)
        {
            bool IsAttack = false;
            GameObject animationSet = GameObject.Find("AnimationSet");
            if (animationSet == null)
            {
                animationSet = GameDate.Instance().InitGameObj("Animation", GameDate.ResType.UI, null);
                animationSet.name = "AnimationSet";
            }
            Animation animationComponent = animationSet.GetComponent<Animation>();
            string aniType = string.Empty;
            switch (attribute.attribute.bsc.animType)
            {
                case BaseCharacter.ANIM_TYPE.主公:
                    aniType = "skill-zhugong";
                    break;
                case BaseCharacter.ANIM_TYPE.法器:
                    aniType = "skill-faqi";
                    break;
                case BaseCharacter.ANIM_TYPE.爪:
                    aniType = "skill-zhua";
                    break;
                case BaseCharacter.ANIM_TYPE.短兵:
                    aniType = "skill-duanbing";
                    break;
                case BaseCharacter.ANIM_TYPE.长兵:
                    aniType = "skill-changbing";
                    break;
                case BaseCharacter.ANIM_TYPE.单手:
                    aniType = "skill-danshou";
                    break;
                case BaseCharacter.ANIM_TYPE.双手:
                    aniType = "skill-shuangshou";
                    break;
                case BaseCharacter.ANIM_TYPE.法师:
                    aniType = "skill-fashi";
                    break;
                case BaseCharacter.ANIM_TYPE.双爪:
                    aniType = "skill-shuangzhua";
                    break;
                case BaseCharacter.ANIM_TYPE.弓箭:
                    aniType = "skill-gongjian";
                    break;
                case BaseCharacter.ANIM_TYPE.狂战:
                    aniType = "skill-kuangzhan";
                    break;
                case BaseCharacter.ANIM_TYPE.弓:
                    aniType = "skill-gong";
                    break;
                case BaseCharacter.ANIM_TYPE.双扇:
                    aniType = "skill-shuangshan";
                    break;
                case BaseCharacter.ANIM_TYPE.无:
                    IsAttack = true;
                    break;
            }
            if (!IsAttack)
            {
                AnimationClip actSkill_other = animationComponent.GetClip(aniType);
                if (actSkill_other != null)
                {
                    tempGD.AddClip(actSkill_other, "skill");
                    tempGD.Stop();
                    tempGD.Play("skill");
                    m_state = ACTION_STATE.PASSIVESKILL;
                }
            }
            else
            {
                PlayAttackAnim();
            }
        }
    }

    /// <summary>
    /// damage is the raw ATK of the current swing. caulHurt marks that this swing has already dealt
    /// its damage.
    /// </summary>
    ushort damage = 0;
    bool caulHurt = false;

    /// <summary>
    /// Time of the lethal hit. Death cleanup waits at least 1 s after it.
    /// </summary>
    float deadTime = 0;
    /// <summary>
    /// Starts an attack and returns true when the unit enters ATTACK. Dead, stunned and
    /// attack-blocked units refuse, and slowed units refuse every other call. In per-unit auto mode
    /// a ready energy skill is cast instead, and units with 0 ATK refuse. AtkTimes is the swing
    /// count that the ATTACK state consumes.
    /// </summary>
    public bool Attack(GameObject target, byte AtkTimes)
    {
        if (!isLive || isStun || this == null || !IsCanAttack)
            return false;
        if (IsSlow != -1)
        {
            if (IsSlow % 2 != 0)
            {
                IsSlow++;
                return false;
            }
            else
                IsSlow++;
        }
        if (IsAutoMode && AutoCastSkill())
            return false;
        if (ATK == 0)
            return false;
        AttackRes = 0;
        AttackClickTarget = target;
        PlayAttackAnim();
        ATKTimes = AtkTimes;
        State = ACTION_STATE.ATTACK;
        return true;
    }

    /// <summary>
    /// Attack fx of the current swing. Damage waits until both are destroyed.
    /// </summary>
    private GameObject atkfx;
    private GameObject atkfxFly;
    /// <summary>
    /// Copied from attribute data in Start, changed by 攻击类型 and restored by CastFinish. It selects
    /// targeting, icons and turn hooks.
    /// </summary>
    public BaseCharacter.ATK_TYPE AttackType;

    public void SetPoisoned(Skill skill)
    {
        m_BePoisoned = skill;
    }

    public bool IsPoisoned()
    {
        return m_BePoisoned != null;
    }
    private Vector3 Lb_HpSize = new Vector3(20, 20, 0);
    /// <summary>
    /// Updates the HP label only when its text differs from HP. The colour depends on the share of
    /// full max: below 20 % red, below 50 % yellow, otherwise green with an HP bonus and white
    /// without. With max 1000, HP 150 is red and HP 400 is yellow.
    /// </summary>
    public void CheckHPState()
    {
        if (HP_LB != null)
        {
            if (HP_LB.text != HP.ToString())
            {
                HP_LB.text = HP.ToString();
                if ((float)HP / (float)(attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) + ADDTIONHP) < 0.2f)
                    HP_LB.color = Color.red;
                else if ((float)HP / (float)(attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) + ADDTIONHP) < 0.5f)
                    HP_LB.color = Color.yellow;
                else if (ADDTIONHP != 0)
                    HP_LB.color = Color.green;
                else
                    HP_LB.color = Color.white;
            }
        }
        if (HP_SLD != null)
        {
            if (attribute != null && attribute.attribute != null)
            {
                HP_SLD.sliderValue = (float)HP / (float)(attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) + ADDTIONHP);
                HP_SLD.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Integer percent, truncated: HP 333 of 1000 gives 33.
    /// </summary>
    public ushort GetHPPercent()
    {
        return (ushort)(HP * 100 / (attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) + ADDTIONHP));
    }
    /// <summary>
    /// Death cleanup waits on this. It is false only while some non-null skill that is not a DOT
    /// still reports unavailable.
    /// </summary>
    private bool IsAllSkillOver()
    {
        bool result = true;
        foreach (var sk in skill)
        {
            if (sk != null && !sk.IsDotSkill() && !sk.IsAvaliable())
            {
                result = false;
                return result;
            }
        }
        foreach (var ci in CastedFxes)
        {
            if (ci.fx_casted != null && ci.duration==0)
                return true;
        }
        return result;
    }
    /// <summary>
    /// Chooses the current target. A 目标 override wins; otherwise a non-null Tg replaces the target
    /// and null keeps the old one.
    /// </summary>
    private void SetCurrentTargetConfirm(GameObject Tg)
    {
        if (TargetChange == null)
        {
            if (Tg != null)
                CurrentTarget = Tg;
        }
        else
            CurrentTarget = TargetChange;
    }

    #region delegate

    /// <summary>
    /// Resets and destroys the given skill after removing itself from that skill's CastFinishOpp
    /// event.
    /// </summary>
    private void destorySkill(Skill sk)
    {
        sk.CastFinishOpp -= destorySkill;
        sk.ReSet();
        sk.DestorySkill();
    }

    /// <summary>
    /// One-shot DeadEvent handler that only unsubscribes itself.
    /// </summary>
    public void ShowFujiangIsdead()
    {
        DeadEvent -= ShowFujiangIsdead;
    }
    #endregion

    /// <summary>
    /// Divisor for blocked damage, where 1 means no reduction. 招架 and 中程 follow-up targets double
    /// it, and Hurt resets it to 1 after one use.
    /// </summary>
    private int PhysicReduceRateTemp = 1;
    /// <summary>
    /// Stat text fx waiting for staggered display in UpdateBuffstateShow.
    /// </summary>
    public List<GameObject> Fx_ATT_ls = new List<GameObject>();
    /// <summary>
    /// Victims of the current swing, cleared each time a swing starts.
    /// </summary>
    private List<GameObject> Targets = new List<GameObject>();
    public List<Skill> skill;
    /// <summary>
    /// -1 means not slowed. Otherwise its parity decides whether Attack is allowed.
    /// </summary>
    private int IsSlow = -1;
    private AI ai;
    /// <summary>
    /// Counts successful RandomMove calls.
    /// </summary>
    private int moveCount;
    /// <summary>
    /// When a shield breaks, ShieldFx is destroyed if ShieldFxName is non-null.
    /// </summary>
    private string ShieldFxName;
    private GameObject ShieldFx;
    private GameObject m_current;
    private List<Buff> BuffList;
    /// <summary>
    /// Units made by the last 召唤 or 召唤友军 effect. Each new summon effect replaces the list, and
    /// CastFinish destroys its members for 召唤.
    /// </summary>
    public List<GameObject> CurrentSummerObjs;
    private SkillDialogConfirm sd;

    /// <summary>
    /// One text-fx counter per stat and per immunity.
    /// </summary>
    private ATT_CNG HP_Cg = new ATT_CNG();
    private ATT_CNG ATK_Cg = new ATT_CNG();
    private ATT_CNG DEF_Cg = new ATT_CNG();
    private ATT_CNG CON_Cg = new ATT_CNG();
    private ATT_CNG HIT_Cg = new ATT_CNG();
    private ATT_CNG CRI_Cg = new ATT_CNG();
    private ATT_CNG SPD_Cg = new ATT_CNG();
    private ATT_CNG DODGE_Cg = new ATT_CNG();
    private ATT_CNG MAGP_Cg = new ATT_CNG();
    private ATT_CNG MAGC_Cg = new ATT_CNG();
    private ATT_CNG SkillRe = new ATT_CNG();
    private ATT_CNG MagicRe = new ATT_CNG();
    private ATT_CNG PhysicRe = new ATT_CNG();
    /// <summary>
    /// Per-stat buff ledgers, keyed by the sponsor GameObject's name with its short modifier as the
    /// value. The live stat is the base maximum plus the sum of the values, so sponsors sharing a
    /// name share one entry.
    /// </summary>
    private System.Collections.Hashtable AddtionHP = new System.Collections.Hashtable();
    private System.Collections.Hashtable AddtionATK = new System.Collections.Hashtable();
    private System.Collections.Hashtable AddtionDEF = new System.Collections.Hashtable();
    private System.Collections.Hashtable AddtionCON = new System.Collections.Hashtable();
    private System.Collections.Hashtable AddtionHIT = new System.Collections.Hashtable();
    private System.Collections.Hashtable AddtionDODGE = new System.Collections.Hashtable();
    private System.Collections.Hashtable AddtionCRI = new System.Collections.Hashtable();
    private System.Collections.Hashtable AddtionSPD = new System.Collections.Hashtable();
    private System.Collections.Hashtable AddtionMAGP = new System.Collections.Hashtable();
    private System.Collections.Hashtable AddtionMAGC = new System.Collections.Hashtable();

    /// <summary>
    /// Adds a buff icon under Buff_Anchor unless one with the same name already exists; the fx is
    /// created first and destroyed again on a duplicate. The name also serves as the sprite name of
    /// the icon inside the fx.
    /// </summary>
    private void AddBuffIcon(string name, string FxName)
    {
        Buff buff = new Buff();
        buff.name = name;
        Transform anchor = transform.FindChild("Buff_Anchor");
        buff.fx = GameDate.Instance().InitGameObjWithZ(FxName, GameDate.ResType.特效, anchor);
        UIGrid grid = anchor.GetComponent<UIGrid>();
        foreach (Buff exist in BuffList)
        {
            if (exist.name.Equals(name))
            {
                Destroy(buff.fx);
                return;
            }
        }
        if (buff.fx.transform.FindChild("Anchor") != null)
        {
            UISprite icon = buff.fx.transform.FindChild("Anchor").GetComponent<UISprite>();
            icon.spriteName = name;
        }
        BuffList.Add(buff);
        if (grid != null)
        {
            grid.Reposition();
            grid.repositionNow = true;
        }
    }
    /// <summary>
    /// Removes only the first icon with that name. The break is required because the list changes
    /// inside the foreach.
    /// </summary>
    private void RemoveBuffIcon(string name)
    {
        foreach (Buff buff in BuffList)
        {
            if (buff.name.Equals(name))
            {
                Destroy(buff.fx);
                BuffList.Remove(buff);
                break;
            }
        }
        Transform anchor = transform.FindChild("Buff_Anchor");
        UIGrid grid = anchor.GetComponent<UIGrid>();
        if (grid != null)
            grid.Reposition();
    }
    /// <summary>
    /// Destroys every icon fx. It is used in death cleanup.
    /// </summary>
    private void ClearBuffIcon()
    {
        foreach (Buff buff in BuffList)
        {
            Destroy(buff.fx);
        }
        BuffList.Clear();
    }

    /// <summary>
    /// Applies a stat change from one sponsor and recomputes the stat. Percent effects use atrValue
    /// times Value / 100, truncated, and magnitudes below 1 are forced to a size of 1. With IsAddUp
    /// the sponsor's entry accumulates, otherwise it is replaced; the stat then becomes atrValue
    /// plus all entries, at least 1.
    /// </summary>
    private void AttributeChange(DelayEffect de,ushort atrValue,ref ushort curValue, System.Collections.Hashtable addtionTable, ATT_CNG attrCg)
    {
        BaseEquip.Effect e = de.effect;
        short modifier = 0; int base_c = 0;
        if (e.modifier == BaseEquip.Effect.MODIFIER.Percent)
        {
            modifier =(short)(atrValue * e.Value * 0.01); 
        }
        else if (e.modifier == BaseEquip.Effect.MODIFIER.Added)
        {
            modifier = e.Value;
        }
        if ((atrValue + base_c) < 0)
        {
            curValue = 0;
        }
        else
        {
            modifier = (Math.Abs(modifier) < 1) ? (short)(modifier > 0 ? 1 : -1) : modifier;
            // With max ATK 200, sponsor A's +20 % stacked twice gives 40 + 40 = 80 and sponsor B's
            // flat -30 gives -30, so ATK becomes 250. Without IsAddUp, A's entry would stay at 40.
            if (e.IsAddUp == true)
            {
                if (addtionTable.ContainsKey(de.sponser.name))
                {
                    short v = ((short)addtionTable[de.sponser.name]);
                    v += modifier;
                    addtionTable[de.sponser.name] = v;
                }
                else
                {
                    addtionTable.Add(de.sponser.name, modifier);
                }
            }
            else
            {
                // The replace path needs a sponsor; without one, nothing changes.
                if (de.sponser == null)
                    return;
                if (addtionTable.ContainsKey(de.sponser.name))
                {
                    addtionTable[de.sponser.name] = modifier;
                }
                else
                {
                    addtionTable.Add(de.sponser.name, modifier);
                }
            }
            System.Collections.IDictionaryEnumerator num = addtionTable.GetEnumerator();
            while (num.MoveNext())
            {
                base_c += (short)num.Value;
            }

            curValue = (ushort)(((base_c + atrValue) <= 0) ? 1 : (base_c + atrValue));
        }

        // With display on, a positive value adds a rising text to the increase counter and any
        // other value adds one to the decrease counter. The label shows the attribute's enum name.
        if (attrCg != null)
        {
            GameObject fx = null;
            if (e.Value > 0)
            {
                fx = GameDate.Instance().InitGameObjWithZ("FX_ZengYiText", GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                attrCg.Add_ad(fx, this);
            }
            else
            {
                fx = GameDate.Instance().InitGameObjWithZ("FX_JianYiText", GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                attrCg.Add_dc(fx, this);
            }
            Transform trans = fx.transform.FindChild("Anchor").FindChild("Text");
            UILabel lb = trans.GetComponent<UILabel>();
            lb.text = de.effect.effectAttrube.ToString();
        }
    }
    /// <summary>
    /// Reverses one sponsor's change: the stored entry is subtracted from the live stat and
    /// removed, so ATK 250 with A's entry of 80 drops to 170. The text counter is lowered according
    /// to the sign of Value, matching how AttributeChange added it.
    /// </summary>
    private void AttributeRecover(ref ushort curValue, System.Collections.Hashtable addtionTable, ATT_CNG attrCg, BaseEquip.Effect effect, GameObject sponser)
    {
        if (addtionTable.ContainsKey(sponser.name))
        {
            curValue = (ushort)(curValue - (ushort)(short)addtionTable[sponser.name]);
            addtionTable.Remove(sponser.name);
        }
        if (effect.Value > 0)
        {
            attrCg.Remove_ad();
        }
        else
        {
            attrCg.Remove_dc();
        }
    }
    /// <summary>
    /// Re-prepares skills whose condition is 敌军死亡1人. Every entry must be non-null here.
    /// </summary>
    public void SkillReprepare()
    {
        foreach (Skill sk in skill)
        {
            if (sk.mSkill.condition == BaseEquip.EFFECTCONDITION.敌军死亡1人)
            {
                sk.Prepare(false);
            }
        }
    }
    /// <summary>
    /// Casts the first skill when Energy has reached its Cooldown and Prepare(true) succeeds. The
    /// skill is handed to the SkillDialogConfirm component, which creates the slash fx, and
    /// Cooldown is spent, so Energy 5 with Cooldown 5 leaves 0. Returns whether it cast.
    /// </summary>
    public bool AutoCastSkill()
    {
        if (skill.Count > 0 && skill[0] != null && Energy >= skill[0].mSkill.Cooldown && skill[0].Prepare(true))
        {
            sd.b_skill = skill[0].mSkill;
            sd.skill = skill[0];
            sd.magician = this;
            sd.CreateSlashFx();
            Energy -= skill[0].mSkill.Cooldown;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Works only in auto mode and returns null otherwise. It prefers a live opponent in the same
    /// column x, taking the largest y for group 0 and the smallest otherwise. With none there, it
    /// searches columns x + 1, x + 2, x - 1 and x - 2 in that order with the same y rule, so from
    /// column 2 with opponents in columns 3 and 1, column 3 wins. The result becomes
    /// AttackClickTarget and the skill target.
    /// </summary>
    public GuarderLogic GetAvaliableTarget()
    {
        GuarderLogic tempGL = null;
        List<GuarderLogic> GLL = new List<GuarderLogic>();
        if (Room.Instance().IsAutoMode)
        {
            foreach (GameObject go in Room.Instance().People)
            {
                GuarderLogic GL = go.GetComponent<GuarderLogic>();
                if (GL.Group != Group && GL.isLive)
                {
                    if (GL.attribute.index.x == attribute.index.x)
                    {
                        if (tempGL == null)
                            tempGL = GL;
                        else if (Group == 0 && GL.attribute.index.y > tempGL.attribute.index.y)
                            tempGL = GL;
                        else if (Group != 0 && GL.attribute.index.y < tempGL.attribute.index.y)
                            tempGL = GL;
                    }
                    GLL.Add(GL);
                }
            }
            if (tempGL == null)
            {
                int temp = 0;
                for (int i = 1; i <= 4; i++)
                {
                    foreach (GuarderLogic GL in GLL)
                    {
                        if (tempGL == null)
                        {
                            if (i > 2)
                                temp =  (i - 2)*-1;
                            else
                                temp = i;
                        }
                        if (GL.attribute.index.x == attribute.index.x + temp)
                        {
                            if (tempGL != null && GL.attribute.index.x == tempGL.attribute.index.x)
                            {
                                if (Group == 0 && GL.attribute.index.y > tempGL.attribute.index.y)
                                    tempGL = GL;
                                else if (Group != 0 && GL.attribute.index.y < tempGL.attribute.index.y)
                                    tempGL = GL;
                            }
                            else
                                tempGL = GL;
                        }
                    }
                }
            }
            if (tempGL != null)
            {
                AttackClickTarget = tempGL.gameObject;
                Room.Instance().SkillTarget_Select = tempGL.gameObject;
            }
            else
            {
                return tempGL;
            }
            return tempGL;
        }
        return tempGL;
    }

    public class Buff
    {
        public string name;
        public GameObject fx;
    }

    #region delegate implements
    /// <summary>
    /// Skill hooks with three values. At the call sites these are current HP, a max HP and the
    /// signed change.
    /// </summary>
    public delegate bool SkillListener_3(ushort c,ushort m,int u);
    /// <summary>
    /// 获得FALSE继续执行
    /// 获得TURE直接退出
    /// </summary>
    public delegate bool SkillListener_UInt16(ushort v);
    /// <summary>
    /// 获得FALSE继续执行
    /// 获得TURE直接退出
    /// </summary>
    public delegate bool SkillListener();
    /// <summary>
    /// 获得FALSE继续执行
    /// 获得TURE直接退出
    /// </summary>
    public delegate bool SkillListener_2(float v);
    public delegate void Skill_void();
    public delegate void StateListener();
    public delegate void ToOppEvent(GuarderLogic gl);
    #endregion
}
