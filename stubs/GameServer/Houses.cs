// Stand-in for the game server: formation and corps, mansion level and host skill, the pill stove,
// prison, defence data, mines, VIP, tasks and statistics (the houses half of CharacterMsg).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using MxNetwork;

namespace GameServer
{
    /// <summary>The records of Data/Houses.json: mansion and stove levels, mines, tasks and a few prices.</summary>
    public class HouseRecords
    {
        public ushort CompleteGold;
        public ulong HostSkillExp;
        public ulong MMLifeGold;
        /// <summary>The mansion's levels from level 1: money is the exp that fills the level.</summary>
        public List<Mansion.UpdateData> MansionLevels;
        public List<HouseDevice> Stoves;
        public byte MineLimitLv1;
        public byte MineLimitLv2;
        public string MineLimitVip;
        public byte MineCount;
        public List<MineData> Mines;
        public byte VipLevels;
        public List<TaskData> Tasks;

        public static readonly HouseRecords Data = DataFiles.Load<HouseRecords>("Houses.json");

        /// <summary>A copy of a record, so that a player's state never changes the data.</summary>
        public static T Copy<T>(T record)
        {
            return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(record, DataFiles.Options), DataFiles.Options);
        }
    }

    public partial class Server
    {
        static HouseRecords Houses => HouseRecords.Data;

        partial void RegisterHouses()
        {
            On(PACKET_DEFINE._1017_SAVE_FORMATION, SaveFormation);
            On(PACKET_DEFINE._1018_SAVE_CORPS, SaveCorps);
            On(PACKET_DEFINE._1019_SELECT_CORPSFORM, SelectCorpsForm);
            On(PACKET_DEFINE._1024_GET_MANSION_UPDATE_DATA, MansionUpdateData);
            On(PACKET_DEFINE._1022_UPDATE_MANSION_SKILL, UpdateMansionSkill);
            On(PACKET_DEFINE._1023_SELECT_MANSION_SKILL, SelectMansionSkill);
            On(PACKET_DEFINE._1025_UPDATE_STOVE, UpdateStove);
            On(PACKET_DEFINE._1026_UPDATE_STOVE_COMPLETE, UpdateStoveComplete);
            On(PACKET_DEFINE._1027_COLLECT_PILL, CollectPill);
            On(PACKET_DEFINE._1032_TEACH_MM_OVER, TeachMMOver);
            On(PACKET_DEFINE._1033_ADD_MM_LIFE, AddMMLife);
            On(PACKET_DEFINE._1020_GET_DEFEND_DATA, (s, rq, r) => DefendData.Read(s.Player.Mansion.defendData, ref r));
            On(PACKET_DEFINE._1021_GET_PVE_MAP_MARK, PvEMapMark);
            On(PACKET_DEFINE._1052_GET_MINE_LIST, MineList);
            On(PACKET_DEFINE._1053_SEARCH_MINE, SearchMine);
            On(PACKET_DEFINE._1054_MINGING_START, (s, rq, r) => Mine(s, rq).startTime = DateTime.Now);
            On(PACKET_DEFINE._1055_SET_MINE_FORMATION, (s, rq, r) => Mine(s, rq).ParserDefendFormation(rq.ReadString()));
            On(PACKET_DEFINE._1056_GET_MINE_REWARD, MineReward);
            On(PACKET_DEFINE._1048_UPDATE_VIP_INFO, UpdateVipInfo);
            On(PACKET_DEFINE._1049_GET_VIP_CONTEXT_LIST, VipContextList);
            On(PACKET_DEFINE._1051_GET_TASK_REWARD, TaskReward);
        }

        /// <summary>The house defaults of a new mansion: the first stove, empty mine slots, the first task of each kind.</summary>
        static void NewHouses(Mansion mansion)
        {
            mansion.defendData = new DefendData();
            mansion.PillDevice = HouseRecords.Copy(Houses.Stoves[0]);
            mansion.mineList = new List<MineData>();
            for (byte i = 1; i <= Houses.MineCount; i++)
            {
                mansion.mineList.Add(new MineData { mineIndex = i });
            }
            foreach (TaskData task in Houses.Tasks.GroupBy(t => t.type).Select(g => g.First()))
            {
                mansion.TaskList.Add(HouseRecords.Copy(task));
            }
        }

        void SaveFormation(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            string[] formation = ReadNames(request);
            mansion.SetFormation(formation);
            string[] servants = ReadNames(request);
            if (servants.Length > 0)
            {
                mansion.SetMMFormation(servants);
            }
            reply.Write(string.Join(",", mansion.Formation));
        }

        static string[] ReadNames(MxNwkPacket request)
        {
            string[] names = new string[request.ReadUInt8()];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = request.ReadString();
            }
            return names;
        }

        void SaveCorps(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            CorpsData.MemberInfo[] members = mansion.corpsData.MemberInfos;
            for (int i = 0; i < members.Length; i++)
            {
                members[i].Index = request.ReadUInt8();
                members[i].HeroName = request.ReadString();
                members[i].Hero = mansion.GetHero(members[i].HeroName);
            }
            reply.Write((byte)0);
        }

        void SelectCorpsForm(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            session.Player.Mansion.corpsData.RaceFormName = request.ReadString();
            reply.Write(session.Player.Mansion.corpsData.RaceFormName);
        }

        /// <summary>This level's data, and the next level's: finishing the upgrade at once costs gems a level.</summary>
        void MansionUpdateData(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            byte lv = session.Player.Mansion.lv;
            reply.Write((ushort)(Houses.CompleteGold * lv));
            WriteLevels(lv, reply);
        }

        /// <summary>The level's data, then a flag and the next level's data when the table has one.</summary>
        static void WriteLevels(byte lv, MxNwkPacket m)
        {
            Mansion.UpdateData.Read(MansionLevel(lv), ref m);
            bool next = lv < Houses.MansionLevels.Count;
            m.Write((byte)(next ? 1 : 0));
            if (next)
            {
                Mansion.UpdateData.Read(MansionLevel((byte)(lv + 1)), ref m);
            }
        }

        /// <summary>Adds exp to the mansion and tells it: a full bar raises the level (up to the last
        /// of the table), and the push then carries the level reached, the next level's data when
        /// there is one, and the stamina.</summary>
        void AddMansionExp(Session session, uint exp)
        {
            Mansion mansion = session.Player.Mansion;
            mansion.exp += exp;
            bool lvUp = mansion.exp >= mansion.expMax && mansion.lv < Houses.MansionLevels.Count;
            if (lvUp)
            {
                mansion.exp -= mansion.expMax;
                mansion.LvUp(MansionLevel((byte)(mansion.lv + 1)));
            }
            Push(session, PACKET_DEFINE._1050_ADD_DIGNITARY, m =>
            {
                m.Write(exp);
                m.Write(mansion.exp);
                m.Write((byte)(lvUp ? 1 : 0));
                if (lvUp)
                {
                    m.Write(mansion.lv);
                    WriteLevels(mansion.lv, m);
                    m.Write(mansion.actionData.curNum);
                }
            });
        }

        /// <summary>Souls feed a host skill: each gives experience, and a full bar raises its level.</summary>
        void UpdateMansionSkill(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            InstItem skill = mansion.GetHostSkill(request.ReadString()) ?? throw new Refusal(9038);
            string soulName = request.ReadString();
            uint count = request.ReadUInt32();
            Mansion.GuardInfo soul = mansion.GetHeroSoul(soulName);
            if (soul == null || soul.count < count)
            {
                throw new Refusal(9054);
            }
            mansion.RemoveHeroSoul(soulName, (int)count);
            for (skill.Exp += count * Houses.HostSkillExp; skill.Exp >= skill.ExpMax; skill.Lv++)
            {
                skill.Exp -= skill.ExpMax;
            }
            InstItem.Read(skill, ref reply);
        }

        void SelectMansionSkill(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            string name = request.ReadString();
            if (mansion.GetHostSkill(name) == null)
            {
                throw new Refusal(9038);
            }
            mansion.curHostSkill = name;
            reply.Write(name);
        }

        /// <summary>The stove level after the player's current one, or null at the top.</summary>
        static HouseDevice NextStove(Mansion mansion)
        {
            int index = Houses.Stoves.FindIndex(s => s.key == mansion.PillDevice.key);
            return index + 1 < Houses.Stoves.Count ? HouseRecords.Copy(Houses.Stoves[index + 1]) : null;
        }

        static void WriteStove(Mansion mansion, MxNwkPacket reply)
        {
            HouseDevice.Read(mansion.PillDevice, ref reply);
            HouseDevice next = NextStove(mansion);
            reply.Write((byte)(next != null ? 1 : 0));
            if (next != null)
            {
                HouseDevice.Read(next, ref reply);
            }
        }

        void UpdateStove(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            WriteStove(session.Player.Mansion, reply);
        }

        /// <summary>The next stove level, for its price in money; the pills made so far stay in it.</summary>
        void UpdateStoveComplete(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            HouseDevice next = NextStove(mansion) ?? throw new Refusal(9061);
            if (mansion.CurVipInfo.lv < next.vipLvlimit)
            {
                throw new Refusal(9059);
            }
            Pay(mansion, next.updateMoney, 0);
            next.lastTime = mansion.PillDevice.lastTime;
            next.curCount = mansion.PillDevice.curCount;
            mansion.PillDevice = next;
            reply.Write(mansion.money);
            WriteStove(mansion, reply);
        }

        /// <summary>Takes money and gems, refused with 9049 or 9048 when either is short.</summary>
        static void Pay(Mansion mansion, ulong money, ulong gems)
        {
            if (mansion.money < money)
            {
                throw new Refusal(9049);
            }
            if (mansion.gold < gems)
            {
                throw new Refusal(9048);
            }
            mansion.money -= money;
            mansion.gold -= gems;
        }

        /// <summary>The pills made since the last collection, at most the stove's capacity.</summary>
        void CollectPill(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            HouseDevice stove = mansion.PillDevice;
            uint count = (uint)Math.Min(stove.countMax, (DateTime.Now - stove.lastTime).TotalHours * stove.productivity + stove.curCount);
            mansion.expPill += count;
            stove.lastTime = DateTime.Now;
            stove.curCount = 0;
            reply.Write(count);
            reply.Write(mansion.expPill);
        }

        void TeachMMOver(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            string name = request.ReadString();
            if (session.Player.Mansion.GetServant(name) == null)
            {
                throw new Refusal(9032);
            }
            reply.Write(name);
            reply.Write(request.ReadUInt8());
        }

        /// <summary>One more life for a servant; bought with gems when the request says so.</summary>
        void AddMMLife(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            string name = request.ReadString();
            InstCharacter servant = mansion.GetServant(name) ?? throw new Refusal(9032);
            if (request.ReadUInt8() != 0)
            {
                Pay(mansion, 0, Houses.MMLifeGold);
            }
            servant.Life++;
            reply.Write(name);
            reply.Write(servant.Life);
            reply.Write(mansion.gold);
        }

        void PvEMapMark(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            byte map = request.ReadUInt8();
            byte isHero = request.ReadUInt8();
            Mansion.PvEStageInfo stage = session.Player.Mansion.pveStageInfo;
            List<Mansion.PvEStageInfo.FightMarkInfo> marks = (isHero != 0 ? stage.heroFightMarks : stage.fightMarks)
                .Where(p => p.Key / 20 == map).Select(p => p.Value).ToList();
            reply.Write(map);
            reply.Write(isHero);
            reply.Write((byte)marks.Count);
            foreach (Mansion.PvEStageInfo.FightMarkInfo mark in marks)
            {
                reply.Write(mark.level);
                reply.Write((uint)mark.mark);
            }
        }

        void MineList(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            reply.Write(Houses.MineLimitLv1);
            reply.Write(Houses.MineLimitLv2);
            reply.Write(Houses.MineLimitVip);
            reply.Write((byte)session.Player.Mansion.mineList.Count);
            foreach (MineData mine in session.Player.Mansion.mineList)
            {
                MineData.Read(mine, ref reply);
            }
        }

        /// <summary>The mine slot that the request names (one-based).</summary>
        static MineData Mine(Session session, MxNwkPacket request)
        {
            int index = request.ReadUInt8();
            List<MineData> mines = session.Player.Mansion.mineList;
            return index >= 1 && index <= mines.Count ? mines[index - 1] : throw new Refusal(9056);
        }

        /// <summary>A search finds the mine records in turn, and gives nothing by itself.</summary>
        void SearchMine(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            MineData slot = Mine(session, request);
            Player player = session.Player;
            MineData mine = HouseRecords.Copy(Houses.Mines[player.MineSearches++ % Houses.Mines.Count]);
            mine.mineIndex = slot.mineIndex;
            mine.searchTime = DateTime.Now;
            player.Mansion.mineList[slot.mineIndex - 1] = mine;
            reply.Write(string.Empty);
            MineData.Read(mine, ref reply);
        }

        /// <summary>The output of the minutes mined so far, less what was plundered; the slot is empty again.</summary>
        void MineReward(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            MineData mine = Mine(session, request);
            if (mine.startTime == new DateTime())
            {
                throw new Refusal(9053);
            }
            double minutes = Math.Min(mine.productTime, (DateTime.Now - mine.startTime).TotalMinutes);
            uint output = (uint)(mine.mineOutput * minutes) - mine.plunder;
            string reward = output > 0 ? mine.mineType + "X" + output : string.Empty;
            Reward(session.Player.Mansion, reward);
            MineData empty = new MineData { mineIndex = mine.mineIndex };
            session.Player.Mansion.mineList[mine.mineIndex - 1] = empty;
            reply.Write(reward);
            MineData.Read(empty, ref reply);
        }

        /// <summary>Credits a reward string such as "黄金X500,仙石X20", as the client's AddReward reads it.</summary>
        static void Reward(Mansion mansion, string reward)
        {
            foreach (string entry in reward.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split('X');
                Reward(mansion, parts[0], parts.Length > 1 ? uint.Parse(parts[1]) : 0);
            }
        }

        /// <summary>A function's free uses start again once its cooldown has passed since the last free use.</summary>
        void UpdateVipInfo(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            uint type = request.ReadUInt32();
            if (type >= (uint)VipContext.INFO_TYPE.未知)
            {
                throw new Refusal(9056);
            }
            VipInfo vip = session.Player.Mansion.CurVipInfo;
            TimeSpan since = DateTime.Now - vip.instInfos[type].lastFreeUseData;
            if (since.TotalMinutes >= vip.vipContext.vipDatas[type].cooldown)
            {
                vip.instInfos[type].useNum = 0;
                vip.instInfos[type].buyNum = 0;
            }
            reply.Write(type);
            reply.Write(vip.instInfos[type].useNum);
            reply.Write(vip.instInfos[type].buyNum);
            reply.Write(since.ToString());
            reply.Write(0u);
        }

        void VipContextList(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            reply.Write(Houses.VipLevels);
            for (byte lv = 0; lv < Houses.VipLevels; lv++)
            {
                VipContext context = VipLevel(lv);
                context.gradePrice = lv * 100;
                VipContext.Read(context, ref reply);
            }
            reply.Write(session.Player.Mansion.CurVipInfo.spendRmb);
        }

        /// <summary>The reward of a completed task of the type, then the next task of that type in the data, if any.</summary>
        void TaskReward(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            StatisticsData.INFO_TYPE type = (StatisticsData.INFO_TYPE)request.ReadUInt32();
            int index = mansion.TaskList.FindIndex(t => t.type == type && t.completeFlag == 1);
            if (index < 0)
            {
                throw new Refusal(9056);
            }
            TaskData task = mansion.TaskList[index];
            Reward(mansion, task.reward);
            task.completeFlag = 2;
            reply.Write(task.reward);
            reply.Write((byte)0);
            TaskData next = Houses.Tasks.SkipWhile(t => t.id != task.id).Skip(1).FirstOrDefault(t => t.type == type);
            reply.Write((byte)(next != null ? 1 : 0));
            if (next != null)
            {
                next = mansion.TaskList[index] = HouseRecords.Copy(next);
                next.UpdateState(mansion.Statistics);
                TaskData.Read(next, ref reply);
            }
        }

        /// <summary>Sends the player's task list, as after login or when a task's progress changes.</summary>
        void PushTasks(Session session)
        {
            List<TaskData> tasks = session.Player.Mansion.TaskList;
            Push(session, PACKET_DEFINE._1058_UPDATE_TASK_LIST, m =>
            {
                m.Write((byte)tasks.Count);
                foreach (TaskData task in tasks)
                {
                    TaskData.Read(task, ref m);
                }
            });
        }

        /// <summary>Counts something the player did: the statistics counter goes out to each of its
        /// links, and the task list too when a task of that type has moved on.</summary>
        public void Count(Player player, StatisticsData.INFO_TYPE type, uint count = 1)
        {
            lock (m_lock)
            {
                Mansion mansion = player.Mansion;
                mansion.Statistics.totalDatas[(int)type] += count;
                mansion.Statistics.dayDatas[(int)type] += count;
                List<TaskData> moved = mansion.TaskList.Where(t => t.type == type && t.completeFlag == 0).ToList();
                moved.ForEach(t => t.UpdateState(mansion.Statistics));
                foreach (Session session in m_sessions.Values.Where(s => s.Player == player))
                {
                    Push(session, PACKET_DEFINE._1059_UPDATE_STATISTICS_INFO, m =>
                    {
                        m.Write((uint)type);
                        m.Write(mansion.Statistics.totalDatas[(int)type]);
                        m.Write(mansion.Statistics.dayDatas[(int)type]);
                    });
                    if (moved.Count > 0)
                    {
                        PushTasks(session);
                    }
                }
            }
        }
    }

    public partial class Player
    {
        /// <summary>How many mine searches the player has made: the next finds the next mine record.</summary>
        public int MineSearches;
    }
}
