/*
 * Keeps a capped point pool with timed regeneration and purchase settings, along with its packet
 * serialization. Read writes the fields into a packet and Write rebuilds them in the same order.
 * The last-use time travels as elapsed ticks, so the receiver rebuilds it against its own clock.
 * AutoRecover adds points for each full recovery interval that has passed. Use spends points and
 * restarts that timer.
 */
using UnityEngine;
using System;
using MxNetwork;

public class ActionData
{
    // 体力总量
    public int maxNum = 0;

    // 回复间隔时间(分钟)
    public int raiseTime = 0;

    // 回复量
    public byte raiseNum = 0;

    // 提升购买上限
    public ushort buyActValue = 0;

    // 每次购买的金币数量
    public ushort buyMaxGold = 0;

    // 购买次数
    public byte buyMaxNum = 0;

    // 使用标志，序号数据类型于USE_FLAG对应
    public byte[] useFlags = new byte[2];

    // 上次使用时间
    public DateTime lastUseTime = DateTime.Now;

    // 主公升级后提升总值
    public ushort hostLvUpRaiseNum = 0;

    // 当前拥有量
    public float curNum = 0;

    // 当前购买次数
    public byte curBuyNum = 0;

    public enum USE_FLAG : int
    {
        普通副本,
        精英副本,

        其他,
    }
    
    public static void Read(ActionData data, ref MxNwkPacket pkt)
    {
        pkt.Write(data.maxNum);
        pkt.Write(data.raiseTime);
        pkt.Write(data.raiseNum);
        pkt.Write(data.buyActValue);
        pkt.Write(data.buyMaxGold);
        pkt.Write(data.buyMaxNum);
        for (int i = 0; i < data.useFlags.Length; ++i)
        { 
            pkt.Write(data.useFlags[i]);
        }
        pkt.Write(data.hostLvUpRaiseNum);
        pkt.Write(data.curNum);
        pkt.Write(data.curBuyNum);
        // Sends the time elapsed since last use instead of a timestamp. For example, a last use 90
        // minutes ago is sent as the ticks of 90 minutes.
        pkt.Write((DateTime.Now - data.lastUseTime).Ticks);
    }

    public static ActionData Write(ref MxNwkPacket pkt)
    {
        ActionData data = new ActionData();
        data.maxNum = pkt.ReadInt32();
        data.raiseTime = pkt.ReadInt32();
        data.raiseNum = pkt.ReadUInt8();
        data.buyActValue = pkt.ReadUInt16();
        data.buyMaxGold = pkt.ReadUInt16();
        data.buyMaxNum = pkt.ReadUInt8();
        for (int i = 0; i < data.useFlags.Length; ++i)
        {
            data.useFlags[i] = pkt.ReadUInt8();            
        }
        data.hostLvUpRaiseNum = pkt.ReadUInt16();
        data.curNum = pkt.ReadFloat();
        data.curBuyNum = pkt.ReadUInt8();

        TimeSpan ts = TimeSpan.FromTicks(pkt.ReadInt64());
        // Subtracting the received span from the local clock places the last use the same distance
        // in the past.
        data.lastUseTime = DateTime.Now - ts;
        
        return data;
    }

    // 自动恢复
    public void AutoRecover()
    {
        if (curNum >= maxNum)
            return;

        TimeSpan ts = DateTime.Now - lastUseTime;
        // The cast truncates, so only whole minutes count toward an interval.
        if ((int)ts.TotalMinutes < raiseTime)
            return;

        // Integer division counts full intervals. For example, with 25 minutes elapsed, raiseTime
        // 10 and raiseNum 3, the result is 25/10 = 2 intervals, so 6 points are added. raiseTime
        // must be above zero because it is the divisor.
        curNum += (int)ts.TotalMinutes / raiseTime * raiseNum;
        if (curNum > maxNum)
            curNum = maxNum;

        // The timer restarts at now, so the 5 leftover minutes in the example above do not carry
        // over.
        lastUseTime = DateTime.Now;
    }
    
    // 使用查询
    public bool CanUse(USE_FLAG flag, int num)
    {
        // Any other flag is accepted, and it does not change the amount checked.
        if (flag == USE_FLAG.其他)
            return false;

        if (curNum < num)
            return false;

        return true;
    }

    // 使用
    public bool Use(USE_FLAG flag, int num)
    {
        if (flag == USE_FLAG.其他)
            return false;

        if (curNum < num)
            return false;
        
        curNum -= num;
        // Spending restarts the regeneration timer that AutoRecover measures from.
        lastUseTime = DateTime.Now;

        return true;
    }
}
