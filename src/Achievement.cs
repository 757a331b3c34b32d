/*
 * Serializes a player's achievement set to and from an MxNwkPacket. AchievementInfo holds one
 * AchievementInst per ACHIEVEMENT_TYPE slot. Its static Read writes every slot into the packet in
 * index order, and its static Write builds a new object by reading the slots back in that same
 * order. Each instance carries its type, a value, three completion bytes and, behind a presence
 * byte, an optional AchievementData. Both sides must keep the same field order and array sizes, or
 * every later field in the packet is misread.
 */
using UnityEngine;
using MxNetwork;


public class AchievementInfo
{
    // 成就类型
    public enum ACHIEVEMENT_TYPE : int
    {
        采金专家 = 0,
        炼石达人 = 1,
        劫富济贫 = 2,
        固若金汤 = 3,
        群雄逐鹿 = 4,
        声名鹊起 = 5,
        古玩专家 = 6,
        富丽堂皇 = 7,
        走遍天下 = 8,
        高手如云 = 9,

        /// <summary>
        /// MAX is the count of real types. It sizes achievementList and is the type an instance
        /// keeps until one is read.
        /// </summary>
        MAX = 10,
    }

    public class AchievementInst
    {
        public ACHIEVEMENT_TYPE type = ACHIEVEMENT_TYPE.MAX;
        public AchievementData achievement = null;
        public uint value = 0;
        /// <summary>
        /// The length is fixed at three, so exactly three bytes are written and read per instance.
        /// </summary>
        public byte[] completeFlags = new byte[3];

        public static void Read(AchievementInst inst, ref MxNwkPacket pkt)
        {
            pkt.Write((uint)inst.type);
            pkt.Write(inst.value);
            for (int i = 0; i < inst.completeFlags.Length; ++i)
                pkt.Write(inst.completeFlags[i]);
           

            // The presence byte is 0 when no data follows. The reading side treats any nonzero
            // value as present.
            if (inst.achievement == null)
                pkt.Write((byte)0);
            else
            {
                pkt.Write((byte)1);
                AchievementData.Read(inst.achievement, ref pkt);
            }
        }

        public static AchievementInst Write(ref MxNwkPacket pkt)
        {
            AchievementInst inst = new AchievementInst();
            inst.type = (ACHIEVEMENT_TYPE)pkt.ReadUInt32();
            inst.value = pkt.ReadUInt32();
            for (int i = 0; i < inst.completeFlags.Length; ++i)
                inst.completeFlags[i] = pkt.ReadUInt8();

            if (pkt.ReadUInt8() > 0)
                inst.achievement = AchievementData.Write(ref pkt);

            return inst;
        }
    }

    /// <summary>
    /// Entries start as null. Read uses every slot's fields, so each slot must hold an instance,
    /// for example one built by Write, before Read is called.
    /// </summary>
    public AchievementInst[] achievementList = new AchievementInst[(int)ACHIEVEMENT_TYPE.MAX];

    public static void Read(AchievementInfo data, ref MxNwkPacket pkt)
    {
        for (int i = 0; i < data.achievementList.Length; ++i)
            AchievementInst.Read(data.achievementList[i], ref pkt);
    }

    public static AchievementInfo Write(ref MxNwkPacket pkt)
    {
        AchievementInfo data = new AchievementInfo();
        for (int i = 0; i < data.achievementList.Length; ++i)
            data.achievementList[i] = AchievementInst.Write(ref pkt);

        return data;
    }
}

// 成就相关数据
public class AchievementData
{
    public string key = string.Empty;
    public string name = string.Empty;
    public string description = string.Empty;
    /// <summary>
    /// aims and rewards share index positions and must stay the same length, because one loop walks
    /// both.
    /// </summary>
    public uint[] aims = new uint[3];
    public string[] rewards = new string[3];

    public static void Read(AchievementData data, ref MxNwkPacket pkt)
    {
        pkt.Write(data.key);
        pkt.Write(data.name);
        pkt.Write(data.description);
        // Each index is written as an aim followed by its reward string, and Write reads them back
        // in that interleaved order.
        for (int i = 0; i < data.aims.Length; ++i)
        {
            pkt.Write(data.aims[i]);
            pkt.Write(data.rewards[i]);
        }
    }

    public static AchievementData Write(ref MxNwkPacket pkt)
    {
        AchievementData data = new AchievementData();
        data.key = pkt.ReadString();
        data.name = pkt.ReadString();
        data.description = pkt.ReadString();
        for (int i = 0; i < data.aims.Length; ++i)
        {
            data.aims[i] = pkt.ReadUInt32();
            data.rewards[i] = pkt.ReadString();
        }

        return data;
    }
}
