/*
 * Converts game records to and from MxNwkPacket messages, and keeps some text formats and lookup
 * tables used alongside them. Most classes pair a static Read(data, ref pkt), which writes each
 * field into the packet, with a static Write(ref pkt), which builds a new object by reading the
 * same fields back in the same order. Any change to one side must therefore be mirrored field for
 * field on the other. Variable-length collections go out as a one-byte count followed by their
 * entries. Most timestamps travel as elapsed ticks measured on the sender's clock and are rebuilt
 * on the receiver's clock, while PvPData sends absolute DateTime binary values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MxNetwork;

/// <summary>
/// A device record. The time field is not part of the packet layout, so a deserialized device keeps
/// a zero TimeSpan there.
/// </summary>
public class HouseDevice
{
    public string key = string.Empty;
    public string name = string.Empty;
    public string description = string.Empty;
    public uint productivity = 100;
    public uint countMax = 100;
    public ulong updateMoney = 50;
    public TimeSpan time = new TimeSpan();
    public DateTime lastTime = DateTime.Now;
    public byte vipLvlimit;
    public uint curCount;

    /// <summary>
    /// Serializes dvc field by field. This order is the wire layout that Write below consumes, and
    /// it ends with the elapsed ticks since lastTime.
    /// </summary>
    public static void Read(HouseDevice dvc, ref MxNwkPacket pkt)
    {
        pkt.Write(dvc.key);
        pkt.Write(dvc.name);
        pkt.Write(dvc.description);
        pkt.Write(dvc.productivity);
        pkt.Write(dvc.countMax);
        pkt.Write(dvc.updateMoney);
        pkt.Write(dvc.vipLvlimit);
        pkt.Write(dvc.curCount);
        // Sends the device's age rather than lastTime itself. A device last updated 30 seconds ago
        // goes out as 300,000,000 ticks (10,000 per millisecond), and the receiver subtracts that
        // from its own Now, so a clock offset between the two ends does not shift the result.
        System.TimeSpan ts = System.DateTime.Now - dvc.lastTime;
        pkt.Write(ts.Ticks);
    }

    /// <summary>
    /// Object initializers run in textual order, so these reads consume the packet exactly in
    /// Read's order. Reordering the lines changes which bytes land in which field.
    /// </summary>
    public static HouseDevice Write(ref MxNwkPacket pkt)
    {
        return new HouseDevice()
        {
            key = pkt.ReadString(),
            name = pkt.ReadString(),
            description = pkt.ReadString(),
            productivity = pkt.ReadUInt32(),
            countMax = pkt.ReadUInt32(),
            updateMoney = pkt.ReadUInt64(),
            vipLvlimit = pkt.ReadUInt8(),
            curCount = pkt.ReadUInt32(),           
            lastTime = System.DateTime.Now - System.TimeSpan.FromTicks(pkt.ReadInt64()),
        };
    }
}

public class RecruitData
{
    public string name = string.Empty;
    public ushort token;
    public byte count;
    /// <summary>
    /// New recruits start as 未知 until a received type overwrites it.
    /// </summary>
    public BaseStage.NPC_TYPE type = BaseStage.NPC_TYPE.未知;

    public static void Read(RecruitData data, ref MxNwkPacket pkt)
    {
        pkt.Write(data.name);
        pkt.Write(data.token);
        pkt.Write(data.count);
        // The enum is sent as a 32-bit value. Write casts any received number straight back, so a
        // value outside the declared members survives as-is rather than falling back to 未知.
        pkt.Write((uint)data.type);
    }

    public static RecruitData Write(ref MxNwkPacket pkt)
    {
        return new RecruitData()
        {
            name = pkt.ReadString(),
            token = pkt.ReadUInt16(),
            count = pkt.ReadUInt8(),
            type = (BaseStage.NPC_TYPE)pkt.ReadUInt32(),
        };
    }
}

public class DefendData
{
    /// <summary>
    /// One guard's name, level and the gold needed for its next purchase, carried inside
    /// DefendData's packet.
    /// </summary>
    public class GuardInfo
    {
        public string name = string.Empty;
        public byte lv = 1;
        public uint buyNextGold;
    }

    public byte lv = 1;
    public uint exp;

    public byte floorCount = 1;
    public byte defendCount = 6;
    public uint expMax = 100;
    public uint BuyDefendCount;
    public uint BuyDefendFloor;

    /// <summary>
    /// GuardInfo has no equality override, so the set compares guards by reference. Two guards with
    /// the same name can both be stored, and name lookups go through GetGuardInfo.
    /// </summary>
    public HashSet<GuardInfo> guardInfos = new HashSet<GuardInfo>();

    public static void Read(DefendData data, ref MxNwkPacket pkt)
    {
        pkt.Write(data.lv);
        pkt.Write(data.floorCount);
        pkt.Write(data.defendCount);
        pkt.Write(data.exp);
        pkt.Write(data.expMax);
        pkt.Write(data.BuyDefendCount);
        pkt.Write(data.BuyDefendFloor);

        // The guard count is written as a single byte, so the receiver reads at most 255 guards.
        // Both sides agree only while the set stays within that size.
        pkt.Write((byte)data.guardInfos.Count);
        foreach (GuardInfo info in data.guardInfos)
        {
            pkt.Write(info.name);
            pkt.Write(info.lv);
            pkt.Write(info.buyNextGold);
        }
    }

    /// <summary>
    /// Reads the scalars in Read's order (lv, floorCount, defendCount, exp, expMax, then the two
    /// purchase counters), followed by guardCount guard records of name, level and gold.
    /// </summary>
    public static DefendData Write(ref MxNwkPacket pkt)
    {
        DefendData data = new DefendData();
        data.lv = pkt.ReadUInt8();
        data.floorCount = pkt.ReadUInt8();
        data.defendCount = pkt.ReadUInt8();
        data.exp = pkt.ReadUInt32();
        data.expMax = pkt.ReadUInt32();
        data.BuyDefendCount = pkt.ReadUInt32();
        data.BuyDefendFloor = pkt.ReadUInt32();

        byte guardCount = pkt.ReadUInt8();
        for(int i = 0; i < guardCount; i++)
        {
            GuardInfo info = new GuardInfo();
            info.name = pkt.ReadString();
            info.lv = pkt.ReadUInt8();
            info.buyNextGold = pkt.ReadUInt32();
            data.guardInfos.Add(info);
        }

        return data;
    }

    /// <summary>
    /// Linear scan by name. It returns the first match in the set's iteration order, or null when
    /// no guard has that name.
    /// </summary>
    public GuardInfo GetGuardInfo(string name)
    {
        foreach (GuardInfo info in guardInfos)
        {
            if(info.name.Equals(name))
            {
                return info;
            }
        }

        return null;
    }
}

/// <summary>
/// Six goal slots per map, held as three parallel arrays indexed together: slot i pairs aimStars[i]
/// with aimRewards[i] and aimRewardsHero[i].
/// </summary>
public class MapAchievement
{
    public string name = string.Empty;

    public byte[] aimStars = new byte[6];
    public string[] aimRewards = new string[6];
    public string[] aimRewardsHero = new string[6];

    public static void Read(MapAchievement data, ref MxNwkPacket pkt)
    {
        pkt.Write(data.name);

        // No count is sent. Both sides rely on aimStars having six entries, and each slot goes out
        // as a star byte, a reward string and a hero reward string, so the two string arrays must
        // be at least as long as aimStars.
        for (int i = 0; i < data.aimStars.Length; ++i)
        {
            pkt.Write(data.aimStars[i]);
            pkt.Write(data.aimRewards[i]);
            pkt.Write(data.aimRewardsHero[i]);
        }
    }
    public static MapAchievement Write(ref MxNwkPacket pkt)
    {
        MapAchievement data = new MapAchievement();

        data.name = pkt.ReadString();

        // The new object's arrays already have six slots, which matches the number of slots Read
        // writes.
        for (int i = 0; i < data.aimStars.Length; ++i)
        {
            data.aimStars[i] = pkt.ReadUInt8();
            data.aimRewards[i] = pkt.ReadString();
            data.aimRewardsHero[i] = pkt.ReadString();
        }
        return data;
    }
}

/// <summary>
/// Mine state: identity, output, timers, plunder settings, defending formation and plunder history.
/// Besides the packet form, the formation and the history have text forms built by
/// GetDefendFormation and GetPlunderInfo and read back by the matching Parser methods.
/// </summary>
public class MineData
{
    /// <summary>
    /// These statics are shared by every MineData and are never written to or read from packets
    /// here.
    /// </summary>
    public static byte sMineLimitLv1 = 0;
    public static byte sMineLimitLv2 = 0;
    public static string sMineLimitVip = string.Empty;

    public struct FormationInfo
    {
        public byte posIndex;
        public string heroName;
        public byte heroLv;
    }
    public struct PlunderInfo
    {
        public string charName;
        public DateTime time;
        public string formation;
        public uint count;
    }

    public byte mineIndex;
    public string mineId = string.Empty;
    /// <summary>
    /// The default icon name; Reset restores the same value.
    /// </summary>
    public string mineIcon = "矿洞标志";
    public Mansion.RES_TYPE mineType = Mansion.RES_TYPE.MAX;
    public string mineName = string.Empty;
    public uint mineOutput = 0;
    public uint productTime = 0;
    public DateTime searchTime = new DateTime();
    public DateTime startTime = new DateTime();

    // 掠夺设定
    public float plunderRate = 0;
    public byte plunderNum = 0;
    public uint plunder = 0;

    // 布防信息
    public List<FormationInfo> defendFormation = new List<FormationInfo>();

    // 掠夺记录
    public List<PlunderInfo> plunderList = new List<PlunderInfo>();

    public static void Read(MineData data, ref MxNwkPacket pkt)
    {
        pkt.Write(data.mineIndex);
        pkt.Write(data.mineId);
        // An empty mineId marks an unoccupied slot. Only the index and the empty id are sent, and
        // Write stops at the same point, leaving every other field at its default.
        if (string.IsNullOrEmpty(data.mineId))
        {
            return;
        }
        pkt.Write(data.mineIcon);
        pkt.Write((uint)data.mineType);
        pkt.Write(data.mineName);

        // A default DateTime means the mine has not started. Flag byte 0 says so, while flag 1 is
        // followed by the ticks elapsed since startTime.
        if (data.startTime.Equals(new DateTime()))
        {
            pkt.Write((byte)0);
        }
        else
        {
            pkt.Write((byte)1);
            pkt.Write((System.DateTime.Now - data.startTime).Ticks);
        }
        // searchTime is always sent as elapsed ticks. When it is still default, the value equals
        // the sender's entire clock reading, which Write handles specially.
        pkt.Write((System.DateTime.Now - data.searchTime).Ticks);

        pkt.Write(data.mineOutput);
        pkt.Write(data.productTime);
        pkt.Write(data.plunderRate);
        pkt.Write(data.plunderNum);
        pkt.Write(data.plunder);

        // The one-byte count limits both lists to 255 entries for the two sides to stay in step.
        pkt.Write((byte)data.defendFormation.Count);
        foreach (FormationInfo info in data.defendFormation)
        {
            pkt.Write(info.posIndex);
            pkt.Write(info.heroName);
            pkt.Write(info.heroLv);
        }

        pkt.Write((byte)data.plunderList.Count);
        foreach (PlunderInfo info in data.plunderList)
        {
            pkt.Write(info.charName);
            // Each plunder record's time is sent as its age, like the other relative timestamps.
            pkt.Write((System.DateTime.Now - info.time).Ticks);
            pkt.Write(info.formation);
            pkt.Write(info.count);
        }
    }

    public static MineData Write(ref MxNwkPacket pkt)
    {
        MineData data = new MineData();
        data.mineIndex = pkt.ReadUInt8();
        data.mineId = pkt.ReadString();
        if (string.IsNullOrEmpty(data.mineId))
        {
            return data;
        }
        data.mineIcon = pkt.ReadString();
        data.mineType = (Mansion.RES_TYPE)pkt.ReadUInt32();
        data.mineName = pkt.ReadString();

        // Any flag other than 1 leaves startTime at default(DateTime), mirroring Read's two cases.
        if (pkt.ReadUInt8() == 1)
        {
            data.startTime = System.DateTime.Now - System.TimeSpan.FromTicks(pkt.ReadInt64());
        }
        long searchTicks = pkt.ReadInt64();
        System.DateTime searchNow = System.DateTime.Now;
        // Subtracting more ticks than the local clock holds would go below DateTime.MinValue and
        // throw. An elapsed span at or past the receiver's current tick count therefore maps to
        // default(DateTime). For example, a default searchTime sent from a machine whose clock is
        // ahead arrives as such a span and is restored as default.
        data.searchTime = searchTicks >= searchNow.Ticks ? new DateTime() : searchNow - System.TimeSpan.FromTicks(searchTicks);

        data.mineOutput = pkt.ReadUInt32();
        data.productTime = pkt.ReadUInt32();
        data.plunderRate = pkt.ReadFloat();
        data.plunderNum = pkt.ReadUInt8();
        data.plunder = pkt.ReadUInt32();

        { // 布防信息
            // Formation entries come back as position byte, hero name and level byte, in Read's
            // order.
            int countLen = pkt.ReadUInt8();
            for (int i = 0; i < countLen; ++i)
            {
                FormationInfo info;
                info.posIndex = pkt.ReadUInt8();
                info.heroName = pkt.ReadString();
                info.heroLv = pkt.ReadUInt8();
                data.defendFormation.Add(info);
            }
        }
        { // 掠夺记录
            int countLen = pkt.ReadUInt8();
            for (int i = 0; i < countLen; ++i)
            {
                PlunderInfo info;
                info.charName = pkt.ReadString();
                info.time = System.DateTime.Now - System.TimeSpan.FromTicks(pkt.ReadInt64());
                info.formation = pkt.ReadString();
                info.count = pkt.ReadUInt32();
                data.plunderList.Add(info);
            }
        }
        return data;
    }

    // 清空矿洞数据
    public void Reset()
    {
        // Returns identity, output and plunder settings to their field defaults. mineIndex, the
        // timers, plunder and both lists keep their current values.
        mineId = string.Empty;
        mineType = Mansion.RES_TYPE.MAX;
        mineIcon = "矿洞标志";
        mineName = string.Empty;
        mineOutput = 0;
        productTime = 0;
        plunderRate = 0;
        plunderNum = 0;
    }

    /// <summary>
    /// Rebuilds plunderList from text in GetPlunderInfo's format: records are split on '$', and
    /// fields within a record on '|'.
    /// </summary>
    public void ParserPlunderInfo(string plunderInfo)
    {
        plunderList.Clear();
        string[] plunders = plunderInfo.Split('$');
        foreach(string plunder in plunders)
        {
            string[] item = plunder.Split('|');
            // Records without exactly four fields are skipped. An empty string splits into one
            // empty record and so yields an empty list. Names and formation text must not contain
            // either separator.
            if(item.Length != 4)
            {
                continue;
            }
            PlunderInfo info;
            info.charName = item[0];
            // DateTime.Parse and uint.Parse throw on text they cannot read. DateTime.Parse uses
            // the current culture, so it matches the ToString in GetPlunderInfo only when both run
            // under the same culture.
            info.time = System.DateTime.Parse(item[1]);
            info.formation = item[2];
            info.count = uint.Parse(item[3]);       
            plunderList.Add(info);
        }
    }

    public string GetPlunderInfo()
    {
        string data = string.Empty;
        foreach (PlunderInfo info in plunderList)
        {
            // Two records build "A|t1|f1|3$B|t2|f2|1$" here; the trailing '$' is removed below.
            data += info.charName + "|" + info.time.ToString() + "|" + info.formation + "|" + info.count.ToString() + "$";
            
        }
        if(!string.IsNullOrEmpty(data))
        {
            // Drops the final separator. An empty list returns an empty string, which
            // ParserPlunderInfo turns back into an empty list.
            data = data.Substring(0, data.Length - 1);
        }
        return data;
    }

    /// <summary>
    /// Encodes each slot as posIndex.heroName.heroLv joined by commas. Slots (0,X,5) and (2,Y,3)
    /// become "0.X.5,2.Y.3", which ParserDefendFormation turns back into the same two entries.
    /// </summary>
    public string GetDefendFormation()
    {
        string data = string.Empty;
        foreach (FormationInfo info in defendFormation)
        {
            data += info.posIndex.ToString() + "." + info.heroName + "." + info.heroLv.ToString() + ",";
        }
        if(!string.IsNullOrEmpty(data))
        {
            data = data.Substring(0, data.Length - 1);
        }
        return data;       
    }

    public void ParserDefendFormation(string formation)
    {
        // Assigns a new list rather than clearing the old one, so any reference to the previous
        // list keeps its old entries. Null or empty input leaves the new list empty.
        defendFormation = new List<FormationInfo>();
        if(string.IsNullOrEmpty(formation))
        {
            return;
        }
        string[] heros = formation.Split(',');
        foreach (string hero in heros)
        {
            // Each entry needs at least three dot-separated parts, with the first and third
            // numeric and within 0–255; otherwise indexing or byte.Parse throws. A hero name
            // containing '.' shifts the parts.
            string[] parts = hero.Split('.');
            FormationInfo info;
            info.posIndex = byte.Parse(parts[0]);
            info.heroName = parts[1];
            info.heroLv = byte.Parse(parts[2]);
            defendFormation.Add(info);
        }
    }
}

/// <summary>
/// Reward wheel. RewardList belongs to each instance, while CurTurntable and ResultIndex are static
/// and shared by the whole process; ResultIndex starts at -1.
/// </summary>
public class TurntableData
{
    public enum REWARD_TYPE
    {
        黄金,
        宝石,
        仙石,
        令牌,
    }

    public struct RewardInfo
    {
        public int index;
        public string name;
        public REWARD_TYPE rewardType;
        public uint rewardCount;
    }

    public static TurntableData CurTurntable = null;

    public List<RewardInfo> RewardList = new List<RewardInfo>();
    public static int ResultIndex = -1;

    public static void Read(TurntableData data, ref MxNwkPacket pkt)
    {
        // The one-byte count limits the wheel to 255 rewards on the wire.
        pkt.Write((byte)data.RewardList.Count);
        for (int i = 0; i < data.RewardList.Count; ++i)
        {
            // index goes out as a 32-bit int, matching ReadInt32 on the other side; the reward
            // type is widened to uint.
            pkt.Write(data.RewardList[i].index);
            pkt.Write(data.RewardList[i].name);
            pkt.Write((uint)data.RewardList[i].rewardType);
            pkt.Write(data.RewardList[i].rewardCount);
        }
    }

    public static TurntableData Write(ref MxNwkPacket pkt)
    {
        TurntableData data = new TurntableData();
        // A single byte widened to ushort, so at most 255 rewards are read.
        ushort rewardCount = pkt.ReadUInt8();
        for (int i = 0; i < rewardCount; ++i)
        {
            RewardInfo info;
            info.index = pkt.ReadInt32();
            info.name = pkt.ReadString();
            info.rewardType = (REWARD_TYPE)pkt.ReadUInt32();
            info.rewardCount = pkt.ReadUInt32();
            data.RewardList.Add(info);            
        }
        return data;
    }
}

/// <summary>
/// Eagerly created singleton. Instance() returns this one object, and GetError finds nothing until
/// Init has filled the table.
/// </summary>
public class NetMsgError
{
    private static NetMsgError mInstance = new NetMsgError();

    private Dictionary<uint, string> mErrors = new Dictionary<uint, string>();

    public static NetMsgError Instance()
    {
        return mInstance;
    }

    public void Init()
    {
        // Codes are registered out of numeric order, and some numbers between 9002 and 9107 are
        // never added; GetError returns null for those.
        AddErrorInfo(9002, "未知错误!");
        AddErrorInfo(9003, "版本不正确! \n 请下载最新版本!");
        AddErrorInfo(9004, "连接错误!");
        AddErrorInfo(9005, "获取数据失败!");
        AddErrorInfo(9006, "连接服务器不成功!");
        AddErrorInfo(9007, "提交数据错误!");

        AddErrorInfo(9009, "用户名不存在!");
        AddErrorInfo(9010, "您已经被系统封禁,请联系客服!");
        AddErrorInfo(9013, "密码不正确!");
        AddErrorInfo(9012, "名字已经被使用!");
        AddErrorInfo(9011, "名字格式不正确!");

        AddErrorInfo(9014, "获取主公信息失败!");
        AddErrorInfo(9015, "宅院正在被攻击,请稍候再来!");

        AddErrorInfo(9017, "不存在该玩家!");
        AddErrorInfo(9018, "玩家不匹配!");
        AddErrorInfo(9019, "玩家正在被攻击中!");

        AddErrorInfo(9020, "已经解锁!");
        AddErrorInfo(9021, "主公等级已达上限!");

        AddErrorInfo(9022, "宅院正在升级中!");
        AddErrorInfo(9023, "宅院不在升级中!");
        AddErrorInfo(9024, "完成时间未到!");
        AddErrorInfo(9025, "位置中已经有将领!");
        AddErrorInfo(9026, "此将领不需要治疗!");
        AddErrorInfo(9027, "没有将领在此位置!");

        AddErrorInfo(9028, "技能正在学习中!");
        AddErrorInfo(9029, "技能不在学习中!");

        AddErrorInfo(9030, "妹子已经撤下!");
        AddErrorInfo(9031, "妹子已经存在!");
        AddErrorInfo(9032, "没有此妹子!");

        AddErrorInfo(9033, "此将领已招募!");
        AddErrorInfo(9034, "本次已经招募过!");
        AddErrorInfo(9035, "没有此将领!");
        AddErrorInfo(9036, "已经拥有此将领!");
        AddErrorInfo(9037, "已经使用过此将领!");

        AddErrorInfo(9038, "没有找到此装备!");
        AddErrorInfo(9039, "已装备在其他将领!");

        AddErrorInfo(9044, "此将领不在驻防中!");
        AddErrorInfo(9045, "此将领不在备战中!");
        AddErrorInfo(9046, "此将领不在空闲中!");
        AddErrorInfo(9047, "此将领已在布防中!");

        AddErrorInfo(9041, "没有找到匹配的玩家!");
        AddErrorInfo(9042, "此玩家正在游戏中, 暂时无法复仇!");

        AddErrorInfo(9048, "没有足够的宝石!");
        AddErrorInfo(9049, "没有足够的黄金!");
        AddErrorInfo(9050, "没有足够的令牌!");
        AddErrorInfo(9051, "没有足够的仙石!");
        AddErrorInfo(9052, "没有达到需求的等级!");
        AddErrorInfo(9053, "没有达到完成时间!");
        AddErrorInfo(9054, "没有足够的数量!");
        AddErrorInfo(9055, "使用次数已用完!");
        AddErrorInfo(9056, "没有满足需求条件!");
        AddErrorInfo(9057, "没有足够的体力!");
        AddErrorInfo(9058, "没有足够的点券!");
        AddErrorInfo(9059, "没有达到需求的VIP等级!");
        AddErrorInfo(9060, "没有拥有此设备!");
        AddErrorInfo(9061, "没有可升级设备!");

        AddErrorInfo(9062, "没有设置将领!");
        AddErrorInfo(9063, "有出征将领需要治疗!");
        AddErrorInfo(9064, "有出征将领没有足够体魄!");

        AddErrorInfo(9065, "已经达到最大数目!");
        AddErrorInfo(9066, "炼魂等级已达到上限!");

        AddErrorInfo(9067, "技能等级不能超过将领等级!");
        AddErrorInfo(9068, "武器等级不能超过将领等级!");
        AddErrorInfo(9069, "装备等级已达到上限!");
        AddErrorInfo(9070, "防御人数已达上限!");
        AddErrorInfo(9071, "防御等级不能超过主公等级!");
        AddErrorInfo(9072, "请先点击【布防】!");
        AddErrorInfo(9073, "必须布防护卫!");

        AddErrorInfo(9074, "使用次数已用完!");
        AddErrorInfo(9075, "冷却时间未到!");
        AddErrorInfo(9076, "将领等级不能超过主公等级!");
        AddErrorInfo(9077, "护卫品阶已达上限!");

        AddErrorInfo(9078, "寿命已达上限!");

        AddErrorInfo(9079, "没有此商品!");
        AddErrorInfo(9080, "此商品已售完!");

        AddErrorInfo(9081, "此妹子不需要调教!");

        AddErrorInfo(9082, "此副本还未解锁!");
        AddErrorInfo(9084, "布防数据错误!");

        AddErrorInfo(9083, "请选择敌人!");
        AddErrorInfo(9085, "目标被阻隔!");
        AddErrorInfo(9086, "道具已满!");

        AddErrorInfo(9087, "副将血量不足以发动技能!");
        AddErrorInfo(9088, "需要钥匙来打开此门!");
        AddErrorInfo(9089, "技能还在冷却中!");
        AddErrorInfo(9090, "这层已换过主将啦!");

        AddErrorInfo(9091, "已经领取过此奖励!");
        AddErrorInfo(9092, "此玩家几经在好友列表!");
        AddErrorInfo(9093, "不存在此好友!");
        AddErrorInfo(9094, "此活动还没有开始!");
        AddErrorInfo(9095, "此活动已经结束!");
        AddErrorInfo(9096, "无效的CDKEY!");
        AddErrorInfo(9099, "已经领取过该类礼包!");
        AddErrorInfo(9098, "该CDKEY已被使用过!");
        AddErrorInfo(9100, "已经领取过该礼包!");

        AddErrorInfo(9102, "还没有购买摇钱树!");
        AddErrorInfo(9103, "今天已经使用过摇钱树!");

        AddErrorInfo(9104, "还没有到购买时间!");
        AddErrorInfo(9105, "宝藏正在开采中!");
        AddErrorInfo(9106, "宝藏已经开采结束!");
        AddErrorInfo(9107, "已经掠夺过此宝藏!");
        AddErrorInfo(9097, "敬请期待!");
    }

    public string GetError(uint id)
    {
        // TryGetValue leaves ret null when the id is missing, so callers get null rather than an
        // exception for unknown codes.
        string ret;
        mErrors.TryGetValue(id, out ret);
        return ret;
    }

    public void AddErrorInfo(uint errID, string errDesc)
    {
        // First registration wins: a repeated id is ignored, which also makes calling Init more
        // than once harmless.
        if (mErrors.ContainsKey(errID))
        {
            return;
        }
        mErrors.Add(errID, errDesc);
    }
}

public class PaymentOrder
{
    public string name = string.Empty;
    public string serverId = string.Empty;
}

public class GameHelper
{
    /// <summary>
    /// One shared generator, so callers draw from a single sequence instead of each creating its
    /// own time-seeded Random.
    /// </summary>
    public static readonly System.Random RandomSource = new System.Random();

}

public class PVEDataGetMoney
{
    public byte lv;
    public byte lvFloor;
    public byte maxNpcCountLow;
    public byte maxNpcCountHight;
    public byte maxRandomBoxCount;
    public byte maxMoneyCount;
    public byte maxHPCount;
    public byte maxCritCount;
    public byte maxBlockCount;
    public byte minNpcCountLow;
    public byte minNpcCountHight;
    public ushort moneyLow;
    public ushort moneyHight;
    public ushort HpLow;
    public ushort HpHight;
    public ushort damageLow;
    public ushort damageHight;
    public string pickupInfo = string.Empty;
    public string randomDropInfo = string.Empty;
    public string resourceInfo = string.Empty;
    public string style = string.Empty;
    /// <summary>
    /// Only lv, lvFloor and the four NPC-count bounds travel over the wire, with the min pair
    /// before the max pair. Every other field of a deserialized object keeps its default.
    /// </summary>
    public static void Read(PVEDataGetMoney data, ref MxNwkPacket pkt)
    {
        pkt.Write(data.lv);
        pkt.Write(data.lvFloor);
        pkt.Write(data.minNpcCountLow);
        pkt.Write(data.minNpcCountHight);
        pkt.Write(data.maxNpcCountLow);
        pkt.Write(data.maxNpcCountHight);
    }

    public static PVEDataGetMoney Write(ref MxNwkPacket pkt)
    {
        return new PVEDataGetMoney()
        {
            lv = pkt.ReadUInt8(),
            lvFloor = pkt.ReadUInt8(),
            minNpcCountLow = pkt.ReadUInt8(),
            minNpcCountHight = pkt.ReadUInt8(),
            maxNpcCountLow = pkt.ReadUInt8(),
            maxNpcCountHight = pkt.ReadUInt8(),
        };
    }
}


public class PVEStageGetMoney
{
    public string id;
    public string name;
    public byte floorCount;

    public int lvRange;
    public byte unlockLv;
    public byte guardQuality;
    public string fixNpces;
    public string randomNpces;
    public string fixDropInfo;
    public string randomDropInfo;
    public string formDef;
    public string randomForm;

    public uint moneyReward;
    public string style = string.Empty;
    /// <summary>
    /// Every field is sent, in declaration order, and Write reads them back in that same order.
    /// </summary>
    public static void Read(PVEStageGetMoney data, ref MxNwkPacket pkt)
    {
        pkt.Write(data.id);
        pkt.Write(data.name);
        pkt.Write(data.floorCount);

        // lvRange is a signed 32-bit value on both sides.
        pkt.Write(data.lvRange);
        pkt.Write(data.unlockLv);
        pkt.Write(data.guardQuality);
        pkt.Write(data.fixNpces);
        pkt.Write(data.randomNpces);
        pkt.Write(data.fixDropInfo);
        pkt.Write(data.randomDropInfo);
        pkt.Write(data.formDef);
        pkt.Write(data.randomForm);

        pkt.Write(data.moneyReward);
        pkt.Write(data.style);
    }

    public static PVEStageGetMoney Write(ref MxNwkPacket pkt)
    {
        return new PVEStageGetMoney()
        {
            id = pkt.ReadString(),
            name = pkt.ReadString(),
            floorCount = pkt.ReadUInt8(),

            lvRange = pkt.ReadInt32(),
            unlockLv = pkt.ReadUInt8(),
            guardQuality = pkt.ReadUInt8(),
            fixNpces = pkt.ReadString(),
            randomNpces = pkt.ReadString(),
            fixDropInfo = pkt.ReadString(),
            randomDropInfo = pkt.ReadString(),
            formDef = pkt.ReadString(),
            randomForm = pkt.ReadString(),
            
            moneyReward = pkt.ReadUInt32(),
            style = pkt.ReadString(),
        };
    }
}

/// <summary>
/// One step of a scripted sequence. The reward part of the packet exists only for 奖励 steps.
/// </summary>
public class PrimerData
{
    public enum STEP_TYPE
    {
        战斗 = 0,
        剧情,
        操作,
        奖励,
        跳转,
        战斗等待,
        操作等待,
        助战,
    }
    public enum PRIMER_TYPE
    {
        流程 = 0,
        未知,
    }

    public PRIMER_TYPE primerType = PRIMER_TYPE.未知;
    public byte Index;
    public STEP_TYPE Type = STEP_TYPE.剧情;
    public float delayTime = 0.0f;
    public int flag = 0;
    public List<string> Infos = new List<string>();

    public uint Money;
    public uint Gold;
    public uint Token;
    public uint Pill;
    public List<InstCharacter> HeroList = new List<InstCharacter>();
    public List<InstCharacter> MMList = new List<InstCharacter>();
    public string heroSoulInfo = string.Empty;

    public static void Read(PrimerData data, ref MxNwkPacket pkt)
    {
        pkt.Write((uint)data.primerType);
        pkt.Write(data.Index);
        pkt.Write((uint)data.Type);
        pkt.Write(data.delayTime);
        // The string count is one byte, so at most 255 info strings survive the round trip.
        pkt.Write((byte)data.Infos.Count);
        for (int i = 0; i < data.Infos.Count; ++i)
        {
            pkt.Write(data.Infos[i]);
        }

        // Reward amounts, hero soul info and both character lists are sent only for 奖励 steps.
        // Write checks the Type it has just read, so both sides branch the same way.
        if(data.Type == STEP_TYPE.奖励)
        {
            pkt.Write(data.Money);
            pkt.Write(data.Gold);
            pkt.Write(data.Token);
            pkt.Write(data.Pill);
            pkt.Write(data.heroSoulInfo);
            // A null list is sent as count 0, so the receiver gets an empty list rather than null.
            if (data.HeroList != null)
            {
                pkt.Write((byte)data.HeroList.Count);
                foreach (InstCharacter instHero in data.HeroList)
                {
                    // Each character is written by InstCharacter.Read and read back by
                    // InstCharacter.Write at the same position in the stream.
                    InstCharacter.Read(instHero, ref pkt);
                }
            }
            else
            {
                pkt.Write((byte)0);
            }
            if (data.MMList != null)
            {
                pkt.Write((byte)data.MMList.Count);
                foreach (InstCharacter instMM in data.MMList)
                {
                    InstCharacter.Read(instMM, ref pkt);
                }
            }
            else
            {
                pkt.Write((byte)0);
            }
        }
    }

    public static PrimerData Write(ref MxNwkPacket pkt)
    {
        PrimerData data = new PrimerData();
        data.primerType = (PRIMER_TYPE)pkt.ReadUInt32();
        data.Index = pkt.ReadUInt8();
        data.Type = (STEP_TYPE)pkt.ReadUInt32();
        data.delayTime = pkt.ReadFloat();
        ushort infoLen = pkt.ReadUInt8();
        for (int i = 0; i < infoLen; ++i)
        {
            data.Infos.Add(pkt.ReadString());
        }

        if(data.Type == STEP_TYPE.奖励)
        {
            data.Money = pkt.ReadUInt32();
            data.Gold = pkt.ReadUInt32();
            data.Token = pkt.ReadUInt32();
            data.Pill = pkt.ReadUInt32();
            data.heroSoulInfo = pkt.ReadString();
            // Hero and MM counts are one byte each, read in the same order Read wrote them.
            ushort heroSize = pkt.ReadUInt8();
            for (ushort i = 0; i < heroSize; ++i)
            {
                var instHero = InstCharacter.Write(ref pkt);
                data.HeroList.Add(instHero);
            }
            ushort mmSize = pkt.ReadUInt8();
            for (ushort i = 0; i < mmSize; ++i)
            {
                var instMM = InstCharacter.Write(ref pkt);
                data.MMList.Add(instMM);
            }
        }
        return data;
    }
}


public class PurchaseData
{
    public enum PURCHASE_TYPE
    {
        无  = 0,
        黄金  = 1,
        仙丹  = 2,
    }

    public string name = string.Empty;
    public uint gold;
    public uint count;
    public PURCHASE_TYPE type;

    public static void Read(PurchaseData data, ref MxNwkPacket pkt)
    {
        pkt.Write(data.name);
        pkt.Write(data.gold);
        pkt.Write(data.count);
        // The purchase type goes out as a 32-bit value and is cast straight back on receipt.
        pkt.Write((uint)data.type);
    }

    public static PurchaseData Write(ref MxNwkPacket pkt)
    {
        return new PurchaseData()
        {
            name = pkt.ReadString(),
            gold = pkt.ReadUInt32(),
            count = pkt.ReadUInt32(),
            type = (PURCHASE_TYPE)pkt.ReadUInt32(),
        };
    }
}

public class PvPData
{
    public string mansionName = string.Empty;
    public string defenderName = string.Empty;
    /// <summary>
    /// Both times default to the moment the object is constructed.
    /// </summary>
    public DateTime startTime = System.DateTime.Now;
    public DateTime overTime = System.DateTime.Now;
    public byte floor = 1;
    public byte floorCount = 1;
    public ulong money;
    public ulong pill;
    public uint token;
    public List<FightResult.PickInfo> spoofItems = new List<FightResult.PickInfo>();
    public List<string> betItems = new List<string>();

    public static void Read(PvPData data, ref MxNwkPacket pkt)
    {
        pkt.Write(data.mansionName);
        pkt.Write(data.defenderName);
        // Unlike the elapsed-tick timestamps elsewhere, these use DateTime.ToBinary, so the
        // receiver gets the same absolute value, including its Kind, regardless of when it reads
        // the packet.
        pkt.Write(data.startTime.ToBinary());
        pkt.Write(data.overTime.ToBinary());
        pkt.Write(data.floor);
        pkt.Write(data.floorCount);
        pkt.Write(data.money);
        pkt.Write(data.pill);
        pkt.Write(data.token);
        // Spoof items go out as a name followed by a count, after a one-byte list size.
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

    public static PvPData Write(ref MxNwkPacket pkt)
    {
        PvPData data = new PvPData();
        data.mansionName = pkt.ReadString();
        data.defenderName = pkt.ReadString();
        data.startTime = System.DateTime.FromBinary(pkt.ReadInt64());
        data.overTime = System.DateTime.FromBinary(pkt.ReadInt64());
        data.floor = pkt.ReadUInt8();
        data.floorCount = pkt.ReadUInt8();
        data.money = pkt.ReadUInt64();
        data.pill = pkt.ReadUInt64();
        data.token = pkt.ReadUInt32();

        int propItemCount = pkt.ReadUInt8();
        for(int i = 0; i < propItemCount; ++i)
        {
            FightResult.PickInfo propItem;
            propItem.name = pkt.ReadString();
            // The item count is read as a single byte.
            propItem.count = pkt.ReadUInt8();
            data.spoofItems.Add(propItem);
        }
        int betItemCount = pkt.ReadUInt8();
        for(int i = 0; i < betItemCount; ++i)
        {
            data.betItems.Add(pkt.ReadString());
        }

        return data;
    }
}
