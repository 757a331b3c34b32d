/*
 * A combinable item recipe built on BaseItem: a result item, a use count and a list of material
 * items with amounts. Read writes the item fields, the recipe fields and the materials into a
 * packet, and Write reads them back in that order.
 */
using System;
using System.Collections.Generic;

public class SynthesisData : BaseItem
{
    /// <summary>
    /// One ingredient: the item name and the required amount, sent as a string and a 16-bit value.
    /// </summary>
    public struct MaterialInfo
    {
        public string item;
        public ushort count;
    }

    //合成数量
    public ushort useCount = 0;
    //合成结果
    public string targetItem = null;
    public byte targetLv = 0;
    public byte materialLv = 0;

    public List<MaterialInfo> materialItems = new List<MaterialInfo>();

    public static void Read(SynthesisData data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.key);
        pkt.Write(data.name);
        pkt.Write(data.description);
        pkt.Write(data.icon);
        pkt.Write(data.useCount);
        pkt.Write(data.targetItem);
        pkt.Write(data.qualityGrade);

        // The material count is a byte, so at most 255 materials fit.
        pkt.Write((byte)data.materialItems.Count);
        foreach (MaterialInfo mInfo in data.materialItems)
        {
            pkt.Write(mInfo.item);
            pkt.Write(mInfo.count);
        }
    }

    public static SynthesisData Write(ref MxNetwork.MxNwkPacket pkt)
    {
        SynthesisData data = new SynthesisData();
        // itemType is not in the packet; every instance built here is set to ITEM_TYPE.碎片.
        data.itemType = ITEM_TYPE.碎片;
        data.key = pkt.ReadString();
        data.name = pkt.ReadString();
        data.description = pkt.ReadString();
        data.icon = pkt.ReadString();
        data.useCount = pkt.ReadUInt16();
        data.targetItem = pkt.ReadString();
        data.qualityGrade = pkt.ReadUInt8();

        int num = (int)pkt.ReadUInt8();
        for (int i = 0; i < num; ++i)
        {
            MaterialInfo info = new MaterialInfo();
            info.item = pkt.ReadString();
            info.count = pkt.ReadUInt16();

            data.materialItems.Add(info);
        }

        return data;
    }
}
