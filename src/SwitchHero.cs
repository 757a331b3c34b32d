/*
 * Swaps the lead hero with a helper during battle. Start enables col_permint only when Gl holds an
 * attribute. OnClick points the "Button_huanjiang" message button inside ShowList's sub-list at
 * this object. Switchhero moves the parent guard's name into Formation slot 0 and uses up one
 * switch. It saves skill cooldowns, rebuilds the hero and clears the helpers, then writes the
 * saved cooldowns back and resets them.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwitchHero : MonoBehaviour
{
    public GuarderLogic Gl = null;
    public Collider col_permint;

    void Start()
    {
        if ( null != Gl && null != col_permint )
        {
                // The collider is on exactly when Gl.attribute is non-null.
                col_permint.enabled =  ( null != Gl.attribute ) ? true : false;
        }
    }
    // Update is called once per frame
    void Update()
    {
    }

    void OnClick()
    {
        ShowList tmp_showList = GetComponent<ShowList>();
        if ( null != tmp_showList )
        {
            if ( null != tmp_showList.SubList )
            {
                GameObject tmp_btnGroupObj = tmp_showList.SubList.transform.FindChild( "GameObject" ).gameObject;
                if ( null != tmp_btnGroupObj )
                {
                    GameObject tmp_Hero = tmp_btnGroupObj.transform.FindChild( "Button_huanjiang" ).gameObject;
                    UIButtonMessage tmp_Message = tmp_Hero.GetComponent<UIButtonMessage>();
                    if ( null != tmp_Message )
                    {
                        // Retargeting makes the swap button send its message to this GameObject.
                        tmp_Message.target = this.gameObject;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 切换英雄
    /// </summary>
    void Switchhero()
    {
       // 交换的怪物，技能CD的问题和交换前一样
        List<ushort>[] skillcd = new List<ushort>[3];
        // The index is declared outside the loop so its final value tells where the name was
        // found; if it was not found, it equals Formation.Length.
        int _swapIndex = 0;
        for ( ; _swapIndex < Mansion.Main.Formation.Length; _swapIndex++ )
        {
            string _guardername = transform.parent.GetComponent<GuarderLogic>().attribute.attribute.bsc.name;
            if ( Mansion.Main.Formation[_swapIndex].Equals( _guardername ) )
            {
                string tmp_first = Mansion.Main.Formation[0];
                // For example, Formation ["A","B","C"] with guard "C" becomes ["C","B","A"] and
                // _swapIndex is 2.
                Mansion.Main.Formation[0] = _guardername;
                Mansion.Main.Formation[_swapIndex] = tmp_first;
                break;
            }
        }
        // Index 0 means the guard already leads, and the self-swap changed nothing; either case
        // returns before any counter or cooldown change.
        if ( _swapIndex <= 0 || _swapIndex >= Mansion.Main.Formation.Length )
            return;
        // The counter never goes below zero, but the swap goes ahead even when it is already zero.
        if ( Room.Instance().SwitchHeroTimes > 0 )
            Room.Instance().SwitchHeroTimes--;

        GameObject heroPos = GameObject.Find( "ObjHero" );
        HeroLogic tmp_hero = heroPos.GetComponent<HeroLogic>();
        // 存储卡牌的CD
        skillcd[0] = new List<ushort>();
        // Formation slot s corresponds to AssistantDate[s-1], so skillcd[0] holds the current
        // cooldowns of the helper who becomes the hero.
        foreach ( Skill tSkillDate in Room.Instance().AssistantDate[_swapIndex - 1].skill )// 后旁助手
        {
            skillcd[0].Add( tSkillDate.CurrentCoolDown );
        }
        skillcd[_swapIndex] = new List<ushort>();
        foreach ( Skill tSkillDate in tmp_hero.Logic.skill )// 前旁Hero
        {
            // The old hero's list takes each skill's full Cooldown rather than its current value,
            // so the hero moving to a helper slot starts fully cooling down.
            skillcd[_swapIndex].Add( (ushort)tSkillDate.mSkill.Cooldown );
        }
        // With s = 1 or 2, 3 - s is the other helper slot and 2 - s is its AssistantDate index;
        // that helper's current cooldowns are kept.
        skillcd[3 - _swapIndex] = new List<ushort>();
        foreach ( Skill tSkillDate in Room.Instance().AssistantDate[2 - _swapIndex].skill ) // 前助手
        {
            skillcd[3 - _swapIndex].Add( tSkillDate.CurrentCoolDown );
        }
        // 移除现在的武将      
        tmp_hero.RemoveHero();
        // 更换武将
        tmp_hero.InitHero( Mansion.Main.GetHero( Mansion.Main.Formation[0] ) );
        // The cooldowns are written back only after the hero and helpers are rebuilt here, so the
        // new skill lists receive them.
        Room.Instance().ClearMagician();
        // 恢复CD
        #region
        for ( int count = 0; count < tmp_hero.Logic.skill.Count; count++ )
        {
            // Each saved list is read by the new skill count, so it must hold at least that many
            // entries.
            tmp_hero.Logic.skill[count].CurrentCoolDown = skillcd[0][count];
        }
        for ( int count = 0; count < Room.Instance().AssistantDate[0].skill.Count; count++ )
        {
            Room.Instance().AssistantDate[0].skill[count].CurrentCoolDown = skillcd[1][count];
        }
        for ( int count = 0; count < Room.Instance().AssistantDate[1].skill.Count; count++ )
        {
            Room.Instance().AssistantDate[1].skill[count].CurrentCoolDown = skillcd[2][count];
        }
        #endregion
        // 重新设置CD
        tmp_hero.ResetCoolDown();
        Room.Instance().AssistantDate[0].GetComponent<HeroLogic>().ResetCoolDown();
        Room.Instance().AssistantDate[1].GetComponent<HeroLogic>().ResetCoolDown();
    }
}
