/*
 * Defines the template of a character and its packet serialization. The template covers type, star
 * level, base value and growth for each attribute, attack type, default weapon, up to three skills
 * and effect names. Read writes the fields in a fixed order and Write reads them back in the same
 * order into a new object. Some sections are conditional: attack type and weapon are sent only
 * when charType is not 妹子. The weapon and each skill are preceded by a name string, and an empty
 * name means no payload follows. Three static dictionaries keyed by string hold shared instances.
 */
using UnityEngine;
using System.Collections.Generic;
using MxNetwork;

/// <summary>
/// 基础人物数据类
/// </summary>
public class BaseCharacter
{
    public enum CHAR_TYPE
    {
        将领 = 0,
        护卫,
        妹子,
        怪物,
        傀儡,
        设施,
        /// <summary>
        /// 男主 and 英雄 have the same value as 将领 (0), so all three compare equal and a 0 read from a
        /// packet matches each of them.
        /// </summary>
        男主 = 将领,
        英雄 = 将领,
    }

    public enum PROFESSION_TYPE
    {
        谋士,
        豪杰,
        战将,

        通用,
    }

    public enum ROLE_TYPE
    {
        普通,
        BOSS,
        现形,
        逃跑,
    }

    public enum ATTI_TYPE
    {
        生命,
        物理攻击,
        物理防御,
        物理暴击,
        物理命中,
        物理闪避,
        法术强度,
        法术抗性,
        出手速度,
        物理韧性,

        MAX,
    }

    public enum ATK_TYPE
    {
        /// <summary>
        /// Each member is a distinct bit, four bits apart from the next, so several could be OR-ed
        /// into one value. The value travels as a uint.
        /// </summary>
        近战 = 1 << 0,			// 1
        远程 = 1 << 4,			// 16
        中程 = 1 << 8,			// 256
        群攻 = 1 << 12,			// 4096
        每回合自动 = 1 << 16,		// 65536
        三回合自动 = 1 << 20		// 1048576
    }

    public enum ANIM_TYPE
    {
        无 = 0,
        主公,
        长兵,
        短兵,
        法器,
        爪,
        单手,
        双手,
        双爪,
        法师,
        弓箭,
		狂战,
        弓,
        双扇,	
    }

    /// <summary>
    /// 人物（将领）数据
    /// </summary>
    public string key = string.Empty;		                // 名
    public string name = string.Empty;		                // 名
    public string description = string.Empty;               // 描述
    public CHAR_TYPE charType = CHAR_TYPE.将领;             // 角色分类
    public byte starNum = 1;                                // 星级
    public ROLE_TYPE roleType = ROLE_TYPE.普通;             // 战斗角色类型
    public PROFESSION_TYPE professionType = PROFESSION_TYPE.战将;
    /// <summary>
    /// Both arrays have ATTI_TYPE.MAX (10) entries and are indexed by ATTI_TYPE.
    /// </summary>
    public ushort[] attributes = new ushort[(int)ATTI_TYPE.MAX]; // 基等属性值
    public byte[] attributesGrowth = new byte[(int)ATTI_TYPE.MAX]; // 基等属性成长
    public int Life = 1000;

    // 战斗数据
    public ATK_TYPE atkType = ATK_TYPE.近战;	            // 攻击类型

    // 外观数据
    public uint soulCount = 100;                            // 魂魄数量
    public uint cost = 1000;                            // 挖墙价格

    public string defaultEquip = string.Empty;              // 默认配置装备
    public BaseItem weapon = null;                          // 武器
    public BaseItem[] equip = new BaseItem[3];              // 装备

    public bool canBeCapture = false;                       // le1允许抓捕le0不允许
    // 技能
    public string[] skillNames = { string.Empty, string.Empty, string.Empty }; // 技能(符)
    public BaseEquip[] skills = new BaseEquip[3];           // 技能(符)

    // 特效备用
    public string atkFx = string.Empty;                     // 攻击释放特效名
    public string atkFxCasted = string.Empty;               // 受击特效名
    public string atkFxShow = string.Empty;                 // 出场特效名

    // 动作类型, 特殊处理特殊动作用
    public ANIM_TYPE animType = ANIM_TYPE.无;

    public BaseCharacter()
    {
        // Every entry is set to a non-null string, which Read relies on when it calls Equals on
        // each name.
        for(int i = 0; i < skillNames.Length; ++i)
        {
            skillNames[i] = string.Empty;
        }
    }

    // 全局武将忍者
    public static Dictionary<string, BaseCharacter> CharacterList = new Dictionary<string, BaseCharacter>();
    /// <summary>
    /// These registries are static, so every part of the program shares them for the life of the
    /// process.
    /// </summary>
    public static Dictionary<string, BaseCharacter> GuardList = new Dictionary<string, BaseCharacter>();
    public static Dictionary<string, BaseCharacter> MonsterList = new Dictionary<string, BaseCharacter>();

    public static void Read(BaseCharacter npc, ref MxNwkPacket pkt)
    {
        pkt.Write(npc.key);
        pkt.Write(npc.name);
        pkt.Write(npc.description);
        pkt.Write((uint)npc.charType);
        pkt.Write(npc.starNum);
        pkt.Write((uint)npc.roleType);
        pkt.Write((uint)npc.professionType);

        for (int i = 0; i < npc.attributes.Length; ++i)
        {
            pkt.Write(npc.attributes[i]);
            pkt.Write(npc.attributesGrowth[i]);
        }

        // Write checks the same condition, so which charType was already sent decides whether this
        // block is present on both sides.
        if (npc.charType != CHAR_TYPE.妹子)
        {
            pkt.Write((uint)npc.atkType);
            // A weapon is written only when it has both a name and an object. Otherwise an empty
            // name is sent, which Write reads as no weapon, so a name without an object does not
            // reach the other side.
            if (!npc.defaultEquip.Equals(string.Empty) && npc.weapon != null)
            {
                pkt.Write(npc.defaultEquip);
                BaseItem.Read(npc.weapon, ref pkt);
            }
            else
            {
                pkt.Write(string.Empty);
            }
        }

        // Life is sent for every character type, after the optional weapon block.
        pkt.Write(npc.Life);

        // The flag travels as a byte, 1 or 0. Write treats any nonzero value as true.
        if (npc.canBeCapture)
        {
            pkt.Write((byte)1);
        }
        else
        {
            pkt.Write((byte)0);
        }

        for (int i = 0; i < npc.skillNames.Length; ++i)
        {
            // Each of the three slots sends either a name followed by its payload or a lone empty
            // string, the same rule used for the weapon.
            if (!npc.skillNames[i].Equals(string.Empty) && npc.skills[i] != null)
            {
                pkt.Write(npc.skillNames[i]);
                // The payload written here by BaseEquip.Read is read back by BaseEquip.WriteEquip
                // in Write, so both must keep one format.
                BaseEquip.Read(npc.skills[i], ref pkt);
            }
            else
            {
                pkt.Write(string.Empty);
            }
        }

        pkt.Write(npc.atkFx);
        pkt.Write(npc.atkFxCasted);
        pkt.Write(npc.atkFxShow);
        pkt.Write((uint)npc.animType);
    }

    public static BaseCharacter Write(ref MxNwkPacket pkt)
    {
        BaseCharacter npc = new BaseCharacter();
        npc.key = pkt.ReadString();
        npc.name = pkt.ReadString();
        npc.description = pkt.ReadString();
        npc.charType = (CHAR_TYPE)pkt.ReadUInt32();
        npc.starNum = pkt.ReadUInt8();
        npc.roleType = (ROLE_TYPE)pkt.ReadUInt32();
        npc.professionType = (PROFESSION_TYPE)pkt.ReadUInt32();

        for (int i = 0; i < npc.attributes.Length; ++i )
        {
            npc.attributes[i] = pkt.ReadUInt16();
            npc.attributesGrowth[i] = pkt.ReadUInt8();
        }

        if (npc.charType != CHAR_TYPE.妹子)
        {
            npc.atkType = (ATK_TYPE)pkt.ReadUInt32();
            npc.defaultEquip = pkt.ReadString();
            // This mirrors the weapon rule in Read: an empty name means no weapon payload follows.
            if (!npc.defaultEquip.Equals(string.Empty))
            {
                npc.weapon = BaseItem.Write(ref pkt);
            }
        }

        npc.Life = pkt.ReadInt32();

        npc.canBeCapture = (pkt.ReadUInt8() != 0);

        for (int i = 0; i < npc.skillNames.Length; ++i)
        {
            string name = pkt.ReadString();
            // An empty skill name means no skill data follows.
            if (!name.Equals(string.Empty))
            {
                // A slot with an empty name keeps the empty string and null skill set by the
                // constructor and field initializers.
                npc.skillNames[i] = name;
                npc.skills[i] = BaseEquip.WriteEquip(ref pkt);
            }
        }

        npc.atkFx = pkt.ReadString();
        npc.atkFxCasted = pkt.ReadString();
        npc.atkFxShow = pkt.ReadString();
        npc.animType = (BaseCharacter.ANIM_TYPE)pkt.ReadUInt32();

        return npc;
    }

    /// <summary>
    /// Scalars and the two attribute arrays are copied element by element. weapon, skillNames and
    /// skills are assigned by reference, so the clone and the source share those objects and
    /// arrays, and changing a skill slot in one changes it in the other.
    /// </summary>
    public BaseCharacter Clone()
    {
        BaseCharacter npc = new BaseCharacter();
        npc.key = this.key;
        npc.name = this.name;
        npc.description = this.description;
        npc.charType = this.charType;
        npc.starNum = this.starNum;
        npc.roleType = this.roleType;
        npc.professionType = this.professionType;

        for(int i = 0; i < npc.attributes.Length; ++i)
        {
            npc.attributes[i] = this.attributes[i];
            npc.attributesGrowth[i] = this.attributesGrowth[i];
        }

        npc.canBeCapture = this.canBeCapture;
        npc.atkType = this.atkType;
        npc.defaultEquip = this.defaultEquip;
        npc.weapon = this.weapon;
        npc.skillNames = this.skillNames;
        npc.skills = this.skills;
        npc.atkFx = this.atkFx;
        npc.atkFxCasted = this.atkFxCasted;
        npc.atkFxShow = this.atkFxShow;
        npc.animType = this.animType;

        return npc;
    }
}
