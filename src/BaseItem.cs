/*
 * Defines the common item record, the process-wide static dictionaries that index items by string
 * key, and the packet format for plain items. Read writes the identity fields, the profession, a
 * one-byte count and the attribute entries. It then writes a tail of weapon type, level, icon,
 * prices and quality, which is skipped for the 其他 and 宝物 types. Write reads everything back in the
 * same order and uses the itemType it has already read to decide on the tail. The static helpers
 * turn a level into an upgrade price, and CloneTo copies every field into another instance.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using MxNetwork;

public class BaseItem
{
   public enum ITEM_TYPE
   {
       道具,
       技能,
       装备,
       机关,
       宝物,
       其他,
       恶搞,
       对赌,
       将魂,
       护符,
       饰品,
       阵型,
       主公技,
       靴子,
       宝箱,
       碎片,
       所有装备,
   }
   public enum WEAPON_TYPE
   {
       长兵,
       短兵,
       法器,
       未知,
   }
    public ITEM_TYPE itemType;//物品类型
    /// <summary>
    /// Static registries shared across the process and keyed by string; no method in this class
    /// adds to them.
    /// </summary>
    public static Dictionary<string, BaseItem> ItemList = new Dictionary<string, BaseItem>();
   public static Dictionary<string, BaseItem> GearList = new Dictionary<string, BaseItem>();
   public static Dictionary<string, BaseItem> HostSkillList = new Dictionary<string, BaseItem>();
    public static Dictionary<string, BaseItem> InventoryList = new Dictionary<string, BaseItem>();
    public static Dictionary<string, BaseItem> OtherItemList = new Dictionary<string, BaseItem>();
    public static Dictionary<string, BaseItem> SoulItemList = new Dictionary<string, BaseItem>();
    public static Dictionary<string, BaseItem> JewelryItemList = new Dictionary<string, BaseItem>();
    public static Dictionary<string, BaseItem> AmuletItemList = new Dictionary<string, BaseItem>();
    public static Dictionary<string, BaseItem> BootsItemList = new Dictionary<string, BaseItem>();
    public static Dictionary<string, BaseItem> RaceFormItemList = new Dictionary<string, BaseItem>();
    public static Dictionary<string, BaseItem> RewardBoxList = new Dictionary<string, BaseItem>();
    public static Dictionary<string, BaseItem> SynthesisItemList = new Dictionary<string, BaseItem>();
    public static Dictionary<string, BaseItem> PVPItemList = new Dictionary<string, BaseItem>();
    public string key = string.Empty;
    public string name = string.Empty;
    public string description = string.Empty;
    public WEAPON_TYPE weaponType = WEAPON_TYPE.未知;
    public byte useLv = 1;
    public string icon = string.Empty;
    /// <summary>
    /// A struct, so storing it in attributeParams or reading it back copies the value;
    /// SetAttributeParam leaves growthValue as it was.
    /// </summary>
    public struct AttributeParam
   {
      public BaseCharacter.ATTI_TYPE type;
      public int value;
      public ushort growthValue;

      public void SetAttributeParam(BaseCharacter.ATTI_TYPE attiType, int value)
      {
         type = attiType;
         this.value = value;
      }
   }

   /// <summary>
   /// Keyed by the same ATTI_TYPE held in each entry's type; the key itself is not sent, and Write
   /// rebuilds it from type.
   /// </summary>
   public Dictionary<BaseCharacter.ATTI_TYPE,AttributeParam> attributeParams = new Dictionary<BaseCharacter.ATTI_TYPE, AttributeParam>();
    public BaseCharacter.PROFESSION_TYPE professionType = BaseCharacter.PROFESSION_TYPE.通用;
   public byte qualityGrade = 1;
   public UInt32 costMoney = 100;
   public UInt32 costGold = 20;

    public static void Read(BaseItem item, ref MxNwkPacket pkt)
    {
        pkt.Write(item.key);
        pkt.Write(item.name);
        pkt.Write(item.description);
        pkt.Write((UInt32)item.itemType);
        pkt.Write((UInt32)item.professionType);
        // The count is sent as one byte, and the entries follow in the dictionary's enumeration
        // order.
        pkt.Write((byte)item.attributeParams.Count);
        foreach (KeyValuePair<BaseCharacter.ATTI_TYPE, AttributeParam> atties in item.attributeParams)
        {
            pkt.Write((UInt32)atties.Value.type);
            pkt.Write(atties.Value.value);
            pkt.Write(atties.Value.growthValue);
        }

         // Write makes the same test on the itemType it has just read, which keeps both sides
         // aligned; changing either condition alone shifts every field after it.
         if (item.itemType != BaseItem.ITEM_TYPE.其他 && item.itemType != BaseItem.ITEM_TYPE.宝物)
        {

            pkt.Write((UInt32)item.weaponType);
            pkt.Write(item.useLv);
            pkt.Write(item.icon);
            pkt.Write(item.costMoney);
            pkt.Write(item.costGold);
            pkt.Write(item.qualityGrade);
        }
    }

    /// <summary>
    /// Builds a new BaseItem from pkt; two entries with the same type make Dictionary.Add throw
    /// ArgumentException.
    /// </summary>
    public static BaseItem Write(ref MxNwkPacket pkt)
    {
        BaseItem item = new BaseItem();
        item.key = pkt.ReadString();
        item.name = pkt.ReadString();
        item.description = pkt.ReadString();
       item.itemType = (ITEM_TYPE)pkt.ReadUInt32();
        item.professionType = (BaseCharacter.PROFESSION_TYPE)pkt.ReadUInt32();
        int attributeParamsCount = pkt.ReadUInt8();
        for (int i = 0; i < attributeParamsCount; i++)
        {
            AttributeParam atti = new AttributeParam();
            atti.type = (BaseCharacter.ATTI_TYPE)pkt.ReadUInt32();
            atti.value = pkt.ReadInt32();
            atti.growthValue = pkt.ReadUInt16();
            item.attributeParams.Add(atti.type, atti);
        }

        if (item.itemType != BaseItem.ITEM_TYPE.其他 && item.itemType != BaseItem.ITEM_TYPE.宝物)
        {

            item.weaponType = (WEAPON_TYPE)pkt.ReadUInt32();
            item.useLv = pkt.ReadUInt8();
            item.icon = pkt.ReadString();
            item.costMoney = pkt.ReadUInt32();
            item.costGold = pkt.ReadUInt32();
            item.qualityGrade = pkt.ReadUInt8();
        }
        return item;
    }

    public virtual string GetFormateDescription()
    {
        return description;
    }

   /// <summary>
   /// For lv above 1 the price is 100 times lv*(lv-1)/2, and (1+lv)*lv is always even, so the
   /// integer division is exact. Example: lv 4 gives 5*4/2 - 4 = 6, so 600; lv 2 gives 100, the
   /// same as the lv 1 case.
   /// </summary>
   public static ulong GetWeaponLvUpMoney(int lv)
   {
      if (lv == 1) return 100;
      ulong sum = (ulong)(((1 + lv) * lv / 2 - lv) * 100);
      return sum;
   }
   /// <summary>
   /// Same triangular formula at 50 per step; lv 4 gives 300.
   /// </summary>
   public static ulong GetSkillLvUpMoney(int lv)
   {
       if (lv == 1) return 50;
      ulong sum = (ulong)(((1 + lv) * lv / 2 - lv) * 50);
      return sum;
   }

    /// <summary>
    /// Uses lv+1 in the triangular term, scales by half of useLv, and has no lv 1 case. Example
    /// with lv 3, useLv 10: 5*4/2 - 3 = 7, then 7*100*10*0.5 = 3500; the double is truncated to
    /// ulong.
    /// </summary>
    public static ulong GetEquipLvUpMoney(int lv,int useLv)
    {
       ulong sum = (ulong)(((1 + (lv +1)) * (lv+1) / 2.0 - lv) * 100.0*useLv*0.5);
       return sum;
   }

   /// <summary>
   /// Overwrites every field of item; attributeParams is cleared and refilled, so the target keeps
   /// its own dictionary object and holds copies of the struct values.
   /// </summary>
   public virtual void CloneTo(BaseItem item)
    {

          item.key = this.key;
       item.name = this.name;
       item.description = this.description;
       item.itemType = this.itemType;
       item.professionType = this.professionType;
       item.weaponType = this.weaponType;
       item.useLv = this.useLv;
       item.icon = this.icon;
       item.attributeParams.Clear();
       foreach (KeyValuePair<BaseCharacter.ATTI_TYPE, AttributeParam> atties in attributeParams)
       {
          item.attributeParams.Add(atties.Key, atties.Value);
       }
       item.qualityGrade = this.qualityGrade;
       item.costMoney = this.costMoney;
       item.costGold = this.costGold;
    }
}
