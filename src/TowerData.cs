/*
 * Describes one tower level and moves it through MxNwkPacket, with Read writing the fields in
 * declaration order and Write reading them back. The five text fields hold per-floor data as one
 * rule per line, in the form "floors#value". Every Get method resolves a floor through the shared
 * parseNpcInfo.
 */
using System;

public class TowerData
{
    public string Style;
    public byte Index;
    public byte UnlockLv;
    public byte Lv;
    public byte DevLv;
    public byte Quality;
    public byte FloorCount;
    public string WinCondition = string.Empty;
    public ushort RewardOfPass;
    public ushort RewardOfDay;
    public string FixNpcInfo = string.Empty;
    public string RandomNpcInfo = string.Empty;
    public string FixDropInfo = string.Empty;
    public string RandomDropInfo = string.Empty;
    public string FormGroup = string.Empty;

    /// <summary>
    /// The field order here must match the initializer order in Write.
    /// </summary>
    public static void Read(TowerData data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.Style);
        pkt.Write(data.Index);
        pkt.Write(data.UnlockLv);
        pkt.Write(data.Lv);
        pkt.Write(data.DevLv);
        pkt.Write(data.Quality);
        pkt.Write(data.FloorCount);
        pkt.Write(data.WinCondition);
        pkt.Write(data.RewardOfPass);
        pkt.Write(data.RewardOfDay);
        pkt.Write(data.FixNpcInfo);
        pkt.Write(data.RandomNpcInfo);
        pkt.Write(data.FixDropInfo);
        pkt.Write(data.RandomDropInfo);
        pkt.Write(data.FormGroup);
    }

    public static TowerData Write(ref MxNetwork.MxNwkPacket pkt)
    {
        return new TowerData
        {
            Style = pkt.ReadString(),
            Index = pkt.ReadUInt8(),
            UnlockLv = pkt.ReadUInt8(),
            Lv = pkt.ReadUInt8(),
            DevLv = pkt.ReadUInt8(),
            Quality = pkt.ReadUInt8(),
            FloorCount = pkt.ReadUInt8(),
            WinCondition = pkt.ReadString(),
            RewardOfPass = pkt.ReadUInt16(),
            RewardOfDay = pkt.ReadUInt16(),
            FixNpcInfo = pkt.ReadString(),
            RandomNpcInfo = pkt.ReadString(),
            FixDropInfo = pkt.ReadString(),
            RandomDropInfo = pkt.ReadString(),
            FormGroup = pkt.ReadString(),
        };
    }

    /// <summary>
    /// The NPC, drop and formation lookups share one parser and differ only in the source text.
    /// </summary>
    public string GetFixNpcInfo(byte floor)
    {
        return parseNpcInfo(floor, FixNpcInfo);
    }

    public string GetRandomNpcInfo(byte floor)
    {
        return parseNpcInfo(floor, RandomNpcInfo);
    }

    public string GetFixDropInfo(byte floor)
    {
        return parseNpcInfo(floor, FixDropInfo);
    }

    public string GetRandomDropInfo(byte floor)
    {
        return parseNpcInfo(floor, RandomDropInfo);
    }

    public string GetFormGroup(byte floor)
    {
        return parseNpcInfo(floor, FormGroup);
    }

    /// <summary>
    /// Scans the lines in order and returns the value of the first match. A range "a-b" matches
    /// when its upper bound b is at least floor; a single "n" matches only when n equals floor. For
    /// example, "1-5#A\n6-10#B" gives B for floor 7. Lines without '#' are skipped, and no match
    /// returns an empty string.
    /// </summary>
    private string parseNpcInfo(byte floor, string info)
    {
        string retStr = string.Empty;
        string[] lstr = info.Split('\n');
        for ( int i = 0; i < lstr.Length; ++i )
        {
            string[] rstr = lstr[i].Split('#');
            if (rstr.Length > 1)
            {
                string[] indexs = rstr[0].Split('-');
                if (indexs.Length > 1)
                {
                    // byte.Parse throws on text that is not a whole number from 0 to 255.
                    if (byte.Parse(indexs[1]) < floor)
                    {
                        continue;
                    }
                    else
                    {
                        retStr = rstr[1];
                        break;
                    }
                }
                else if (indexs.Length > 0)
                {
                    if (byte.Parse(indexs[0]) == floor)
                    {
                        retStr = rstr[1];
                        break;
                    }
                }
            }
        }

        return retStr;
    }
}
