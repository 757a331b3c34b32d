/*
 * Holds a player's weekly sign-in state and rewards and moves it through MxNwkPacket. Read writes
 * the fields into a packet, and Write rebuilds an instance in the same order. Sign-ins for each
 * weekday are kept as bits in signInDates, which IsSignInOfDay tests and SignInDay sets.
 */
using System;
using System.Collections.Generic;

public class SignInData
{
    public class SignInAchievement
    {
        public string name;
        public byte num;
        public string reward;
    }

    public static SignInData InstData { get; set; }

    public UInt32 signInDates = 0;
    public byte signInContinuousNum = 0;
    /// <summary>
    /// One reward per weekday, indexed by DayOfWeek from Sunday (0) to Saturday (6).
    /// </summary>
    public string[] signInRewardOfDay = new string[(int)DayOfWeek.Saturday + 1];
    public List<SignInAchievement> signInAchievements = new List<SignInAchievement>();
    public string recieveAchievements = string.Empty;
    //setting info
    public DateTime lastSignIn = new DateTime();

    public static void Read(SignInData data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.signInDates);
        pkt.Write(data.signInContinuousNum);
        pkt.Write(data.recieveAchievements);
        pkt.Write(data.lastSignIn.ToBinary());
        // The array length goes out as a byte; Write keeps at most seven entries.
        pkt.Write((byte)data.signInRewardOfDay.Length);
        for (int i = 0; i < data.signInRewardOfDay.Length; i++)
        {
            pkt.Write(data.signInRewardOfDay[i]);
        }
        pkt.Write((byte)data.signInAchievements.Count);
        for (int i = 0; i < data.signInAchievements.Count; i++)
        {
            pkt.Write(data.signInAchievements[i].name);
            pkt.Write(data.signInAchievements[i].num);
            pkt.Write(data.signInAchievements[i].reward);
        }
    }

    public static SignInData Write(ref MxNetwork.MxNwkPacket pkt)
    {
        SignInData data = new SignInData();
        data.signInDates = pkt.ReadUInt32();
        data.signInContinuousNum = pkt.ReadUInt8();
        data.recieveAchievements = pkt.ReadString();
        data.lastSignIn = DateTime.FromBinary(pkt.ReadInt64());
        int num = pkt.ReadUInt8();
        for (int i = 0; i < num; i++)
        {
            string reward = pkt.ReadString();
            // Every reward string sent is read, even past the seventh, so the fields after it stay
            // aligned; the extra strings are dropped.
            if (i < data.signInRewardOfDay.Length)
            {
                data.signInRewardOfDay[i] = reward;
            }
        }
        num = pkt.ReadUInt8();
        for (int i = 0; i < num; i++)
        {
            SignInAchievement achieve = new SignInAchievement();
            achieve.name = pkt.ReadString();
            achieve.num = pkt.ReadUInt8();
            achieve.reward = pkt.ReadString();
            data.signInAchievements.Add(achieve);
        }
        return data;
    }

    public bool IsSignInOfDay(DayOfWeek date)
    {
        // Day d maps to bit d+1, so bit 0 is never used: Wednesday (3) tests 0x2 << 3 = 0x10.
        return (signInDates & ((UInt32)(0x2) << (byte)date)) != 0;
    }

    public void SignInDay(DayOfWeek date)
    {
        // Sets the day's bit without clearing the others; a bit stays set until signInDates is
        // replaced.
        signInDates |= (UInt32)(0x2) << (byte)date;
    }

    public bool IsRecieveAchievement(string name)
    {
        // True when name occurs anywhere inside the recieveAchievements text, by an ordinal
        // substring match.
        return recieveAchievements.Contains(name);
    }
}
