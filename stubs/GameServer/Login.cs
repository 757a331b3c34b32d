// Stand-in for the game server: log in, reconnect, random names, create and leave a mansion.
using System;
using System.Collections.Generic;
using MxNetwork;

namespace GameServer
{
    /// <summary>A player that the server keeps: the account, and the mansion once it is created.</summary>
    public partial class Player
    {
        public string Account;
        public string Password;
        public Mansion Mansion;
        public bool Online;
    }

    public partial class Server
    {
        static readonly string[] MaleNames = { "云长", "翼德", "子龙", "孟起", "汉升" };
        static readonly string[] FemaleNames = { "貂蝉", "小乔", "大乔", "尚香", "文姬" };
        readonly Random m_random = new Random();

        void RegisterCharacter()
        {
            On(PACKET_DEFINE._1004_GET_MANSION, Login);
            On((PACKET_DEFINE)1001u, Reconnect);
            On(PACKET_DEFINE._1002_REQUEST_RANDOM_NAME, RandomName);
            On(PACKET_DEFINE._1003_CREATE_MANSION, CreateMansion);
            On(PACKET_DEFINE._1005_LEAVE_MANSION, LeaveMansion);
            RegisterHeroes();
            RegisterHouses();
        }

        partial void RegisterHeroes();
        partial void RegisterHouses();

        /// <summary>The player of the account, made on its first login; a wrong password is refused.</summary>
        Player Enter(Session session, string account, string password)
        {
            if (!Players.TryGetValue(account, out Player player))
            {
                player = Players[account] = new Player { Account = account, Password = password };
            }
            else if (player.Password != password)
            {
                throw new Refusal(9013);
            }
            player.Online = true;
            return session.Player = player;
        }

        void Login(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            DeviceInfo.Write(ref request);
            request.ReadUInt32();
            request.ReadString();
            request.ReadString();
            Player player = Enter(session, request.ReadString(), request.ReadString());
            Push(session, PACKET_DEFINE._1057_UPDATE_USER_INFO, m =>
            {
                m.Write(player.Account);
                m.Write(player.Account);
            });
            if (player.Mansion == null)
            {
                throw new Refusal(9008);
            }
            PushMansion(session);
            reply.Write((ushort)0);
            Mansion.Read(player.Mansion, ref reply);
            WritePrimers(player.Mansion, reply);
            reply.Write((byte)(player.Mansion.pvpSystemInfo != null ? 1 : 0));
            if (player.Mansion.pvpSystemInfo != null)
            {
                PvPSystemInfo.Read(player.Mansion.pvpSystemInfo, ref reply);
            }
            CorpsData.Read(player.Mansion.corpsData, ref reply);
        }

        /// <summary>A reconnected link names its account again before its parked request.</summary>
        void Reconnect(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            request.ReadUInt32();
            request.ReadString();
            request.ReadString();
            string account = request.ReadString();
            string password = request.ReadString();
            if (Players.ContainsKey(account))
            {
                Enter(session, account, password);
            }
        }

        void RandomName(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            string[] names = request.ReadUInt8() != 0 ? MaleNames : FemaleNames;
            reply.Write(names[m_random.Next(names.Length)]);
        }

        void CreateMansion(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            string name = request.ReadString();
            if (string.IsNullOrEmpty(name))
            {
                throw new Refusal(9011);
            }
            foreach (Player other in Players.Values)
            {
                if (other.Mansion != null && other.Mansion.name == name)
                {
                    throw new Refusal(9012);
                }
            }
            session.Player.Mansion = NewMansion(session.Player.Account, name);
            PushMansion(session);
            Mansion.Read(session.Player.Mansion, ref reply);
            CorpsData.Read(session.Player.Mansion.corpsData, ref reply);
            WritePrimers(session.Player.Mansion, reply);
        }

        void LeaveMansion(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            session.Player.Online = false;
            session.Player = null;
            MxNetworkManager.GetInstance().CloseChannel(session.Channel);
        }

        static void WritePrimers(Mansion mansion, MxNwkPacket reply)
        {
            foreach (int primer in mansion.primerList)
            {
                reply.Write(primer);
            }
        }

        /// <summary>The item tables, base, equipment and hero messages and the task list that come before a mansion's reply.</summary>
        void PushMansion(Session session)
        {
            Mansion mansion = session.Player.Mansion;
            PushTables(session);
            Push(session, PACKET_DEFINE._1013_GET_MANSION_BASE, m =>
            {
                Mansion.ReadBaseData(mansion, ref m);
                Mansion.UpdateData.Read(MansionLevel(mansion.lv), ref m);
            });
            Push(session, PACKET_DEFINE._1015_GET_MANSION_EQUIP, m => Mansion.ReadEquipData(mansion, ref m));
            Push(session, PACKET_DEFINE._1014_GET_MANSION_HERO, m => Mansion.ReadCharacterData(mansion, ref m));
            PushTasks(session);
        }

        /// <summary>The data of a mansion level, from the level table of Data/Houses.json.</summary>
        static Mansion.UpdateData MansionLevel(byte lv)
        {
            return Houses.MansionLevels[lv - 1];
        }

        /// <summary>A player with a mansion, as if it had logged in and created it.</summary>
        public Player CreatePlayer(string account, string password, string name)
        {
            lock (m_lock)
            {
                Player player = Players[account] = new Player { Account = account, Password = password };
                player.Mansion = NewMansion(account, name);
                return player;
            }
        }

        /// <summary>The VIP context of a level: one free use of each function, and one more a level.</summary>
        public static VipContext VipLevel(byte lv)
        {
            VipContext context = new VipContext();
            context.id = context.name = "VIP" + lv;
            for (int i = 0; i < context.vipDatas.Length; i++)
            {
                context.vipDatas[i] = new VipData { name = ((VipContext.INFO_TYPE)i).ToString(), lv = lv, freeNum = 1 + lv, extraNum = lv };
            }
            return context;
        }

        Mansion NewMansion(string account, string name)
        {
            Mansion mansion = new Mansion();
            mansion.cid = account;
            mansion.name = name;
            mansion.Init(MansionLevel(1));
            mansion.CurVipInfo = new VipInfo();
            mansion.CurVipInfo.vipContext = VipLevel(0);
            mansion.actionData = new ActionData();
            mansion.PillDevice = new HouseDevice();
            mansion.pveStageInfo = NewPveStage();
            mansion.corpsData = new CorpsData();
            NewHouses(mansion);
            StartMansion(mansion);
            return mansion;
        }
    }
}
