/*
 * Drives an enemy unit's part in a turn. A click either makes the unit a pending skill's target
 * or, when a hero is available, starts a group attack. BattleSort splits the attackers into waves
 * in BattleSorted, and StartBattleFormGroup sets FormGroupAttack to the wave count and marks the
 * room as in battle. Update runs one wave each time delay seconds pass. At zero it clears the
 * waves and ends the battle state. IsDead, hooked to the unit's death event in Start, spawns drops
 * or pickups at its grid index.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuarderBattle : MonoBehaviour {


    /// <summary>
    /// Pause between waves; each attack sets it to 1.1 on success or 3.1 when Attack fails, so the
    /// next wave waits longer after a failure.
    /// </summary>
    private float delay = 1.1f;

    GameObject m_Target;
    GuarderLogic glHero;

    public GameObject MySelf;

    public GuarderLogic BattleLg;

    int IsAttackTarget;

    bool HeroFirst;

    /// <summary>
    /// Follower counters and lists filled by SetHeroFollowMember and SetEnemyFollowMember;
    /// IsBattleOver reports over only when both counters are zero.
    /// </summary>
    byte FollowAttack;
    float FollowDelay;
    List<GuarderLogic> FollowAttackHero;
    List<GuarderLogic> FollowAttackEnemy;

    byte EnemyFollowAttack;
    float EnemyFollowDelay;
    
    /// <summary>
    /// Waves still to run; counts down from BattleSorted.Count to 0, and its value selects which
    /// wave Update runs next.
    /// </summary>
    int FormGroupAttack;
    /// <summary>
    /// Time.time of the last wave; 0 lets the next check pass at once, as soon as game time exceeds
    /// delay.
    /// </summary>
    float FormGroupDelay;
    List<List<GameObject>> BattleSorted;

	// Use this for initialization
	void Start () {
        if (BattleLg != null)
        {
            // Until ComfirmTarget finds a hero, the object named ObjHero is both the default and
            // the current target.
            BattleLg.DefaultTarget = m_Target = GameObject.Find("ObjHero");

            BattleLg.IsDead += IsDead;
        }


        IsAttackTarget = 0;
	}
	
	// Update is called once per frame
	void Update () {

        // Nothing happens until delay seconds after the previous wave.
        if (Time.time > FormGroupDelay + delay)
        {
            if (FormGroupAttack > 0)
            {
                int num = 0;
                // The clicked unit is the default target; a target found for one member carries
                // over to later members of the same wave.
                GuarderLogic tg = BattleLg;

                foreach (List<GameObject> list in BattleSorted)
                {
                    // Picks wave index Count - FormGroupAttack: with 3 waves, counters 3, 2, 1
                    // select waves 0, 1, 2 in order.
                    if (num == BattleSorted.Count - FormGroupAttack)
                    {
                        int UnavaibleNum = 0;
                        foreach (GameObject gb in list)
                        {
                            if (gb != null)
                            {
                                GuarderLogic lg = gb.GetComponent<GuarderLogic>();
                                // Dead, stunned or unable members are skipped and counted so a
                                // wave where nobody can act is detected below.
                                if (!lg.isLive || lg.isStun || !lg.IsCanAttack)
                                {
                                    UnavaibleNum++;
                                    continue;
                                }
                                GuarderLogic _tg = lg.GetAvaliableTarget();

                                if (_tg != null)
                                {
                                    tg = _tg;
                                }
                                else
                                {
                                    // In auto mode a member without a valid target ends the whole
                                    // sequence and hands the turn over; otherwise the previous
                                    // target is kept.
                                    if (Room.Instance().IsAutoMode)
                                    {
                                        FormGroupAttack = 0;
                                        FormGroupDelay = 0;

                                        Room.Instance().AutoModeBegin = false;
                                        Room.Instance().TurnOver();
                                        return;
                                    }
                                }
                            }

                            // A dead target is replaced by the first living visible enemy of this
                            // unit's group; group 31 members are never picked.
                            if (!tg.isLive)
                            {
                                foreach (GameObject enemy in Room.Instance().VisibleEnemy)
                                {
                                    if (enemy == null) continue;
                                    GuarderLogic lg = enemy.GetComponent<GuarderLogic>();
                                    if (lg.FormGroupId == this.BattleLg.FormGroupId
                                        && lg.isLive
                                        &&  lg.FormGroupId != 31  )
                                    {
                                        tg = lg;
                                        break;
                                    }
                                }

                                // No living replacement: the sequence stops, and the zeroed delay
                                // lets the else branch clear BattleSorted and reset IsInBattle on
                                // a later frame.
                                if (!tg.isLive)
                                {
                                    FormGroupAttack = 0;
                                    FormGroupDelay = 0;
                                    return;
                                }
                            }

                            if (gb != null && tg.isLive)
                            {
                                bool success = true;

                                GuarderLogic auto = gb.GetComponent<GuarderLogic>();
                                // Members with either excluded atkType value make no attack here
                                // and count as a success.
                                if (auto.attribute.attribute.bsc.atkType != BaseCharacter.ATK_TYPE.三回合自动 && auto.attribute.attribute.bsc.atkType != BaseCharacter.ATK_TYPE.每回合自动)
                                {
                                    success = auto.Attack(tg.gameObject, 1);
                                }
                                if (success)
                                {
                                    delay = 1.1f;
                                }
                                else
                                {
                                    delay = 3.1f;
                                }
                            }
                        }

                        FormGroupAttack--;
                        FormGroupDelay = Time.time;

                        // Every member was counted unable (null members are not counted), so the
                        // next wave isn't held back by the delay.
                        if (UnavaibleNum == list.Count)
                        {
                            FormGroupDelay = 0;
                        }

                        break;
                    }
                    num++;
                }
            }
            else
            {
                // Runs once after the last wave: the Count check stops it from resetting
                // IsInBattle every later frame and guards a null list before any battle.
                if (BattleSorted != null && BattleSorted.Count != 0)
                {
                    BattleSorted.Clear();
                    Room.Instance().IsInBattle = false;
                }
            }


        }
	}

    /// <summary>
    /// NGUI click handler. Clicks are ignored in auto mode; otherwise the idle timer is reset and
    /// Room's Finger object destroyed before anything else.
    /// </summary>
    void OnClick()
    {
        if (Room.Instance().IsAutoMode) return;

        Room.Instance().IdelTime = Time.time;
        Destroy(Room.Instance().Finger);

        //释放技能过程
        if (Room.Instance().SkillMode && !Room.Instance().IsInBattle)
        {
            // In skill mode outside a battle, the click picks this unit as the ready skill's
            // target and never starts an attack; the selection is stored even if no skill is
            // ready.
            Room.Instance().SkillTarget_Select = gameObject;

            if (SkillManager.Instance().ReadySkill == null)
            {
                return;
            }

            Skill currentSkill = SkillManager.Instance().ReadySkill.GetComponent<Skill>();

            if (currentSkill == null)
            {
                return;
            }

            currentSkill.IgnorSponorDead = true;

            // The skill's target list is replaced by this single unit before the selection mask
            // updates.
            Room.Instance().HeroDate.LastSkillTarget = new List<GameObject>();
            Room.Instance().HeroDate.LastSkillTarget.Add(gameObject);

            SelectMaskLg.lg.SelectTarget(currentSkill.mSkill.castTargetType, gameObject,true);

            if (currentSkill.mSkill.condition == BaseEquip.EFFECTCONDITION.玩家选择)
            {
                currentSkill.CastingFxCenterPos = gameObject.transform.localPosition;
            }

            currentSkill.RecoverSelectSymbol();

            return;
        }

        // Group 31 units behind a wall reject the click with error 9085 before any target lookup.
        if (BattleLg.FormGroupId == 31 && Room.Instance().CheckIsBlockByWall(BattleLg.attribute.index.x, BattleLg.attribute.index.y))
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9085);
            return;
        }

        ComfirmTarget();//计算出可以攻击的对象

        // ComfirmTarget runs first, so glHero may be updated even when the click stops here
        // because a battle is running or Group is 0.
        if (Room.Instance().IsInBattle || BattleLg.Group == 0) return;
        
        // glHero is null until ComfirmTarget finds a hero; if no hero was ever found the click
        // does nothing.
        if (BattleLg.IsAvailble && glHero != null && glHero.IsAvailble)
        {
            // Attacks start only while no skill is armed; turn and step counters advance once per
            // started attack.
            if (!SkillManager.Instance().IsReady)
            {
                BattleLg.isBusy = true;
                Room.Instance().TurnAdd();
                Room.Instance().StepAdd(1);

                if (BattleLg.isNromalAttackResistance)
                {
                    GameObject eftObj = GameDate.Instance().InitGameObjWithZ("FX_MianYiText", GameDate.ResType.特效, transform.FindChild("Fx_Anchor"));
                    UILabel label = eftObj.transform.FindChild("Anchor").FindChild("Text").GetComponent<UILabel>();
                    if (label != null)
                    {
                        label.text = "普攻免疫";
                    }
                }

                // BattleSort must run before StartBattleFormGroup, which reads BattleSorted.Count.
                BattleSort();//分类攻击人
                StartBattleFormGroup();//设置入口
            }
        }

    }

    public void BattleSort()
    {
        // Group 31 units fight alone: a one-entry dictionary keyed by the unit's name holds only
        // this unit, while other units bring their whole group from Room.
        if (BattleLg.FormGroupId == 31){
            Dictionary<string, List<GameObject>> dic = new Dictionary<string,List<GameObject>>();
            List<GameObject> gbl = new List<GameObject>();
            gbl.Add(BattleLg.gameObject);
            dic.Add(BattleLg.attribute.attribute.name, gbl);
            BattleSorted = Room.Instance().InBattleFromGroup(dic);
        }else{
            Dictionary<string, List<GameObject>> dic = Room.Instance().GetFormGroupbyId(BattleLg.FormGroupId);
            BattleSorted = Room.Instance().InBattleFromGroup(dic);
        }
    }

	void ComfirmTarget(){
        // Takes the first available hero; with an empty list glHero and m_Target keep their
        // previous values.
        List<GuarderLogic> av = Room.Instance().GetAvalibleHero(1, true, false, false);
        if (av.Count > 0)
        {
            glHero = av[0];
            
            m_Target = glHero.gameObject;
        }
	}

    /// <summary>
    /// Builds the hero-side followers. The two follower methods call each other only in opposite
    /// HeroFirst branches, so the mutual calls stop after one hop.
    /// </summary>
    void SetHeroFollowMember()
    {
        FollowAttackHero = new List<GuarderLogic>();

        if (HeroFirst)
        {
            if (Room.Instance().HeroDate.isLive)
            {
                foreach (GuarderLogic gl in Room.Instance().AssistantDate)
                {
                    if (gl.attribute == null) continue;

                    if (gl.isLive)
                    {
                        gl.CurrentTarget = gameObject;
                        FollowAttackHero.Add(gl);
                    }
                }
            }
            else
            {
                foreach (GuarderLogic gl in Room.Instance().AssistantDate)
                {
                    if (gl.attribute == null) continue;

                    // With the main hero dead, the current target is kept out of the joining
                    // assistants.
                    if (gl.isLive && !gl.Equals(m_Target.GetComponent<GuarderLogic>()))
                    {
                        gl.CurrentTarget = gameObject;
                        FollowAttackHero.Add(gl);
                    }
                }
            }

            if (FollowAttackHero.Count == 0)
            {
                
                SetEnemyFollowMember();
            }
            
        }
        else
        {
            if (Room.Instance().HeroDate.isLive)
            {
                FollowAttackHero.Add(Room.Instance().HeroDate);
            }

            foreach (GuarderLogic gl in Room.Instance().AssistantDate)
            {
                if (gl.attribute == null) continue;

                if (gl.isLive)
                {
                    FollowAttackHero.Add(gl);
                    gl.CurrentTarget = gameObject;
                }
            }

            if (FollowAttackHero.Count == 0)
            {
                Room.Instance().IsInBattle = false;
            }
        }

        // Byte counter: more than 255 followers would wrap around.
        FollowAttack = (byte)FollowAttackHero.Count;
        FollowDelay = Time.time;
    }

    void SetEnemyFollowMember()
    {
        FollowAttackEnemy = new List<GuarderLogic>();

        if (HeroFirst)
        {
            foreach (GameObject gameObj in Room.Instance().VisibleEnemy)
            {
                // Only enemies with nonzero ATK follow up; unlike the other branch, the clicked
                // unit is not excluded.
                if (gameObj.GetComponent<GuarderLogic>().ATK != 0)
                {
                    FollowAttackEnemy.Add(gameObj.GetComponent<GuarderLogic>());
                }
            }

            EnemyFollowAttack = (byte)FollowAttackEnemy.Count;

            if (EnemyFollowAttack == 0)
            {
                Room.Instance().IsInBattle = false;
            }
        }
        else
        {
            foreach (GameObject gameObj in Room.Instance().VisibleEnemy)
            {
                if (!gameObj.GetComponent<GuarderLogic>().Equals(BattleLg) && gameObj.GetComponent<GuarderLogic>().ATK != 0)
                {
                    FollowAttackEnemy.Add(gameObj.GetComponent<GuarderLogic>());
                }
            }

            // With no other enemy able to follow, the hero side is set up instead.
            if (FollowAttackEnemy.Count == 0)
            {
                
                SetHeroFollowMember();
            }

            EnemyFollowAttack = (byte)FollowAttackEnemy.Count;

        }
        EnemyFollowDelay = Time.time;
    }

    public void SetCurTarget(GameObject tg)
    {
        m_Target = tg;
    }

    public bool IsBattleOver()
    {
        // Over only when neither side has followers left to act.
        if (FollowAttack != 0 || EnemyFollowAttack != 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Subscribed to BattleLg.IsDead in Start. Returns early without a current stage, so nothing
    /// spawns, not even the PVP key; otherwise spawns a drop, or a pickup for certain battle types,
    /// at the unit's index.
    /// </summary>
    void IsDead()
    {
        Room.Instance().PlayEnemyDeadFx();

        //创建道具
        if (Assign.Instance().CurStagte.stage == null) return;

        BaseStage.NpcInfo npc = Assign.Instance().CurStagte.stage.GetDropInfo(BattleLg.attribute.dropIndex);
        if (npc != null)
        {
            AssignLiving al = Assign.Instance().CreatNpc(npc);
            al.index = BattleLg.attribute.index;
            GameObject res = Room.Instance().CreateNpc(al, true);
            if (res != null)
            {
                res.name = al.StructionName;


                BoxCollider box = res.GetComponentInChildren<BoxCollider>();
                if (box != null)
                {
                    box.enabled = true;
                }

                GameDate.Instance().InitGameObjWithZ("FX_DaoJuChuXian", GameDate.ResType.特效, res.transform);

                // Drops are locked except for group 31 units and one battle type.
                if (BattleLg.FormGroupId != 31 && Assign.Instance().Battletype != BaseStage.BATTLE_TYPE.智勇夺金)
                {
                    res.GetComponentInChildren<NpcLogic>().SetLock(true);
                }

            }
        }
        else//延升出各种没有道具的处理
        {
            //如果当前为征募卫兵则创建浮气
            if (Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.征募卫兵)
            {
                BaseStage.NpcInfo npcTemp = new BaseStage.NpcInfo();
                npcTemp.name = BattleLg.attribute.attribute.name;
                npcTemp.type = BaseStage.NPC_TYPE.魂魄;
                npcTemp.action = BaseStage.ACTION_TYPE.拾取;
                AssignLiving al = Assign.Instance().CreatNpc(npcTemp);
                al.index = BattleLg.attribute.index;
                GameObject npc1 = Room.Instance().CreateNpc(al, true);

                GameDate.Instance().InitGameObjWithZ("FX_ZhengFuChuXian", GameDate.ResType.特效, npc1.transform);
            }

            //如果当前为智勇夺金则创建宝珠
            if (Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.智勇夺金)
            {
                BaseStage.NpcInfo npcTemp = new BaseStage.NpcInfo();
                // Random.Range with int bounds excludes the upper bound, so colorRand is 0 to 3
                // and one of the four names is always set.
                int colorRand = Random.Range(0, 4);
                switch(colorRand)
                {
                    case 0:npcTemp.name = "红宝珠";
                        break;
                    case 1:
                        npcTemp.name = "蓝宝珠";
                        break;
                    case 2:
                        npcTemp.name = "绿宝珠";
                        break;
                    case 3:
                        npcTemp.name = "黄宝珠";
                        break; 
                }

                npcTemp.type = BaseStage.NPC_TYPE.宝珠;
                npcTemp.action = BaseStage.ACTION_TYPE.拾取;
                AssignLiving al = Assign.Instance().CreatNpc(npcTemp);
                al.index = BattleLg.attribute.index;
                GameObject npc1 = Room.Instance().CreateNpc(al, true);

                GameDate.Instance().InitGameObjWithZ("FX_DaoJuChuXian", GameDate.ResType.特效, npc1.transform);
            }
        }

        //跨服PVP判赢
        if (Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.PVP  && Room.Instance().People.Count == 1)
        {
            //创建key
            GameObject res1 = GameDate.Instance().InitGameObjWithZ("ObjKey", GameDate.ResType.UI,transform);

            // The key appears only in PVP once Room.People holds exactly one entry, and sits at
            // this unit's local position.
            res1.transform.localScale = new Vector3(1, 1, 1);
            res1.transform.localPosition = transform.localPosition;
        }

    }

    //设置入口
    public void StartBattleFormGroup()
    {
        // Backdating by delay lets Update's gate pass on the next frame instead of waiting a full
        // delay.
        FormGroupDelay = Time.time - delay;
        FormGroupAttack = BattleSorted.Count;
        // IsInBattle blocks further clicks until Update finishes the waves.
        Room.Instance().IsInBattle = true;
    }
}
