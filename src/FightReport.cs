/*
 * Defines battle outcome records that travel through an MxNwkPacket: FightReport with stage
 * rewards, heroes, equipment and an optional next stage, FightResult with marks, formation and
 * picked items, and FightResultPVP adding defeated NPCs and PVP heroes. Each class has a static
 * Read that writes its fields into the packet and a static Write (WritePVP for the PVP class) that
 * builds a new object by reading fields in sequence. Lists go as a one-byte count followed by
 * their entries, and optional objects as a presence byte of 1 or 0. DoFightMark turns a list of
 * scores into a grade.
 */
using System;
using System.Collections.Generic;

public class FightReport
{
    /// <summary>
    /// S through NONE take values 0 to 4; ONE and TWO are aliases equal to B (2) and A (1), so they
    /// serialize to the same byte.
    /// </summary>
    public enum FIGHT_MARK
    {
        S,
        A,
        B,
        C,
        NONE,
        ONE = B,
        TWO = A,
    }
    
    public BaseStage.BATTLE_TYPE battleType;
    public byte stageLv = 1;
    public uint expHost;

    public struct RewardInfo
    {
        public string name;
        public byte count;
        public BaseStage.NPC_TYPE type;
    }

    public List<RewardInfo> pickupItems = new List<RewardInfo>();
    public List<string> lvUpNpces = new List<string>();
    public List<InstCharacter> heros = new List<InstCharacter>();
    public List<InstItem> equips = new List<InstItem>();

    public FIGHT_MARK mark;
    public uint exp;
    /// <summary>
    /// May be null; Read then sends a count of 0 and Write restores an empty array, not null.
    /// </summary>
    public uint[] maxExps;
    public ulong money;
    public uint moneyAddon;
    public ulong pill;
    public uint token;
    public uint gold;
    public byte level = 1;

    public ushort mmHP;
    public byte mmATk;

    public bool isHeroFight = false;
    /// <summary>
    /// Optional; it is sent behind a presence byte.
    /// </summary>
    public BaseStage nextStage;

    public FightReport()
    {
    }

    /// <summary>
    /// Field order here is the wire contract with Write: battle type, expHost, mark, stageLv, the
    /// currency fields, the hero-fight flag, maxExps, level, the mm values, then the four lists and
    /// the optional next stage.
    /// </summary>
    public static void Read(FightReport report, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write((uint)report.battleType);
        pkt.Write(report.expHost);

        pkt.Write((byte)report.mark);
        pkt.Write(report.stageLv);
        pkt.Write(report.exp);
        pkt.Write(report.money);
        pkt.Write(report.moneyAddon);
        pkt.Write(report.pill);
        pkt.Write(report.token);
        pkt.Write(report.gold);
        pkt.Write(report.isHeroFight ? (byte)1 : (byte)0);
        if (report.maxExps != null)
        {
            // Counts are cast to one byte, so each list or array must hold at most 255 entries to
            // round-trip.
            pkt.Write((byte)report.maxExps.Length);
            for (int i = 0; i < report.maxExps.Length; ++i)
            {
                pkt.Write(report.maxExps[i]);
            }
        }
        else
        {
            pkt.Write((byte)0);
        }

        pkt.Write(report.level);

        pkt.Write(report.mmHP);
        pkt.Write(report.mmATk);

        pkt.Write((byte)report.pickupItems.Count);
        foreach (RewardInfo reward in report.pickupItems)
        {
            pkt.Write(reward.name);
            pkt.Write(reward.count);
            pkt.Write((uint)reward.type);
        }
        pkt.Write((byte)report.lvUpNpces.Count);
        foreach (string key in report.lvUpNpces)
        {
            pkt.Write(key);
        }
        pkt.Write((byte)report.heros.Count);
        foreach (InstCharacter inst in report.heros)
        {
            InstCharacter.Read(inst, ref pkt);
        }
        pkt.Write((byte)report.equips.Count);
        foreach (InstItem inst in report.equips)
        {
            InstItem.Read(inst, ref pkt);
            // Each equipment entry sends its instance data followed by its item definition, and
            // Write reattaches the item to the instance in the same order.
            BaseItem.Read(inst.Item, ref pkt);
        }
        if (report.nextStage != null)
        {
            pkt.Write((byte)1);
            BaseStage.Read(report.nextStage, ref pkt);
        }
        else
        {
            pkt.Write((byte)0);
        }
    }
    /// <summary>
    /// Mirrors Read step by step; a wrong read width here shifts every later field.
    /// </summary>
    public static FightReport Write(ref MxNetwork.MxNwkPacket pkt)
    {
        FightReport report = new FightReport();
        report.battleType = (BaseStage.BATTLE_TYPE)pkt.ReadUInt32();
        report.expHost = pkt.ReadUInt32();
        report.mark = (FIGHT_MARK)pkt.ReadUInt8();
        report.stageLv = pkt.ReadUInt8();
        report.exp = pkt.ReadUInt32();
        report.money = pkt.ReadUInt64();
        report.moneyAddon = pkt.ReadUInt32();
        report.pill = pkt.ReadUInt64();
        report.token = pkt.ReadUInt32();
        report.gold = pkt.ReadUInt32();
        report.isHeroFight = pkt.ReadUInt8() != 0;
        int expCount = pkt.ReadUInt8();
        report.maxExps = new uint[expCount];
        for (int i = 0; i < expCount; ++i)
        {
            report.maxExps[i] = pkt.ReadUInt32();
        }
        report.level = pkt.ReadUInt8();
        report.mmHP = pkt.ReadUInt16();
        report.mmATk = pkt.ReadUInt8();
        int pickCount = pkt.ReadUInt8();
        for (int i = 0; i < pickCount; ++i)
        {
            // RewardInfo is a struct, so each pass fills a fresh value and Add stores a copy.
            RewardInfo re;
            re.name = pkt.ReadString();
            re.count = pkt.ReadUInt8();
            re.type = (BaseStage.NPC_TYPE)pkt.ReadUInt32();
            report.pickupItems.Add(re);
        }
        pickCount = pkt.ReadUInt8();
        for (int i = 0; i < pickCount; ++i)
        {
            report.lvUpNpces.Add(pkt.ReadString());
        }
        pickCount = pkt.ReadUInt8();
        for (int i = 0; i < pickCount; ++i)
        {
            report.heros.Add(InstCharacter.Write(ref pkt));
        }
        pickCount = pkt.ReadUInt8();
        for (int i = 0; i < pickCount; ++i)
        {
            InstItem inst = InstItem.Write(ref pkt);
            inst.Item = BaseItem.Write(ref pkt);
            report.equips.Add(inst);
        }
        bool hasNextStage = pkt.ReadUInt8() != 0;
        if (hasNextStage)
        {
            report.nextStage = BaseStage.Write(ref pkt);
        }
        return report;
    }

    /// <summary>
    /// Sums the scores and divides by three per entry, so each score counts as out of 3; at least 1
    /// gives S, above 0.5 gives A, otherwise B. Example: {3, 2, 1} gives 6 / 9 ≈ 0.67, so A; an
    /// empty list gives 0 / 0, which is NaN as a float, so the mark is B and NaN is returned.
    /// </summary>
    public float DoFightMark(List<byte> marks)
    {
        int markCount = 0;
        foreach (byte b in marks)
        {
            markCount += b;
        }
        float fmark = (float)markCount / (marks.Count * 3);
        if (fmark >= 1)
        {
            mark = FIGHT_MARK.S;
        }
        else if (fmark > 0.5f)
        {
            mark = FIGHT_MARK.A;
        }
        else
        {
            mark = FIGHT_MARK.B;
        }
        return fmark;
    }
}

public class FightResult
{
    public int expAddRate;
    public uint money;
    public struct HeroInfo
    {
        public string name;
        public ushort HP;
    }
    public List<HeroInfo> formations = new List<HeroInfo>();
    public string mmFormation = string.Empty;
    /// <summary>
    /// Null after the constructor; Read treats null as an empty list, while Write always creates
    /// one.
    /// </summary>
    public List<byte> Mark;
    /// <summary>
    /// Stays null after Write when the count is 0, so callers must handle null as well as a filled
    /// list.
    /// </summary>
    public List<string> FirstFaceNpces;

    public struct PickInfo
    {
        public string name;
        public byte count;
    }
    public List<PickInfo> PickInfos = new List<PickInfo>();

    public FightResult()
    {
    }

    /// <summary>
    /// Order: expAddRate, money, marks, mmFormation, FirstFaceNpces, PickInfos; Write reads the
    /// same sequence.
    /// </summary>
    public static void Read(FightResult result, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(result.expAddRate);
        pkt.Write(result.money);
        if (result.Mark != null)
        {
            pkt.Write((byte)result.Mark.Count);
            for (int i = 0; i < result.Mark.Count; ++i)
            {
                pkt.Write(result.Mark[i]);
            }
        }
        else
        {
            pkt.Write((byte)0);
        }
        pkt.Write(result.mmFormation);
        if (result.FirstFaceNpces != null) 
        {
            pkt.Write((byte)result.FirstFaceNpces.Count);
            foreach (string boss in result.FirstFaceNpces)
            {
                pkt.Write(boss);
            }
        } 
        else 
        {
            pkt.Write((byte)0); 
        }
        pkt.Write((byte)result.PickInfos.Count);
        for (int i = 0; i < result.PickInfos.Count; ++i)
        {
            pkt.Write(result.PickInfos[i].name);
            pkt.Write(result.PickInfos[i].count);
        }
    }

    public static FightResult Write(ref MxNetwork.MxNwkPacket pkt)
    {
        FightResult result = new FightResult();
        result.expAddRate = pkt.ReadInt32();
        result.money = pkt.ReadUInt32();
        int MarkCount = pkt.ReadUInt8();
        result.Mark = new List<byte>();
        for (int i = 0; i < MarkCount; ++i)
        {
            result.Mark.Add(pkt.ReadUInt8());
        }
        result.mmFormation =pkt.ReadString();
        MarkCount = pkt.ReadUInt8();
        if (MarkCount > 0)
        {
            result.FirstFaceNpces = new List<string>();
            for (int i = 0; i < MarkCount; ++i)
            {
                result.FirstFaceNpces.Add(pkt.ReadString());
            }
        } 
        MarkCount = pkt.ReadUInt8();
        for (int i = 0; i < MarkCount; ++i)
        {
            PickInfo pi;
            pi.name = pkt.ReadString();
            pi.count = pkt.ReadUInt8();
            result.PickInfos.Add(pi);
        }
        return result;
    }
}


/// <summary>
/// Extends FightResult with defeated NPC entries and PVP hero HP entries, appended after the base
/// fields when written.
/// </summary>
public class FightResultPVP : FightResult
{
    public List<BaseStage.NpcInfo> pvpDeaders = new List<BaseStage.NpcInfo>();
    public List<HeroInfo> pvpHeros = new List<HeroInfo>();
    public FightResultPVP()
    {
    }

    /// <summary>
    /// Writes the base record first, then each defeated NPC as name, type as uint and index byte,
    /// then each PVP hero as name and HP.
    /// </summary>
    public static void Read(FightResultPVP result, ref MxNetwork.MxNwkPacket pkt)
    {
        FightResult.Read(result, ref pkt);
        pkt.Write((byte)result.pvpDeaders.Count);
        foreach (BaseStage.NpcInfo deader in result.pvpDeaders)
        {
            pkt.Write(deader.name);
            pkt.Write((uint)deader.type);
            pkt.Write(deader.index);
        }
        pkt.Write((byte)result.pvpHeros.Count);
        for (int i = 0; i < result.pvpHeros.Count; ++i)
        {
            pkt.Write(result.pvpHeros[i].name);
            pkt.Write(result.pvpHeros[i].HP);
        }
    }

    /// <summary>
    /// Reads, in order, marks, a formation list of name and HP pairs, first-face NPC names, picked
    /// items, defeated NPCs and PVP heroes; fields it does not read stay at their constructor
    /// defaults.
    /// </summary>
    public static FightResultPVP WritePVP(ref MxNetwork.MxNwkPacket pkt)
    {
        FightResultPVP result = new FightResultPVP();
        int MarkCount = pkt.ReadUInt8();
        result.Mark = new List<byte>();
        for (int i = 0; i < MarkCount; ++i)
        {
            result.Mark.Add(pkt.ReadUInt8());
        }
        MarkCount = pkt.ReadUInt8();
        for (int i = 0; i < MarkCount; ++i)
        {
            HeroInfo hi;
            hi.name = pkt.ReadString();
            hi.HP = pkt.ReadUInt16();
            result.formations.Add(hi);
        }
        MarkCount = pkt.ReadUInt8();
        // As in the base Write, FirstFaceNpces stays null when the count is 0.
        if (MarkCount > 0)
        {
            result.FirstFaceNpces = new List<string>();
            for (int i = 0; i < MarkCount; ++i)
            {
                result.FirstFaceNpces.Add(pkt.ReadString());
            }
        }
        MarkCount = pkt.ReadUInt8();
        for (int i = 0; i < MarkCount; ++i)
        {
            PickInfo pi;
            pi.name = pkt.ReadString();
            pi.count = pkt.ReadUInt8();
            result.PickInfos.Add(pi);
        }
        byte npcCount = pkt.ReadUInt8();
        for (int i = 0; i < npcCount; ++i)
        {
            BaseStage.NpcInfo deader = new BaseStage.NpcInfo();
            deader.name = pkt.ReadString();
            deader.type = (BaseStage.NPC_TYPE)pkt.ReadUInt32();
            deader.index = pkt.ReadUInt8();
            result.pvpDeaders.Add(deader);
        }
        MarkCount = pkt.ReadUInt8();
        for (int i = 0; i < MarkCount; ++i)
        {
            HeroInfo hi;
            hi.name = pkt.ReadString();
            hi.HP = pkt.ReadUInt16();
            result.pvpHeros.Add(hi);
        }
        return result;
    }
}
