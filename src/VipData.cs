/*
 * Models VIP privileges and a player's use of them. VipContext holds one VipData per INFO_TYPE
 * member before 未知, each giving free uses, a cooldown and a capped extra value. VipInfo pairs a
 * context with per-type usage counters in instInfos, indexed the same way. Each class has a static
 * Read that writes its fields into a packet and a Write that reads them back. VipInfo nests the
 * context after its counters, and VipContext nests each VipData in array order.
 */
using System;

/*
 * VIP数据结构样式:
 *  [funcitonid: {等级, 大转盘次数, 大转盘的免费间隔，购买次数，购买情况描述}]
 * */

public class VipContext
{
    public enum INFO_TYPE
    {
        副本次数,
        大转盘,
        征服卫兵,
        招募刷新1,
        智勇夺金,
        每日令牌,
        每日宝石,
        采宝石,
        随机布防,
        冲关排行,
        斗将,
        招募刷新2,
        招募刷新3,
        打屁股,
        兑换黄金,
        购买体力,
        扫荡次数,
        点券商店刷新,
        精英次数重置,
        掠夺搜索,
        掠夺次数,
        宝藏搜索,
        未知
    }

    public string id = string.Empty;
    public string name = string.Empty;
    public string desc = string.Empty;
    public string reward = string.Empty;

    public int gradePrice;

    /// <summary>
    /// Indexed by INFO_TYPE; Write fills every slot, and Read needs every slot to be non-null.
    /// </summary>
    public VipData[] vipDatas = new VipData[(int)INFO_TYPE.未知];

    public byte addonMineCount; //加入军团可以被掠夺驻守的矿

    public static void Read(VipContext data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.id);
        pkt.Write(data.name);
        pkt.Write(data.desc);
        pkt.Write(data.reward);
        pkt.Write(data.gradePrice);
        pkt.Write(data.addonMineCount);
        // No count is sent, so both sides rely on the array length and must agree on the INFO_TYPE
        // members.
        for (int i = 0; i < data.vipDatas.Length; ++i)
        {
            VipData.Read(data.vipDatas[i], ref pkt);
        }
    }

    public static VipContext Write(ref MxNetwork.MxNwkPacket pkt)
    {
        VipContext data = new VipContext();
        data.id = pkt.ReadString();
        data.name = pkt.ReadString();
        data.desc = pkt.ReadString();
        data.reward = pkt.ReadString();
        data.gradePrice = pkt.ReadInt32();
        data.addonMineCount = pkt.ReadUInt8();

        for (int i = 0; i < data.vipDatas.Length; ++i)
        {
            data.vipDatas[i] = VipData.Write(ref pkt);
        }

        return data;
    }
}

public class VipData
{
    public string name = string.Empty;
    public byte lv = 0; //等级
    public int freeNum = 0;     //免费
    public UInt32 freeDelta = 0; //时间间隔
    public int extraNum = 0;  //额外增加
    public int extraValue = 0; //额外增加的调整值
    public int extraValueMax = 0;//额外增減上限
    public int extraValueGrowth = 0;//额外增減级数
    public UInt32 hostExp = 0;    //增加的主将经验
    public UInt32 cooldown = 0; //重置CD时间

    public static void Read(VipData data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.name);
        pkt.Write(data.lv);
        pkt.Write(data.freeNum);
        pkt.Write(data.freeDelta);
        pkt.Write(data.extraNum);
        pkt.Write(data.extraValue);
        pkt.Write(data.extraValueMax);
        pkt.Write(data.extraValueGrowth);
        pkt.Write(data.cooldown);
    }

    public static VipData Write(ref MxNetwork.MxNwkPacket pkt)
    {
        return new VipData
        {
            name = pkt.ReadString(),
            lv = pkt.ReadUInt8(),
            freeNum = pkt.ReadInt32(),
            freeDelta = pkt.ReadUInt32(),
            extraNum = pkt.ReadInt32(),
            extraValue = pkt.ReadInt32(),
            extraValueMax = pkt.ReadInt32(),
            extraValueGrowth = pkt.ReadInt32(),
            cooldown = pkt.ReadUInt32(),
        };
    }

    /// <summary>
    /// Grows linearly with num and is capped only from above. For example, extraValue 10, growth 5
    /// and num 3 give 25, cut to 20 when extraValueMax is 20.
    /// </summary>
    public int GetExtraValue(int num)
    {
        int value = extraValue + extraValueGrowth * num;

        if (value > extraValueMax)
        {
            value = extraValueMax;
        }

        return value;
    }
}

public class VipInfo
{
    //玩家VIP充值额
    public double spendRmb = 0;
    public byte lv = 0; //当前等级
    public VipContext vipContext;
    public bool hasFirstBuy = false; //账号过往是否首次购买

    /// <summary>
    /// A struct, so assigning to instInfos[i].field changes the array element in place.
    /// </summary>
    public struct InstInfo   //普通功能次数
    {
        public int useNum;      //已经使用的次数
        public int buyNum;      //已经购买的次数
        public DateTime lastFreeUseData;    //上次使用免费的时间
    }

    public InstInfo[] instInfos = null; //关于副本
    /// <summary>
    /// Set to the current time at construction and again by Refresh.
    /// </summary>
    public DateTime refreshTime = DateTime.Now;      //次数更新和刷新时间

    public VipInfo()
    {
        instInfos = new InstInfo[(int)VipContext.INFO_TYPE.未知];
        for (int i = 0; i < instInfos.Length; ++i)
        {
            instInfos[i] = new InstInfo();
            instInfos[i].useNum = 0;
            instInfos[i].buyNum = 0;
            instInfos[i].lastFreeUseData = new DateTime();
        }
    }

    //序列化和反序列化
    public static void Read(VipInfo data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.spendRmb);
        pkt.Write(data.lv);
        pkt.Write(data.hasFirstBuy ? (byte)1 : (byte)0);
        // Stores the save time so that Write can shift each last-free-use time to the load time.
        DateTime now = DateTime.Now;
        pkt.Write(now.ToBinary());

        for (int i = 0; i < data.instInfos.Length; ++i)
        {
            pkt.Write(data.instInfos[i].useNum);
            pkt.Write(data.instInfos[i].buyNum);
            pkt.Write(data.instInfos[i].lastFreeUseData.ToBinary());
        }

        VipContext.Read(data.vipContext, ref pkt);
    }

    public static VipInfo Write(ref MxNetwork.MxNwkPacket pkt)
    {
        VipInfo data = new VipInfo();
        data.spendRmb = pkt.ReadDouble();
        data.lv = pkt.ReadUInt8();
        data.hasFirstBuy = pkt.ReadUInt8() != 0 ? true : false;
        DateTime oldTime = DateTime.FromBinary(pkt.ReadInt64());

        for (int i = 0; i < data.instInfos.Length; ++i)
        {
            data.instInfos[i].useNum = pkt.ReadInt32();
            data.instInfos[i].buyNum = pkt.ReadInt32();
            DateTime lastFreeUseData = DateTime.FromBinary(pkt.ReadInt64());
            // Entries still in year 1 are treated as never used and keep the default value.
            if (!lastFreeUseData.Year.Equals(new DateTime().Year))
            {
                // Keeps each entry's age as measured at save time. For example, saved at 12:00
                // with a use at 11:30 and loaded at 15:00, it becomes 14:30, so time between save
                // and load does not count.
                data.instInfos[i].lastFreeUseData = DateTime.Now - (oldTime - lastFreeUseData);
            }
        }

        // The context follows the counters, matching the order in Read.
        data.vipContext = VipContext.Write(ref pkt);
        return data;
    }

    //刷新
    public void Refresh()
    {
        //重置上锁的数据
        for (int i = 0; i < instInfos.Length; ++i)
        {
            // Types with a cooldown keep their counts; only types with cooldown 0 are reset.
            // vipContext must be set and its slots filled.
            if (vipContext.vipDatas[i].cooldown > 0)
            {
                continue;
            }

            instInfos[i].useNum = 0;
            instInfos[i].buyNum = 0;
        }

        refreshTime = DateTime.Now;
    }

    public int GetExtraValue( VipContext.INFO_TYPE type )
    {
        if (vipContext == null)
            return 0;
        // Uses the purchase count of that type as the growth steps for VipData.GetExtraValue; with
        // no context the result is 0.
        int value = vipContext.vipDatas[(int)type].GetExtraValue(instInfos[(int)type].buyNum);
        return value;
    }
}
