/*
 * Counts player events per INFO_TYPE in two parallel arrays: running totals and a daily tally that
 * ResetDayValue clears. Read writes recordTime and then each total/day pair into a packet, and
 * Write reads them back into a new instance.
 */
using System;

public class StatisticsData
{
    public enum INFO_TYPE
    {
        招募,
        主公等级,
        普通据点,
        精英据点,
        普通胜利,
        精英胜利,
        夺金,
        通天塔,
        斗将,
        掠夺,
        娱乐,
        收集武将,
        武将进化,
        武将进化到5,
        武将进化到10,
        武将进化到15,
        武将升绿,
        武将升蓝,
        技能升级,
        武器升级,
        MAX
    }

    //重置时间
    public DateTime recordTime = DateTime.Today;

    /// <summary>
    /// Both arrays are indexed by INFO_TYPE and have MAX entries. The packet holds exactly MAX
    /// pairs with no count, so adding an enum member changes the wire format.
    /// </summary>
    public UInt32[] totalDatas = new UInt32[(int)INFO_TYPE.MAX];

    public UInt32[] dayDatas = new UInt32[(int)INFO_TYPE.MAX];

    public StatisticsData()
    {
        for (int i = 0; i < (int)INFO_TYPE.MAX; ++i)
        {
            totalDatas[i] = 0u;
            dayDatas[i] = 0u;
        }
    }

    /// <summary>
    /// Clears only the daily counts; totals and recordTime are left as they are.
    /// </summary>
    public void ResetDayValue()
    {
        for (int i = 0; i < (int)INFO_TYPE.MAX; ++i)
        {
            dayDatas[i] = 0u;
        }
    }

    public static void Read(StatisticsData data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.recordTime.ToBinary());

        for (int i = 0; i < (int)INFO_TYPE.MAX; ++i)
        {
            pkt.Write(data.totalDatas[i]);
            pkt.Write(data.dayDatas[i]);
        }
    }

    public static StatisticsData Write(ref MxNetwork.MxNwkPacket pkt)
    {
        StatisticsData data = new StatisticsData();
        data.recordTime = DateTime.FromBinary(pkt.ReadInt64());

        for (int i = 0; i < (int)INFO_TYPE.MAX; ++i)
        {
            data.totalDatas[i] = pkt.ReadUInt32();
            data.dayDatas[i] = pkt.ReadUInt32();
        }
        return data;
    }
}
