/*
 * Serves skill data edited in the inspector: each skill has effects, a target type, a trigger
 * condition, a cost and an effect object. BuildDictionary indexes the skills by key and runs in
 * both Awake and Start. FindById scans the list, while FindByKey reads the index. Instance() does
 * not return a scene component; it returns an object made with new.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

// 技能数值加成管理器
[ExecuteInEditMode]
public class SkillDate:MonoBehaviour{
   
    // 编辑器数据

    public UIAtlas iconAtlas;
    public List<BaseSkill> skills = new List<BaseSkill>();  // 技能集合

    private Dictionary<string, BaseSkill> m_dic_skill = new Dictionary<string, BaseSkill>();

    /// <summary>
    /// Built with new, so this object has its own empty skills list, separate from any component's
    /// inspector list.
    /// </summary>
    private static SkillDate mInstance = new SkillDate();
    public static SkillDate Instance()
    {
        return mInstance;
    }
    public enum EFFECTATTRIBUTE
    {
        NONE,
        HP,
        ATTACK,
        POSITION,
        ACTION,
        TARGET,
    };
    public enum TARGETTYPE{
        NONE,
        HERO,
        ONE_ENEMY,
        TWO_ENEMY,
        ALL_ENEMY,
    };
    public enum OPERRATION
    {
        PLUS,
        MULTIPLY,
    };
    public enum MODIFIER
    {
        Added,
        Percent,
    };
    public enum EFFECTCONDITION
    { 
        NONE,
        PLAY_SElECT,
        HERO_DEAD,
        ENEMY_DEAD,
        ENMEY_BORN,
        HP_CONDITION,
        TURN,
        CHANCE,
    };
    public enum HURTEFFECT 
    {
        NONE,
        BURNED,
        FREZZE,
        STUN,
    };
    // 加成效果
    [System.Serializable]
    public class Effect
    {
        public EFFECTATTRIBUTE effectAttrube;
        public OPERRATION oper; 
        public float Value;
        public MODIFIER modifier;
        /// <summary>
        /// lastTime starts at 0 and hurtEft at NONE unless the inspector sets them.
        /// </summary>
        public int lastTime = 0;
        public HURTEFFECT hurtEft = HURTEFFECT.NONE;
    }
    // 被动技能
    [System.Serializable]
    public class BaseSkill
    {
        public int id16;        // 查询ID
        public string key = string.Empty;// 查询Key
        public string description = string.Empty;    // 描述
        public string iconName = string.Empty;  // 图标名
        public string name = string.Empty;

        public UIAtlas iconAtlas;
        public List<Effect> effects = new List<Effect>();   // 效果
        public TARGETTYPE targetType;
        public EFFECTCONDITION condition;
        public float conditionValue;
        public float Cost;
        public GameObject fx;
    }
    
	// 方法-----------------------------------------------------------
    private void Awake()
    {
        BuildDictionary();
    }
    // Use this for initialization
    void Start()
    {       
        BuildDictionary();
    }

    // 生成状态表
    void BuildDictionary()
    {
        // Awake and Start both call this, so the Clear is needed; without it the second call would
        // throw on keys already added.
        m_dic_skill.Clear();
        foreach (BaseSkill s in skills)
        {
            // A duplicate key throws here, so skill keys must be unique.
            m_dic_skill.Add(s.key, s);
        }
    }

    // 通过Id查询BUFF
    public BaseSkill FindById(int id)
    {
        // Returns the first skill whose id16 matches, or null.
        foreach (BaseSkill s in skills)
        {
            if( s.id16==id )
            {
                return s;
            }
        }

        return null;
    }

    // 通过Key查询BUFF
    public BaseSkill FindByKey(string key)
    {
        // Returns null for an unknown key instead of throwing.
        if (!m_dic_skill.ContainsKey(key))
        {
            return null;
        }
        return m_dic_skill[key];
    }
}
