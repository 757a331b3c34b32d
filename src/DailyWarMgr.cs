/*
 * Carries PvP attack and defence data to and from MxNwkPacket buffers. Each class pairs a static
 * Read, which writes an instance's fields into the packet, with a static Write, which builds a new
 * instance by reading the same fields back in the same order. The two methods of a class must
 * therefore change together. Variable-length lists go out as a one-byte count followed by their
 * entries. PvPSystemInfo nests a list of EnemyInfo records, and each record holds its own two
 * counted item lists.
 */
using System;
using System.Collections.Generic;

//军团国战
public class PvPAttackerInfo
{
    public string defenderName = string.Empty;
    public List<FightResult.PickInfo> spoofItems = new List<FightResult.PickInfo>();
    public List<string> betItems = new List<string>();

    /// <summary>
    /// Writes defenderName, then spoofItems as a byte count plus name/count pairs, then betItems as
    /// a byte count plus strings; Write expects exactly this layout.
    /// </summary>
    public static void Read(PvPAttackerInfo data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.defenderName);
        // The count is cast to a byte, so a list must hold at most 255 entries for the count to
        // match the items written after it.
        pkt.Write((byte)data.spoofItems.Count);
        for (int i = 0; i < data.spoofItems.Count; ++i)
        {
            pkt.Write(data.spoofItems[i].name);
            pkt.Write(data.spoofItems[i].count);
        }

        pkt.Write((byte)data.betItems.Count);
        for (int i = 0; i < data.betItems.Count; ++i)
        {
            pkt.Write(data.betItems[i]);
        }
    }

    /// <summary>
    /// Reads the layout produced by Read into a new object; the lists start empty, so a count of
    /// zero leaves them empty.
    /// </summary>
    public static PvPAttackerInfo Write(ref MxNetwork.MxNwkPacket pkt)
    {
        PvPAttackerInfo data = new PvPAttackerInfo();
        data.defenderName = pkt.ReadString();

        int count = (int)pkt.ReadUInt8();
        for (int i = 0; i < count; ++i)
        {
            FightResult.PickInfo info = new FightResult.PickInfo();
            info.name = pkt.ReadString();
            // Each pick count takes one byte on the wire.
            info.count = pkt.ReadUInt8();

            data.spoofItems.Add(info);
        }

        count = (int)pkt.ReadUInt8();
        for (int i = 0; i < count; ++i)
        {
            data.betItems.Add(pkt.ReadString());
        }

        return data;
    }
}


public class PvPDefendInfo
{
    public string mansionName = string.Empty;
    public byte defendLv = 1;
    public byte defendCount = 0;
    public byte floorCount = 1;

    //据点内的可攻页
    public UInt64 money = 0;
    public UInt64 pill = 0;

    //阵容
    public List<InstCharacter> pvpHeros = new List<InstCharacter>();

    public ushort duration = 5;
    //国战消耗的差额
    public ushort changeGold = 0;

    /// <summary>
    /// Writes the scalar fields in a fixed order: the name, three bytes, two 64-bit amounts, then
    /// two 16-bit values.
    /// </summary>
    public static void Read(PvPDefendInfo data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.mansionName);
        pkt.Write(data.defendLv);
        pkt.Write(data.defendCount);
        pkt.Write(data.floorCount);
        pkt.Write(data.money);
        pkt.Write(data.pill);
        pkt.Write(data.duration);
        pkt.Write(data.changeGold);
    }

    /// <summary>
    /// Object-initializer assignments run in textual order, so the order of the lines below is the
    /// order the packet is read in.
    /// </summary>
    public static PvPDefendInfo Write(ref MxNetwork.MxNwkPacket pkt)
    {
        return new PvPDefendInfo
        {
            mansionName = pkt.ReadString(),
            defendLv = pkt.ReadUInt8(),
            defendCount = pkt.ReadUInt8(),
            floorCount = pkt.ReadUInt8(),
            money = pkt.ReadUInt64(),
            pill = pkt.ReadUInt64(),
            duration = pkt.ReadUInt16(),
            changeGold = pkt.ReadUInt16(),
        };
    }
}


//国战战报
//通知防守方的列表
public class PvPSystemInfo
{
    /// <summary>
    /// One record per attack in the report; as a struct it is copied when added to or taken from
    /// newEnemyInfos.
    /// </summary>
    public struct EnemyInfo
    {
        public string attackerName;
        public DateTime startTime;
        public DateTime overTime;

        public bool isSuccessful;

        public UInt64 money;
        public UInt64 pill;

        public UInt32 token;

        //阵容
        public List<FightResult.PickInfo> spoofItems;
        /// <summary>
        /// Like spoofItems, this must be non-null before Read serialises the record; Write always
        /// allocates both lists.
        /// </summary>
        public List<string> betItems;
    }

    public UInt64 totalMoney = 0;
    public UInt64 totalPill = 0;

    public List<EnemyInfo> newEnemyInfos = new List<EnemyInfo>();
    public List<string> enemies = new List<string>();

    /// <summary>
    /// Writes the totals and the enemy name list, then each EnemyInfo in turn: its name, its start
    /// and end times as DateTime.ToBinary values, a success byte, the amounts and token, and its
    /// two counted lists.
    /// </summary>
    public static void Read(PvPSystemInfo data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.totalMoney);
        pkt.Write(data.totalPill);

        pkt.Write((byte)data.enemies.Count);
        foreach (string str in data.enemies)
        {
            pkt.Write(str);
        }

        pkt.Write((byte)data.newEnemyInfos.Count);
        for (int i = 0; i < data.newEnemyInfos.Count; ++i )
        {
            EnemyInfo info = data.newEnemyInfos[i];
            pkt.Write(info.attackerName);
            // ToBinary keeps the DateTimeKind, and FromBinary restores it on read.
            pkt.Write(info.startTime.ToBinary());
            pkt.Write(info.overTime.ToBinary());
            pkt.Write(info.isSuccessful ? (byte)1 : (byte)0);
            pkt.Write(info.money);
            pkt.Write(info.pill);
            pkt.Write(info.token);
            pkt.Write((byte)info.spoofItems.Count);
            foreach (FightResult.PickInfo pick in info.spoofItems)
            {
                pkt.Write(pick.name);
                pkt.Write(pick.count);
            }

            pkt.Write((byte)info.betItems.Count);
            foreach (string pick in info.betItems)
            {
                pkt.Write(pick);
            }
        }
    }

    /// <summary>
    /// Mirrors Read field by field; each record's lists are created here before they are filled.
    /// </summary>
    public static PvPSystemInfo Write(ref MxNetwork.MxNwkPacket pkt)
    {
        PvPSystemInfo data = new PvPSystemInfo();
        data.totalMoney = pkt.ReadUInt64();
        data.totalPill = pkt.ReadUInt64();

        int count = (int)pkt.ReadUInt8();
        for (int i = 0; i < count; ++i)
        {
            data.enemies.Add(pkt.ReadString());
        }

        count = (int)pkt.ReadUInt8();
        for (int i = 0; i < count; ++i)
        {
            EnemyInfo info = new EnemyInfo();
            info.attackerName = pkt.ReadString();
            info.startTime = DateTime.FromBinary(pkt.ReadInt64());
            info.overTime = DateTime.FromBinary(pkt.ReadInt64());
            // Any non-zero byte reads as success.
            info.isSuccessful = pkt.ReadUInt8() != 0 ? true : false;
            info.money = pkt.ReadUInt64();
            info.pill = pkt.ReadUInt64();
            info.token = pkt.ReadUInt32();
            info.spoofItems = new List<FightResult.PickInfo>();
            info.betItems = new List<string>();

            int itemsCount = (int)pkt.ReadUInt8();
            for (int j = 0; j < itemsCount; ++j)
            { 
                FightResult.PickInfo infoPick = new FightResult.PickInfo();
                   infoPick.name = pkt.ReadString();
                   infoPick.count = pkt.ReadUInt8();

                   info.spoofItems.Add(infoPick);
            }

            itemsCount = (int)pkt.ReadUInt8();
            for (int j = 0; j < itemsCount; ++j)
            {
                info.betItems.Add(pkt.ReadString());
            }
            // The struct is added only after all its fields are set, because the list stores a
            // copy.
            data.newEnemyInfos.Add(info);
        }

        return data;
    }
}
