/// <summary>
/// Holds a corps of five hero slots with its rank, points and form name, and moves it through an
/// MxNwkPacket: the static Read writes the fields into the packet and the static Write builds a new
/// instance by reading them back in the same order. Reset marks each slot empty with index 255, an
/// empty name and no hero, and the member methods keep that marking. CorpsRank pairs a name, level
/// and rank with one CorpsData, written after its own fields.
/// </summary>
public class CorpsData
{
    public struct MemberInfo
    {
        public string HeroName;
        public InstCharacter Hero;
        /// <summary>
        /// Byte.MaxValue (255) marks an empty slot; otherwise it holds the index the caller passed
        /// to AddMember.
        /// </summary>
        public byte Index;
    }
    public uint Rank;
    public int Points;
    public string RaceFormName = string.Empty;
    /// <summary>
    /// A slot is free when its Hero is null; the serializers always send all five slots, filled or
    /// not.
    /// </summary>
    public MemberInfo[] MemberInfos = new MemberInfo[5];
    public CorpsRank[] Ranking = new CorpsRank[7];
    public CorpsRank[] Rank10 = new CorpsRank[10];

    public CorpsData()
    {
        // Without Reset each slot would start with index 0 and a null name instead of the empty
        // marking.
        Reset();
    }

    /// <summary>
    /// For each slot it writes index, name and a presence byte, followed by the hero's own data
    /// only when that byte is 1.
    /// </summary>
    public static void Read(CorpsData data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.Rank);
        pkt.Write(data.Points);
        pkt.Write(data.RaceFormName);
        for (int i = 0; i < data.MemberInfos.Length; ++i)
        {
            pkt.Write(data.MemberInfos[i].Index);
            pkt.Write(data.MemberInfos[i].HeroName);
            if (data.MemberInfos[i].Hero != null)
            {
                pkt.Write((byte)1);
                InstCharacter.Read(data.MemberInfos[i].Hero, ref pkt);
            }
            else
            {               
                pkt.Write((byte)0);
            }
        }
    }

    /// <summary>
    /// A slot whose presence byte is 0 still takes its index and name from the packet but keeps a
    /// null Hero.
    /// </summary>
    public static CorpsData Write(ref MxNetwork.MxNwkPacket pkt)
    {
        CorpsData data = new CorpsData();
        data.Rank = pkt.ReadUInt32();
        data.Points = pkt.ReadInt32();
        data.RaceFormName = pkt.ReadString();
        for (int i = 0; i < data.MemberInfos.Length; ++i)
        {
            data.MemberInfos[i].Index = pkt.ReadUInt8();
            data.MemberInfos[i].HeroName = pkt.ReadString();
            bool hasHero = pkt.ReadUInt8() != 0;
            if (hasHero)
            {
                data.MemberInfos[i].Hero = InstCharacter.Write(ref pkt);
            }
        }
        
        return data;
    }
    public void Reset()
    {
        for (int i = 0; i < MemberInfos.Length; ++i)
        {
            MemberInfos[i] = new MemberInfo();
            MemberInfos[i].Index = byte.MaxValue;
            MemberInfos[i].HeroName = string.Empty;
            MemberInfos[i].Hero = null;
        } 
    }

    /// <summary>
    /// Rejects null and any hero whose name already fills a slot, then takes the first slot with no
    /// hero; returns false when all five are taken.
    /// </summary>
    public bool AddMember(byte index, InstCharacter hero)
    {
        if (hero == null)
        {
            return false;
        }
        for (int i = 0; i < MemberInfos.Length; ++i)
        {
            if (MemberInfos[i].Hero != null)
            {
                if (MemberInfos[i].Hero.name.Equals(hero.name))
                {
                    return false;
                }
            }
        }
        for (int i = 0; i < MemberInfos.Length; ++i)
        {
            if (MemberInfos[i].Hero == null)
            {
                MemberInfos[i].Index = index;
                MemberInfos[i].HeroName = hero.name;
                MemberInfos[i].Hero = hero;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Matches by reference, clears the slot back to the empty marking and returns its stored
    /// index; null or an absent hero returns 0.
    /// </summary>
    public byte RemoveMember(InstCharacter hero)
    { 
        if (hero == null)
        {
            return 0;
        }
        for (int i = 0; i < MemberInfos.Length; ++i)
        {
            if (MemberInfos[i].Hero == hero)
            {
                byte index = MemberInfos[i].Index;
                MemberInfos[i].Index = byte.MaxValue;
                MemberInfos[i].HeroName = string.Empty;
                MemberInfos[i].Hero = null;
                return index;
            }
        } 
        return 0;
    }

    /// <summary>
    /// Returns 255 for null or absent heroes, the same value as the empty-slot marker.
    /// </summary>
    public byte GetMemberIndex(InstCharacter hero)
    {
        if (hero == null)
        {
            return byte.MaxValue;
        }
        for (int i = 0; i < MemberInfos.Length; ++i)
        {
            if (MemberInfos[i].Hero == hero)
            {
                return MemberInfos[i].Index;
            }
        }
        return byte.MaxValue;
    }

    /// <summary>
    /// Hero objects are shared with the source, not duplicated.
    /// </summary>
    public CorpsData Clone()
    {
        CorpsData data = new CorpsData(); 
        data.Rank = Rank;
        data.Points = Points;
        data.RaceFormName = RaceFormName;
        for (int i = 0; i < data.MemberInfos.Length; i++)
        {
            data.MemberInfos[i] = new MemberInfo();
            data.MemberInfos[i].HeroName = MemberInfos[i].HeroName;
            data.MemberInfos[i].Index = MemberInfos[i].Index;
            data.MemberInfos[i].Hero = MemberInfos[i].Hero;
        }
        // Ranking is assigned by reference, so both instances see the same array and its entries.
        data.Ranking = Ranking;

        return data;
    }

}

public class CorpsRank
{
    public string Name = string.Empty;
    public byte Lv = 1;
    public uint Rank;
    public CorpsData Corps;

    public CorpsRank()
    {
    }

    /// <summary>
    /// Corps must be set, since its fields are written straight after Rank.
    /// </summary>
    public static void Read(CorpsRank data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.Name);
        pkt.Write(data.Lv);
        pkt.Write(data.Rank);

        CorpsData.Read(data.Corps, ref pkt);
    }

    public static CorpsRank Write(ref MxNetwork.MxNwkPacket pkt)
    { 
        CorpsRank data = new CorpsRank();
        data.Name = pkt.ReadString();
        data.Lv = pkt.ReadUInt8();
        data.Rank = pkt.ReadUInt32();
        data.Corps = CorpsData.Write(ref pkt);
     
        return data;
    }
}
