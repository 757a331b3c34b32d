/*
 * Holds a skill item's definition and its list of effects, moves it through an MxNwkPacket, and
 * rescales its numbers by level. Read writes the common item fields and a one-byte effect count.
 * Only when that count is above zero does it write the skill-wide fields and then each effect.
 * WriteEquip reads them back in exactly the same order and widths. SetGrowthInfo fills the growth
 * fields from text, LvUp rebuilds spend, Cooldown, duration and Value from the init values and
 * growths, and InitEffectValue can overwrite Value from a character's stats. GetFormateDescription
 * then puts the current numbers into placeholders in the description.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using MxNetwork;
using System.Linq;

public class BaseEquip : BaseItem
{
   /// <summary>
   /// Sent and read only when the item has at least one effect; otherwise it stays 0.
   /// </summary>
   public byte unlockLv = 0;
   /// <summary>
   /// Static, so one value is shared by every BaseEquip rather than held per item; Read and CloneTo
   /// do not carry it.
   /// </summary>
   public static byte Skill2Unlock = 0;
   public static byte Skill3Unlock = 0;
   public string fx = string.Empty;
   public TARGETTYPE castTargetType;
   public EFFECTCONDITION condition;
   /// <summary>
   /// GetFormateDescription always prints this with a percent sign appended in the trigger-value
   /// placeholder.
   /// </summary>
   public UInt16 conditionValue;
   /// <summary>
   /// LvUp recomputes this from initSpend when spendGrowth is nonzero; otherwise it keeps its
   /// loaded value.
   /// </summary>
   public UInt16 spend;
   /// <summary>
   /// LvUp recomputes this from initCooldown when cooldownGrowth is nonzero.
   /// </summary>
   public byte Cooldown = 0;
   public byte useCount = 0;   //技能使用次数
   public TYPE skillType = TYPE.真实;
   /// <summary>
   /// Copied by CloneTo but not sent by Read; LvUp takes its level as a parameter instead of
   /// reading this field.
   /// </summary>
   public byte Lv =1;
   public byte SkillDuration = 0;
   public PASSIVESKILL_TYPE PassiveSkillType;
   /// <summary>
   /// Order matters: the entry at index i fills the placeholders and growth names numbered i+1 in
   /// GetFormateDescription and SetGrowthInfo.
   /// </summary>
   public List<Effect> effects = new List<Effect>();
   /// <summary>
   /// A zero growth makes LvUp leave the matching current value untouched; a nonzero growth makes
   /// it rebuild that value from the init baseline below.
   /// </summary>
   public byte spendGrowth = 0;
   public byte cooldownGrowth = 0;
   public ushort initSpend = 0;
   public byte initCooldown = 0;
   public float delayCast =0;
   /// <summary>
   /// Marks each new instance as a skill item; WriteEquip then overwrites itemType with whatever
   /// the packet carries.
   /// </summary>
   public BaseEquip()
   {
       itemType = ITEM_TYPE.技能;
   }

   /// <summary>
   /// Effect is a class, so entries in effects are references, and changes made through effects[i]
   /// act on the stored object.
   /// </summary>
   public class Effect
   {  
      public TARGETTYPE targetType;
      public EFFECTATTRIBUTE effectAttrube = EFFECTATTRIBUTE.血量;
      public EFFECTATTRIBUTE_TARGET effectAttrubeTarget = EFFECTATTRIBUTE_TARGET.敌人;
      public short effectAttrubeTargetCount;
      /// <summary>
      /// InitEffectValue uses these two weights to rebuild Value; when both are zero, Value is left
      /// as loaded.
      /// </summary>
      public float CharacterWight;
      public float SkillWight;
      /// <summary>
      /// Signed; GetFormateDescription prints its absolute value, so the sign never shows in the
      /// text.
      /// </summary>
      public short Value;
      /// <summary>
      /// Sent as a single byte, 1 for true and 0 for false; any nonzero byte reads back as true.
      /// </summary>
      public bool IsAddUp;
      public MODIFIER modifier;
      public byte duration;
      public HURTEFFECT hurtEft;
      public string fxName = string.Empty;
      public short valueGrowth;
      public byte durationGrowth;
      /// <summary>
      /// Level-1 baselines that LvUp's formulas start from.
      /// </summary>
      public short initValue;
      public byte initDuration;
      /// <summary>
      /// Chooses which stat of the character InitEffectValue reads; only some members are handled
      /// there, and the rest give a reference of zero.
      /// </summary>
      public EFFECTATTRIBUTE ReferAttribute;
      public string SummonObj = string.Empty;
      public string specifyTarget = string.Empty;
      public ATK_TYPE AtkTypeChange;
      /// <summary>
      /// Like the other enums here, this is sent as the member's ordinal through a UInt32 cast, so
      /// inserting or reordering members changes what peers decode from packets.
      /// </summary>
      public enum EFFECTATTRIBUTE
      {
         NONE,
         血量,
         攻击,
         暴击,
         格挡,
         闪避,
         命中,    
         速度,
         原血量,
         原攻击,
         原暴击,
         原格挡,
         原闪避,
         原命中,
         原速度,
         位置,    //移动
         目标,    //移动到目标背后
         血量获取,
         金钱,    //影响金钱
         经验,    //影响经验
         视野,    //影响侦查
         负面状态,    //影响某个负面状态
         技能使用次数,    //技能在一个回合中使用次数
         伤害,
         技能,
         转移伤害,  //转移伤害到指定格子身上
         攻击次数,
         强制行动, //强制随机行为
         禁止行动, //禁还随机行为
         中毒,
         姿态增长,//每回合增减姿态
         姿态消耗,//强制消耗姿态
         锁定,
         无法使用所有技能,    //本轮无法使用任何技能
         重生,
         控制免疫,//免疫control
         法术免疫,//免疫法术
         物理免疫,//免疫物理
         技能免疫,//免疫技能
         位移免疫,//免疫位移技能
         减免暴击,//抵消对方的暴击伤害
         召唤战,//直接召唤武将上战场
         召唤血,//治疗\伤害召唤物(英灵)
         召唤,//召唤物
         召唤友军,//召唤物
         减伤,//减免生命百分比伤害(Vlaue)、固定值伤害(Value1)
         减免伤害,//免伤百分比
         承担远程伤害,//免伤百分比
         技能伤害,//1=法术，2=物理
         变换形态,//变换上阵目标武将形态
         能量,//增减能量
         法术强度,
         韧性,
         物理防御,
         法术抗性,
         下次普攻伤害,//下次普通攻击增加value%伤害 
         招架,//减少对方开始回合的行动力
         阵营,
         攻击类型,
      }
      public enum EFFECTATTRIBUTE_TARGET
      {
         自己,
         敌人,
      }
      public enum HURTEFFECT
      {
         无,
         烧焦,
         冰冻,
         雷,
         眩晕,
         物伤,
         虚弱,
         流血,
         毒伤,
         恢复,
         盲目,
         黑洞,
         混乱,
         格挡,
         连击,
         金翻,
         鼓舞,
         中箭,
         自爆,
         虚无化,
         束缚,
      }

      /// <summary>
      /// Percent makes GetFormateDescription append a percent sign to the effect value.
      /// </summary>
      public enum MODIFIER
      {
         Added,
         Percent,
      }
      /// <summary>
      /// Copies every field into an existing effect rather than creating one; a field added to
      /// Effect must also be added here, in Read and in WriteEquip, or clones and transfers drop
      /// it.
      /// </summary>
      public void CloneTo(Effect eft)
      {
          eft.targetType = targetType;
          eft.effectAttrube = effectAttrube;
         eft.effectAttrubeTarget = effectAttrubeTarget;
         eft.effectAttrubeTargetCount = effectAttrubeTargetCount;
          eft.CharacterWight = CharacterWight;
          eft.SkillWight =SkillWight;
          eft.Value = Value;
          eft.IsAddUp = IsAddUp;
          eft.modifier = modifier;
          eft.duration = duration;
          eft.hurtEft = hurtEft;
          eft.fxName = fxName;
          eft.valueGrowth = valueGrowth;
          eft.durationGrowth =durationGrowth;
          eft.initValue = initValue;
          eft.initDuration =initDuration;
         eft.ReferAttribute = ReferAttribute;
         eft.SummonObj = SummonObj;
         eft.specifyTarget = specifyTarget;
         eft.AtkTypeChange = AtkTypeChange;
      }
   }
   public enum PASSIVESKILL_TYPE
   {
      无, //主动技能
      顺序,//顺序发动的被动技
      同时,//同时发动被动技
   }
   /// <summary>
   /// Used both for the skill as a whole (castTargetType) and for each effect (targetType); both
   /// are sent as UInt32 ordinals.
   /// </summary>
   public enum TARGETTYPE
   {
       单人,
       双人,
       全体远程,
       全体近战,
       全体,
       可见全体,
       主将,
       单个副将,
       全体副将,
       自己,
       己方全体,
       出现目标,//出现队列中从前数第几个
       姿态,
       所有格子,
       钥匙,
       横排格子,
       竖3排格子,
       竖排格子,
       十字型格子,
       九宫格,
       全体敌军,
       全体可见敌军,
       全体不可见敌军,
       全体友军,
       全体可见友军,
       全体不可见友军,
       随机友军,
       当前目标,
       玩家,
       主将目标,
       小十字,
       小交叉,
       工字形,
       H形,
       随机目标,
       技能影响目标,
       总血量最少敌军,
       攻击最高敌军,
       召唤目标,//召唤物作为旗子
       目标与上下格,
       目标与兵阵,
       兵阵随机目标,
       目标六格,
       指定目标,
       指定职业,
       前排将领,
   }
   /// <summary>
   /// conditionValue goes with the chosen condition and is printed as a percentage in the
   /// description.
   /// </summary>
   public enum EFFECTCONDITION
   {
           玩家选择,
          立即触发,
          主将死亡,
          副将死亡,
          目标死亡,
          获得金币,
          血量减少,
          血量增加,
           每N个回合,
           每N步数,
          几率,
          出现,//某个技能可以施放目标的时候触发
          格挡,
          攻击后,
          被攻击,
          所有伤害,
          敌军被攻击,
           被暴击,
           被近战攻击,
           被远程攻击,
           获得血量,//武将获得血量
           自己死亡,
           主将击杀,//击杀目标
           主将攻击,//攻击目标
           主将被伤害,
          友军被攻击, //主将，副将
          普通攻击, //主将
          傀儡死亡,
          傀儡攻击,//傀儡对目标进行攻击
          被法术技能影响, //某武将被法术技能影响时触发
          被物理技能影响, //某武将被物理技能影响时触发
          被技能影响,
          被所有技能影响,//某个武将被所有技术影响时触发
          血值以下,//武将生命值少于某值时候触发
          血量减少到,//减少到下面指定的百分比
          使用主动技,
          击杀敌军,
          攻击被闪避,
          目标降攻, //攻击就触发，并非实际造成伤害了才触发
          攻击增加,
          目标血量低,   //目标血量低于XX
          目标中毒,
          二级属性降低,  //目标的二级属性降低，比如仅降低防御
            目标中雷,
            目标中烧焦,
          每层开始,
          战斗开始,
          造成暴击,
          敌军死亡1人,


   }

   /// <summary>
   /// GetFormateDescription prints the member name itself through ToString for the skill-type
   /// placeholder, so renaming a member changes the displayed text.
   /// </summary>
   public enum TYPE
   {
       物理,
       法术,
       普通攻击,
       真实,
       英雄技能,
   }

   /// <summary>
   /// Each member is a distinct single bit (1, 16, 256, and so on up by factors of 16) and is sent
   /// as UInt32; a value read from a packet is cast without checking that it matches a member.
   /// </summary>
   public enum ATK_TYPE
   {
      近战 = 1,
      远程 = 16,
      中程 = 256,
      群攻 = 4096,
      每回合自动 = 65536,
      三回合自动 = 1048576,
   }

    /// <summary>
    /// Writes item into pkt. The order and widths here are the contract with WriteEquip, and any
    /// change must be mirrored there field for field.
    /// </summary>
    public static void Read(BaseEquip item, ref MxNwkPacket pkt)
    {
        pkt.Write(item.key);
        pkt.Write(item.name);
        pkt.Write(item.description);
        pkt.Write((UInt32)item.itemType);
        pkt.Write(item.useLv);
        pkt.Write(item.icon);
        pkt.Write(item.costMoney);
        pkt.Write(item.costGold);
        pkt.Write((UInt32)item.skillType);
        pkt.Write(item.SkillDuration);
        pkt.Write((UInt32)item.PassiveSkillType);
        pkt.Write(item.delayCast);
        // The count goes out as one byte, so only counts up to 255 round-trip; with zero effects
        // none of the skill-wide fields below are sent, and the reader keeps its defaults.
        pkt.Write((byte)item.effects.Count);
        if (item.effects.Count > 0)
        {
            pkt.Write(item.unlockLv);
            pkt.Write((UInt32)item.castTargetType);
            pkt.Write((UInt32)item.condition);
            pkt.Write(item.conditionValue);
            pkt.Write(item.spend);
            pkt.Write(item.fx);
            pkt.Write(item.Cooldown);
            pkt.Write(item.useCount);
            pkt.Write(item.cooldownGrowth);
            pkt.Write(item.spendGrowth);
            pkt.Write(item.initCooldown);
            pkt.Write(item.initSpend);
            foreach (Effect e in item.effects)
            {
                pkt.Write((UInt32)e.targetType);
                pkt.Write((UInt32)e.effectAttrube);
                pkt.Write((UInt32)e.effectAttrubeTarget);
                pkt.Write(e.effectAttrubeTargetCount);
                pkt.Write(e.Value);
                pkt.Write(e.IsAddUp == true ? (byte)1 : (byte)0);
                pkt.Write((UInt32)e.modifier);
                pkt.Write(e.duration);
                pkt.Write((UInt32)e.hurtEft);
                pkt.Write(e.fxName);
                pkt.Write(e.CharacterWight);
                pkt.Write(e.SkillWight);
                pkt.Write((UInt32)e.ReferAttribute);
                pkt.Write(e.durationGrowth);
                pkt.Write(e.valueGrowth);
                pkt.Write(e.initDuration);
                pkt.Write(e.initValue);
                pkt.Write(e.SummonObj);
                pkt.Write(e.specifyTarget);
               pkt.Write((UInt32)e.AtkTypeChange);
            }
        }
    }

    /// <summary>
    /// Builds a fresh BaseEquip by reading pkt in the exact order Read writes. It does not read
    /// BaseItem fields such as professionType, attributeParams or qualityGrade, so these keep their
    /// defaults.
    /// </summary>
    public static BaseEquip WriteEquip(ref MxNwkPacket pkt)
    {
        BaseEquip item = new BaseEquip();
        item.key = pkt.ReadString();
        item.name = pkt.ReadString();
        item.description = pkt.ReadString();
        item.itemType = (ITEM_TYPE)pkt.ReadUInt32();
        // Read as one byte, matching the byte width of useLv on the writing side.
        item.useLv =pkt.ReadUInt8();
         item.icon = pkt.ReadString();
        item.costMoney = pkt.ReadUInt32();
        item.costGold = pkt.ReadUInt32();
        item.skillType = (TYPE)pkt.ReadUInt32();
        item.SkillDuration = pkt.ReadUInt8();
        item.PassiveSkillType = (PASSIVESKILL_TYPE)pkt.ReadUInt32();
        item.delayCast = pkt.ReadFloat();

        // Zero means the packet holds nothing more for this item, so unlockLv, castTargetType and
        // the fields after them keep their constructor defaults.
        int count = pkt.ReadUInt8();
        if (count > 0)
        {
            item.unlockLv = pkt.ReadUInt8();
            item.castTargetType = (TARGETTYPE)pkt.ReadUInt32();
            item.condition = (EFFECTCONDITION)pkt.ReadUInt32();
            item.conditionValue = pkt.ReadUInt16();
            item.spend = pkt.ReadUInt16();
            item.fx = pkt.ReadString();
            item.Cooldown = pkt.ReadUInt8();
            item.useCount = pkt.ReadUInt8();
            item.cooldownGrowth = pkt.ReadUInt8();
            item.spendGrowth = pkt.ReadUInt8();
            item.initCooldown = pkt.ReadUInt8();
            item.initSpend = pkt.ReadUInt16();
            for (int i = 0; i < count; i++)
            {
                Effect eft = new Effect();
                eft.targetType = (TARGETTYPE)pkt.ReadUInt32();
                eft.effectAttrube = (Effect.EFFECTATTRIBUTE)pkt.ReadUInt32();
                eft.effectAttrubeTarget = (Effect.EFFECTATTRIBUTE_TARGET)pkt.ReadUInt32();
                eft.effectAttrubeTargetCount = pkt.ReadInt16();
                eft.Value = pkt.ReadInt16();
                eft.IsAddUp = pkt.ReadUInt8() == 0 ? false : true;
                eft.modifier = (Effect.MODIFIER)pkt.ReadUInt32();
                eft.duration = pkt.ReadUInt8();
                eft.hurtEft = (Effect.HURTEFFECT)pkt.ReadUInt32();
                eft.fxName = pkt.ReadString();
                eft.CharacterWight = pkt.ReadFloat();
                eft.SkillWight = pkt.ReadFloat();
                eft.ReferAttribute=(Effect.EFFECTATTRIBUTE)pkt.ReadUInt32();
                eft.durationGrowth = pkt.ReadUInt8();
                eft.valueGrowth = pkt.ReadInt16();
                eft.initDuration = pkt.ReadUInt8();
                eft.initValue = pkt.ReadInt16();
                eft.SummonObj = pkt.ReadString();
                eft.specifyTarget = pkt.ReadString();
                eft.AtkTypeChange =(ATK_TYPE) pkt.ReadUInt32();
                item.effects.Add(eft);
            }
        }
        return item;
    }

    /// <summary>
    /// Replaces each bracketed placeholder in description with the current number, wrapped between
    /// a bracketed six-hex-digit tag and a closing [-]; placeholders with no match stay in the
    /// text. It reads the current fields, so numbers shown after LvUp or InitEffectValue are the
    /// scaled ones.
    /// </summary>
    public override string GetFormateDescription()
    {
        string formatedDesc = description.Replace("【触发值】", "[01941A]" + conditionValue.ToString() + "%[-]");
        formatedDesc = formatedDesc.Replace("【消耗】", "[C70702]" + spend.ToString() + "[-]");
        formatedDesc = formatedDesc.Replace("【冷却】", "[C70702]" + Cooldown.ToString() + "[-]");
        formatedDesc = formatedDesc.Replace("【施法回合】", "[C70702]" + SkillDuration.ToString() + "[-]");
        formatedDesc = formatedDesc.Replace("【技能种类】", skillType.ToString());

        for (int i = 0; i < effects.Count; i++)
        {
            // Example: Value -30 with MODIFIER.Percent prints 30%, and Value 12 with Added prints
            // 12; numbering starts at 1, so effects[0] fills the effect-1 placeholders.
            string processStr = System.Math.Abs(effects[i].Value).ToString();
            if (effects[i].modifier == Effect.MODIFIER.Percent)
                processStr += "%";
            formatedDesc = formatedDesc.Replace("【效果" + (i + 1).ToString() + "值】",
                "[01941A]" + processStr + "[-]");
            formatedDesc = formatedDesc.Replace("【效果" + (i + 1).ToString() + "回合】",
                "[01941A]" + effects[i].duration.ToString() + "[-]");
        }

        return formatedDesc;
    }

    /// <summary>
    /// Parses comma-separated entries of the form nameXnumber, such as 消耗X3 or 效果2回合X1, into the
    /// growth fields. Empty input is skipped, and so are empty entries such as one left by a
    /// trailing comma. An entry without an uppercase X throws IndexOutOfRangeException, and a
    /// non-integer number throws FormatException. A repeated name throws ArgumentException from
    /// Dictionary.Add.
    /// </summary>
    public void SetGrowthInfo(string growthInfo)
    {
        if (growthInfo.Equals(string.Empty)) return;
        string[] growths = growthInfo.Split(new char[]{','});
        Dictionary<string, int> desToGrowth = new Dictionary<string,int>();
        foreach(string growth in growths)
        {
            if (growth.Equals(string.Empty)) continue;
            string[] array = growth.Split(new char[] { 'X' });
            desToGrowth.Add(array[0], System.Int32.Parse(array[1]));
        }

        int value = 0;
        // The numbers are narrowed by casts; in an unchecked context a value above 255 keeps only
        // its low eight bits for a byte growth, so 300 becomes 44.
        if (desToGrowth.TryGetValue("消耗", out value))
            spendGrowth = (byte)value;
        if(desToGrowth.TryGetValue("冷却",out value))
            cooldownGrowth = (byte)value;
        // Effect names are 1-based, so 效果1值 sets effects[0].valueGrowth; names for effects that
        // don't exist are ignored, and init values are not touched here.
        for (int i = 0; i < effects.Count; i++)
        {
            if (desToGrowth.TryGetValue("效果" + (i + 1).ToString() + "值", out value))
            {
                Effect eft = effects[i];
                eft.valueGrowth = (short)value;
                effects[i] = eft;
            }
            if (desToGrowth.TryGetValue("效果" + (i + 1).ToString() + "回合", out value))
            {
                Effect eft = effects[i];
                eft.durationGrowth = (byte)value;
                effects[i] = eft;
            }
        }
    }

    /// <summary>
    /// Recomputes the level-dependent numbers from the init baselines, so calling it twice with the
    /// same level gives the same result instead of compounding. Fields whose growth is zero keep
    /// whatever value they had. initSpend, initCooldown and each effect's initDuration and
    /// initValue must be filled first, or the formulas start from zero.
    /// </summary>
    public void LvUp(byte lv)
    {
        if (spendGrowth != 0)
            spend = (UInt16)GetEffectCost(lv, initSpend, spendGrowth);
        if (cooldownGrowth != 0)
            Cooldown = (byte)GetEffectCooldown(lv, initCooldown, cooldownGrowth);
        for (int i = 0; i < effects.Count; i++)
        {
            if(effects[i].durationGrowth != 0)
                effects[i].duration = (byte) GetEffectPeriod(lv, effects[i].initDuration, effects[i].durationGrowth);
            if (effects[i].valueGrowth != 0)
                effects[i].Value = (short)GetEffectValue(lv, effects[i].initValue, effects[i].valueGrowth);
        }
    }

    /// <summary>
    /// Overwrites Value for each effect with a nonzero weight, combining a stat read from inst with
    /// the skill level; effects with both weights zero are left as they are. For weighted effects,
    /// Value ends up set by whichever of LvUp and this method runs last.
    /// </summary>
    public void InitEffectValue(InstCharacter inst, BaseCharacter bsc, byte charLv, byte skillLv)
    {
        for (int i = 0; i < effects.Count; i++)
        {
            Effect eft = effects[i];
            if (eft.CharacterWight != 0 || eft.SkillWight != 0)
            {
                int refenceValue = 0;
                // Only 血量 reads the current value, and the other handled attributes read the
                // maximum. 韧性, 物理防御 and any unlisted attribute leave the reference at 0, so only
                // the skill part counts.
                switch (eft.ReferAttribute)
                {
                    case Effect.EFFECTATTRIBUTE.血量:
                        refenceValue = inst.GetCurValue(BaseCharacter.ATTI_TYPE.生命);
                        break;
                    case Effect.EFFECTATTRIBUTE.原血量:
                        refenceValue = inst.GetMaxValue(BaseCharacter.ATTI_TYPE.生命);
                        break;
                    case Effect.EFFECTATTRIBUTE.攻击:
                        refenceValue = inst.GetMaxValue(BaseCharacter.ATTI_TYPE.物理攻击);
                        break;
                    case Effect.EFFECTATTRIBUTE.速度:
                        refenceValue = inst.GetMaxValue(BaseCharacter.ATTI_TYPE.出手速度);
                        break;
                    case Effect.EFFECTATTRIBUTE.暴击:
                        refenceValue = inst.GetMaxValue(BaseCharacter.ATTI_TYPE.物理暴击);
                        break;
                    case Effect.EFFECTATTRIBUTE.闪避:
                        refenceValue = inst.GetMaxValue(BaseCharacter.ATTI_TYPE.物理闪避);
                        break;
                    case Effect.EFFECTATTRIBUTE.命中:
                        refenceValue = inst.GetMaxValue(BaseCharacter.ATTI_TYPE.物理命中);
                        break;
                    case Effect.EFFECTATTRIBUTE.法术强度:
                        refenceValue = inst.GetMaxValue(BaseCharacter.ATTI_TYPE.法术强度);
                        break;
                    case Effect.EFFECTATTRIBUTE.法术抗性:
                        refenceValue = inst.GetMaxValue(BaseCharacter.ATTI_TYPE.法术抗性);
                        break;
                    case Effect.EFFECTATTRIBUTE.韧性:
                        break;
                    case Effect.EFFECTATTRIBUTE.物理防御:
                        break;
                }


                // Example: reference 1000, CharacterWight -0.15, SkillWight 2.5 and skillLv 4 give
                // characterValue (int)(150 + 0.5) = 150, negated to -150. skillValue is (int)(2.5
                // * 4) = 10, so Value becomes -140. The character part is rounded and the skill
                // part truncated, and each sign is applied afterwards from its weight.
                int characterValue = (int)(refenceValue * Math.Abs(eft.CharacterWight) + 0.5f);
                int skillValue = (int)(Math.Abs(eft.SkillWight) * skillLv);
                if (eft.CharacterWight < 0)
                    characterValue = -characterValue;
                if (eft.SkillWight < 0)
                    skillValue = -skillValue;
                // The sum is narrowed to short without a range check.
                eft.Value = (short)(characterValue + skillValue);
            }

        }

    }

    /// <summary>
    /// Computes init + (init*5*0.1*(lv-1)/2 + growth*2*(lv+1)*lv*0.1)*0.1 and rounds by adding 0.5
    /// and truncating. Example with lv 3, init 10, growth 2: 10*0.5*1 = 5, then 2*2*4*3*0.1 = 4.8,
    /// then (5 + 4.8)*0.1 = 0.98, so 10.98 rounds to 11.
    /// </summary>
    private static int GetEffectValue(int lv, int initValue, int growth)
    {
        if (lv == 1) return initValue;
        int levelIdx = lv - 1;
        double Value = initValue + ((initValue * 5) * 0.1 * (levelIdx / 2.0) + growth * 2.0 * (lv + 1) * lv * 0.1) * 0.1;
        int result = (Int32)(Value + 0.5);
        return result;
    }

    /// <summary>
    /// Duration rises by 0.05 for each level past 1, plus a flat growth*0.1. Example with lv 5,
    /// init 2, growth 3: 2 + 0.2 + 0.3 = 2.5, and 2.5 + 0.5 truncates to 3.
    /// </summary>
    private static int GetEffectPeriod(int lv, int initValue, int growth)
    {
        if (lv == 1) return initValue;
        int levelIdx = lv - 1;
        double Value = initValue + 0.1 * (levelIdx / 2.0) + growth * 0.1;
        int result = (Int32)(Value + 0.5);
        return result;
    }

    /// <summary>
    /// Same shape as GetEffectValue but with a tenth of its init term. Example with lv 3, init 20,
    /// growth 1: 20*0.05*1 = 1, then 1*2*4*3*0.1 = 2.4, then (1 + 2.4)*0.1 = 0.34, so 20.34 rounds
    /// to 20.
    /// </summary>
    private static int GetEffectCost(int lv, int initValue, int growth)
    {
        if (lv == 1) return initValue;
        int levelIdx = lv - 1;
        double Value = initValue + (initValue * 0.1 * 0.5 * (levelIdx / 2.0) + growth * 2.0 * (lv + 1) * lv * 0.1) * 0.1;
        int result = (Int32)(Value + 0.5);
        return result;
    }

    /// <summary>
    /// Cooldown falls by 0.1 for each level past 1 and rises by growth*0.1. Example with lv 5, init
    /// 4, growth 2: 4 - 0.4 + 0.2 = 3.8, which rounds to 4. LvUp casts the result to byte without a
    /// range check.
    /// </summary>
    private static int GetEffectCooldown(int lv, int initValue, int growth)
    {
        if (lv == 1) return initValue;
        int levelIdx = lv - 1;
        double Value = initValue - 0.2 * (levelIdx / 2.0) + growth * 0.1;
        int result = (Int32)(Value + 0.5);
        return result;
    }

    /// <summary>
    /// Copies this skill into item, which must be a BaseEquip or the cast throws
    /// InvalidCastException. Effects are copied into the target's existing Effect objects by index,
    /// and new ones are appended for the rest, so no Effect object ends up shared. Target effects
    /// past this item's count stay as they were.
    /// </summary>
    public  virtual void CloneTo(BaseItem item)
    {
       base.CloneTo(item);
       BaseEquip eItem = (BaseEquip) item;
       eItem.unlockLv = this.unlockLv;
       eItem.castTargetType = this.castTargetType;
       eItem.condition = this.condition;
       eItem.conditionValue = this.conditionValue;
       eItem.spend = this.spend;
       eItem.fx = this.fx;
       eItem.Cooldown = this.Cooldown;
       eItem.useCount = this.useCount;
       eItem.skillType = this.skillType;
       eItem.Lv = this.Lv;
       eItem.spendGrowth = this.spendGrowth;
       eItem.cooldownGrowth = this.cooldownGrowth;
       eItem.initSpend = this.initSpend;
       eItem.initCooldown = this.initCooldown;
       eItem.SkillDuration = this.SkillDuration;
       eItem.PassiveSkillType = this.PassiveSkillType;
       eItem.delayCast = this.delayCast;
       for (int i = 0; i < effects.Count; i++)
       {
          if (i < eItem.effects.Count)
          {
             effects[i].CloneTo(eItem.effects[i]);
          }
          else
          {
             Effect eft = new Effect();
             effects[i].CloneTo(eft);
             eItem.effects.Add(eft);
          }
       }
    }
}
