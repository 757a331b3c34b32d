/*
 * Describes shop entries and moves them through MxNwkPacket. StoreData's Read writes id, name,
 * gold, count and a sale-flag byte, and its Write reads them back. StoreDataRMB uses its own
 * layout of id, name, a double price, two counts and a rate byte, which WriteRMB reads. Five
 * static dictionaries keyed by string hold shared lists of entries.
 */
using System.Collections.Generic;


public class StoreData
{
    /// <summary>
    /// Static, so one set of lists is shared by the whole process and entries stay until removed.
    /// </summary>
    public static Dictionary<string, StoreData> FunctionList = new Dictionary<string, StoreData>();
    public static Dictionary<string, StoreData> FightList = new Dictionary<string, StoreData>();
    public static Dictionary<string, StoreData> PvPList = new Dictionary<string, StoreData>();
    public static Dictionary<string, StoreData> RMBList = new Dictionary<string, StoreData>();
    public static Dictionary<string, StoreData> PointList = new Dictionary<string, StoreData>();

    public string id = string.Empty;
    public string name = string.Empty;
    public ushort gold = 0;
    public ushort count = 1;
    public bool isSaled = false;

    public static void Read(StoreData data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.id);
        pkt.Write(data.name);
        pkt.Write(data.gold);
        pkt.Write(data.count);
        // The sale flag travels as one byte; Write treats any non-zero value as true.
        pkt.Write(data.isSaled ? (byte)1 : (byte)0);
    }

    public static StoreData Write(ref MxNetwork.MxNwkPacket pkt)
    {
        return new StoreData
        {
            id = pkt.ReadString(),
            name = pkt.ReadString(),
            gold = pkt.ReadUInt16(),
            count = pkt.ReadUInt16(),
            isSaled = pkt.ReadUInt8() != 0 ? true : false,
        };
    }
}

public class StoreDataRMB : StoreData
{
    public double rmb;
    public ushort buyCount;
    public ushort giftCount;
    public byte firstBuyRate = 1;

    /// <summary>
    /// Overloads the base Read. A call through a StoreData-typed reference picks the base layout,
    /// which WriteRMB cannot read.
    /// </summary>
    public static void Read(StoreDataRMB data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.id);
        pkt.Write(data.name);
        pkt.Write(data.rmb);
        pkt.Write(data.buyCount);
        pkt.Write(data.giftCount);
        pkt.Write(data.firstBuyRate);
    }

    public static StoreDataRMB WriteRMB(ref MxNetwork.MxNwkPacket pkt)
    {
        return new StoreDataRMB
        {
            id = pkt.ReadString(),
            name = pkt.ReadString(),
            rmb = pkt.ReadDouble(),
            buyCount = pkt.ReadUInt16(),
            giftCount = pkt.ReadUInt16(),
            firstBuyRate = pkt.ReadUInt8(),
        };
    }
}
