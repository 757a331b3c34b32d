/*
 * Drives one hero in a battle formation slot. Update initialises the hero once, after Room has
 * people, from the stage formation entry at FormationSlot. It then watches the GuarderLogic's HP:
 * it spawns a dying effect at low health, removes it otherwise, and on reaching zero marks the
 * hero dead and counts it in Room once. InitHero resets the GuarderLogic, rebuilds skills through
 * InitSkill, replaces the model under Slot and raises InitHeroEvent. Skills live in three parallel
 * lists, Logic.skill, objskill and skillIcon, which ResetCoolDown uses to find each skill's icon.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroLogic : MonoBehaviour
{
    public enum ACTION_STATE
    {
        IDEL,
        HURT,
        DEAD,
        ATTACK,
        SHOW
    }
    /// <summary>
    /// Set in Start, so with several HeroLogic components the one started last is the instance.
    /// </summary>
    public static HeroLogic Instance = null;
    public GameObject MySelf;
    public bool isMine { get; set; }
    public GameObject Slot;
    public GuarderLogic Logic;
    public GameObject fx_hurt;
    public ACTION_STATE state { get; set; }
    public List<MagicianLg> HeroSkills;

    public delegate void SomeEvent();
    public SomeEvent InitHeroEvent;
    public int FormationSlot;

    float delaytime = 0f;
    GameObject fx_dying = null;
    List<GameObject> fx_swith_hero_warring = null;

    private Animation m_anim;
    private float m_idelTime;
    private bool isLive = true;
    private GameObject msg;

    void Awake()
    {
        objskill = new List<GameObject>();
    }
    void Start()
    {
        fx_swith_hero_warring = new List<GameObject>();
        Instance = this;
    }

    List<GameObject> objskill;
    List<int> skillIcon = new List<int>();

    GameObject hero;

    public bool isInit = false;
    // Update is called once per frame
    void Update()
    {
        // isInit is raised before InitHero runs, so the formation hero is loaded at most once even
        // if later frames still see people in the room.
        if (!isInit && Room.Instance().People.Count != 0)
        {
            isInit = true;
            InitHero(Assign.Instance().CurStagte.stage.MyFormation[FormationSlot]);
            Room.Instance().IsInitHero = isInit;
        }

        // Until InitHero has assigned an attribute, none of the health tracking below runs.
        if (Logic.attribute == null || Logic.attribute.attribute == null)
        {
            return;
        }

        if (isLive == true)
        {
            // The dying effect shows at or below 20% of maximum life; for example, with a maximum
            // of 500 it appears once HP drops to 100.
            if (Logic.HP <= Logic.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) * 0.2f)
            {
                if (fx_dying == null)
                {
                    fx_dying = GameDate.Instance().InitGameObjWithZ("FX_Dying", GameDate.ResType.特效, GameObject.Find("Panel_bg").transform);
                }
            }
            else
            {
                if (fx_dying != null)
                {
                    GameObject.Destroy(fx_dying);
                }
            }

            // isLive is cleared here, so HeroDeadCount rises only once per death; a later InitHero
            // sets isLive back to true.
            if (Logic.HP <= 0)
            {
                isLive = false;
                Room.Instance().HeroDeadCount++;
            }

        }
        else
        {
                if (fx_dying != null)
                {
                    GameObject.Destroy(fx_dying);
                }
        }




    }

    /// <summary>
    /// Takes the hero from the currently selected UICorpsGrid and clears the old model and skill
    /// objects first. It does nothing when no grid is selected or the grid holds no character.
    /// </summary>
    public void InitHero()
    {
        if (UICorpsGrid.CurGrid == null) return;
        InstCharacter c = UICorpsGrid.CurGrid.UIHero.InstChar;
       
        if (c != null)
        {
            RemoveHero();
            InitHero(c);
        }



    }

    public void InitHero(InstCharacter newHero)
    {
        if (newHero == null) return;
        state = ACTION_STATE.IDEL;
        isLive = true;

        if (Logic != null)
        {
            Logic.isLive = true;
            Logic.State = GuarderLogic.ACTION_STATE.IDEL;
            Logic.attribute = new AssignLiving();
            Logic.attribute.attribute = newHero;
            Logic.IsHurt += IsHurt;
            Logic.State = GuarderLogic.ACTION_STATE.IDEL;
            Logic.Group = 0;
            Logic.IsMasterSkilleffect = true;

            Logic.AttackType = newHero.bsc.atkType;


            // Clearing all three lists together keeps Logic.skill, objskill and skillIcon aligned
            // before InitSkill appends fresh entries.
            if (Logic.skill != null &&objskill != null)
            {
                RemoveHero();
                Logic.skill.Clear();
                objskill.Clear();
                skillIcon.Clear();
            }
            InitSkill();
            if (Slot != null)
            {
                if (hero != null)
                {
                    GameObject.Destroy(hero);
                }
                hero = GameDate.Instance().InitGameObj(newHero.bsc.name, GameDate.ResType.角色, Slot.transform);
                hero.transform.parent = Slot.transform;
                hero.transform.localScale = new Vector3(1, 1, 1);
                hero.transform.localPosition = new Vector3(0, 0, 0);
                hero.name = "animation";
                Logic.Avator = hero;
            }

            Logic.InitAttribute();
            Logic.UpdateInfo();
        }
        m_idelTime = Time.time;

        // This reads Logic.attribute, so it depends on Logic having been non-null in the block
        // above.
        UIPlayFxQuality qualityScript = this.GetComponent<UIPlayFxQuality>();
        if (qualityScript != null)
        {
            qualityScript.QualityGarde = Logic.attribute.attribute.qualityGrade;
        }
        if (this.InitHeroEvent != null)
        {
            InitHeroEvent();
        }

    }

    /// <summary>
    /// Walks the hero's item slots by index and skips empty slots, non-BaseEquip items and skills
    /// whose unlockLv is above the hero's level. For example, a level 5 hero skips an item with
    /// unlockLv 10. Because slots can be skipped, a Logic.skill position can differ from its item
    /// index, so skillIcon records the item index for each added skill. HeroSkills is indexed by
    /// the same i, so it needs at least as many entries as instItems.
    /// </summary>
    public void InitSkill()
    {
        for (int i = 0; i < Logic.attribute.attribute.instItems.Length; i++)
        {
            // 根据开放等级来显示技能图标
            if (Logic.attribute.attribute.instItems[i] == null || !(Logic.attribute.attribute.instItems[i].Item is BaseEquip) || (Logic.attribute.attribute.instItems[i].Item as BaseEquip).unlockLv > Logic.attribute.attribute.Lv) continue;

            if (HeroSkills[i] != null && Logic.attribute.attribute.instItems[i] != null)
            {
                GameObject obj = GameDate.Instance().InitGameObjWithZ("ObjSkill", GameDate.ResType.UI, MySelf.transform);
                Skill s = obj.GetComponent<Skill>();
                Logic.skill.Add(s);
                skillIcon.Add(i);
                s.Initial(Logic.attribute.attribute.instItems[i].Item as BaseEquip, MySelf);
                if (s.IsPassive)
                {
                    s.Prepare(false);
                }
                
                obj.name = Logic.attribute.attribute.name + Logic.attribute.attribute.instItems[i].Item.name;
                objskill.Add(obj);
                GameObject icon = HeroSkills[i].transform.FindChild("Unlock").FindChild("icon").gameObject;
                icon.GetComponent<UISprite>().spriteName = Logic.attribute.attribute.instItems[i].Item.name;
                if (s.IsPassive)
                {
                    s.PassiveSkillEvent += ShowPassSkill;
                }
            }
            
        }


    }
    /// <summary>
    /// Unlike InitSkill, this redraws every non-empty slot's icon without checking item type or
    /// unlock level.
    /// </summary>
    public void FlashSkillIcon()
    {
        for (int i = 0; i < Logic.attribute.attribute.instItems.Length; i++)
        {
            if (HeroSkills[i] != null && Logic.attribute.attribute.instItems[i] != null)
            {
                GameObject icon = HeroSkills[i].Unlock.transform.FindChild("icon").gameObject;
                icon.GetComponent<UISprite>().spriteName = Logic.attribute.attribute.instItems[i].Item.name;
            }
        }
    }
    /// <summary>
    /// Rebinds each active skill to its icon and redraws its remaining cooldown, using the icon
    /// index recorded for each skill.
    /// </summary>
    public void ResetCoolDown()
    {
        for (int i = 0; i < Logic.skill.Count; i++)
        {
            if (Logic.skill[i].IsPassive == false)
            {
                // skillIcon[i] maps the i-th created skill back to the item slot whose icon it
                // belongs to.
                MagicianLg lg = HeroSkills[skillIcon[i]].GetComponent<MagicianLg>();
                lg.ObjSkill = Logic.skill[i];
                lg.RemoveCoolDown();
                lg.ShowCurCoolDown();
            }
        }
    }

    /// <summary>
    /// Matches icons by sprite name, which InitSkill sets to the item name, and replays the scale
    /// and alpha tweens from the start.
    /// </summary>
    public void ShowPassSkill(string name)
    {
        foreach (MagicianLg lg in HeroSkills)
        {
            GameObject icon = lg.transform.FindChild("Unlock").FindChild("icon").gameObject;
            if (icon.GetComponent<UISprite>().spriteName == name)
            {
                TweenScale s = icon.GetComponent<TweenScale>();
                s.Reset();
                s.enabled = true;
                TweenAlpha a = icon.GetComponent<TweenAlpha>();
                a.Reset();
                a.enabled = true;
            }
        }

    }
    public void ResetPassiveSkill()
    {
        foreach (Skill s in Logic.skill)
        {
            if (s.IsPassive)
            {
                s.Finish();
            }
        }
    }

    /// <summary>
    /// Does nothing when no model exists. Each skill is interrupted before its object is destroyed.
    /// objskill itself is left filled; InitHero clears it afterwards.
    /// </summary>
    public void RemoveHero()
    {
        if (hero == null) return;
        GameObject.Destroy(hero);
        foreach (GameObject obj in objskill)
        {
            if (obj != null)
            {
                obj.GetComponent<Skill>().Interapted();
                GameObject.Destroy(obj);
            }
        }
    }

    void IsHurt()
    {
        if (fx_hurt != null)
        {
            fx_hurt.SetActive(true);
        }
    }
    /// <summary>
    /// On teardown, Logic.ATK is written back as the hero's maximum physical attack, truncated to
    /// ushort.
    /// </summary>
    void OnDestroy()
    {
        if (Logic.attribute != null)
        {
            Logic.ATK = (ushort)Logic.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击);
        }
    }
}
