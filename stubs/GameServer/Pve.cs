// Stand-in for the game server: the PvE requests of FightMsg (maps, levels, start, sweep, map
// rewards, gold stage, guard stage, endless tower, tutorial stages) and CharacterMsg's tutorial
// phase, with the records of Data/Maps.json.
using System;
using System.Collections.Generic;
using System.Linq;
using MxNetwork;

namespace GameServer
{
    /// <summary>The PvE progress that the Mansion has no field for.</summary>
    public partial class Player
    {
        public int TowerFloor = 1;
        public bool TowerRewardTaken;
        public PVEStageGetMoney GoldStage;
        public int GoldFloor;
        public int GuardFloor;
    }

    /// <summary>The map, level, event and tutorial records, read once from GameServerData/Maps.json.</summary>
    public static class Maps
    {
        public class LevelRecord : LevelData
        {
            public uint Money, Exp;
        }

        public class MapRecord
        {
            public string Name;
            public byte[] AimStars;
            public string[] AimRewards, AimRewardsHero;
            public List<LevelRecord> Levels;
        }

        public class GuardRecord
        {
            public PVEDataGetMoney Data;
            public string Name, FixNpcInfo, Reward;
            public byte FloorCount;
            public uint Exp, ExpMax;
        }

        public class PrimerRecord
        {
            public string Name, FixNpcInfo;
            public uint Money;
        }

        public class File
        {
            public List<MapRecord> Maps;
            public List<PVEStageGetMoney> GoldStages;
            public GuardRecord GuardStage;
            public TowerData Tower;
            public List<PrimerRecord> Primers;
        }

        public static readonly File Records = Load();

        static File Load()
        {
            File file = DataFiles.Load<File>("Maps.json");
            foreach (MapRecord map in file.Maps)
            {
                for (int i = 0; i < map.Levels.Count; i++)
                {
                    map.Levels[i].Index = (byte)(i + 1);
                }
            }
            return file;
        }

        /// <summary>The map of a 1-based index, refused as locked when there is none.</summary>
        public static MapRecord Map(int index)
        {
            if (index < 1 || index > Records.Maps.Count)
            {
                throw new Refusal(9082);
            }
            return Records.Maps[index - 1];
        }

        public static LevelRecord Level(int map, int level)
        {
            List<LevelRecord> levels = Map(map).Levels;
            if (level < 1 || level > levels.Count)
            {
                throw new Refusal(9082);
            }
            return levels[level - 1];
        }

        public static MapAchievement Achievement(MapRecord map)
        {
            return new MapAchievement { name = map.Name, aimStars = map.AimStars, aimRewards = map.AimRewards, aimRewardsHero = map.AimRewardsHero };
        }
    }

    public partial class Server
    {
        partial void RegisterPve()
        {
            On((PACKET_DEFINE)2001u, PveMapList);
            On((PACKET_DEFINE)2002u, PveMap);
            On((PACKET_DEFINE)2003u, PveMapLevel);
            On((PACKET_DEFINE)2004u, PveStart);
            On((PACKET_DEFINE)2006u, PveMapReward);
            On((PACKET_DEFINE)2007u, PveSweep);
            On((PACKET_DEFINE)2008u, PveHeroNumReset);
            On((PACKET_DEFINE)2020u, PveInfinite);
            On((PACKET_DEFINE)2021u, PveInfiniteList);
            On((PACKET_DEFINE)2022u, PveInfiniteReward);
            On((PACKET_DEFINE)2023u, PveGetMoney);
            On((PACKET_DEFINE)2024u, PveStageMoneyInfo);
            On((PACKET_DEFINE)2025u, PveGetGuard);
            On((PACKET_DEFINE)2026u, PrimerGetStage);
            On((PACKET_DEFINE)2027u, PrimerStageOver);
            On(PACKET_DEFINE._1030_GET_PRIMER_PHASE, PrimerPhase);
        }

        /// <summary>A new player's PvE progress: the first map open, its levels and rewards told on request.</summary>
        static Mansion.PvEStageInfo NewPveStage()
        {
            Mansion.PvEStageInfo info = new Mansion.PvEStageInfo();
            info.parseHeroLevelNumInfo(info.heroLevelNumInfo);
            Maps.MapRecord first = Maps.Map(1);
            info.MapListInfo.Add(first.Name);
            info.MapLevelListInfos = new[] { new List<string>() };
            info.MapAchievementList.Add(new Mansion.PvEStageInfo.MapAchievementInfo { mapAchievement = Maps.Achievement(first) });
            info.HeroMapAchievementList.Add(new Mansion.PvEStageInfo.MapAchievementInfo { mapAchievement = Maps.Achievement(first) });
            return info;
        }

        void PveMapList(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            List<string> maps = session.Player.Mansion.pveStageInfo.MapListInfo;
            reply.Write((byte)maps.Count);
            foreach (string map in maps)
            {
                reply.Write(map);
            }
        }

        /// <summary>The open levels of a map: all of a passed map, up to the progress level of the current one.</summary>
        void PveMap(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion.PvEStageInfo info = session.Player.Mansion.pveStageInfo;
            string name = request.ReadString();
            int index = request.ReadInt32();
            if (index > info.map)
            {
                throw new Refusal(9082);
            }
            List<Maps.LevelRecord> levels = Maps.Map(index).Levels;
            int open = index < info.map ? levels.Count : Math.Min((int)info.level, levels.Count);
            reply.Write(name);
            reply.Write((byte)index);
            reply.Write((byte)open);
            for (int i = 0; i < open; i++)
            {
                reply.Write(levels[i].Name);
            }
            reply.Write(info.MapAchievementList[index - 1].curRewardIndex);
            reply.Write(info.HeroMapAchievementList[index - 1].curRewardIndex);
            MapAchievement.Read(info.MapAchievementList[index - 1].mapAchievement, ref reply);
        }

        void PveMapLevel(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            string mapName = request.ReadString();
            int map = Maps.Records.Maps.FindIndex(m => m.Name == mapName) + 1;
            LevelData.Read(Maps.Level(map, request.ReadUInt8()), ref reply);
        }

        /// <summary>Refuses a level past the player's progress (elite levels open one later).</summary>
        static void CheckUnlocked(Mansion.PvEStageInfo info, byte map, byte level, bool hero)
        {
            int unlock = Mansion.PvEStageInfo.GetUnlockIndex(info.map, info.level) - (hero ? 1 : 0);
            if (Mansion.PvEStageInfo.GetUnlockIndex(map, level) > unlock)
            {
                throw new Refusal(9082);
            }
        }

        /// <summary>Takes the stamina of a number of runs, refusing with 9057 when short.</summary>
        static void UseStamina(Mansion mansion, bool hero, int runs)
        {
            int cost = mansion.actionData.useFlags[hero ? 1 : 0] * runs;
            if (mansion.actionData.curNum < cost)
            {
                throw new Refusal(9057);
            }
            mansion.actionData.curNum -= cost;
        }

        /// <summary>A stage of one floor, its NPCs from a "floor#(r.c)name" table, all of one type.</summary>
        static BaseStage Stage(BaseStage.BATTLE_TYPE type, string name, byte lv, int floor, byte floorCount, string style, string npcInfo, BaseStage.NPC_TYPE npcType)
        {
            BaseStage stage = new BaseStage { battleType = type, name = name, lv = lv, floor = (ushort)floor, FloorCount = floorCount, style = style };
            stage.SetNpcInfos(LevelData.parseNpcInfo((byte)floor, npcInfo));
            foreach (BaseStage.NpcInfo npc in stage.NpcInfos)
            {
                npc.type = npcType;
            }
            return stage;
        }

        /// <summary>The three front formation slots, each a presence byte and the hero.</summary>
        static void WriteFormation(Mansion mansion, MxNwkPacket reply)
        {
            for (int i = 0; i < 3; i++)
            {
                InstCharacter hero = mansion.GetHero(mansion.Formation[i]);
                reply.Write((byte)(hero != null ? 1 : 0));
                if (hero != null)
                {
                    InstCharacter.Read(hero, ref reply);
                }
            }
        }

        void PveStart(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            request.ReadString();
            byte map = request.ReadUInt8();
            byte node = request.ReadUInt8();
            byte floor = request.ReadUInt8();
            bool hero = request.ReadUInt8() != 0;
            Maps.LevelRecord level = Maps.Level(map, node);
            CheckUnlocked(mansion.pveStageInfo, map, node, hero);
            if (floor <= 1)
            {
                UseStamina(mansion, hero, 1);
            }
            reply.Write(mansion.actionData.curNum);
            BaseStage stage = Stage(BaseStage.BATTLE_TYPE.PVE, level.Name, level.Lv, Math.Max(1, (int)floor), level.FloorCount, level.style,
                hero ? level.HeroFixNpcInfo : level.FixNpcInfo, BaseStage.NPC_TYPE.怪物);
            stage.isHeroFight = hero;
            // The battle's end names the level by the stage key.
            stage.key = node.ToString();
            BaseStage.Read(stage, ref reply);
            WriteFormation(mansion, reply);
        }

        /// <summary>Claims the next star reward of a map when its stars reach the aim: 9091 when all are claimed, 9056 when short.</summary>
        void PveMapReward(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            Mansion.PvEStageInfo info = mansion.pveStageInfo;
            request.ReadString();
            int map = request.ReadInt32();
            bool hero = request.ReadUInt8() != 0;
            Maps.Map(map);
            List<Mansion.PvEStageInfo.MapAchievementInfo> list = hero ? info.HeroMapAchievementList : info.MapAchievementList;
            Mansion.PvEStageInfo.MapAchievementInfo achievement = list[map - 1];
            MapAchievement aim = achievement.mapAchievement;
            if (achievement.curRewardIndex >= aim.aimStars.Length)
            {
                throw new Refusal(9091);
            }
            if (info.RefreshTotalStars(map, false) + info.RefreshTotalStars(map, true) < aim.aimStars[achievement.curRewardIndex])
            {
                throw new Refusal(9056);
            }
            string reward = (hero ? aim.aimRewardsHero : aim.aimRewards)[achievement.curRewardIndex];
            achievement = list[map - 1];
            achievement.curRewardIndex++;
            list[map - 1] = achievement;
            AddReward(mansion, reward);
            reply.Write(reward);
            reply.Write((byte)0);
        }

        /// <summary>Credits "nameXcount" rewards of money (黄金), pills (仙石) and gems (宝石).</summary>
        static void AddReward(Mansion mansion, string reward)
        {
            foreach (string entry in reward.Split(','))
            {
                string[] parts = entry.Split('X');
                uint count = uint.Parse(parts[1]);
                if (parts[0] == "黄金")
                {
                    mansion.money += count;
                }
                else if (parts[0] == "仙石")
                {
                    mansion.expPill += count;
                }
                else if (parts[0] == "宝石")
                {
                    mansion.gold += count;
                }
            }
        }

        /// <summary>Sweeps a level num times: stamina, the sweep count, an elite level's remaining tries, and one report of the level's money a run.</summary>
        void PveSweep(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            Mansion.PvEStageInfo info = mansion.pveStageInfo;
            request.ReadString();
            byte map = request.ReadUInt8();
            byte index = request.ReadUInt8();
            bool hero = request.ReadUInt8() != 0;
            byte num = request.ReadUInt8();
            Maps.LevelRecord level = Maps.Level(map, index);
            CheckUnlocked(info, map, index, hero);
            int key = Mansion.PvEStageInfo.GetUnlockIndex(map, index);
            int remain = info.heroLevelRemainNums.TryGetValue(key, out int left) ? left : info.heroLevelNum;
            if (hero && remain < num)
            {
                throw new Refusal(9055);
            }
            UseStamina(mansion, hero, num);
            mansion.CurVipInfo.instInfos[(int)VipContext.INFO_TYPE.扫荡次数].useNum += num;
            mansion.money += level.Money * num;
            reply.Write(num);
            reply.Write(mansion.actionData.curNum);
            reply.Write(mansion.CurVipInfo.instInfos[(int)VipContext.INFO_TYPE.扫荡次数].useNum);
            if (hero)
            {
                info.SetHeroLevelNum(map, index, remain - num);
                info.heroLevelNumInfo = string.Join(",", info.heroLevelRemainNums.Select(p => p.Key + ":" + p.Value));
                reply.Write(remain - num);
            }
            for (int i = 0; i < num; i++)
            {
                FightReport report = new FightReport { battleType = BaseStage.BATTLE_TYPE.PVE, stageLv = level.Lv, money = level.Money, isHeroFight = hero, level = index };
                FightReport.Read(report, ref reply);
            }
        }

        /// <summary>Gives every elite level its tries again.</summary>
        void PveHeroNumReset(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion.PvEStageInfo info = session.Player.Mansion.pveStageInfo;
            info.heroLevelNumInfo = string.Empty;
            info.heroLevelRemainNums.Clear();
        }

        /// <summary>The tower as the player has reached it: Index is the floor to climb.</summary>
        static TowerData Tower(Player player)
        {
            TowerData data = Maps.Records.Tower;
            return new TowerData
            {
                Style = data.Style, Index = (byte)player.TowerFloor, UnlockLv = data.UnlockLv, Lv = data.Lv, DevLv = data.DevLv, Quality = data.Quality,
                FloorCount = data.FloorCount, WinCondition = data.WinCondition, RewardOfPass = data.RewardOfPass, RewardOfDay = data.RewardOfDay,
                FixNpcInfo = data.FixNpcInfo, RandomNpcInfo = data.RandomNpcInfo, FixDropInfo = data.FixDropInfo, RandomDropInfo = data.RandomDropInfo, FormGroup = data.FormGroup,
            };
        }

        /// <summary>Floor 1 starts the climb; floor n tells that n-1 was won. Past the top the climb ends with the pass reward in points.</summary>
        void PveInfinite(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Player player = session.Player;
            TowerData tower = Maps.Records.Tower;
            int floor = Math.Max(1, (int)request.ReadUInt8());
            player.TowerFloor = Math.Min(Math.Max(player.TowerFloor, floor), tower.FloorCount);
            reply.Write(floor);
            reply.Write((byte)(floor > tower.FloorCount ? 1 : 0));
            if (floor > tower.FloorCount)
            {
                player.Mansion.heroPoint += tower.RewardOfPass;
                reply.Write(player.Mansion.heroPoint);
                TowerData.Read(Tower(player), ref reply);
                return;
            }
            BaseStage.Read(Stage(BaseStage.BATTLE_TYPE.排行榜, "登临古塔", tower.Lv, floor, tower.FloorCount, tower.Style, tower.FixNpcInfo, BaseStage.NPC_TYPE.怪物), ref reply);
            if (floor == 1)
            {
                WriteFormation(player.Mansion, reply);
            }
        }

        void PveInfiniteList(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            TowerData.Read(Tower(session.Player), ref reply);
        }

        /// <summary>The daily points, once, after a floor is passed: 9056 before, 9091 when taken.</summary>
        void PveInfiniteReward(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Player player = session.Player;
            if (player.TowerFloor <= 1)
            {
                throw new Refusal(9056);
            }
            if (player.TowerRewardTaken)
            {
                throw new Refusal(9091);
            }
            player.TowerRewardTaken = true;
            player.Mansion.heroPoint += Maps.Records.Tower.RewardOfDay;
            reply.Write(player.Mansion.heroPoint);
            reply.Write(Maps.Records.Tower.RewardOfDay);
        }

        void PveStageMoneyInfo(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            int index = request.ReadUInt8();
            if (index < 1 || index > Maps.Records.GoldStages.Count)
            {
                throw new Refusal(9082);
            }
            PVEStageGetMoney.Read(Maps.Records.GoldStages[index - 1], ref reply);
        }

        /// <summary>Without a result the gold stage starts at floor 1; a won floor gives the next, and the last one the money reward.</summary>
        void PveGetMoney(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Player player = session.Player;
            string id = request.ReadString();
            bool over = request.ReadUInt8() != 0;
            bool fought = request.ReadUInt8() != 0;
            PVEStageGetMoney data = Maps.Records.GoldStages.Find(s => s.id == id);
            if (data == null || (fought && player.GoldStage != data))
            {
                throw new Refusal(9082);
            }
            player.GoldStage = data;
            player.GoldFloor = fought ? player.GoldFloor + 1 : 1;
            reply.Write((long)player.GoldFloor);
            reply.Write((byte)(over ? 1 : 0));
            if (over)
            {
                player.GoldStage = null;
                player.Mansion.money += data.moneyReward;
                FightReport report = new FightReport { battleType = BaseStage.BATTLE_TYPE.智勇夺金, money = data.moneyReward };
                FightReport.Read(report, ref reply);
                return;
            }
            BaseStage.Read(Stage(BaseStage.BATTLE_TYPE.智勇夺金, data.name, (byte)(player.Mansion.lv + data.lvRange), player.GoldFloor, data.floorCount, data.style, data.fixNpces, BaseStage.NPC_TYPE.怪物), ref reply);
            if (!fought)
            {
                WriteFormation(player.Mansion, reply);
            }
        }

        /// <summary>The guard stage: floors of guards, and at the end the defence exp and a guard.</summary>
        void PveGetGuard(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Player player = session.Player;
            Maps.GuardRecord data = Maps.Records.GuardStage;
            bool over = request.ReadUInt8() != 0;
            bool fought = request.ReadUInt8() != 0;
            player.GuardFloor = fought ? player.GuardFloor + 1 : 1;
            reply.Write((long)player.GuardFloor);
            reply.Write((byte)(over ? 1 : 0));
            if (over)
            {
                DefendData defend = player.Mansion.defendData;
                if (defend != null)
                {
                    defend.exp += data.Exp;
                    if (defend.exp >= defend.expMax)
                    {
                        ++defend.lv;
                        defend.exp -= defend.expMax;
                        defend.expMax = data.ExpMax;
                    }
                }
                player.Mansion.AddGuard(data.Reward, 1, false);
                reply.Write(data.Exp);
                reply.Write(data.ExpMax);
                FightReport report = new FightReport { battleType = BaseStage.BATTLE_TYPE.征募卫兵 };
                report.pickupItems.Add(new FightReport.RewardInfo { name = data.Reward, count = 1, type = BaseStage.NPC_TYPE.护卫 });
                FightReport.Read(report, ref reply);
                return;
            }
            PVEDataGetMoney.Read(data.Data, ref reply);
            BaseStage.Read(Stage(BaseStage.BATTLE_TYPE.征募卫兵, data.Name, player.Mansion.lv, player.GuardFloor, data.FloorCount, "城区", data.FixNpcInfo, BaseStage.NPC_TYPE.护卫), ref reply);
        }

        static Maps.PrimerRecord Primer(string name)
        {
            return Maps.Records.Primers.Find(p => p.Name == name) ?? throw new Refusal(9082);
        }

        void PrimerGetStage(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Maps.PrimerRecord primer = Primer(request.ReadString());
            BaseStage.Read(Stage(BaseStage.BATTLE_TYPE.新手教程, primer.Name, 1, 1, 1, "草地", primer.FixNpcInfo, BaseStage.NPC_TYPE.怪物), ref reply);
        }

        void PrimerStageOver(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Maps.PrimerRecord primer = Primer(request.ReadString());
            session.Player.Mansion.money += primer.Money;
            FightReport.Read(new FightReport { battleType = BaseStage.BATTLE_TYPE.新手教程, money = primer.Money }, ref reply);
        }

        /// <summary>Keeps the tutorial phase that the client reports (-1 when finished).</summary>
        void PrimerPhase(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            uint type = request.ReadUInt32();
            int phase = request.ReadInt32();
            int[] primers = session.Player.Mansion.primerList;
            if (type < primers.Length)
            {
                primers[type] = phase;
            }
        }
    }
}
