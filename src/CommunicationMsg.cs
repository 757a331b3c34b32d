/*
 * Handles the client side of the chat, sign-in, friend, mail, achievement, announcement and gift
 * exchanges with the server, each tied to a packet ID between 4001 and 4029. Init registers one
 * OnParse handler per ID with the NetworkDispatcher and Destroy removes the same set. Each Submit
 * method builds a packet with the matching ID, writes its arguments and sends it. Handlers receive
 * the reply together with the request packet, so they read their own arguments back from the
 * request in the order the Submit method wrote them. Decoded results go into shared state such as
 * Mansion.Main, SignInData.InstData and static UI fields, and each reply that grants items passes
 * its reward string and item list to AddReward.
 */
using System;
using System.Collections.Generic;
using MxNetwork;
using UnityEngine;

public class CommunicationMsg
{
    /// <summary>
    /// Filled by the 4001 reply, which appends without clearing, and cleared then refilled from the
    /// tail of each 4015 mail list reply.
    /// </summary>
    public List<string> BroadcastSystemList = new List<string>();
    public List<string> BroadcastUserList = new List<string>();

    /// <summary>
    /// Created during type initialization, so Instance() returns the same object on every call and
    /// never returns null.
    /// </summary>
    private static CommunicationMsg mInstance = new CommunicationMsg();
    public static CommunicationMsg Instance()
    {
        return mInstance;
    }

    /// <summary>
    /// Must run before any Submit call whose reply should be processed here. It covers IDs 4001 to
    /// 4012 and 4015 to 4029, which is 27 handlers in all.
    /// </summary>
    public void Init()
    {
        NetworkDispatcher.Instance.AddParser(4001u, OnParseBroadcastSystem);
        NetworkDispatcher.Instance.AddParser(4002u, OnParseBroadcastUser);
        NetworkDispatcher.Instance.AddParser(4003u, OnParseSendBroadcastUser);
        NetworkDispatcher.Instance.AddParser(4004u, OnParseGetSignInData);
        NetworkDispatcher.Instance.AddParser(4005u, OnParseRecieveRewardOfDay);
        NetworkDispatcher.Instance.AddParser(4006u, OnParseRecieveRewardOfAllDay);
        NetworkDispatcher.Instance.AddParser(4007u, OnParseRecieveRewardOfAchievement);
        NetworkDispatcher.Instance.AddParser(4008u, OnParseGetFriendsList);
        NetworkDispatcher.Instance.AddParser(4009u, OnParseAddFriend);
        NetworkDispatcher.Instance.AddParser(4010u, OnParseFindFriend);
        NetworkDispatcher.Instance.AddParser(4011u, OnParseRandFriends);
        NetworkDispatcher.Instance.AddParser(4012u, OnParseShowFriendCorps);
        NetworkDispatcher.Instance.AddParser(4015u, OnParseGetEmailList);
        NetworkDispatcher.Instance.AddParser(4016u, OnParseGetEmailContext);
        NetworkDispatcher.Instance.AddParser(4017u, OnParseSendEmail);
        NetworkDispatcher.Instance.AddParser(4018u, OnParseDeleteEmail);
        NetworkDispatcher.Instance.AddParser(4019u, OnParseRecieveEmailGift);
        NetworkDispatcher.Instance.AddParser(4020u, OnParseGetAchievementList);
        NetworkDispatcher.Instance.AddParser(4021u, OnParseAchievementComplete);
        NetworkDispatcher.Instance.AddParser(4022u, OnParseAchievementUpdate);
        NetworkDispatcher.Instance.AddParser(4023u, OnParseGetAnnouncement);
        NetworkDispatcher.Instance.AddParser(4024u, OnParseGetRewardBagList);
        NetworkDispatcher.Instance.AddParser(4025u, OnParseUseRewardBag);
        NetworkDispatcher.Instance.AddParser(4026u, OnParseGetGiftList);
        NetworkDispatcher.Instance.AddParser(4027u, OnParseGetGift);
        NetworkDispatcher.Instance.AddParser(4028u, OnParseGetGiftCdkey);
        NetworkDispatcher.Instance.AddParser(4029u, OnParseUpdateCommunicationData);
    }

    /// <summary>
    /// Removes the same handler set that Init registers. A new ID must be added here with the same
    /// method as well, or its handler stays registered after Destroy.
    /// </summary>
    public void Destroy()
    {
        NetworkDispatcher.Instance.RemoveParser(4001u, OnParseBroadcastSystem);
        NetworkDispatcher.Instance.RemoveParser(4002u, OnParseBroadcastUser);

        NetworkDispatcher.Instance.RemoveParser(4003u, OnParseSendBroadcastUser);
        NetworkDispatcher.Instance.RemoveParser(4004u, OnParseGetSignInData);
        NetworkDispatcher.Instance.RemoveParser(4005u, OnParseRecieveRewardOfDay);
        NetworkDispatcher.Instance.RemoveParser(4006u, OnParseRecieveRewardOfAllDay);
        NetworkDispatcher.Instance.RemoveParser(4007u, OnParseRecieveRewardOfAchievement);
        NetworkDispatcher.Instance.RemoveParser(4008u, OnParseGetFriendsList);
        NetworkDispatcher.Instance.RemoveParser(4009u, OnParseAddFriend);
        NetworkDispatcher.Instance.RemoveParser(4010u, OnParseFindFriend);
        NetworkDispatcher.Instance.RemoveParser(4011u, OnParseRandFriends);
        NetworkDispatcher.Instance.RemoveParser(4012u, OnParseShowFriendCorps);
        NetworkDispatcher.Instance.RemoveParser(4015u, OnParseGetEmailList);
        NetworkDispatcher.Instance.RemoveParser(4016u, OnParseGetEmailContext);
        NetworkDispatcher.Instance.RemoveParser(4017u, OnParseSendEmail);
        NetworkDispatcher.Instance.RemoveParser(4018u, OnParseDeleteEmail);
        NetworkDispatcher.Instance.RemoveParser(4019u, OnParseRecieveEmailGift);
        NetworkDispatcher.Instance.RemoveParser(4020u, OnParseGetAchievementList);
        NetworkDispatcher.Instance.RemoveParser(4021u, OnParseAchievementComplete);
        NetworkDispatcher.Instance.RemoveParser(4022u, OnParseAchievementUpdate);
        NetworkDispatcher.Instance.RemoveParser(4023u, OnParseGetAnnouncement);
        NetworkDispatcher.Instance.RemoveParser(4024u, OnParseGetRewardBagList);
        NetworkDispatcher.Instance.RemoveParser(4025u, OnParseUseRewardBag);
        NetworkDispatcher.Instance.RemoveParser(4026u, OnParseGetGiftList);
        NetworkDispatcher.Instance.RemoveParser(4027u, OnParseGetGift);
        NetworkDispatcher.Instance.RemoveParser(4028u, OnParseGetGiftCdkey);
        NetworkDispatcher.Instance.RemoveParser(4029u, OnParseUpdateCommunicationData);
    }

    /// <summary>
    /// Applies each entry of a reward string to the player's state and then optionally shows the
    /// reward panel. The equipList is only forwarded to the panel; all inventory and currency
    /// changes come from parsing rewardInfo. A null or empty string does nothing, and the panel is
    /// not shown either.
    /// </summary>
    public void AddReward(string rewardInfo, List<InstItem> equipList, bool showUI)
    {
        if (string.IsNullOrEmpty(rewardInfo))
        {
            return;
        }
        // Entries are separated by commas, and each entry is a name optionally followed by 'X' and
        // a count. For example, "AX10,BX2" yields key A with 10 and key B with 2.
        string[] list = rewardInfo.Split(',');
        foreach (var rewardItem in list)
        {
            string[] rewardObj = rewardItem.Split('X');
            string key = rewardObj[0];
            uint value = 0;
            // An entry without 'X' keeps a count of 0, and any text after a second 'X' is ignored.
            // A non-numeric count makes uint.Parse throw, which abandons the remaining entries and
            // skips the panel.
            if (rewardObj.Length > 1)
            {
                value = uint.Parse(rewardObj[1]);
            }
            // The checks run in order and the first match wins: two exact-name currencies, then
            // four substring matches, then the item table, then the character table. A key that
            // matches none of them is skipped without notice.
            if (key.Equals("黄金"))
                Mansion.Main.money += value;
            else if (key.Equals("仙石"))
                Mansion.Main.expPill += value;
            else if (key.Contains("将魂"))
                Mansion.Main.AddHeroSoul(key, value);
            else if (key.Contains("宝石"))
                Mansion.Main.gold += value;
            else if (key.Contains("点券"))
                Mansion.Main.heroPoint += value;
            else if (key.Contains("体力"))
                Mansion.Main.actionData.curNum += (int)value;
            else if (BaseItem.ItemList.ContainsKey(key))
            {
                Mansion.Main.AddEquip(key, (int)value);
            }
            else
            {
                // Characters are created fresh from their base definition and raised by QualityUp
                // with the count cast to byte. A count above 255 therefore wraps; for example, 257
                // becomes 1.
                BaseCharacter hero = null;
                if (BaseCharacter.CharacterList.TryGetValue(key, out hero))
                {
                    InstCharacter inst = new InstCharacter();
                    inst.Create(hero);
                    inst.QualityUp((byte)value, hero);
                    Mansion.Main.AddHero(inst);
                }
            }
        }

        //显示奖励界面
        if (showUI && UIReward.Instance != null)
            UIReward.Instance.ShowReward(rewardInfo, equipList);
    }

    //--公告
    public void SubmitGetBroadcastSystem()
    {
        // IDs 4001 and 4002 go out as plain message packets through SendMsgToServer, while every
        // later ID uses a request packet and SendRequestToServer.
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_MESSAGE);
        packet.SetPacketID(4001u);
        NetworkDispatcher.Instance.SendMsgToServer(packet);
    }

    /// <summary>
    /// Appends one string per entry. The count is a single byte, so one reply carries at most 255
    /// lines, and repeated replies keep adding to BroadcastSystemList.
    /// </summary>
    private void OnParseBroadcastSystem(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        // A nonzero result code leaves all state untouched. The same guard opens every handler in
        // this class except the achievement update.
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        int length = pkt.ReadUInt8();
        for (int i = 0; i < length; i++)
        {
            var content = pkt.ReadString();
            BroadcastSystemList.Add(content);
        }
    }

    public void SubmitGetBroadcastUser()
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_MESSAGE);
        packet.SetPacketID(4002u);
        NetworkDispatcher.Instance.SendMsgToServer(packet);
    }

    /// <summary>
    /// Decodes the same byte-counted string list as 4001, but passes it to the chat input panel,
    /// when one exists, instead of storing it.
    /// </summary>
    private void OnParseBroadcastUser(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        int length = pkt.ReadUInt8();
        List<string> broadList = new List<string>();
        for (int i = 0; i < length; i++)
        {
            var context = pkt.ReadString();
            broadList.Add(context);
        }
        if (UIChatInput.Instance != null)
            UIChatInput.Instance.OnSendChat(false, broadList);
    }

    //--世界聊天
    public void SubmitSendBroadcastUser(string text)
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4003u);
        packet.Write(text);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    /// <summary>
    /// The reply has the same layout as 4002 and goes straight to UIChatInput.Instance, so the chat
    /// panel has to exist when this reply arrives.
    /// </summary>
    private void OnParseSendBroadcastUser(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        int length = pkt.ReadUInt8();
        List<string> broadList = new List<string>();
        for (int i = 0; i < length; i++)
        {
            var context = pkt.ReadString();
            broadList.Add(context);
        }

        UIChatInput.Instance.OnSendChat(false, broadList);
    }

    #region 消息系统
    //--签到
    public void SubmitGetSignInData()
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID (4004u);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseGetSignInData(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }
        // SignInData.Write decodes the full sign-in state and replaces InstData. The 4005 and 4007
        // handlers update that object afterwards, so this reply or a 4029 reply must have arrived
        // before them.
        SignInData.InstData = SignInData.Write(ref pkt);
    }

    public void SubmitRecieveRewardOfDay()
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4005u);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseRecieveRewardOfDay(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // Marks today's weekday as signed in using the local clock. This happens before any field
        // is read, so it takes effect even if later decoding fails.
        SignInData.InstData.SignInDay(DateTime.Today.DayOfWeek);
        
        List<InstItem> equipList = new List<InstItem>();
        // Reply layout: continuous sign-in count (byte), reward string, item count (byte), then
        // each item as an InstItem record followed directly by its BaseItem record. The reads must
        // keep this order.
        SignInData.InstData.signInContinuousNum = pkt.ReadUInt8();
        var rewardInfoStr = pkt.ReadString();
        int equipLength = (int)pkt.ReadUInt8();
        for (int i = 0; i < equipLength; i++)
        {
            // Both Write calls take the packet by ref and consume its fields in sequence, so each
            // item's BaseItem is read right after its InstItem.
            InstItem newInst = InstItem.Write(ref pkt);
            newInst.Item = BaseItem.Write(ref pkt);
            equipList.Add(newInst);
        }

        // Passing true shows the reward panel when one exists, listing both the string rewards and
        // the decoded items.
        AddReward(rewardInfoStr, equipList, true);
    }

    public void SubmitRecieveRewardOfAllDay()
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4006u);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseRecieveRewardOfAllDay(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }
        
        // Uses the same layout as the daily reply without the leading continuous count, and leaves
        // sign-in state unchanged.
        List<InstItem> equipList = new List<InstItem>();
        var rewardStr = pkt.ReadString();
        int equipLength = (int)pkt.ReadUInt8();
        for (int i = 0; i < equipLength; i++)
        {
            InstItem newInst = InstItem.Write(ref pkt);
            newInst.Item = BaseItem.Write(ref pkt);
            equipList.Add(newInst);
        }

        AddReward(rewardStr, equipList, true);
    }

    public void SubmitRecieveRewardOfAchievement(string name)
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4007u);
        packet.Write(name);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseRecieveRewardOfAchievement(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }
        
        // The achievement name is read back from the request, where
        // SubmitRecieveRewardOfAchievement wrote it. Each claim appends the name plus a comma, so
        // claiming A and then B adds "A,B," to whatever the field already held.
        string name = pkt_rq.ReadString();
        SignInData.InstData.recieveAchievements += (name + ",");
        
        List<InstItem> equipList = new List<InstItem>();
        var rewardStr = pkt.ReadString();
        int equipLength = (int)pkt.ReadUInt8();
        for (int i = 0; i < equipLength; i++)
        {
            InstItem newInst = InstItem.Write(ref pkt);
            newInst.Item = BaseItem.Write(ref pkt);
            equipList.Add(newInst);
        }

        AddReward(rewardStr, equipList, true);
    }

    //--好友
    public void SubmitGetFriendsList()
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4008u);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseGetFriendsList(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // The friend count here is a 32-bit integer, unlike the byte counts used elsewhere. Names
        // are added to FriendsList without clearing it first.
        int length = pkt.ReadInt32();
        for (int i = 0; i < length; i++)
        {
            var name = pkt.ReadString();
            Mansion.Main.FriendsList.Add(name);
        }
    }

    public void SubmitAddFriend(string name)
    {
        // An empty name and the player's own name are both rejected locally with the same message,
        // and no request is sent.
        if (string.IsNullOrEmpty(name))
        {
            UIShowMsgError.Instance.ShowErrorInfo("不能添加自己为好友!");
            return;
        }
        else if (Mansion.Main.name.Equals(name))
        {
            UIShowMsgError.Instance.ShowErrorInfo("不能添加自己为好友!");
            return;
        }
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4009u);
        packet.Write(name);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseAddFriend(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }
        
        // The reply body is not read. The added name comes back from the request and is recorded
        // in both the player's list and the friend UI, which must exist.
        string name = pkt_rq.ReadString();
        Mansion.Main.FriendsList.Add(name);
        UIFriendMgr.Instance.AddFriend(name, true);
    }

    public void SubmitFindFriend(string name)
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4010u);
        packet.Write(name);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseFindFriend(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // A successful search is signalled only by the result code. The searched name from the
        // request then replaces the whole suggestion list as its single entry.
        string name = pkt_rq.ReadString();
        UIFriendMgr.Instance.RandFriendsList.Clear();
        UIFriendMgr.Instance.RandFriendsList.Add(name);
        UIFriendMgr.Instance.UpdateRandList();
    }

    public void SubmitRandFriends()
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4011u);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseRandFriends(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        int length = pkt.ReadInt32();
        for (int i = 0; i < length; i++)
        {
            // The set is created lazily as a HashSet, so a name already suggested is not added
            // twice, and the view refreshes after each name. A count of zero leaves both the set
            // and the view untouched.
            if (UIFriendMgr.Instance.RandFriendsList == null)
            {
                UIFriendMgr.Instance.RandFriendsList = new HashSet<string>();
            }
            var name = pkt.ReadString();
            UIFriendMgr.Instance.RandFriendsList.Add(name);
            UIFriendMgr.Instance.UpdateRandList();
        }
    }

    public void SubmitShowFriendCorps(string name)
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4012u);
        packet.Write(name);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseShowFriendCorps(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // The decoded corps ranking is stored in a static field before the scene load is
        // requested, so it is already set when the named scene begins loading.
        UICorpsRank.sFriendCorps = CorpsRank.Write(ref pkt);
        UILoading.Instance.LoadScene("Doujiang-select");
    }

    //--邮件
    public void SubmitGetEmailList(DateTime lastDate)
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4015u);
        // Dates travel as DateTime.ToBinary values, which keep the Kind. The same encoding
        // identifies a mail in the context, delete and gift requests, and the handlers restore it
        // with FromBinary.
        packet.Write(lastDate.ToBinary());
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseGetEmailList(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        int length = pkt.ReadUInt8();
        for (int i = 0; i < length; i++)
        {
            var emailData = EmailData.Write(ref pkt);
			// Each mail is inserted at index 0, so the list ends up in the reverse of reply order:
			// mails A then B give B, A, followed by the older entries.
			Mansion.Main.EmailList.Insert(0, emailData);
            if (!emailData.hasRead)
            {
                // The unread counter grows only for mails flagged unread in this reply. The mail
                // panel is updated only while it exists, but the model list is always updated.
                Mansion.Main.unreadedEmailCount++;
            }
            if (UIEmailList.Instance != null)
            {
                UIEmailList.Instance.AddNewEmail(emailData);
            }
        }

        //解析系统消息
        BroadcastSystemList.Clear();
        // The mail reply ends with a byte-counted block of system broadcasts that replaces
        // BroadcastSystemList, so this read must come after all mail entries.
        length = pkt.ReadUInt8();
        for (int i = 0; i < length; i++)
        {
            var context = pkt.ReadString();
            BroadcastSystemList.Add(context);
        }
    }

    public void SubmitGetEmailContext(DateTime date)
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4016u);
        packet.Write(date.ToBinary());
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseGetEmailContext(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }
        // Mails are matched by exact sendDate equality, so the request must carry the same value
        // the mail was listed with. Only the first match is updated, and a date with no match
        // changes nothing.
        DateTime date = DateTime.FromBinary(pkt_rq.ReadInt64());
        string context = pkt.ReadString();
        for (int i = 0; i < Mansion.Main.EmailList.Count; i++)
        {
            var email = Mansion.Main.EmailList[i];
            if (email.sendDate.Equals(date))
            {
                email.ParseContext(context);
                email.hasRead = true;
                // This guard keeps the unread counter at zero or above.
                if (Mansion.Main.unreadedEmailCount > 0)
                {
                    Mansion.Main.unreadedEmailCount--;
                }
                if (UIEmailList.Instance != null)
                {
                    UIEmailList.Instance.ShowEmailContext(email);
                }
                break;
            }
        }
    }

    public void SubmitSendEmail(string recieverName, string context)
    {
        // An empty receiver or an empty body is dropped locally, with no request and no message.
        if (string.IsNullOrEmpty(recieverName) || string.IsNullOrEmpty(context))
        {
            return;
        }
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4017u);
        packet.Write(recieverName);
        packet.Write(context);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseSendEmail(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }
        // Success is reported through the same popup that shows errors.
        UIShowMsgError.Instance.ShowErrorInfo("发送成功!");
    }

    public void SubmitDeleteEmail(DateTime date)
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4018u);
        packet.Write(date.ToBinary());
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseDeleteEmail(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // The date comes back from the request, and removal by that date is handed to the mail
        // panel, which must exist.
        DateTime date = DateTime.FromBinary(pkt_rq.ReadInt64());
        UIEmailList.Instance.DeleteEmail(date);
    }

    public void SubmitRecieveEmailGift(DateTime date, string giftId)
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID (4019u);
        packet.Write(date.ToBinary());
        packet.Write(giftId);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseRecieveEmailGift(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }
        
        List<InstItem> equipList = new List<InstItem>();
        var rewardStr = pkt.ReadString();
        int equipLength = (int)pkt.ReadUInt8();
        for (int i = 0; i < equipLength; i++)
        {
            InstItem newInst = InstItem.Write(ref pkt);
            newInst.Item = BaseItem.Write(ref pkt);
            equipList.Add(newInst);
        }

        // Rewards are applied first. The date and gift id then come back from the request, in the
        // order SubmitRecieveEmailGift wrote them, and are used to remove that gift from the mail
        // panel.
        AddReward(rewardStr, equipList, true);

        DateTime date = DateTime.FromBinary(pkt_rq.ReadInt64());
        string giftId = pkt_rq.ReadString();
        UIEmailList.Instance.DeleteEmailGift(date, giftId);
    }

    //--成就系统
    public void SubmitGetAchievementList()
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4020u);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseGetAchievementList(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }
        Mansion.Main.AchievementList = AchievementInfo.Write(ref pkt);
    }

    public void SubmitAchievementComplete(AchievementInfo.ACHIEVEMENT_TYPE type)
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4021u);
        // The enum is written as a uint, and the reply handler reads it back the same way.
        packet.Write((uint)type);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseAchievementComplete(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // The reply gives the completed level and an amount. The level indexes completeFlags, so
        // level 2 sets completeFlags[2] to 1, and the amount is added to Mansion.Main.gold
        // directly rather than through AddReward.
        AchievementInfo.ACHIEVEMENT_TYPE type = (AchievementInfo.ACHIEVEMENT_TYPE)pkt_rq.ReadUInt32();
        int achieveLevel = pkt.ReadInt32();
        uint reward = pkt.ReadUInt32();
        // Requires the list loaded by 4020 or 4029 to already hold an entry for this type.
        AchievementInfo.AchievementInst instInfo = Mansion.Main.AchievementList.achievementList[(uint)type];
        instInfo.completeFlags[achieveLevel] = 1;
        Mansion.Main.gold += reward;

        if (UIAchievementList.Instance != null)
        {
            UIAchievementList.Instance.ShowGetRewardFx(type);
        }
    }

    private void OnParseAchievementUpdate(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        // No Submit method in this class sends 4022. The update is ignored until an achievement
        // list has been loaded; after that, it replaces the entry stored under the decoded
        // instance's own type.
        if (Mansion.Main.AchievementList == null)
        {
            return;
        }
        var inst = AchievementInfo.AchievementInst.Write(ref pkt);
        Mansion.Main.AchievementList.achievementList[(uint)inst.type] = inst;
    }

    //--公告
    public void SubmitGetAnnouncement()
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4023u);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseGetAnnouncement(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }
        // Reply layout: a 64-bit show time, then two byte-counted blocks of type and content
        // string pairs, activities first and system notices second.
        UIAnnouncementMgr.ShowTime = pkt.ReadInt64();

        int length = pkt.ReadUInt8();
        for (int i = 0; i < length; i++)
        {
            var announType = pkt.ReadString();
            var announContext = pkt.ReadString();
            // Dictionary.Add throws if a type is already present, including one left from an
            // earlier reply, because this handler does not clear the static maps first.
            UIAnnouncementMgr.sListActivites.Add(announType, announContext);
        }

        length = pkt.ReadUInt8();
        for (int i = 0; i < length; i++)
        {
            var announType = pkt.ReadString();
            var announContext = pkt.ReadString();
            UIAnnouncementMgr.sListSystem.Add(announType, announContext);
        }

        // The panel is shown only after both blocks have been loaded.
        UIAnnouncementMgr.Instance.Show();
    }

    public void SubmitGetRewardBagList()
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4024u);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseGetRewardBagList(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

		Dictionary<string, string> rewardBagList = new Dictionary<string, string>();
        var length = pkt.ReadUInt8();
        for (int i = 0; i < length; i++)
        {
            var bagName = pkt.ReadString();
            var bagTime = pkt.ReadString();
            rewardBagList.Add(bagName, bagTime);
        }
    }

    public void SubmitUseRewardBag(string bagName)
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4025u);
        packet.Write(bagName);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseUseRewardBag(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // Uses the same reward layout as the other grant replies; the bag name is not read back
        // from the request.
        List<InstItem> equipList = new List<InstItem>();
        var rewardStr = pkt.ReadString();
        int equipLength = (int)pkt.ReadUInt8();
        for (int i = 0; i < equipLength; i++)
        {
            InstItem newInst = InstItem.Write(ref pkt);
            newInst.Item = BaseItem.Write(ref pkt);
            equipList.Add(newInst);
        }

        AddReward(rewardStr, equipList, true);
    }

    public void SubmitGetGiftList()
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4026u);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseGetGiftList(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // Plans are keyed by name with Dictionary.Add, so a name already in GiftPlanList makes Add
        // throw. The trailing 64-bit rank follows all the plans and must be read last.
        int length = (int)pkt.ReadUInt8();
        for (int i = 0; i < length; i++)
        {
            var giftPlan = GiftPlan.Write(ref pkt);
            GiftPlan.GiftPlanList.Add(giftPlan.name, giftPlan);
        }
        GiftPlan.GiftRank = pkt.ReadInt64();
    }

    public void SubmitGetGift(string planName, string giftId)
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4027u);
        packet.Write(planName);
        packet.Write(giftId);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseGetGift(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // The plan name and gift id are read back from the request in the order SubmitGetGift
        // wrote them.
        string planName = pkt_rq.ReadString();
        string giftID = pkt_rq.ReadString();
        List<InstItem> equipList = new List<InstItem>();
        var rewardStr = pkt.ReadString();
        int equipLength = (int)pkt.ReadUInt8();
        for (int i = 0; i < equipLength; i++)
        {
            InstItem newInst = InstItem.Write(ref pkt);
            newInst.Item = BaseItem.Write(ref pkt);
            equipList.Add(newInst);
        }

        AddReward(rewardStr, equipList, true);
        // The plan must already be in GiftPlanList from a 4026 reply, or the indexer throws after
        // the reward has been applied. Only the first gift whose key equals the id is flagged as
        // received.
        var giftPlan = GiftPlan.GiftPlanList[planName];
        for (int i = 0; i < giftPlan.giftList.Count; i++)
        {
            var planItem = giftPlan.giftList[i];
            if (planItem.gift.key.Equals(giftID))
            {
                planItem.hasRecieve = true;
                break;
            }
        }
    }

    public void SubmitGetGiftCdkey(string cdkey)
    {
        MxNwkPacket packet = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        packet.SetPacketID(4028u);
        packet.Write(cdkey);
        NetworkDispatcher.Instance.SendRequestToServer(packet);
    }

    private void OnParseGetGiftCdkey(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // Redeems a code. The reply uses the same reward layout as the other grant replies, and
        // the code itself is not read back.
        List<InstItem> equipList = new List<InstItem>();
        var rewardStr = pkt.ReadString();
        int equipLength = (int)pkt.ReadUInt8();
        for (int i = 0; i < equipLength; i++)
        {
            InstItem newInst = InstItem.Write(ref pkt);
            newInst.Item = BaseItem.Write(ref pkt);
            equipList.Add(newInst);
        }

        AddReward(rewardStr, equipList, true);
    }

	//签到,成就数据
    private void OnParseUpdateCommunicationData(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // No request for 4029 is sent from this class. The reply carries sign-in data followed by
        // achievement data, and both objects are replaced, decoded in that order.
        SignInData.InstData = SignInData.Write(ref pkt);
        Mansion.Main.AchievementList = AchievementInfo.Write(ref pkt);
    }
    #endregion
}
