/// <summary>
/// Carries a device's descriptive strings and its RAM and GPU RAM sizes through an MxNwkPacket: the
/// static Read writes six strings then two ints, and the static Write reads them back in the same
/// order into a new instance.
/// </summary>
public class DeviceInfo
{
    public string name = string.Empty;
    public string os = string.Empty;
    public string model = string.Empty;
    public string identifier = string.Empty;
    public string type = string.Empty;
    public string gpuName = string.Empty;
    public int ram;
    public int gpuRam;

    public DeviceInfo()
    {}

    public static void Read(DeviceInfo data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(data.name);
        pkt.Write(data.os);
        pkt.Write(data.model);
        pkt.Write(data.identifier);
        pkt.Write(data.type);
        pkt.Write(data.gpuName);
        pkt.Write(data.ram);
        pkt.Write(data.gpuRam);
    }

    public static DeviceInfo Write(ref MxNetwork.MxNwkPacket pkt)
    {
        DeviceInfo data = new DeviceInfo();
        data.name = pkt.ReadString();
        data.os = pkt.ReadString();
        data.model = pkt.ReadString();
        data.identifier = pkt.ReadString();
        data.type = pkt.ReadString();
        data.gpuName = pkt.ReadString();
        data.ram = pkt.ReadInt32();
        data.gpuRam = pkt.ReadInt32();

        return data;
    }

}
