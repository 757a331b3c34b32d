/*
 * Unity component that runs the confirm dialog for casting a character's skill. InitSkill creates
 * and prepares a skill object through SetContext and shows the confirm table or selection symbols.
 * Update then waits until the skill's MakeSymbel is null or confirmation is set, and after a 0.8 s
 * delay CreateSlashFx spawns a named effect and sets IsFxPlayOver. Once that effect object is
 * gone, checkSlashFx calls CastSkill, which prepares the skill in cast mode, casts it, hides the
 * dialog and subscribes to CastedNull so the caster's CastSkillEvent runs once. The flags IsInit,
 * IsConfirm and IsFxPlayOver carry this progress across frames, and CancelSkill resets it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillDialogConfirm : MonoBehaviour
{
    /// <summary>
    /// b_skill and magician must be set before InitSkill, because SetContext reads both to name and
    /// initialize the skill.
    /// </summary>
    public BaseEquip b_skill = null;
    public GuarderLogic magician = null;
    GameObject ObjMagician;
    public GameObject FujiangShowAnchor;
    public GameObject Dialog;
    public List<UILabel> SkillHelpMsg;

    public Skill skill = null;

    GameObject objskill;

    GameObject SlashFx;

    /// <summary>
    /// IsFxPlayOver is set when the effect is created and cleared in CastSkill. IsInit gates the
    /// effect countdown in Update.
    /// </summary>
    bool IsFxPlayOver;
    bool IsInit;

    private bool IsConfirm;

    public GameObject ConfirmTable;

    Transform fx_choose;

    private float timecount;

    public UISprite SkillRange;//引用挂载在gui上的UISprite
    public UISlider SkillTime;//引用挂载在gui上的UISlider

    private float StartTime;

    /// <summary>
    /// Zero means the delay has not started. Otherwise the field holds the Time.time at which
    /// waiting began.
    /// </summary>
    float DelayShowSlashFx = 0;//延迟时间显示进入界面

    void Start()
    {
        timecount = 0;
    }
    // Update is called once per frame
    void Update()
    {


        // Nothing runs until SetContext has assigned a skill.
        if (skill == null)
            return;

        if (skill.IsPassive)
        {
            // On the first frame with the dialog active, timecount is stamped. More than 4 seconds
            // later, the fx_chose child under the Skill object is removed and the stamp is reset.
            if (Dialog.activeInHierarchy && timecount == 0)
                timecount = Time.time;
            else if (Time.time - timecount > 4f && Dialog.activeInHierarchy)
            {
                timecount = 0;
                GameObject room = GameObject.Find("Skill");
                fx_choose = room.transform.FindChild("fx_chose");

                if (fx_choose != null)
                {


                    DestroyImmediate(fx_choose.gameObject);
                }
            }
        }

        if (Dialog != null && Dialog.activeInHierarchy)
        {
            // Only the first non-null target decides the help text. A target in group 0 shows
            // entry 1, any other group shows entry 0, so SkillHelpMsg needs at least two entries.
            foreach (GameObject g in skill.CastingTargets)
            {
                if (g == null)
                    continue;

                if (g.GetComponent<GuarderLogic>().Group == 0)
                {
                    SkillHelpMsg[1].gameObject.SetActive(true);
                    SkillHelpMsg[0].gameObject.SetActive(false);
                }
                
                else
                {
                    SkillHelpMsg[1].gameObject.SetActive(false);
                    SkillHelpMsg[0].gameObject.SetActive(true);
                }
                break;
            }
        }

        checkSlashFx();

        // Skills with the 玩家选择 condition wait while MakeSymbel is still set. All other skills wait
        // for IsConfirm, which ConfirmSkill sets.
        if (!IsFxPlayOver && IsInit)
        {
            if (skill.mSkill.condition == BaseEquip.EFFECTCONDITION.玩家选择)
            {
                if (skill.MakeSymbel != null)
                    return;

            }

            else
            {
                if (!IsConfirm)
                    return;
            }

            if (DelayShowSlashFx == 0)
                DelayShowSlashFx = Time.time;

            // For example, if the stamp is 10.0 s, the effect is created on the first frame after
            // 10.8 s. CreateSlashFx then clears IsInit, so this block does not run again.
            if (Time.time - DelayShowSlashFx > 0.8f && DelayShowSlashFx != 0)
            {
                CreateSlashFx();
                DelayShowSlashFx = 0;
            }

        }


    }

    public void checkSlashFx()
    {      
        if (IsFxPlayOver && SlashFx == null)
        {
            CastSkill();
        }
    }
    //创建闪电特效
    public void CreateSlashFx()
    {      
        // Clearing both flags stops Update from creating a second effect for the same cast.
        IsConfirm = false;
        IsInit = false;
        if (Room.Instance().SkSlBlock != null)
        {
            Room.Instance().SkSlBlock.DisAbleSelectFx();
        }
        string str;
        // The effect prefab depends on the group of the casting unit.
        if(skill.mSponsor.GetComponent<GuarderLogic>().Group == 0)
            str = "UI-FX_BiSha01";
        else
            str = "UI-FX_BiSha02";

        SlashFx = GameDate.Instance().InitGameObjWithZ(str, GameDate.ResType.特效, GameObject.Find("Panel1").transform);
        // The skill name is written only if the spawned effect has a child called Name with a
        // label.
        Transform bb = SlashFx.transform.FindChild("Name");
        if (bb != null)
        {
            bb.GetComponent<UILabel>().text = b_skill.name;
        }

        // checkSlashFx casts the skill once this flag is set and the effect object has been
        // destroyed.
        IsFxPlayOver = true;
        skill.RecoverSelectSymbol();

        if (Dialog != null)
            Dialog.SetActive(false);
    }
    //技能初始化
    public void SetContext()
    {
        // The new skill object is registered as SkillManager's ReadySkill and initialized with
        // b_skill and the caster's object. Every later use of skill depends on this step.
        objskill = GameDate.Instance().InitGameObjWithZ("ObjSkill", GameDate.ResType.UI, GameObject.Find("SkillManger").transform);
        objskill.name = magician.attribute.attribute.name + b_skill.name;
        SkillManager.Instance().ReadySkill = objskill;
        skill = objskill.GetComponent<Skill>();
        // ObjMagician is optional and is supplied through SetObjMagician.
        if (ObjMagician != null)
            ObjMagician.GetComponent<MagicianLg>().ObjSkill = skill;
        skill.Initial(b_skill, magician.gameObject);
    }
    //创建符将选择界面
    public void InitSkill()
    {
        IsConfirm = false;
        SetContext();

        // Passive skills skip preparation and the selection UI, but they still get the range
        // sprite below.
        if (!skill.IsPassive)//判断是否是被动技能
        {
            StartTime = Time.time;
            if (skill.Prepare(true))//传入true，直接使用技能选择界面
            {
                IsInit = true;
                skill.CreateSelectSymbol();
                Room.Instance().IdelTime = Time.time;
                UnityEngine.GameObject.Destroy(Room.Instance().Finger);
                // The confirm table appears only for conditions other than 玩家选择, because only
                // those wait for IsConfirm.
                if (skill.mSkill.condition != BaseEquip.EFFECTCONDITION.玩家选择 && ConfirmTable != null)
                    ConfirmTable.SetActive(true);
            }
//自动攻击的时候，看不到技能效果，这里判断是否为自动模式，不是则弹出看不到技能界面
            else if (!Room.Instance().IsAutoMode)
            {
                // When preparation fails outside auto mode, the error 9083u is shown, ReadySkill
                // is cleared and the range sprite is not set. In auto mode the code falls through
                // with IsInit still false, so Update never starts the effect.
                UIShowMsgError.Instance.OnShowErrorInfo(9083u);
                SkillManager.Instance().ReadySkill = null;
                return;
            }
        }

         // The sprite is chosen from the enum member's name: a name containing 全体 uses 全屏, one
         // containing 单 uses 单体, and any other name is used directly as the sprite name.
         string rangeType = skill.mSkill.castTargetType.ToString();
         if(rangeType.Contains("全体"))
         {
             SkillRange.spriteName = "全屏";
         }
         else if(rangeType.Contains("单"))
         {
             SkillRange.spriteName = "单体";
         }
             else
                 SkillRange.spriteName = rangeType;
    }
    //释放技能
    void CastSkill()//进入技能攻击
    {
        GameObject room = GameObject.Find("Skill");
        if (room != null)
        {
            fx_choose = room.transform.FindChild("fx_chose");

            if (fx_choose != null)
            {


                DestroyImmediate(fx_choose.gameObject);
            }

            if (magician == null || b_skill == null)
                return;

        }

        // Clearing the flag first keeps checkSlashFx from calling CastSkill again on the next
        // frame.
        IsFxPlayOver = false;

        if (!skill.Prepare(false))//传入false，直接使用技能释放
        {
            // In auto mode a failed cast-mode Prepare still continues to Casting.
            if (!Room.Instance().IsAutoMode)
            {
                UIShowMsgError.Instance.OnShowErrorInfo(9083u);
                SkillManager.Instance().ReadySkill = null;
                GameObject.Destroy(objskill);
                return;
            }
        }

        skill.Casting();
        SelfDisable();

        if (ObjMagician != null)
            ObjMagician.GetComponent<MagicianLg>().ShowCoolDown();

        // The handler is attached after Casting and removes itself when called, so CastSkillEvent
        // fires once per cast.
        skill.CastedNull +=new Skill.CallBackNull(activeSkillEvent);
    }

    


    void activeSkillEvent()
    {

        if (skill != null)
        {
            skill.CastedNull -= activeSkillEvent;
            if (magician != null && magician.CastSkillEvent != null)
                magician.CastSkillEvent();
        }
            
    }
//调用者
    public void SetObjMagician(GameObject obj)
    {
        ObjMagician = obj;
    }
   
  
    void ShowFuJiang()
    {
    }

    void SelfDisable()
    {
        if(ConfirmTable != null)
            ConfirmTable.SetActive(false);

        if (Dialog != null)
            Dialog.SetActive(false);
    }


    void ConfirmSkill()
    {   
        // Update reads this flag to start the 0.8 s countdown for skills whose condition is not
        // 玩家选择.
        IsConfirm = true;
    }
    void CancelSkill()
    {
        // Clearing IsInit stops the pending effect. The rest restores the selection symbols,
        // interrupts the skill, hides the UI and clears SkillManager's ready state.
        IsInit = false;
        ConfirmTable.SetActive(false);
        if (skill != null)
        {
            skill.RecoverSelectSymbol();
            skill.Interapted();
        }

        if (Dialog != null)
            Dialog.SetActive(false);

        if (Room.Instance().SkSlBlock != null)
        {

            Room.Instance().SkSlBlock.DisAbleSelectFx();
        }

        SkillManager.Instance().IsReady = false;
    }

}
