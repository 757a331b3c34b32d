// Stand-in for the game server: the requests of CommunicationMsg (broadcasts, chat, sign-in,
// friends, mail, achievements, announcements, reward bags, gifts and gift codes). Mail, friends
// and chat pass between the players it keeps; the records come from Data/Communication.json.
using System;
using System.Collections.Generic;
using MxNetwork;

namespace GameServer
{
    public partial class Player
    {
        /// <summary>The bodies of the player's mail by send date; the mail list holds only the headers.</summary>
        public readonly Dictionary<long, string> MailBodies = new Dictionary<long, string>();
        public bool MailsDelivered;
        public int ChatSeen;
        public SignInData SignIn;
        public bool SignInAllDaysTaken;
        public readonly HashSet<string> TakenGifts = new HashSet<string>();
        AchievementInfo m_achievements;

        /// <summary>The player's achievements, made from the data at the first use.</summary>
        public AchievementInfo Achievements
        {
            get
            {
                if (m_achievements == null)
                {
                    m_achievements = new AchievementInfo();
                    for (int i = 0; i < m_achievements.achievementList.Length; i++)
                    {
                        CommunicationData.AchievementRecord r = CommunicationData.Records.Achievements[i];
                        AchievementData data = new AchievementData { key = r.Name, name = r.Name, description = r.Description, aims = r.Aims, rewards = r.Rewards };
                        m_achievements.achievementList[i] = new AchievementInfo.AchievementInst { type = (AchievementInfo.ACHIEVEMENT_TYPE)i, achievement = data };
                    }
                }
                return m_achievements;
            }
        }
    }

    /// <summary>The records of Data/Communication.json.</summary>
    public class CommunicationData
    {
        public class MailRecord
        {
            public string Title { get; set; }
            public string Text { get; set; }
            public string[] Gifts { get; set; }
        }
        public class GiftRecord
        {
            public string Key { get; set; }
            public string Name { get; set; }
            public int UseValue { get; set; }
            public string Reward { get; set; }
        }
        public class PlanRecord
        {
            public string Name { get; set; }
            public int StartDays { get; set; }
            public int DurationDays { get; set; }
            public GiftRecord[] Gifts { get; set; }
        }
        public class AchievementRecord
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public uint[] Aims { get; set; }
            public string[] Rewards { get; set; }
        }
        public class SignInRecord
        {
            public string Name { get; set; }
            public byte Num { get; set; }
            public string Reward { get; set; }
        }

        public long ShowTime { get; set; }
        public Dictionary<string, string> Activities { get; set; }
        public Dictionary<string, string> System { get; set; }
        public string[] SystemBroadcasts { get; set; }
        public MailRecord[] Mails { get; set; }
        public PlanRecord[] GiftPlans { get; set; }
        public Dictionary<string, string> Cdkeys { get; set; }
        public Dictionary<string, string> RewardBags { get; set; }
        public AchievementRecord[] Achievements { get; set; }
        public string[] SignInRewards { get; set; }
        public SignInRecord[] SignInAchievements { get; set; }
        public string SignInAllDays { get; set; }

        public static readonly CommunicationData Records = DataFiles.Load<CommunicationData>("Communication.json");
    }

    public partial class Server
    {
        const string GiftMark = "$$$附件$$$";
        readonly List<KeyValuePair<string, string>> m_chat = new List<KeyValuePair<string, string>>();
        readonly HashSet<string> m_usedCdkeys = new HashSet<string>();
        DateTime m_lastMailDate;

        partial void RegisterCommunication()
        {
            On((PACKET_DEFINE)4001u, (s, rq, r) => Push(s, (PACKET_DEFINE)4001u, m => WriteStrings(m, CommunicationData.Records.SystemBroadcasts)));
            On((PACKET_DEFINE)4002u, (s, rq, r) => Push(s, (PACKET_DEFINE)4002u, m => WriteChat(s.Player, m)));
            On((PACKET_DEFINE)4003u, SendBroadcastUser);
            On((PACKET_DEFINE)4004u, (s, rq, r) => SignInData.Read(SignInOf(s.Player), ref r));
            On((PACKET_DEFINE)4005u, RecieveRewardOfDay);
            On((PACKET_DEFINE)4006u, RecieveRewardOfAllDay);
            On((PACKET_DEFINE)4007u, RecieveRewardOfAchievement);
            On((PACKET_DEFINE)4008u, (s, rq, r) => WriteNames(r, s.Player.Mansion.FriendsList));
            On((PACKET_DEFINE)4009u, AddFriend);
            On((PACKET_DEFINE)4010u, (s, rq, r) => PlayerNamed(rq.ReadString(), 9041));
            On((PACKET_DEFINE)4011u, RandFriends);
            On((PACKET_DEFINE)4012u, ShowFriendCorps);
            On((PACKET_DEFINE)4015u, GetEmailList);
            On((PACKET_DEFINE)4016u, GetEmailContext);
            On((PACKET_DEFINE)4017u, SendEmail);
            On((PACKET_DEFINE)4018u, DeleteEmail);
            On((PACKET_DEFINE)4019u, RecieveEmailGift);
            On((PACKET_DEFINE)4020u, (s, rq, r) => AchievementInfo.Read(s.Player.Achievements, ref r));
            On((PACKET_DEFINE)4021u, AchievementComplete);
            On((PACKET_DEFINE)4023u, GetAnnouncement);
            On((PACKET_DEFINE)4024u, GetRewardBagList);
            On((PACKET_DEFINE)4025u, UseRewardBag);
            On((PACKET_DEFINE)4026u, GetGiftList);
            On((PACKET_DEFINE)4027u, GetGift);
            On((PACKET_DEFINE)4028u, GetGiftCdkey);
        }

        static void WriteStrings(MxNwkPacket pkt, ICollection<string> list)
        {
            pkt.Write((byte)list.Count);
            foreach (string s in list)
            {
                pkt.Write(s);
            }
        }

        static void WriteNames(MxNwkPacket pkt, ICollection<string> names)
        {
            pkt.Write(names.Count);
            foreach (string name in names)
            {
                pkt.Write(name);
            }
        }

        /// <summary>Credits a reward string ("黄金X500,宝石X20") to the mansion and writes it into
        /// the reply with no equipment.</summary>
        static void WriteReward(Mansion mansion, string reward, MxNwkPacket reply)
        {
            Reward(mansion, reward);
            reply.Write(reward);
            reply.Write((byte)0);
        }

        Player PlayerNamed(string name, uint code)
        {
            foreach (Player p in Players.Values)
            {
                if (p.Mansion != null && p.Mansion.name == name)
                {
                    return p;
                }
            }
            throw new Refusal(code);
        }

        // --- chat: the lines of the other players since the player's last look

        void WriteChat(Player player, MxNwkPacket pkt)
        {
            List<string> lines = new List<string>();
            for (; player.ChatSeen < m_chat.Count; player.ChatSeen++)
            {
                if (m_chat[player.ChatSeen].Key != player.Account)
                {
                    lines.Add(m_chat[player.ChatSeen].Value);
                }
            }
            WriteStrings(pkt, lines);
        }

        void SendBroadcastUser(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            WriteChat(session.Player, reply);
            m_chat.Add(new KeyValuePair<string, string>(session.Player.Account, "世界-" + session.Player.Mansion.name + ":" + request.ReadString()));
            session.Player.ChatSeen = m_chat.Count;
        }

        // --- sign-in

        static SignInData SignInOf(Player player)
        {
            if (player.SignIn == null)
            {
                player.SignIn = new SignInData();
                player.SignIn.signInRewardOfDay = CommunicationData.Records.SignInRewards;
                foreach (CommunicationData.SignInRecord r in CommunicationData.Records.SignInAchievements)
                {
                    player.SignIn.signInAchievements.Add(new SignInData.SignInAchievement { name = r.Name, num = r.Num, reward = r.Reward });
                }
            }
            // A new week clears the signed days.
            SignInData data = player.SignIn;
            if (data.lastSignIn.Date.AddDays(6 - (int)data.lastSignIn.DayOfWeek) != DateTime.Today.AddDays(6 - (int)DateTime.Today.DayOfWeek))
            {
                data.signInDates = 0;
                player.SignInAllDaysTaken = false;
            }
            return data;
        }

        void RecieveRewardOfDay(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            SignInData data = SignInOf(session.Player);
            if (data.IsSignInOfDay(DateTime.Today.DayOfWeek))
            {
                throw new Refusal(9091);
            }
            data.SignInDay(DateTime.Today.DayOfWeek);
            data.signInContinuousNum = (byte)(data.lastSignIn.Date == DateTime.Today.AddDays(-1) ? data.signInContinuousNum + 1 : 1);
            data.lastSignIn = DateTime.Today;
            reply.Write(data.signInContinuousNum);
            WriteReward(session.Player.Mansion, data.signInRewardOfDay[(int)DateTime.Today.DayOfWeek], reply);
        }

        void RecieveRewardOfAllDay(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            if (SignInOf(session.Player).signInDates != 0xFEu)
            {
                throw new Refusal(9056);
            }
            if (session.Player.SignInAllDaysTaken)
            {
                throw new Refusal(9091);
            }
            session.Player.SignInAllDaysTaken = true;
            WriteReward(session.Player.Mansion, CommunicationData.Records.SignInAllDays, reply);
        }

        void RecieveRewardOfAchievement(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            string name = request.ReadString();
            SignInData data = SignInOf(session.Player);
            SignInData.SignInAchievement achievement = data.signInAchievements.Find(a => a.name == name);
            if (achievement == null || data.signInContinuousNum < achievement.num)
            {
                throw new Refusal(9056);
            }
            if (data.IsRecieveAchievement(name + ","))
            {
                throw new Refusal(9091);
            }
            data.recieveAchievements += name + ",";
            WriteReward(session.Player.Mansion, achievement.reward, reply);
        }

        // --- friends

        void AddFriend(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            string name = request.ReadString();
            PlayerNamed(name, 9093);
            if (!session.Player.Mansion.FriendsList.Add(name))
            {
                throw new Refusal(9092);
            }
        }

        /// <summary>Up to five players with a mansion that are neither the player nor its friends.</summary>
        void RandFriends(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            List<string> names = new List<string>();
            foreach (Player p in Players.Values)
            {
                if (names.Count < 5 && p != session.Player && p.Mansion != null && !session.Player.Mansion.FriendsList.Contains(p.Mansion.name))
                {
                    names.Add(p.Mansion.name);
                }
            }
            WriteNames(reply, names);
        }

        void ShowFriendCorps(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion friend = PlayerNamed(request.ReadString(), 9093).Mansion;
            CorpsRank rank = new CorpsRank { Name = friend.name, Lv = friend.lv, Rank = friend.corpsData.Rank, Corps = friend.corpsData };
            CorpsRank.Read(rank, ref reply);
        }

        // --- mail: the list holds the headers, the body (with its gifts after the mark) comes apart

        void Deliver(Player player, EmailData.EMAIL_TYPE type, string sender, string title, string body)
        {
            DateTime now = new DateTime(DateTime.Now.Ticks - DateTime.Now.Ticks % TimeSpan.TicksPerSecond);
            m_lastMailDate = now > m_lastMailDate ? now : m_lastMailDate.AddSeconds(1);
            player.Mansion.EmailList.Insert(0, new EmailData { emailType = type, sendDate = m_lastMailDate, senderName = sender, title = title });
            player.MailBodies[m_lastMailDate.Ticks] = body;
        }

        static EmailData Mail(Player player, MxNwkPacket request)
        {
            long ticks = DateTime.FromBinary(request.ReadInt64()).Ticks;
            EmailData mail = player.Mansion.EmailList.Find(m => m.sendDate.Ticks == ticks);
            if (mail == null)
            {
                throw new Refusal(9002);
            }
            return mail;
        }

        /// <summary>The mail newer than the request's date, oldest first, then the system broadcasts.
        /// The game's own mail reaches a player at its first look.</summary>
        void GetEmailList(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Player player = session.Player;
            if (!player.MailsDelivered)
            {
                player.MailsDelivered = true;
                foreach (CommunicationData.MailRecord r in CommunicationData.Records.Mails)
                {
                    Deliver(player, EmailData.EMAIL_TYPE.公会, "系统", r.Title, r.Gifts.Length > 0 ? r.Text + GiftMark + string.Join("$", r.Gifts) : r.Text);
                }
            }
            long after = DateTime.FromBinary(request.ReadInt64()).Ticks;
            List<EmailData> mails = player.Mansion.EmailList.FindAll(m => m.sendDate.Ticks > after);
            reply.Write((byte)mails.Count);
            for (int i = mails.Count - 1; i >= 0; i--)
            {
                EmailData.Read(mails[i], ref reply);
            }
            WriteStrings(reply, CommunicationData.Records.SystemBroadcasts);
        }

        void GetEmailContext(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            EmailData mail = Mail(session.Player, request);
            mail.hasRead = true;
            reply.Write(session.Player.MailBodies[mail.sendDate.Ticks]);
        }

        void SendEmail(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Player to = PlayerNamed(request.ReadString(), 9041);
            string text = request.ReadString();
            Deliver(to, EmailData.EMAIL_TYPE.玩家, session.Player.Mansion.name, text.Length > 10 ? text.Substring(0, 10) : text, text);
        }

        void DeleteEmail(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            EmailData mail = Mail(session.Player, request);
            session.Player.Mansion.EmailList.Remove(mail);
            session.Player.MailBodies.Remove(mail.sendDate.Ticks);
        }

        /// <summary>A gift of a mail is its reward string after the mark; taking it removes it from the body.</summary>
        void RecieveEmailGift(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            EmailData mail = Mail(session.Player, request);
            string gift = request.ReadString();
            string body = session.Player.MailBodies[mail.sendDate.Ticks];
            int mark = body.LastIndexOf(GiftMark, StringComparison.Ordinal);
            List<string> gifts = mark < 0 ? new List<string>() : new List<string>(body.Substring(mark + GiftMark.Length).Split('$'));
            if (!gifts.Remove(gift))
            {
                throw new Refusal(9091);
            }
            session.Player.MailBodies[mail.sendDate.Ticks] = body.Substring(0, mark) + (gifts.Count > 0 ? GiftMark + string.Join("$", gifts) : "");
            WriteReward(session.Player.Mansion, gift, reply);
        }

        // --- achievements

        void AchievementComplete(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            AchievementInfo.AchievementInst inst = session.Player.Achievements.achievementList[request.ReadUInt32()];
            int level = Array.IndexOf(inst.completeFlags, (byte)0);
            if (level < 0)
            {
                throw new Refusal(9091);
            }
            if (inst.value < inst.achievement.aims[level])
            {
                throw new Refusal(9056);
            }
            uint gold = uint.Parse(inst.achievement.rewards[level].Split('X')[1]);
            inst.completeFlags[level] = 1;
            session.Player.Mansion.gold += gold;
            reply.Write(level);
            reply.Write(gold);
        }

        // --- announcements, reward bags, gifts and gift codes

        void GetAnnouncement(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            CommunicationData records = CommunicationData.Records;
            reply.Write(records.ShowTime);
            foreach (Dictionary<string, string> list in new[] { records.Activities, records.System })
            {
                reply.Write((byte)list.Count);
                foreach (KeyValuePair<string, string> pair in list)
                {
                    reply.Write(pair.Key);
                    reply.Write(pair.Value);
                }
            }
        }

        void GetRewardBagList(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            List<string> bags = new List<string>(CommunicationData.Records.RewardBags.Keys).FindAll(b => !session.Player.TakenGifts.Contains("bag/" + b));
            reply.Write((byte)bags.Count);
            foreach (string bag in bags)
            {
                reply.Write(bag);
                reply.Write(string.Empty);
            }
        }

        void UseRewardBag(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            string bag = request.ReadString();
            if (!CommunicationData.Records.RewardBags.TryGetValue(bag, out string reward))
            {
                throw new Refusal(9054);
            }
            Take(session.Player, "bag/" + bag);
            WriteReward(session.Player.Mansion, reward, reply);
        }

        static void Take(Player player, string gift)
        {
            if (!player.TakenGifts.Add(gift))
            {
                throw new Refusal(9091);
            }
        }

        /// <summary>The plans open from today for their days, with the gifts the player has taken,
        /// then the player's corps rank.</summary>
        void GetGiftList(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            CommunicationData.PlanRecord[] plans = CommunicationData.Records.GiftPlans;
            reply.Write((byte)plans.Length);
            foreach (CommunicationData.PlanRecord r in plans)
            {
                GiftPlan plan = new GiftPlan { name = r.Name, startDays = r.StartDays, startTime = "00:00", durationDays = r.DurationDays, overTime = "24:00" };
                plan.startDate = DateTime.Today.AddDays(-r.StartDays);
                plan.overDate = plan.startDate.AddDays(r.DurationDays);
                foreach (CommunicationData.GiftRecord g in r.Gifts)
                {
                    GiftData gift = new GiftData { key = g.Key, name = g.Name, useValue = g.UseValue, reward = g.Reward };
                    plan.giftList.Add(new GiftPlan.GiftDataCheck { gift = gift, hasRecieve = session.Player.TakenGifts.Contains(r.Name + "/" + g.Key) });
                }
                GiftPlan.Read(plan, ref reply);
            }
            reply.Write((long)session.Player.Mansion.corpsData.Rank);
        }

        void GetGift(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            string planName = request.ReadString();
            string key = request.ReadString();
            CommunicationData.PlanRecord plan = Array.Find(CommunicationData.Records.GiftPlans, p => p.Name == planName);
            CommunicationData.GiftRecord gift = plan == null ? null : Array.Find(plan.Gifts, g => g.Key == key);
            if (gift == null)
            {
                throw new Refusal(9056);
            }
            Take(session.Player, planName + "/" + key);
            WriteReward(session.Player.Mansion, gift.Reward, reply);
        }

        void GetGiftCdkey(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            string cdkey = request.ReadString();
            if (!CommunicationData.Records.Cdkeys.TryGetValue(cdkey, out string reward))
            {
                throw new Refusal(9096);
            }
            if (!m_usedCdkeys.Add(cdkey))
            {
                throw new Refusal(9098);
            }
            WriteReward(session.Player.Mansion, reward, reply);
        }
    }
}
