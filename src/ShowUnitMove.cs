/*
 * Runs a scripted tutorial battle. Start builds skill templates, fills the stage layout and hero
 * roster through GetStage and CreateMonstor, loads the battle, and then drives a chain of story
 * dialogues and guided-tap prompts. Each step hooks the next onto UIStory.OnStoryEnd or
 * UIHandleTeacher.OnTeacherEnd. Steps that need a pause go through WaitASecond, which records a
 * start time and clears both hooks; Update then calls OnWaitEnd once waitSeconds have passed. The
 * global Mansion.Main is swapped for a fresh one at the start, and the saved one is restored
 * before entering the lobby.
 */
using System.Collections.Generic;
using UnityEngine;

public class TempStage : MonoBehaviour
{
    /// <summary>
    /// These are hero slots. GetStage skips a null slot; otherwise the object's name becomes the
    /// hero name and its Mansion.Main.Formation entry. zhujiang goes to formation 0, fujiang1 to 1
    /// and fujiang2 to 2, while fujiang3 and fujiang4 are checked but add nothing.
    /// </summary>
    public GameObject zhujiang;
    public GameObject fujiang1;
    public GameObject fujiang2;
    public GameObject fujiang3;
    public GameObject fujiang4;

    /// <summary>
    /// These are enemy grid slots named monstorXY for cell (X, Y). GetStage passes each one to
    /// CreateMonstor with index (X, Y), where X runs 0 to 4 and Y runs 0 to 5, giving up to 30
    /// enemies; empty slots place nothing.
    /// </summary>
    public GameObject monstor00;
    public GameObject monstor01;
    public GameObject monstor02;
    public GameObject monstor03;
    public GameObject monstor04;
    public GameObject monstor05;

    public GameObject monstor10;
    public GameObject monstor11;
    public GameObject monstor12;
    public GameObject monstor13;
    public GameObject monstor14;
    public GameObject monstor15;

    public GameObject monstor20;
    public GameObject monstor21;
    public GameObject monstor22;
    public GameObject monstor23;
    public GameObject monstor24;
    public GameObject monstor25;

    public GameObject monstor30;
    public GameObject monstor31;
    public GameObject monstor32;
    public GameObject monstor33;
    public GameObject monstor34;
    public GameObject monstor35;
    public GameObject monstor40;
    public GameObject monstor41;
    public GameObject monstor42;
    public GameObject monstor43;
    public GameObject monstor44;
    public GameObject monstor45;
    /// <summary>
    /// LvUp uses this level for the skeleton templates, while the 大菠萝 and 黑木耳 branches use fixed
    /// levels 100 and 1 instead.
    /// </summary>
    public int StageLv;

    /// <summary>
    /// Every unit of a kind shares one of these character templates. Their name is overwritten just
    /// before each Create call, so only the value at call time matters, and the field keeps the
    /// last name used.
    /// </summary>
    BaseCharacter BC_monstor1;
    BaseCharacter BC_monstor2;
    BaseCharacter BC_boss;
    BaseCharacter BC_zhujiang;
    BaseCharacter BC_fujiang1;
    BaseCharacter BC_fujiang2;
    BaseCharacter BC_HME;

    /// <summary>
    /// Start builds these skill templates, and GetStage and CreateMonstor clone them into each
    /// unit's instItems[0]. For that reason Start must finish building them before GetStage runs.
    /// </summary>
    BaseEquip BE_KAISHANPI;
    BaseEquip BE_fujiang2;
    BaseEquip BE_boss;
    BaseEquip BE_bossH;
    BaseEquip BE_YYZ;
    BaseEquip BE_BLP;

    /// <summary>
    /// Start resets these progress flags, and of them only hasTeachChange is set true, by
    /// TeachChange.
    /// </summary>
    bool hasTeachSkill = false;
    bool hasTeachAttack = false;
    bool hasTeachChange = false;
    bool hasBossAppear = false;
    bool hasMonstorTalk = false;
    bool hasGuanyuTalk = false;
    GameObject bossFx;

    /// <summary>
    /// GetStage fills this stage description and hands it to Assign.Instance().CurStagte.stage.
    /// </summary>
    BaseStage st;
    // Use this for initialization
    void Start()
    {
        // Update reads waitSeconds only when the timer fires, so the 3.0 assigned after
        // WaitASecond below supersedes this 1.0, and the first wait lasts 3 seconds.
        waitSeconds = 1.0f;
        st = new BaseStage();
        // This keeps the parent object alive across scene loads, and ShowNextStage destroys it
        // explicitly when the tutorial ends.
        Object.DontDestroyOnLoad(transform.parent.gameObject);
        // The player's Mansion is saved so the tutorial can work with a fresh one holding only the
        // heroes GetStage adds; ShowNextStage puts the saved one back.
        OraMansion = Mansion.Main;
        Mansion.Main = new Mansion();
        BE_KAISHANPI = new BaseEquip();
        BE_KAISHANPI.castTargetType = BaseEquip.TARGETTYPE.竖排格子;
        BE_KAISHANPI.condition = BaseEquip.EFFECTCONDITION.玩家选择;
        BE_KAISHANPI.Cooldown = 1;
        BE_KAISHANPI.fx = "FX_KaiShanPi";
        BE_KAISHANPI.useCount = 1;
        BE_KAISHANPI.key = "I002";
        BE_KAISHANPI.name = "开山劈";
        BE_KAISHANPI.spend = 0;
        BE_KAISHANPI.description = "对一竖排范围进行攻击，对其中的每个敌人均造成造成3000点伤害。1回合冷却。";
        // This single effect adds -3000 to the 血量 attribute of each target in the chosen column,
        // with duration 0.
        BaseEquip.Effect ef = new BaseEquip.Effect();
        {
            ef.fxName = "FX_HengSaoHit";
            ef.Value = -3000;
            ef.modifier =BaseEquip.Effect.MODIFIER.Added;
            ef.effectAttrube = BaseEquip.Effect.EFFECTATTRIBUTE.血量;
            ef.hurtEft = BaseEquip.Effect.HURTEFFECT.无;
            ef.targetType = BaseEquip.TARGETTYPE.竖排格子;
            ef.duration = 0;
        }
        BE_KAISHANPI.effects.Add(ef);

        BE_YYZ = new BaseEquip();
        BE_YYZ.castTargetType = BaseEquip.TARGETTYPE.可见全体;
        BE_YYZ.condition = BaseEquip.EFFECTCONDITION.立即触发;
        BE_YYZ.Cooldown = 14;
        BE_YYZ.fx = "FX_YanYueZhan";
        BE_YYZ.useCount = 1;
        BE_YYZ.key = "I003";
        BE_YYZ.name = "偃月斩";
        BE_YYZ.spend = 0;
        BE_YYZ.skillType = BaseEquip.TYPE.物理;
        BE_YYZ.description = "选择全体进行攻击，对其中的每个敌人均造成3000的[ff3600]物理伤害。14回合冷却。";
        BaseEquip.Effect ef2 = new BaseEquip.Effect();
        {
            ef2.fxName = "FX_HengSaoHit";
            ef2.Value = -3000;
            ef2.modifier = BaseEquip.Effect.MODIFIER.Added;
            ef2.effectAttrube = BaseEquip.Effect.EFFECTATTRIBUTE.血量;
            ef2.hurtEft = BaseEquip.Effect.HURTEFFECT.无;
            ef2.targetType = BaseEquip.TARGETTYPE.全体可见敌军;
            ef2.duration = 0;
        }
        BE_YYZ.effects.Add(ef2);

        BE_BLP = new BaseEquip();
        BE_BLP.castTargetType = BaseEquip.TARGETTYPE.可见全体;
        BE_BLP.condition = BaseEquip.EFFECTCONDITION.立即触发;
        BE_BLP.Cooldown = 14;
        BE_BLP.fx = "FX_BenLeiPo";
        BE_BLP.useCount = 1;
        BE_BLP.key = "I007";
        BE_BLP.name = "奔雷破";
        BE_BLP.spend = 0;
        BE_BLP.skillType = BaseEquip.TYPE.物理;
        BE_BLP.description = "选择全体进行攻击，对其中的每个敌人均造成3000的[ff3600]物理伤害。14回合冷却。";
        // The values match the BE_YYZ effect, except that targetType is 可见全体 rather than 全体可见敌军.
        BaseEquip.Effect ef3 = new BaseEquip.Effect();
        {
            ef3.fxName = "FX_HengSaoHit";
            ef3.Value = -3000;
            ef3.modifier = BaseEquip.Effect.MODIFIER.Added;
            ef3.effectAttrube = BaseEquip.Effect.EFFECTATTRIBUTE.血量;
            ef3.hurtEft = BaseEquip.Effect.HURTEFFECT.无;
            ef3.targetType = BaseEquip.TARGETTYPE.可见全体;
            ef3.duration = 0;
        }
        BE_BLP.effects.Add(ef3);

        
        
        BE_fujiang2 = new BaseEquip();
        BE_fujiang2.castTargetType = BaseEquip.TARGETTYPE.单人;
        BE_fujiang2.condition = BaseEquip.EFFECTCONDITION.玩家选择;
        BE_fujiang2.Cooldown = 1;
        BE_fujiang2.fx = string.Empty;
        BE_fujiang2.useCount = 1;
        BE_fujiang2.key = "I034";
        BE_fujiang2.name = "肾击";
        // spend is 50 here, while the other templates use 0. The two effects below both last 3
        // turns: one applies -1260 to 血量, and the other applies 禁止行动 with the 眩晕 hurt effect.
        BE_fujiang2.spend = 50;
        BE_fujiang2.description = "使目标在3回合内被眩晕，并持续受到1260点伤害。消耗自身50点血量，1回合冷却。";
        BaseEquip.Effect ef5 = new BaseEquip.Effect();
        {
            ef5.fxName = "FX_ShenJi";
            ef5.Value = -1260;
            ef5.modifier = BaseEquip.Effect.MODIFIER.Added;
            ef5.effectAttrube = BaseEquip.Effect.EFFECTATTRIBUTE.血量;
            ef5.hurtEft = BaseEquip.Effect.HURTEFFECT.无;
            ef5.targetType = BaseEquip.TARGETTYPE.单人;
            ef5.duration = 3;
        }
        BaseEquip.Effect ef6 = new BaseEquip.Effect();
        {
            ef6.fxName = "FX_XuanYunDanDu";
            ef6.Value = 0;
            ef6.modifier = BaseEquip.Effect.MODIFIER.Added;
            ef6.effectAttrube = BaseEquip.Effect.EFFECTATTRIBUTE.禁止行动;
            ef6.hurtEft = BaseEquip.Effect.HURTEFFECT.眩晕;
            ef6.targetType = BaseEquip.TARGETTYPE.单人;
            ef6.duration = 3;
        }
        BE_fujiang2.effects.Add(ef5);
        BE_fujiang2.effects.Add(ef6);



        
        BE_boss = new BaseEquip();
        BE_boss.castTargetType = BaseEquip.TARGETTYPE.自己;
        BE_boss.condition = BaseEquip.EFFECTCONDITION.被攻击;
        BE_boss.Cooldown = 1;
        BE_boss.fx = string.Empty;
        BE_boss.useCount = 1;
        BE_boss.key = "I001";
        BE_boss.name = "火雨";
        BE_boss.spend = 0;
        // useCount ends at 0 because this line overrides the 1 assigned above, and BE_bossH does
        // the same.
        BE_boss.useCount = 0;
        BE_boss.conditionValue = 60;
        BaseEquip.Effect bef = new BaseEquip.Effect();
        {
            bef.fxName = "FX_HuoQiuExplosion";
            bef.Value = -25000;
            bef.modifier = BaseEquip.Effect.MODIFIER.Added;
            bef.effectAttrube = BaseEquip.Effect.EFFECTATTRIBUTE.血量;
            bef.hurtEft = BaseEquip.Effect.HURTEFFECT.烧焦;
            bef.targetType = BaseEquip.TARGETTYPE.己方全体;
            bef.duration = 0;
        }
        BE_boss.effects.Add(bef);
        
        
        BE_bossH = new BaseEquip();
        BE_bossH.castTargetType = BaseEquip.TARGETTYPE.自己;
        BE_bossH.condition = BaseEquip.EFFECTCONDITION.血量减少到;
        BE_bossH.Cooldown = 1;
        BE_bossH.fx = string.Empty;
        BE_bossH.useCount = 1;
        BE_bossH.key = "I109";
        BE_bossH.name = "召唤同伴";
        BE_bossH.spend = 0;
        BE_bossH.useCount = 0;
        BE_bossH.conditionValue = 60;
        BaseEquip.Effect bef2 = new BaseEquip.Effect();
        {
            bef2.fxName = string.Empty;
            bef2.Value = 10;
            bef2.modifier = BaseEquip.Effect.MODIFIER.Added;
            bef2.effectAttrube = BaseEquip.Effect.EFFECTATTRIBUTE.召唤;
            bef2.targetType = BaseEquip.TARGETTYPE.自己;
            // The summon key matches the one Start registers in BaseCharacter.MonsterList with
            // BC_monstor1, and the effect pairs with the 血量减少到 condition at conditionValue 60.
            bef2.SummonObj = "黑骑士";
            bef2.duration = 0;
        }
        BE_bossH.effects.Add(bef2);
        
        hasTeachSkill = false;
        hasTeachAttack = false;
        hasBossAppear = false;
        hasMonstorTalk = false;
        hasTeachChange = false;
        // GetStage must run after the templates exist and after Mansion.Main is replaced, because
        // it clones the templates and adds heroes to the new Mansion.
        GetStage();
        GameDate.Instance().IsNewerMode = true;
        // This registers BC_monstor1 under the key used by BE_bossH's summon effect, and OnDestroy
        // clears the list so a later run can register it again.
        BaseCharacter.MonsterList.Add("黑骑士", BC_monstor1);
        // LoadBattle runs only after GetStage has filled levelDate and the roster.
        Assign.Instance().LoadBattle();
        // This starts the script: after the first wait, Update calls BeginStory.
        OnWaitEnd = new CBWait(BeginStory);
        WaitASecond(1);
        waitSeconds = 3.0f;
       
    }
    float waitSeconds;
    // Update is called once per frame
    void Update()
    {
        // Nothing advances until a Room instance exists, so a wait can run past waitSeconds and
        // then fire on the first frame the room appears.
        if (Room.Instance() == null)
        {
            return;
        }
        // This fires once per WaitASecond call, since a StartTime of 0 with StroyBegin false means
        // no wait is pending. For example, WaitASecond at Time.time 10.0 with waitSeconds 5 fires
        // on the first frame after 15.0.
        if (Time.time - StartTime > waitSeconds && StroyBegin && StartTime != 0.0f)
        {
            if (OnWaitEnd != null)
            {
                OnWaitEnd(1);
            }
           
            // The reset happens after the callback, so a callback that called WaitASecond directly
            // would have its wait cancelled here; the shown callbacks instead hook WaitASecond
            // onto a UI end event.
            StartTime = 0.0f;
            StroyBegin = false;
            // This removes the mask that WaitASecond spawned for the wait that just ended.
            Object.DestroyImmediate(WaitMask);
        }
        
    }
    
    /// <summary>
    /// Builds the level: first an entrance at grid (0,0), then up to three heroes, each with a
    /// fixed level, quality and one cloned skill, then the enemy grid. For example, zhujiang gets
    /// quality 3, LvUp(40) and BE_BLP cloned into instItems[0].
    /// </summary>
    public void GetStage()
    {
        st.FloorCount = 1;
        st.name = "史前大作战";
        st.style = "冰川"; 
        BaseStage.NpcInfo npc = new BaseStage.NpcInfo();
        npc.type = BaseStage.NPC_TYPE.钥匙;
        npc.name = "钥匙";
        Assign.Instance().CurStagte.stage =st;
        AssignLiving s_bom = new AssignLiving();
        s_bom.type = BaseStage.NPC_TYPE.入口;
        s_bom.index = new Vector2(0,0);
        s_bom.StructionName = "入口";
        Assign.Instance().levelDate.Add(s_bom);
       
        if (zhujiang != null)
        {
            AssignLiving sborn = new AssignLiving();
            sborn.attribute = new InstCharacter();
            sborn.attribute.name = zhujiang.name;
            sborn.attribute.qualityGrade = 3;
            BC_zhujiang.name = zhujiang.name;
            sborn.attribute.Create(BC_zhujiang);
            sborn.attribute.LvUp(40, BC_zhujiang);
            sborn.attribute.instItems[0] = new InstItem();
            sborn.attribute.instItems[0].Item = new BaseEquip();
            BE_BLP.CloneTo(sborn.attribute.instItems[0].Item);
            Mansion.Main.AddHero(sborn.attribute);
            Mansion.Main.Formation[0] = zhujiang.name;
        }
        // These are the same steps as zhujiang but with level 100 and BE_YYZ; fujiang2 below uses
        // quality 1, level 10 and BE_KAISHANPI.
        if (fujiang1 != null)
        {
            AssignLiving sborn = new AssignLiving();
            sborn.attribute = new InstCharacter();
            sborn.attribute.name = fujiang1.name;
            sborn.attribute.qualityGrade = 3;
            BC_fujiang1.name = fujiang1.name;
            sborn.attribute.Create(BC_fujiang1);
            sborn.attribute.LvUp(100, BC_fujiang1);
            sborn.attribute.instItems[0] = new InstItem();
            sborn.attribute.instItems[0].Item = new BaseEquip();
            BE_YYZ.CloneTo(sborn.attribute.instItems[0].Item);
            Mansion.Main.Formation[1] = fujiang1.name;
            Mansion.Main.AddHero(sborn.attribute);
        }
        if (fujiang2 != null)
        {
            AssignLiving sborn = new AssignLiving();
            sborn.attribute = new InstCharacter();
            sborn.attribute.name = fujiang2.name;
            sborn.attribute.qualityGrade = 1;
            BC_fujiang2.name = fujiang2.name;
            sborn.attribute.Create(BC_fujiang2);
            sborn.attribute.LvUp(10, BC_fujiang2);
            sborn.attribute.instItems[0] = new InstItem();
            sborn.attribute.instItems[0].Item = new BaseEquip();
            BE_KAISHANPI.CloneTo(sborn.attribute.instItems[0].Item);
            Mansion.Main.Formation[2] = fujiang2.name;
            Mansion.Main.AddHero(sborn.attribute);
        }
        if (fujiang3 != null)
        {
            
        }
        if (fujiang4 != null)
        {
           
        }
        // Cells are listed row by row, so levelDate receives enemies in that order after the
        // entrance entry.
        CreateMonstor(monstor00, new Vector2(0, 0));
        CreateMonstor(monstor01, new Vector2(0, 1));
        CreateMonstor(monstor02, new Vector2(0, 2));
        CreateMonstor(monstor03, new Vector2(0, 3));
        CreateMonstor(monstor04, new Vector2(0, 4));
        CreateMonstor(monstor05, new Vector2(0, 5));

        CreateMonstor(monstor10, new Vector2(1, 0));
        CreateMonstor(monstor11, new Vector2(1, 1));
        CreateMonstor(monstor12, new Vector2(1, 2));
        CreateMonstor(monstor13, new Vector2(1, 3));
        CreateMonstor(monstor14, new Vector2(1, 4));
        CreateMonstor(monstor15, new Vector2(1, 5));

        CreateMonstor(monstor20, new Vector2(2, 0));
        CreateMonstor(monstor21, new Vector2(2, 1));
        CreateMonstor(monstor22, new Vector2(2, 2));
        CreateMonstor(monstor23, new Vector2(2, 3));
        CreateMonstor(monstor24, new Vector2(2, 4));
        CreateMonstor(monstor25, new Vector2(2, 5));

        CreateMonstor(monstor30, new Vector2(3, 0));
        CreateMonstor(monstor31, new Vector2(3, 1));
        CreateMonstor(monstor32, new Vector2(3, 2));
        CreateMonstor(monstor33, new Vector2(3, 3));
        CreateMonstor(monstor34, new Vector2(3, 4));
        CreateMonstor(monstor35, new Vector2(3, 5));
        
        CreateMonstor(monstor40, new Vector2(4, 0));
        CreateMonstor(monstor41, new Vector2(4, 1));
        CreateMonstor(monstor42, new Vector2(4, 2));
        CreateMonstor(monstor43, new Vector2(4, 3));
        CreateMonstor(monstor44, new Vector2(4, 4));
        CreateMonstor(monstor45, new Vector2(4, 5));
    }
    /// <summary>
    /// This undoes the global changes Start made to GameDate and BaseCharacter.MonsterList, while
    /// ShowNextStage restores Mansion.Main separately.
    /// </summary>
    void OnDestroy()
    {
        GameDate.Instance().IsNewerMode = false;
        BaseCharacter.MonsterList.Clear();
    }
    /// <summary>
    /// Turns one grid slot into an AssignLiving entry, with the object's name choosing the
    /// template. 骷髅盾兵/骷髅刀兵 use BC_monstor1 and 骷髅枪兵/骷髅斧兵 use BC_monstor2, both at StageLv. 大菠萝 uses
    /// BC_boss at level 100 with BE_boss, and 黑木耳 uses BC_HME as a BOSS at level 1 with BE_bossH.
    /// Any other name still gets an entry with only its name set, without Create or LvUp.
    /// </summary>
    void CreateMonstor(GameObject obj,Vector2 index)
    {
        AssignLiving s_bom = new AssignLiving();
        
        // A null slot adds nothing, not even an empty entry.
        if (obj != null)
                {
                    s_bom.attribute = new InstCharacter();
                    s_bom.attribute.name = obj.name;
                    if (obj.name.Equals("骷髅盾兵") || obj.name.Equals("骷髅刀兵"))
                    {
                        BC_monstor1.name = obj.name;
                        s_bom.attribute.Create(BC_monstor1);
                        s_bom.attribute.LvUp(StageLv, BC_monstor1);
                    }
                    else if (obj.name.Equals("骷髅枪兵") || obj.name.Equals("骷髅斧兵"))
                    {
                        BC_monstor2.name = obj.name;
                        s_bom.attribute.Create(BC_monstor2);
                        s_bom.attribute.LvUp(StageLv, BC_monstor2);
                    }
                    else if (obj.name.Equals("大菠萝"))
                    {
                        BC_boss.name = obj.name;
                        s_bom.attribute.Create(BC_boss);
                        s_bom.attribute.LvUp(100, BC_boss);
                        s_bom.attribute.instItems[0] = new InstItem();
                        s_bom.attribute.instItems[0].Item = new BaseEquip();
                        BE_boss.CloneTo(s_bom.attribute.instItems[0].Item);
                    }
                    else if (obj.name.Equals("黑木耳"))
                    {
                        BC_HME.name = obj.name;
                        BC_HME.roleType = BaseCharacter.ROLE_TYPE.BOSS;
                        s_bom.attribute.Create(BC_HME);
                        s_bom.attribute.LvUp(1, BC_HME);
                        s_bom.attribute.instItems[0] = new InstItem();
                        s_bom.attribute.instItems[0].Item = new BaseEquip();
                        BE_bossH.CloneTo(s_bom.attribute.instItems[0].Item);
                        // skills[0] receives the BE_bossH template itself, while instItems[0]
                        // holds the clone.
                        s_bom.attribute.bsc.skills[0] = BE_bossH;
                        s_bom.dropIndex = 0;
                    }
                    // The index is set for every non-null slot, whether or not its name matched a
                    // branch.
                    s_bom.index = index;
                    Assign.Instance().levelDate.Add(s_bom);
                }
    }
    /// <summary>
    /// First boss step: it spawns FX_BossAoe under Panel_bg, plays three lines, and then swaps its
    /// own OnStoryEnd handler for ShowBossSkillSecond. Removing with a new delegate instance works
    /// because C# delegates compare equal by target and method.
    /// </summary>
    void ShowBossSkill(uint mask)
    {
        bossFx = GameDate.Instance().InitGameObjWithZ("FX_BossAoe", GameDate.ResType.特效, UnityEngine.GameObject.Find("Panel_bg").transform);
        List<string> words = new List<string>();
        words.Add("L-关羽:啊~~~~~你们快撤，我不行了！");
        words.Add("R-赵云:二哥，要死一起死！平仔，你快保护主公离开！");
        words.Add("L-关平:爸爸~~~~~赵叔~~~~~");
        UIStory.Instance.ShowStory(words, 0);
        UIStory.Instance.OnStoryEnd -= new UIStory.DgtStory(ShowBossSkill);
        UIStory.Instance.OnStoryEnd += new UIStory.DgtStory(ShowBossSkillSecond);
    }

    /// <summary>
    /// Unhooks itself so it runs once, spawns the effect again, and deals 59999 physical damage to
    /// ObjHero when that object is found. It then shows the zhezhao mask under Panel1, whose
    /// TweenAlpha is told to call FinalDialog on this object when it finishes, so control continues
    /// from the tween rather than from a UI end event.
    /// </summary>
    void ShowBossSkillSecond(uint mask)
    {
        UIStory.Instance.OnStoryEnd -= new UIStory.DgtStory(ShowBossSkillSecond);
        bossFx = GameDate.Instance().InitGameObjWithZ("FX_BossAoe", GameDate.ResType.特效, UnityEngine.GameObject.Find("Panel_bg").transform);
        GameObject _HeroObj = GameObject.Find("ObjHero");
        if (_HeroObj != null)
        {
            _HeroObj.GetComponent<GuarderLogic>().Hurt(59999, BaseEquip.TYPE.物理, string.Empty, false,null);
        }
        GameObject shitMask = UnityEngine.GameObject.Find("Panel1").transform.FindChild("zhezhao").gameObject;
        if (shitMask != null)
        {
            shitMask.SetActive(true);
            TweenAlpha twa = shitMask.GetComponent<TweenAlpha>();
            if (twa != null)
            {
                twa.eventReceiver = gameObject;
                twa.callWhenFinished = "FinalDialog";
            }
        }
    }
    /// <summary>
    /// The tween callback reaches this method; it shows one line and then calls ShowNextStage when
    /// the story ends.
    /// </summary>
    void FinalDialog()
    {
        List<string> words = new List<string>();
        words.Add("L-小媚:主公，不要气馁，我们一定能东山再起！");
        UIStory.Instance.ShowStory(words, 0);
        UIStory.Instance.OnStoryEnd += new UIStory.DgtStory(ShowNextStage);
    }
    /// <summary>
    /// Ends the tutorial by destroying the parent kept alive by DontDestroyOnLoad, which also
    /// destroys this child and runs OnDestroy. It then restores the saved Mansion and enters the
    /// lobby.
    /// </summary>
    void ShowNextStage(uint mask)
    {
        UIStory.Instance.OnStoryEnd -= new UIStory.DgtStory(ShowNextStage);
        Object.Destroy(transform.parent.gameObject);
        Mansion.Main = OraMansion;
        BtnCreateCharacter.EnterLobby();
    }

    void HeiMuEr_Summon(uint mask)
    {
        //召唤头领黑骑士;
        GuarderLogic _Gd = Room.Instance().VisibleEnemy[0].GetComponent<GuarderLogic>();
        // Casts skill[0] of the GuarderLogic on Room.Instance().VisibleEnemy[0] when that slot is
        // not null.
        if (_Gd.skill[0] != null)
        {
            _Gd.skill[0].Casting();
        }
    }

    /// <summary>
    /// This assigns null to OnWaitEnd and OnStoryEnd before showing its line, dropping any pending
    /// handlers, and then continues to TeachChange.
    /// </summary>
    void StroyAfterAttack2(uint mask)
    {
        OnWaitEnd = null;
        UIStory.Instance.OnStoryEnd = null;
        List<string> words = new List<string>();
        words.Add("L-关羽:平仔当心，换为父上阵！");
        UIStory.Instance.ShowStory(words, 0);
        UIStory.Instance.OnStoryEnd += new UIStory.DgtStory(TeachChange);
    }


    /// <summary>
    /// Update runs this after TeachSkill2's 4-second wait; it shows two lines and hands the story
    /// end to ShowBossSkill.
    /// </summary>
    void StoryAfterTeachSkill2(uint mask)
    {
        OnWaitEnd = null;
        UIHandleTeacher.Instance.OnTeacherEnd -= new UIHandleTeacher.DgtTeacher(StoryAfterTeachSkill2);
        List<string> words = new List<string>();
        words.Add("L-关平:爸比，这老怪血还是那么多啊！");
        words.Add("R-大菠萝:哈哈，怕了吧，该轮到本王攻击了！");
        UIStory.Instance.ShowStory(words, 0);
        UIStory.Instance.OnStoryEnd += new UIStory.DgtStory(ShowBossSkill);
            
    }

    /// <summary>
    /// Second skill prompt, reached after the hero change, with the same two prompts as TeachSkill
    /// but a 4-second wait before StoryAfterTeachSkill2.
    /// </summary>
    void TeachSkill2(uint mask)
    {
        UIStory.Instance.OnStoryEnd -= new UIStory.DgtStory(TeachSkill2);
        List<string> words = new List<string>();
        words.Add("Battle|Skill-bottom1|点击技能图标使用技能！");
        words.Add("Battle|Button_lijichufa_NSkill|点击怪物区域触发！");
        UIHandleTeacher.Instance.ShowTeacher(words, 1, true);
        OnWaitEnd = new CBWait(StoryAfterTeachSkill2);
        UIHandleTeacher.Instance.OnTeacherEnd += new UIHandleTeacher.DgtTeacher(WaitASecond);
        waitSeconds = 4.0f;
    }
    /// <summary>
    /// This fires when the hero-change prompts end, and its story end leads to TeachSkill2.
    /// </summary>
    void DialogTeacherOver(uint mask)
    {
        UIHandleTeacher.Instance.OnTeacherEnd -= new UIHandleTeacher.DgtTeacher(DialogTeacherOver);
        List<string> words = new List<string>();
        words.Add("L-关羽:老妖，尝尝我的大招【偃月斩】！");
        UIStory.Instance.ShowStory(words, 0);
        UIStory.Instance.OnStoryEnd += new UIStory.DgtStory(TeachSkill2);
    }
    /// <summary>
    /// Shows the two hero-change prompts; the teacher end then leads straight to DialogTeacherOver
    /// with no timed wait.
    /// </summary>
    void TeachChange(uint mask)
    {
        UIStory.Instance.OnStoryEnd -= new UIStory.DgtStory(TeachChange);
        hasTeachChange = true;
        List<string> words = new List<string>();
        words.Add("Battle|副将关羽|点击副将头像更换主将！");
        words.Add("Battle|Button_huanjiang|点击确认更换主将！");
        UIHandleTeacher.Instance.ShowTeacher(words, 1, true);
        UIHandleTeacher.Instance.OnTeacherEnd += new UIHandleTeacher.DgtTeacher(DialogTeacherOver);
    }
    /// <summary>
    /// Update calls this as OnWaitEnd after TeachAttack's 2-second wait, and its story end leads to
    /// TeachChange.
    /// </summary>
    void StroyAfterAttack(uint mask)
    {
        UIHandleTeacher.Instance.OnTeacherEnd -= new UIHandleTeacher.DgtTeacher(StroyAfterAttack);
        List<string> words = new List<string>();
        words.Add("L-关羽:普攻伤不了他多少血，云弟，你的技能在冷却，换我上。 ");
        UIStory.Instance.ShowStory(words, 0);
        UIStory.Instance.OnStoryEnd += new UIStory.DgtStory(TeachChange); 
    }
    /// <summary>
    /// Dialog_3 hooks this onto OnStoryEnd. After one prompt, the teacher end starts a 2-second
    /// wait that ends in StroyAfterAttack.
    /// </summary>
    void TeachAttack(uint mask)
    {
        UIHandleTeacher.Instance.OnTeacherEnd -= new UIHandleTeacher.DgtTeacher(TeachAttack);
        List<string> words = new List<string>();
        words.Add("Battle|大菠萝|点击怪物对其进行攻击！");
        UIHandleTeacher.Instance.ShowTeacher(words, 1, true);
        UIHandleTeacher.Instance.OnTeacherEnd += new UIHandleTeacher.DgtTeacher(WaitASecond);
        OnWaitEnd = new CBWait(StroyAfterAttack);
        waitSeconds = 2.0f;
    }
    /// <summary>
    /// This runs when the wall prompt ends, and its story end leads to TeachAttack.
    /// </summary>
    void Dialog_3(uint mask)
    {
        UIHandleTeacher.Instance.OnTeacherEnd -= new UIHandleTeacher.DgtTeacher(Dialog_3);
        List<string> words = new List<string>();
        words.Add("L-大菠萝:三个蝼蚁，我要捏死你们！");
        words.Add("R-赵云:块头挺大，吃我一枪！");
        UIStory.Instance.ShowStory(words, 0);
        UIStory.Instance.OnStoryEnd += new UIStory.DgtStory(TeachAttack);
    }

    /// <summary>
    /// This shows a single prompt, and its teacher end leads to Dialog_3.
    /// </summary>
    void TeacherBlockWall(uint mask)
    {
        UIStory.Instance.OnStoryEnd -= new UIStory.DgtStory(TeacherBlockWall);
        List<string> words = new List<string>();
        words.Add("Battle|Wall_Bright33|点击【亮色格子】翻开它！");
        UIHandleTeacher.Instance.ShowTeacher(words, 1, true);
        UIHandleTeacher.Instance.OnTeacherEnd += new UIHandleTeacher.DgtTeacher(Dialog_3);
    }
    /// <summary>
    /// Update calls this after TeachSkill's 5-second wait. OnWaitEnd is cleared because UI end
    /// events drive the following steps until TeachAttack sets a new one.
    /// </summary>
    void StoryAfterTeachSkill(uint mask)
    {
        UIHandleTeacher.Instance.OnTeacherEnd -= new UIHandleTeacher.DgtTeacher(StoryAfterTeachSkill);
        List<string> words = new List<string>();
        words.Add("L-骷髅盾兵:我死不足惜，大王马上就来了，会为我报仇地！");
        UIStory.Instance.OnStoryEnd += new UIStory.DgtStory(TeacherBlockWall);
        UIStory.Instance.ShowStory(words, 0);
        OnWaitEnd = null;
        
    }
    /// <summary>
    /// Update runs this first skill prompt after BeginStory's 0.2-second wait. OnWaitEnd is set
    /// before the prompts end, and the teacher end starts a 5-second wait through WaitASecond.
    /// </summary>
    void TeachSkill(uint mask)
    {
       
        UIStory.Instance.OnStoryEnd -= new UIStory.DgtStory(TeachSkill);
        List<string> words = new List<string>();
        // UIHandleTeacher.ShowTeacher reads teacher lines as three fields separated by |, while
        // story lines start with L- or R- before the speaker name and a colon.
        words.Add("Battle|Skill-bottom1|点击技能图标使用技能！");
        words.Add("Battle|Button_lijichufa_NSkill|点击怪物区域触发！");
        UIHandleTeacher.Instance.ShowTeacher(words,1,true);
        OnWaitEnd = new  CBWait(StoryAfterTeachSkill);
        UIHandleTeacher.Instance.OnTeacherEnd += new UIHandleTeacher.DgtTeacher( WaitASecond);
        waitSeconds = 5.0f;
    }
    /// <summary>
    /// This is the callback type for the timed wait, and Update passes 1 when it invokes it.
    /// </summary>
    delegate void CBWait(uint i);
    CBWait OnWaitEnd;
    /// <summary>
    /// First scripted step, called by Update after Start's 3-second wait. It queues TeachSkill as
    /// the next timed callback, and when its two story lines end, WaitASecond starts a 0.2-second
    /// wait.
    /// </summary>
    void BeginStory( uint mask)
    {
        OnWaitEnd = new CBWait(TeachSkill);
        List<string> words = new List<string>();
        words.Add("L-骷髅盾兵:中原大陆就剩你们几个了，快快投降！");
        words.Add("R-赵云:妖孽，去死！");
        UIStory.Instance.ShowStory(words, 0);
        UIStory.Instance.OnStoryEnd += new UIStory.DgtStory(WaitASecond);
        waitSeconds = 0.2f;
    }
    /// <summary>
    /// This holds the Time.time at which the current wait began, with 0 meaning no wait is pending.
    /// </summary>
    float StartTime;
    bool StroyBegin = false;
    List<Skill> sk;
    /// <summary>
    /// This holds the mask spawned by WaitASecond and stays null when Panel_bg is missing.
    /// </summary>
    GameObject WaitMask = null;
    /// <summary>
    /// Starts a timed wait that Update completes by calling OnWaitEnd, and ignores the mask
    /// argument. Clearing both UI hooks also removes this method from whichever event called it, so
    /// each hookup fires once and later steps must subscribe again.
    /// </summary>
    void WaitASecond(uint mask)
    {
        StartTime = Time.time;
        StroyBegin = true;
        GameObject panelBg = GameObject.Find("Panel_bg");
        if (panelBg != null)
        {
            WaitMask= GameDate.Instance().InitGameObjWithZ("transparentMask",GameDate.ResType.UI,panelBg.transform);
        }
        UIHandleTeacher.Instance.OnTeacherEnd = null;
        UIStory.Instance.OnStoryEnd = null;
    }
    /// <summary>
    /// Start saves Mansion.Main here, and ShowNextStage restores it.
    /// </summary>
    Mansion OraMansion;
}

/// <summary>
/// One placed entry in Assign.Instance().levelDate at a grid index; TempStage fills type and
/// StructionName for the entrance, and attribute for enemies.
/// </summary>
public class AssignLiving
{
    public InstCharacter attribute;
    public UnityEngine.Vector2 index;
    public BaseStage.NPC_TYPE type;
    public BaseStage.ACTION_TYPE actType;
    public string StructionName = null;
    public BaseEquip be;
    public BaseItem bi;
    public byte dropIndex;
}
/// <summary>
/// Pairs a group number with a list of grid indices, and the list starts empty rather than null.
/// </summary>
public class FormGroup
{
    public int Group;
    public List<UnityEngine.Vector2> index = new List<Vector2>();
}
