/*
 * Holds a gift's key, name, a numeric value and a reward string; the static Read writes key, name,
 * value and reward into an MxNwkPacket and the static Write reads them back in that order into a
 * new instance.
 */
using MxNetwork;

public class GiftData
{
    public int useValue;
    public string key = string.Empty;
    public string name = string.Empty;
    public string reward = string.Empty;
    public GiftData()
    {
    }


    public static void Read(GiftData data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.key);
        pkt.Write(data.name);
        pkt.Write(data.useValue);
        pkt.Write(data.reward);
    }

    public static GiftData Write(ref MxNetwork.MxNwkPacket pkt)
    {
        GiftData data = new GiftData();
        data.key = pkt.ReadString();
        data.name = pkt.ReadString();
        data.useValue = pkt.ReadInt32();
        data.reward = pkt.ReadString();

        return data;
    }
}
