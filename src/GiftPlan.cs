/*
 * Describes a gift plan that carries both day counts with time strings and start and end dates,
 * plus gifts each paired with a received flag. The static Read writes these into an MxNwkPacket
 * and the static Write rebuilds a plan in the same order; GetGiftData looks up a gift by key.
 */
using System;
using System.Collections.Generic;
public class GiftPlan
{
    public enum PLAN_TYPE
    {
        封测,
        冲级,
        竞技,
        战力,
        招魂
    }

    public class GiftDataCheck
    {
        public GiftData gift;
        public bool hasRecieve;

        public GiftDataCheck()
        {
        }
    }

    /// <summary>
    /// A process-wide map from string key to plan, shared by every instance through static storage.
    /// </summary>
    public static Dictionary<string, GiftPlan> GiftPlanList = new Dictionary<string, GiftPlan>();
    public static long GiftRank = 0;


    public string name = string.Empty;
    public DateTime startDate = new DateTime();
    public DateTime overDate = new DateTime();
    public int startDays;
    public string startTime = string.Empty;
    public int durationDays;
    public string overTime = string.Empty;
    public List<GiftDataCheck> giftList = new List<GiftDataCheck>();
  


    public GiftPlan()
    { 
    }

    public static void Read(GiftPlan data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.name);
        pkt.Write(data.startDays); 
        pkt.Write(data.startTime); 
        pkt.Write(data.durationDays);
        pkt.Write(data.overTime);
        pkt.Write(data.startDate.ToBinary());
        pkt.Write(data.overDate.ToBinary());

        // One-byte count, then each gift's data followed by its received flag byte.
        pkt.Write((byte)data.giftList.Count);
        foreach (GiftDataCheck gift in data.giftList)
        {
            GiftData.Read(gift.gift, ref pkt);
            pkt.Write(gift.hasRecieve ? (byte)1 : (byte)0);
        }
    }

    public static GiftPlan Write(ref MxNetwork.MxNwkPacket pkt)
    {
        GiftPlan data = new GiftPlan();
        data.name = pkt.ReadString();
        data.startDays = pkt.ReadInt32(); 
        data.startTime = pkt.ReadString();
        data.durationDays = pkt.ReadInt32();
        data.overTime = pkt.ReadString();
        data.startDate = DateTime.FromBinary(pkt.ReadInt64());
        data.overDate = DateTime.FromBinary(pkt.ReadInt64());
        int count = pkt.ReadUInt8(); 
        for (int i = 0; i < count; ++i)
        {
            GiftDataCheck check = new GiftDataCheck();
            check.gift = GiftData.Write(ref pkt);
            check.hasRecieve = pkt.ReadUInt8() != 0;
            data.giftList.Add(check);
        }

        return data;
    }

    /// <summary>
    /// Matches the parameter against each gift's key, not its name, and returns the first match or
    /// null.
    /// </summary>
    public GiftData GetGiftData(string name)
    {
        foreach (GiftDataCheck check in giftList)
        {
            if (check.gift.key.Equals(name))
            {
                return check.gift;
            }
        }
        return null;
    }
}
