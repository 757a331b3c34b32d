/*
 * Extends the item record with a drop location, five counts and an experience amount, and gives it
 * its own packet layout. Read writes key, name, description and itemType, then the extra fields.
 * WriteSoul reads them back in that order and leaves the other BaseItem fields at their defaults.
 */
using UnityEngine;
using System;
using MxNetwork;

public class HeroSoul : BaseItem {
    public string dropMap;

    public UInt16 totalCount1;
    public UInt16 totalCount2;
    public UInt16 totalCount3;
    public UInt16 totalCount4;
    public UInt16 totalCount5;
    public UInt32 absorbExp;//卖出将魂，获得经验
    public HeroSoul()
    {
    }

    /// <summary>
    /// Field order and widths must match WriteSoul: five UInt16 counts, then a UInt32.
    /// </summary>
    public static void Read(HeroSoul item, ref MxNwkPacket pkt)
    {
        pkt.Write(item.key);
        pkt.Write(item.name);
        pkt.Write(item.description);
        pkt.Write((UInt32)item.itemType);
        pkt.Write(item.dropMap);
        pkt.Write(item.totalCount1);
        pkt.Write(item.totalCount2);
        pkt.Write(item.totalCount3);
        pkt.Write(item.totalCount4);
        pkt.Write(item.totalCount5);
        pkt.Write(item.absorbExp);
    }

    public static HeroSoul WriteSoul(ref MxNwkPacket pkt)
    {
        HeroSoul item = new HeroSoul();
        item.key = pkt.ReadString();
        item.name = pkt.ReadString();
        item.description = pkt.ReadString();
        item.itemType = (BaseItem.ITEM_TYPE)pkt.ReadUInt32();
        item.dropMap = pkt.ReadString();
        item.totalCount1 = pkt.ReadUInt16();
        item.totalCount2 = pkt.ReadUInt16();
        item.totalCount3 = pkt.ReadUInt16();
        item.totalCount4 = pkt.ReadUInt16();
        item.totalCount5 = pkt.ReadUInt16();
        item.absorbExp = pkt.ReadUInt32();
        return item;
    }

    /// <summary>
    /// Copies the base fields first, then the extra ones; item must be a HeroSoul or the cast
    /// throws InvalidCastException.
    /// </summary>
    public override void CloneTo(BaseItem item)
    {
        base.CloneTo(item);
        HeroSoul i = (HeroSoul)item;
        i.dropMap = this.dropMap;
        i.totalCount1 = this.totalCount1;
        i.totalCount2 = this.totalCount2;
        i.totalCount3 =this.totalCount3;
        i.totalCount4 = this.totalCount4;
        i.totalCount5 = this.totalCount5;
        i.absorbExp = this.absorbExp;

    }
}
