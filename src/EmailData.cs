/*
 * Models a mail message with its gift attachments; the static Read writes it into an MxNwkPacket
 * and the static Write rebuilds it, so both must keep one field order. ParseContext splits raw
 * text into body and gift keys.
 */
using System;
using System.Collections.Generic;



public class EmailData
{
    public enum EMAIL_TYPE
    {
        系统,
        玩家,
        公会,
    }
    /// <summary>
    /// Defaults to the middle member, value 1; the type travels as a uint.
    /// </summary>
    public EMAIL_TYPE emailType = EMAIL_TYPE.玩家;
    public DateTime sendDate = new DateTime();
    public string senderName = string.Empty;
    public string title = string.Empty;
    public string context = string.Empty;
    public bool hasRead = false;
    public List<GiftData> giftList = new List<GiftData>();

    public EmailData()
    {
    }

    public static void Read(EmailData data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write((uint)data.emailType);
        // ToBinary keeps the DateTimeKind, so FromBinary restores the same instant and kind.
        pkt.Write(data.sendDate.ToBinary());
        pkt.Write(data.senderName);
        pkt.Write(data.title);
        pkt.Write(data.context);
        pkt.Write(data.hasRead ? (byte)1 : (byte)0);

        // The gift count is one byte, so the list must hold at most 255 gifts to round-trip.
        pkt.Write((byte)data.giftList.Count);
        foreach (GiftData gift in data.giftList)
        {
            GiftData.Read(gift, ref pkt); 
        }
    }

    public static EmailData Write(ref MxNetwork.MxNwkPacket pkt)
    {
        EmailData data = new EmailData();
        data.emailType = (EMAIL_TYPE)pkt.ReadUInt32();
        data.sendDate = DateTime.FromBinary(pkt.ReadInt64());
        data.senderName = pkt.ReadString();
        data.title = pkt.ReadString();
        data.context = pkt.ReadString();
        data.hasRead = pkt.ReadUInt8() != 0;

        int giftCount = pkt.ReadUInt8();
        for (int i = 0; i < giftCount; ++i)
        {
            data.giftList.Add(GiftData.Write(ref pkt));
        }
         

        return data;
    }

    /// <summary>
    /// Splits at the last marker: text before it becomes context, the rest is split on '$' and each
    /// nonempty piece becomes a gift with only its key set. Example: "Hi$$$附件$$$a$$b" gives context
    /// "Hi" and gifts "a" and "b"; text without the marker becomes the whole context with no gifts.
    /// </summary>
    public void ParseContext(string text)
    {
        giftList.Clear();
        const string adjunctMark = "$$$附件$$$";
        if (text.Contains(adjunctMark))
        {
            int splitIndex = text.LastIndexOf(adjunctMark);
            context = text.Substring(0, splitIndex);
            string[] splitString = text.Substring(splitIndex + adjunctMark.Length).Split('$');
            foreach (string str in splitString)
            {
                if (string.IsNullOrEmpty(str))
                {
                    continue; 
                }
                GiftData gift = new GiftData();
                gift.key = str;
                giftList.Add(gift);
            }
        } else {
            context = text;
        }
    }
}
