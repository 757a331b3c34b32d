// Stand-in for the game server: the battle and PvP half of FightMsg: battle results (PvE, PvP),
// the PvP opponent list, start, revenge and defence test, the corps race and mine plunder, with the
// records of Data/Pvp.json (mansions of no player, used where the server keeps no other player).
using System;
using System.Collections.Generic;
using System.Linq;
using MxNetwork;

namespace GameServer
{
    /// <summary>The PvP state that the Mansion has no field for.</summary>
    public partial class Player
    {
        /// <summary>The PvP opponent last shown, and the mansion whose mines were found to plunder.</summary>
        public Mansion PvpTarget, PlunderTarget;
        /// <summary>How many opponents and mines the player has searched: the next search finds the next.</summary>
        public int PvpSearches;
        /// <summary>The indexes of the found mines already plundered.</summary>
        public List<byte> Plundered = new List<byte>();
    }

    /// <summary>The records of Data/Pvp.json.</summary>
    public class PvpRecords
    {
        public class MansionRecord
        {
            public string Name;
            public byte Lv;
            public ulong Money, Pill;
            public uint Rank;
            public string[] Heroes, Guards;
        }

        public uint ListMoney;
        public ulong LootPercent;
        public ushort Duration, ChangeGold;
        public string RaceReward;
        public List<MansionRecord> Npcs;

        public static readonly PvpRecords Data = DataFiles.Load<PvpRecords>("Pvp.json");
    }

    public partial class Server
    {
        static PvpRecords Pvp => PvpRecords.Data;
        List<Mansion> m_npcs;

        partial void RegisterPvp()
        {
            On((PACKET_DEFINE)2005u, PveOver);
            On((PACKET_DEFINE)2009u, PvpGetList);
            On((PACKET_DEFINE)2010u, PvpUpdateList);
            On((PACKET_DEFINE)2011u, PvpStart);
            On((PACKET_DEFINE)2013u, PvpOver);
            On((PACKET_DEFINE)2014u, (s, rq, r) => PvPDefendInfo.Read(DefendInfo(s.Player.PvpTarget = Rival(rq.ReadString())), ref r));
            On((PACKET_DEFINE)2015u, (s, rq, r) => BaseStage.Read(DefendStage(s.Player.Mansion, BaseStage.BATTLE_TYPE.测试布防), ref r));
            On((PACKET_DEFINE)2016u, RaceStart);
            On((PACKET_DEFINE)2017u, Race);
            On((PACKET_DEFINE)2018u, RaceList);
            On((PACKET_DEFINE)2019u, RaceRank10);
            On((PACKET_DEFINE)2028u, PlunderStart);
            On((PACKET_DEFINE)2029u, PlunderOver);
            On((PACKET_DEFINE)2030u, PlunderGetMine);
        }

        /// <summary>The mansions of the data file, made once: heroes in formation and corps, guards, mines.</summary>
        List<Mansion> Npcs()
        {
            return m_npcs ??= Pvp.Npcs.Select(r =>
            {
                Mansion m = new Mansion { cid = r.Name, name = r.Name, lv = r.Lv, money = r.Money, expPill = r.Pill };
                m.defendData = new DefendData();
                m.corpsData = new CorpsData { Rank = r.Rank };
                for (int i = 0; i < r.Heroes.Length; i++)
                {
                    InstCharacter hero = NewHero(Tables.Hero(r.Heroes[i]));
                    m.AddHero(hero);
                    m.Formation[i] = hero.name;
                    m.corpsData.AddMember((byte)i, hero);
                }
                foreach (string guard in r.Guards)
                {
                    m.defendData.guardInfos.Add(new DefendData.GuardInfo { name = guard });
                }
                m.mineList = Houses.Mines.Select((mine, i) =>
                {
                    MineData copy = HouseRecords.Copy(mine);
                    copy.mineIndex = (byte)(i + 1);
                    return copy;
                }).ToList();
                return m;
            }).ToList();
        }

        /// <summary>The other players' mansions, or the data file's when there are none.</summary>
        List<Mansion> Rivals(Player player)
        {
            List<Mansion> others = Players.Values.Where(p => p != player && p.Mansion != null).Select(p => p.Mansion).ToList();
            return others.Count > 0 ? others : Npcs();
        }

        /// <summary>A player's or the data file's mansion by name; 9041 (no such player) when none.</summary>
        Mansion Rival(string name)
        {
            return Players.Values.Select(p => p.Mansion).Concat(Npcs()).FirstOrDefault(m => m != null && m.name == name) ?? throw new Refusal(9041);
        }

        /// <summary>The next opponent in turn, kept as the player's target.</summary>
        Mansion NextTarget(Player player)
        {
            List<Mansion> rivals = Rivals(player);
            return player.PvpTarget = rivals[player.PvpSearches++ % rivals.Count];
        }

        /// <summary>What an attacker sees of a mansion: its defence and the share of its money and pills at stake.</summary>
        static PvPDefendInfo DefendInfo(Mansion m)
        {
            return new PvPDefendInfo
            {
                mansionName = m.name,
                defendLv = m.defendData.lv,
                defendCount = m.defendData.defendCount,
                floorCount = m.defendData.floorCount,
                money = m.money * Pvp.LootPercent / 100,
                pill = m.expPill * Pvp.LootPercent / 100,
                duration = Pvp.Duration,
                changeGold = Pvp.ChangeGold,
            };
        }

        /// <summary>A mansion's defence as a battle stage: its guards in the first rows.</summary>
        static BaseStage DefendStage(Mansion m, BaseStage.BATTLE_TYPE type)
        {
            BaseStage stage = new BaseStage { battleType = type, key = m.name, name = m.name, lv = m.defendData.lv, FloorCount = m.defendData.floorCount, style = "城区" };
            byte i = 0;
            foreach (DefendData.GuardInfo guard in m.defendData.guardInfos)
            {
                stage.NpcInfos.Add(new BaseStage.NpcInfo((byte)BaseStage.GetIndex(1 + i / 5, 1 + i % 5), guard.name, BaseStage.NPC_TYPE.护卫) { action = BaseStage.ACTION_TYPE.普通 });
                i++;
            }
            return stage;
        }

        /// <summary>The next opponent, for the list's price (9049 when short of money).</summary>
        void PvpGetList(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            if (mansion.money < Pvp.ListMoney)
            {
                throw new Refusal(9049);
            }
            mansion.money -= Pvp.ListMoney;
            reply.Write(Pvp.ListMoney);
            PvPDefendInfo.Read(DefendInfo(NextTarget(session.Player)), ref reply);
        }

        /// <summary>Another opponent, once the player has one (9040 when not, and the client asks for the list).</summary>
        void PvpUpdateList(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            if (session.Player.PvpTarget == null)
            {
                throw new Refusal(9040);
            }
            PvPDefendInfo.Read(DefendInfo(NextTarget(session.Player)), ref reply);
        }

        void PvpStart(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion target = session.Player.PvpTarget = Rival(PvPAttackerInfo.Write(ref request).defenderName);
            reply.Write(0u);
            reply.Write(session.Player.Mansion.gold);
            List<InstCharacter> heroes = target.Formation.Select(target.GetHero).Where(h => h != null).ToList();
            reply.Write((byte)heroes.Count);
            foreach (InstCharacter hero in heroes)
            {
                InstCharacter.Read(hero, ref reply);
            }
            BaseStage.Read(DefendStage(target, BaseStage.BATTLE_TYPE.PVP), ref reply);
        }

        /// <summary>A won raid takes the money and pills at stake from the defender, who is told of it
        /// in its PvP report (and may take revenge); a lost one changes nothing.</summary>
        void PvpOver(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            Mansion target = session.Player.PvpTarget ?? throw new Refusal(9040);
            bool win = request.ReadUInt8() != 0;
            FightResult result = FightResult.Write(ref request);
            reply.Write((byte)(win ? 1 : 0));
            reply.Write((byte)0);
            if (!win)
            {
                return;
            }
            PvPDefendInfo stake = DefendInfo(target);
            FightReport report = new FightReport { battleType = BaseStage.BATTLE_TYPE.PVP, money = stake.money, pill = stake.pill };
            report.DoFightMark(result.Mark);
            mansion.money += stake.money;
            mansion.expPill += stake.pill;
            target.money -= stake.money;
            target.expPill -= stake.pill;
            target.pvpSystemInfo ??= new PvPSystemInfo();
            target.pvpSystemInfo.enemies.Add(mansion.name);
            target.pvpSystemInfo.newEnemyInfos.Add(new PvPSystemInfo.EnemyInfo
            {
                attackerName = mansion.name, startTime = DateTime.Now, overTime = DateTime.Now, isSuccessful = true,
                money = stake.money, pill = stake.pill, spoofItems = new List<FightResult.PickInfo>(), betItems = new List<string>(),
            });
            session.Player.PvpTarget = null;
            FightReport.Read(report, ref reply);
        }

        /// <summary>A won PvE floor: the next floor's stage, or on the last floor the level's money and
        /// mansion exp, its mark, and the progress moved to the next level when this was the furthest one.</summary>
        void PveOver(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            Mansion.PvEStageInfo info = mansion.pveStageInfo;
            byte map = request.ReadUInt8();
            byte node = request.ReadUInt8();
            byte floor = request.ReadUInt8();
            bool win = request.ReadUInt8() != 0;
            bool hero = request.ReadUInt8() != 0;
            FightResult result = FightResult.Write(ref request);
            Maps.LevelRecord level = Maps.Level(map, node);
            reply.Write((byte)(win ? 1 : 0));
            reply.Write((byte)(hero ? 1 : 0));
            if (!win)
            {
                return;
            }
            FightReport report = new FightReport { battleType = BaseStage.BATTLE_TYPE.PVE, stageLv = level.Lv, isHeroFight = hero, level = node };
            if (floor < level.FloorCount)
            {
                report.nextStage = Stage(BaseStage.BATTLE_TYPE.PVE, level.Name, level.Lv, floor + 1, level.FloorCount, level.style,
                    hero ? level.HeroFixNpcInfo : level.FixNpcInfo, BaseStage.NPC_TYPE.怪物);
                report.nextStage.isHeroFight = hero;
                report.nextStage.key = node.ToString();
                FightReport.Read(report, ref reply);
                return;
            }
            report.money = level.Money;
            report.DoFightMark(result.Mark);
            mansion.money += level.Money;
            AddMansionExp(session, level.Exp);
            info.AddFightMarkInfo(map, hero, new Mansion.PvEStageInfo.FightMarkInfo { level = node, mark = report.mark });
            if (!hero && map == info.map && node == info.level && node < Maps.Map(map).Levels.Count)
            {
                info.level++;
            }
            FightReport.Read(report, ref reply);
            reply.Write(hero ? info.heroMap : info.map);
            reply.Write(hero ? info.heroLevel : info.level);
            reply.Write(mansion.actionData.curNum);
            if (hero)
            {
                int key = Mansion.PvEStageInfo.GetUnlockIndex(map, node);
                int remain = (info.heroLevelRemainNums.TryGetValue(key, out int left) ? left : info.heroLevelNum) - 1;
                info.SetHeroLevelNum(map, node, remain);
                reply.Write(remain);
            }
        }

        /// <summary>The corps board: the players and the data file's corps, by rank; a player
        /// without a rank is placed last.</summary>
        List<CorpsRank> Board()
        {
            List<Mansion> all = Players.Values.Select(p => p.Mansion).Where(m => m != null).Concat(Npcs()).ToList();
            foreach (Mansion m in all.Where(m => m.corpsData.Rank == 0))
            {
                m.corpsData.Rank = all.Max(o => o.corpsData.Rank) + 1;
            }
            return all.OrderBy(m => m.corpsData.Rank).Select(m => new CorpsRank { Name = m.name, Lv = m.lv, Rank = m.corpsData.Rank, Corps = m.corpsData }).ToList();
        }

        /// <summary>A count, then the ranks.</summary>
        static void WriteRanks(List<CorpsRank> ranks, int count, MxNwkPacket reply)
        {
            reply.Write((byte)count);
            foreach (CorpsRank rank in ranks)
            {
                CorpsRank.Read(rank, ref reply);
            }
        }

        /// <summary>The first seven of the board; under seven, the count leaves out the first two, as the client reads it.</summary>
        void RaceList(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            List<CorpsRank> ranks = Board().Take(7).ToList();
            WriteRanks(ranks, ranks.Count < 7 ? ranks.Count - 2 : ranks.Count, reply);
        }

        void RaceRank10(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            List<CorpsRank> ranks = Board().Take(10).ToList();
            WriteRanks(ranks, ranks.Count, reply);
        }

        /// <summary>The opponent's name, and the player's corps members in their five slots.</summary>
        void RaceStart(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            reply.Write(Rival(request.ReadString()).name);
            foreach (CorpsData.MemberInfo member in session.Player.Mansion.corpsData.MemberInfos)
            {
                reply.Write((byte)(member.Hero != null ? 1 : 0));
                if (member.Hero != null)
                {
                    InstCharacter.Read(member.Hero, ref reply);
                }
            }
        }

        /// <summary>A won race against a better rank swaps the two ranks and pays the race reward.</summary>
        void Race(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            Mansion enemy = Rival(request.ReadString());
            request.ReadUInt32();
            bool win = request.ReadUInt8() != 0;
            if (win && enemy.corpsData.Rank < mansion.corpsData.Rank)
            {
                (enemy.corpsData.Rank, mansion.corpsData.Rank) = (mansion.corpsData.Rank, enemy.corpsData.Rank);
            }
            if (win)
            {
                Reward(mansion, Pvp.RaceReward);
            }
            reply.Write((long)mansion.corpsData.Rank);
            reply.Write(enemy.name);
            reply.Write((byte)(win ? 1 : 0));
            reply.Write(win ? Pvp.RaceReward : string.Empty);
        }

        /// <summary>Finds the next rival's mines that are being worked.</summary>
        void PlunderGetMine(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Player player = session.Player;
            List<Mansion> rivals = Rivals(player).Where(m => m.mineList != null && m.mineList.Any(x => !string.IsNullOrEmpty(x.mineId))).ToList();
            if (rivals.Count == 0)
            {
                rivals = Npcs();
            }
            Mansion target = player.PlunderTarget = rivals[player.PvpSearches++ % rivals.Count];
            player.Plundered.Clear();
            List<MineData> mines = target.mineList.Where(x => !string.IsNullOrEmpty(x.mineId)).ToList();
            reply.Write(target.name);
            reply.Write(target.lv);
            reply.Write(0L);
            reply.Write(string.Empty);
            reply.Write(string.Empty);
            reply.Write((byte)mines.Count);
            foreach (MineData mine in mines)
            {
                MineData.Read(mine, ref reply);
            }
        }

        /// <summary>The found mine of an index (9041 when none), not yet plundered (9107).</summary>
        static MineData PlunderMine(Player player, byte index)
        {
            MineData mine = player.PlunderTarget?.mineList.FirstOrDefault(m => m.mineIndex == index && !string.IsNullOrEmpty(m.mineId)) ?? throw new Refusal(9041);
            if (player.Plundered.Contains(index))
            {
                throw new Refusal(9107);
            }
            return mine;
        }

        /// <summary>Takes a mine's output: credited to the player, the mine marked plundered.</summary>
        static string Plunder(Player player, MineData mine)
        {
            string reward = mine.mineType + "X" + mine.mineOutput;
            Reward(player.Mansion, reward);
            player.Plundered.Add(mine.mineIndex);
            return reward;
        }

        /// <summary>An undefended mine is plundered at once; a defended one answers its defence.</summary>
        void PlunderStart(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            MineData mine = PlunderMine(session.Player, request.ReadUInt8());
            bool defended = mine.defendFormation.Count > 0;
            reply.Write(defended ? mine.GetDefendFormation() : string.Empty);
            reply.Write(defended ? string.Empty : Plunder(session.Player, mine));
            reply.Write(string.Empty);
            reply.Write(string.Join(",", session.Player.Plundered));
        }

        void PlunderOver(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            bool win = request.ReadUInt8() != 0;
            MineData mine = PlunderMine(session.Player, request.ReadUInt8());
            string reward = win ? Plunder(session.Player, mine) : string.Empty;
            reply.Write(string.Join(",", session.Player.Plundered));
            reply.Write(reward);
        }
    }
}
