/*
 * Backs one skill button bound to item slot SkillIndex of the hero in Logic. Update fills the
 * confirm dialog's context once the slot holds an item, toggles the unlocked look, updates
 * cooldown from Logic.Energy, and shows a "fx_chose" effect and a guiding finger when an active
 * skill is ready. OnClick opens Dialog and fills it through InitButtonSkill. ShowCoolDown or
 * ShowCurCoolDown set mCooldown, UpdatCoolDown compares it with Logic.Energy each call or turn,
 * and RemoveCoolDown tears the display down.
 */
using UnityEngine;

public class MagicianLg : MonoBehaviour
{
    public GameObject Slot;
    public GameObject fx { get; set; }
    public int SkillIndex = -1;
    public GameObject Dialog;
    public UILabel skillDesc;
    public UILabel skillName;
    public UISprite skillIcon;
    public GameObject magicianAnim;  // 魔术师动画节点
    public UILabel useCount;
    /// <summary>
    /// Energy the skill needs before it is usable; the slider shows Logic.Energy as a fraction of
    /// it.
    /// </summary>
    ushort mCooldown { get; set; }
    public UISlider SkillSLD;
    public SkillDialogConfirm btnConfirm;
    public Skill ObjSkill; //技能
    GameObject mSkillCoolDown;
    private ushort mLastturn;
    public GuarderLogic.SkillListener SkillRisistent;
    public GuarderLogic Logic;
    public GameObject Lock;
    public GameObject Unlock;

    public UILabel Initiative;                          // 主技能文本
    public UILabel Passive;                             // 被动技能文本

    public UILabel physic;
    public UILabel magic;

    void Start()
    {
    }

    void OnClick()
    {

        // No dialog opens while a battle action is running, before a hero is set or for an empty slot.
        if (Logic.attribute == null || Logic.attribute.attribute == null || Logic.attribute.attribute.instItems[SkillIndex] == null || Room.Instance().IsInBattle) return;
        Dialog.SetActive(true);
        InitButtonSkill();
        Room.Instance().IdelTime = Time.time;
        Destroy(Room.Instance().Finger);
        SkillManager.Instance().IsReady = true;
    }
    /// <summary>
    /// While a "Cool down" object from ShowCurCoolDown exists, this shows error 9089, closes the
    /// dialog and returns false. Without a confirm button or hero attribute, it shows error 9083
    /// instead.
    /// </summary>
    bool InitButtonSkill()
    {
        if (btnConfirm != null && Logic.attribute != null)
        {
            if (mSkillCoolDown != null)
            {
                UIShowMsgError.Instance.OnShowErrorInfo (9089);
                Dialog.SetActive(false);
                return false;
            }
            btnConfirm.SetObjMagician(this.gameObject);
            skillDesc.text = Logic.attribute.attribute.instItems[SkillIndex].Item.GetFormateDescription();
            skillName.text = Logic.attribute.attribute.instItems[SkillIndex].Item.name ;
            skillIcon.spriteName = Logic.attribute.attribute.instItems[SkillIndex].Item.name;

                // Any previous preview model is destroyed immediately so a fresh copy, scaled 1.5
                // and playing "idel", becomes the only child.
                if (magicianAnim != null)
                {
                    if (magicianAnim.transform.childCount != 0)
                    {
                        GameObject.DestroyImmediate(magicianAnim.transform.GetChild(0).gameObject);
                    }
                    GameObject anim = null;
                    anim = GameDate.Instance().InitGameObjWithZ(Logic.attribute.attribute.bsc.name, GameDate.ResType.角色, magicianAnim.transform);
                    anim.name = Logic.attribute.attribute.bsc.name;
                    anim.transform.FindChild("offset").transform.localScale = new Vector3(1.5f, 1.5f, 1);
                    anim.transform.FindChild("offset").GetComponentInChildren<Animation>().Play("idel");
                }

                btnConfirm.magician = Logic;

                btnConfirm.b_skill = Logic.attribute.attribute.instItems[SkillIndex].Item as BaseEquip;



                // A useCount of zero is shown as a passive skill; any other count is shown as an
                // active one.
                if (Initiative != null && Passive != null)
                {
                    this.Passive.gameObject.SetActive(btnConfirm.b_skill.useCount == 0);
                    this.Initiative.gameObject.SetActive(!(btnConfirm.b_skill.useCount == 0));
                }

                if (physic != null && magic != null)
                {
                    physic.gameObject.SetActive(btnConfirm.b_skill.skillType == BaseEquip.TYPE.物理);
                    magic.gameObject.SetActive(!(btnConfirm.b_skill.skillType == BaseEquip.TYPE.物理));
                }



            btnConfirm.InitSkill();
            return true;
        }
        UIShowMsgError.Instance.OnShowErrorInfo(9083);
        return false;
    }

    bool hasSet = false;
    // Update is called once per frame
    void Update()
    {
        if (Logic.attribute == null || Logic.attribute.attribute == null)
        {
            return;
        }

        // hasSet limits this setup to once per component. ShowCoolDown, called here, also resets
        // Logic.Energy to zero.
        if (!hasSet && Logic.attribute.attribute.instItems[SkillIndex] != null)
        {
            hasSet = true;
            btnConfirm.magician = Logic;
			btnConfirm.b_skill = Logic.attribute.attribute.instItems[SkillIndex].Item as BaseEquip;
			btnConfirm.SetObjMagician(this.gameObject);
            btnConfirm.SetContext();
            ShowCoolDown();
        }

        bool skillActived = false;

        // With an empty slot or a dead hero, the ready effect and cooldown display are removed and
        // the icon shows as locked.
        if (Logic.attribute == null || Logic.attribute.attribute.instItems[SkillIndex] == null || Logic.GetComponent<GuarderLogic>().isLive == false)
        {
            skillActived = false;
            GameObject.DestroyImmediate(fx);
            RemoveCoolDown();
        }
        else
        {
            skillActived = true;
        }

    

        UpdatCoolDown(); // 更新技能CD
        Unlock.gameObject.SetActive(skillActived);
        // The button cannot be clicked while the cooldown slider is visible.
        collider.enabled = !SkillSLD.gameObject.activeInHierarchy;

        if (Logic.skill.Count > SkillIndex && skillActived == true)
        {
            Skill skill = Logic.skill[SkillIndex];
            if (fx == null)
            {
                if (skill.IsPassive == false && !SkillSLD.gameObject.activeInHierarchy && skill.Prepare(true) == true)
                {
                    fx = GameDate.Instance().InitGameObjWithZ("fx_chose", GameDate.ResType.特效, transform);
                    fx.transform.localPosition = new Vector3(0, 0, -15);
                    fx.name = "fx_chose";
                }
            }
            else
            {

                if (SkillSLD.gameObject.activeInHierarchy)
                {
                    GameObject.DestroyImmediate(fx);
                }
                else if (Dialog.activeInHierarchy == false && !SkillSLD.gameObject.activeInHierarchy)
                {
                    // The finger appears only when the skill is ready, its caster is not casting,
                    // and SkillManager is not already ready. OnClick sets IsReady to true.
                    if (skill.Prepare(true) == true && skill.mSponsor.GetComponent<GuarderLogic>().IsCastSkill == false && SkillManager.Instance().IsReady == false)
                    {
                        Room.Instance().ShowFinger(transform);
                    }
                    else if (skill.Prepare(true) == false)
                    {
                        Room.Instance().RemoveFinger("技能指引");
                    }
                }
            }
        }

    }


    /// <summary>
    /// Starts a full cooldown: Energy is zeroed and mCooldown takes the skill's whole Cooldown.
    /// UpdatCoolDown is then hooked to Room's turn event and run once at once so the slider starts
    /// at zero.
    /// </summary>
    public void ShowCoolDown()
    {
        if (ObjSkill == null)
            return;
        Logic.Energy = 0;
        mCooldown = ObjSkill.mSkill.Cooldown;
        if (mCooldown > 0)
        {
            if (SkillSLD != null)
                SkillSLD.gameObject.SetActive(true);
            Room.Instance().TurnEvent += UpdatCoolDown;
            mLastturn = (ushort)Room.Instance().Turn;
            UpdatCoolDown();
        }
    }

    /// <summary>
    /// Resumes from the skill's remaining CurrentCoolDown instead of the full value, and marks the
    /// cooldown with a spawned "Cool down" object.
    /// </summary>
    public void ShowCurCoolDown()
    {
        if (ObjSkill == null)
            return;
        mCooldown = ObjSkill.CurrentCoolDown;
        if (mCooldown > 0)
        {

            mSkillCoolDown = GameDate.Instance().InitGameObjWithZ("Cool down", GameDate.ResType.UI, transform);
            mLastturn = (ushort)Room.Instance().Turn;
            UpdatCoolDown();

        }
    }

    /// <summary>
    /// For example, with mCooldown 4 and Energy 1, the slider reads 0.25 and CurrentCoolDown
    /// becomes 3. When Energy reaches 4, the display is removed and CurrentCoolDown becomes 0.
    /// </summary>
    void UpdatCoolDown()
    {
        if (SkillSLD != null)
        {
            SkillSLD.sliderValue = Logic.Energy / (float)mCooldown;
        }

        // At zero or below, the bar and turn listener are removed; with energy over the cooldown,
        // the current cooldown stays at zero.
        if (mCooldown - (Logic.Energy ) <= 0)
        {
            RemoveCoolDown();
        }
        if (Logic.skill.Count > SkillIndex)
            Logic.skill[SkillIndex].CurrentCoolDown = (ushort)Mathf.Max(0, mCooldown - Logic.Energy);
    }

    /// <summary>
    /// Removing a handler that is not subscribed leaves a C# event unchanged, so Update can call
    /// this every frame while the hero is dead.
    /// </summary>
    public void RemoveCoolDown()
    {
        Room.Instance().TurnEvent -= UpdatCoolDown;
        GameObject.DestroyImmediate(mSkillCoolDown);
        if (SkillSLD != null)
            SkillSLD.gameObject.SetActive(false);
    }

}
