/*
 * Serves item data edited in the inspector. Awake publishes the component through the static
 * Instance, and Start indexes the items list by key. FindById scans the list and FindByName uses
 * the index, so name lookups made before Start find nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ItemDate:MonoBehaviour {
    public static ItemDate Instance;


	// 属性
	public enum COIN_TYPE
	{
        GOLD,
        CRYSTAL,
        RMB,
	}

	// 功能集合
	public enum ITEM_TYPE
	{
        EXPEND,
        EQUIP,
	};

   public enum EFFECTATTRIBUTE{
        HP,
		ATTACK,
        POSITION,
   };
	// 编辑器数据
	public UIAtlas iconAtlas;
    public List<BaseItem> items = new List<BaseItem>();
	private Dictionary<string, BaseItem> m_dic_items = new Dictionary<string, BaseItem>();

	// 方法-----------------------------------------------------------
    void Awake()
    {
        // Each ItemDate that awakes replaces the previous one in Instance.
        Instance = this;
    }
    void Start()
    {
        BuildDictionary();
    }

    // 生成状态表
    void BuildDictionary()
    {
        m_dic_items.Clear();
        foreach (BaseItem i in items)
        {
            // Dictionary.Add throws on a duplicate key, so every item's key must be unique.
            m_dic_items.Add(i.key, i);
        }
    }

    // 通过Id查询物品
    public BaseItem  FindById(int id16)
    {
        // A linear scan that returns the first item with a matching id16, or null.
        for(int i = 0 , len = items.Count; i < len ; i++ )
        {
            BaseItem o = items[i];
            if( o.id16 == id16 )
            {
                return o;
            }
        }
        return null;
    }

    // 通过Key查询物品
    public BaseItem FindByName(string key)
    {
        // Until Start has built the map it is empty, and every lookup returns null.
        if (!m_dic_items.ContainsKey(key))
        {
            return null;
        }
        return m_dic_items[key];
    }

    // 道具数据
    [System.Serializable]
    public class BaseItem
    {
        public int id16;        // 查询ID
        public string key = string.Empty;// 查询Key
        public string description = string.Empty;    // 描述
        public string name = string.Empty;
        public string iconName = string.Empty; // 图标名

        public int Lv;    // 商店道具等级
        public int Exp;     // 商店道具经验
        public COIN_TYPE coinType;  // 道具交易货币
        public int price = 0;       // 道具价值
        public InstCharacter target = null;// 道具目标
        public UIAtlas iconAtlas;
        public int Count = 0;
        public string Skill;//道具的技能组

        public ITEM_TYPE type;          //道具类型
        public int idx; //交易界面排序
    }
}
