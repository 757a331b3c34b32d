/*
 * Holds one player's account state and moves it to and from network packets. Mansion keeps
 * currencies, level, characters, inventories keyed by name, formations and nested progress
 * records, and the nested classes GuardInfo, DefendInfo, PvEStageInfo and UpdateData hold the
 * pieces. The serialized types pair a static Read, which writes fields into an MxNwkPacket, with a
 * static Write, which reads them back in the same order and builds the object, so the two must
 * change together. The Parse methods turn string-encoded inventories into dictionaries, and the
 * Add, Remove and Get helpers keep those dictionaries consistent afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Mansion
{
    /// <summary>
    /// Resource kinds. MAX follows the last real entry, so its value, 4, is the number of kinds and
    /// can bound arrays or loops over them.
    /// </summary>
    public enum RES_TYPE
    {
        黄金 = 0,
        宝石,
        仙石,
        令牌,
        MAX
    }

    /// <summary>
    /// Name-and-count record shared by guards, gear, hero souls and synthesis items. count is the
    /// total owned and unuseCount is tracked beside it; the Add helpers raise both together, while
    /// the Remove helpers lower only count.
    /// </summary>
    public class GuardInfo
    {
        public string name = string.Empty;
        public uint count = 0;
        public bool unlock = false;
        public uint unuseCount = 0;
        public GuardInfo()
        {
        }
        public GuardInfo(string name, uint count, bool unlock)
        {
            this.name = name;
            this.count = count;
            this.unlock = unlock;
        }
    }
    /// <summary>
    /// State of one defended floor: current and maximum occupant counts, per-kind limits, placed
    /// NPCs and drops.
    /// </summary>
    public class DefendInfo
    {
        public byte Floor = 0;
        public byte CurCount = 0;
        public ushort GoldHeroCount = 0;
        public ushort GoldGuardCount = 0;
        public ushort GoldGearCount = 0;
        public byte MaxCount = 6;
        public byte MaxHeroCount = 1;
        public byte MaxGuardCount = 6;
        public byte MaxGearCount = 3;
        public List<BaseStage.NpcInfo> NpcInfos = new List<BaseStage.NpcInfo>();
        public List<BaseStage.NpcInfo> DropInfos = new List<BaseStage.NpcInfo>();
        public byte FreeRandomCount = 1;
        public DefendInfo()
        {
        }
        /// <summary>
        /// Writes this floor into pkt. Write reads the same fields back in exactly this order, so
        /// any reordering must be mirrored there.
        /// </summary>
        public static void Read(DefendInfo data, ref MxNetwork.MxNwkPacket pkt)
        {
            pkt.Write(data.Floor);
            pkt.Write(data.FreeRandomCount);
            pkt.Write(data.MaxCount);
            pkt.Write(data.CurCount);
            pkt.Write(data.GoldHeroCount);
            pkt.Write(data.GoldGuardCount);
            pkt.Write(data.GoldGearCount);
            pkt.Write(data.MaxHeroCount);
            pkt.Write(data.MaxGuardCount);
            pkt.Write(data.MaxGearCount);
            // Placed NPCs carry index, name, type and dropIndex, and the type enum travels as a
            // 32-bit unsigned value. The count is a single byte, so the reader expects at most 255
            // entries.
            pkt.Write((byte)data.NpcInfos.Count);
            for (int i = 0; i < data.NpcInfos.Count; i++)
            {
                BaseStage.NpcInfo npcInfo = data.NpcInfos[i];

                pkt.Write(npcInfo.index);
                pkt.Write(npcInfo.name);
                pkt.Write((uint)npcInfo.type);
                pkt.Write(npcInfo.dropIndex);
            }
            // Drop entries use a shorter layout of name, type and action, with no index or
            // dropIndex.
            pkt.Write((byte)data.DropInfos.Count);
            foreach (BaseStage.NpcInfo npcInfo in data.DropInfos)
            {
                pkt.Write(npcInfo.name);
                pkt.Write((uint)npcInfo.type);
                pkt.Write((uint)npcInfo.action);
            }
        }
        /// <summary>
        /// Builds a new DefendInfo from pkt, consuming fields in the order Read emitted them.
        /// Widths matter: the three gold counts are 16-bit and the other header fields are 8-bit.
        /// </summary>
        public static DefendInfo Write(ref MxNetwork.MxNwkPacket pkt)
        {
            DefendInfo info = new DefendInfo();
            info.Floor = pkt.ReadUInt8();
            info.FreeRandomCount = pkt.ReadUInt8();
            info.MaxCount = pkt.ReadUInt8();
            info.CurCount = pkt.ReadUInt8();

            info.GoldHeroCount = pkt.ReadUInt16();
            info.GoldGuardCount = pkt.ReadUInt16();
            info.GoldGearCount = pkt.ReadUInt16();

            info.MaxHeroCount = pkt.ReadUInt8();
            info.MaxGuardCount = pkt.ReadUInt8();
            info.MaxGearCount = pkt.ReadUInt8();

            // Each count byte says how many entries follow. A zero count leaves the list empty
            // because the loop body never runs.
            byte count = pkt.ReadUInt8();
            for (int i = 0; i < count; i++)
            {
                BaseStage.NpcInfo npcInfo = new BaseStage.NpcInfo();
                npcInfo.index = pkt.ReadUInt8();
                npcInfo.name = pkt.ReadString();
                npcInfo.type = (BaseStage.NPC_TYPE)pkt.ReadUInt32();
                npcInfo.dropIndex = pkt.ReadUInt8();
                info.NpcInfos.Add(npcInfo);
            }

            count = pkt.ReadUInt8();
            for (int i = 0; i < count; i++)
            {
                BaseStage.NpcInfo npcInfo = new BaseStage.NpcInfo();
                npcInfo.name = pkt.ReadString();
                npcInfo.type = (BaseStage.NPC_TYPE)pkt.ReadUInt32();
                npcInfo.action = (BaseStage.ACTION_TYPE)pkt.ReadUInt32();
                info.DropInfos.Add(npcInfo);
            }
            return info;
        }
    }

    /// <summary>
    /// Campaign and hero-trial progress. Levels are addressed by a flat index from GetUnlockIndex,
    /// which keys fightMarks, heroFightMarks and heroLevelRemainNums. Map achievement entries carry
    /// star totals derived from those marks.
    /// </summary>
    public class PvEStageInfo
    {
        public struct FightMarkInfo
        {
            public byte level;
            public FightReport.FIGHT_MARK mark;
        }
        public struct MapAchievementInfo
        {
            /// <summary>
            /// 大关卡数据
            /// </summary>
            public MapAchievement mapAchievement;
            /// <summary>
            /// 当前大关卡的章节星星
            /// </summary>
            public byte curStartCount;
            /// <summary>
            /// 当前领取到第几个章节星星奖励
            /// </summary>
            public byte curRewardIndex;
        }

        /// <summary>
        /// These fields are not part of the packet layout in Read and Write, so a freshly read
        /// instance keeps their defaults.
        /// </summary>
        public byte lastMap = 0;
        public byte lastLevel = 0;
        public bool lastIsHero = false;

        public byte map = 1;
        public byte level = 1;
        public byte heroMap = 1;
        public byte heroLevel = 1;

        /// <summary>
        /// 剧情放开到多少默认1
        /// </summary>
        public List<int> unlockIndex = new List<int>();
        /// <summary>
        /// 英雄试练放开到多少默认无
        /// </summary>
        public List<int> unlockHeroIndex = new List<int>();
        // 拥有的英雄试练次数，现在有了假期之后，改变次数的数据结构
        public byte heroLevelNum = 1;
        /// <summary>
        /// 每关还有剩余多少次数的信息(string表）
        /// </summary>
        public string heroLevelNumInfo = string.Empty;

        /// <summary>
        /// Remaining hero-trial attempts, keyed by flat level index. It stays null until
        /// parseHeroLevelNumInfo runs, which Write does while reading, so SetHeroLevelNum relies on
        /// that call having happened first.
        /// </summary>
        public Dictionary<int, int> heroLevelRemainNums;

        /// <summary>
        /// 地下城 比较方便一些
        /// 大关卡信息（已集章节星星数量，当前领取到第几个章节星星奖励及大关卡数据）
        /// </summary>
        public List<MapAchievementInfo> MapAchievementList = new List<MapAchievementInfo>();
        /// <summary>
        /// 英雄试练大关卡信息
        /// </summary>
        public List<MapAchievementInfo> HeroMapAchievementList = new List<MapAchievementInfo>();

        /// <summary>
        /// 已经开启的大关卡ID
        /// </summary>
        public List<string> MapListInfo = new List<string>();
        /// <summary>
        /// 保存已完成的关卡信息
        /// 0-19 第一章关卡
        /// 20-39 第二章关卡
        /// 40-59 第三章关卡
        /// </summary>
        public Dictionary<int, FightMarkInfo> fightMarks = new Dictionary<int, FightMarkInfo>();
        /// <summary>
        /// Hero-trial counterpart of fightMarks, with the same flat index and the same
        /// keep-the-lower-mark rule in AddFightMarkInfo.
        /// </summary>
        public Dictionary<int, FightMarkInfo> heroFightMarks = new Dictionary<int, FightMarkInfo>();
        /// <summary>
        /// 已经开启的关卡集合
        /// </summary>
        public List<string> []MapLevelListInfos;

        /// <summary>
        /// Flattens map and level into one key: map 2, level 5 gives 45. GetUnlockLevel reverses
        /// it, and the round trip holds only while level stays below 20; level 20 on map 2 would
        /// read back as map 3, level 0.
        /// </summary>
        public static int GetUnlockIndex(byte map, byte level)
        {
            // 计算未解锁的关卡索引，每张地图20关
            return map * 20 + level;
        }
        /// <summary>
        /// Splits a flat index by division and remainder by 20, so 45 gives map 2, level 5. Both
        /// results are cast to byte, which keeps the map number exact only for indexes up to 5119.
        /// </summary>
        public static void GetUnlockLevel(int index, ref byte map, ref byte level)
        {
            map = (byte)(index / 20);
            level = (byte)(index % 20);
        }

        /// <summary>
        /// Serializes progress into pkt in the order Write expects. heroLevelRemainNums is not
        /// sent, because the receiver rebuilds it from heroLevelNumInfo. MapLevelListInfos must be
        /// non-null here, since its Length is read.
        /// </summary>
        public static void Read(PvEStageInfo info, ref MxNetwork.MxNwkPacket pkt)
        {
            pkt.Write(info.map);
            pkt.Write(info.level);
            pkt.Write(info.heroMap);
            pkt.Write(info.heroLevel);
            pkt.Write(info.heroLevelNum);
            pkt.Write(info.heroLevelNumInfo);

            pkt.Write((byte)info.MapListInfo.Count);
            for (int i = 0; i < info.MapListInfo.Count; i++)
                pkt.Write(info.MapListInfo[i]);

            // Jagged list on the wire: an outer count, then for each chapter its own count
            // followed by that many level names.
            pkt.Write((byte)info.MapLevelListInfos.Length);
            for (int i = 0; i < info.MapLevelListInfos.Length; i++)
            {
                pkt.Write((byte)info.MapLevelListInfos[i].Count);
                for (int j = 0; j < info.MapLevelListInfos[i].Count; j++)
                    pkt.Write(info.MapLevelListInfos[i][j]);
            }

            pkt.Write((byte)info.fightMarks.Count);
            foreach (var pair in info.fightMarks)
            {
                // The flat level index goes out as a full int, followed by the level byte and the
                // mark as a 32-bit value.
                pkt.Write(pair.Key);
                pkt.Write(pair.Value.level);
                pkt.Write((uint)pair.Value.mark);
            }
            pkt.Write((byte)info.heroFightMarks.Count);
            foreach (var pair in info.heroFightMarks)
            {
                pkt.Write(pair.Key);
                pkt.Write(pair.Value.level);
                pkt.Write((uint)pair.Value.mark);
            }
            pkt.Write((byte)info.MapAchievementList.Count);
            for (int i = 0; i < info.MapAchievementList.Count; i++)
            {
                // Only curRewardIndex and the achievement itself are sent. The reader recomputes
                // curStartCount from fightMarks.
                pkt.Write(info.MapAchievementList[i].curRewardIndex);
                MapAchievement.Read(info.MapAchievementList[i].mapAchievement, ref pkt);
            }
        }

        /// <summary>
        /// Rebuilds progress from pkt. Order matters beyond the wire layout: MapListInfo and
        /// fightMarks must be filled before the achievement loop, because RefreshTotalStars reads
        /// both to compute each entry's star count.
        /// </summary>
        public static PvEStageInfo Write(ref MxNetwork.MxNwkPacket pkt)
        {
            PvEStageInfo info = new PvEStageInfo();
            info.map = pkt.ReadUInt8();
            info.level = pkt.ReadUInt8();
            info.heroMap = pkt.ReadUInt8();
            info.heroLevel = pkt.ReadUInt8();

            info.heroLevelNum = pkt.ReadUInt8();
            info.heroLevelNumInfo = pkt.ReadString();
            // Expands the string form into heroLevelRemainNums right away, so the dictionary
            // exists before any SetHeroLevelNum call.
            info.parseHeroLevelNumInfo(info.heroLevelNumInfo);

            byte mapView = pkt.ReadUInt8();
            for (int i = 0; i < mapView; i++)
                info.MapListInfo.Add(pkt.ReadString());

            byte mapchapter = pkt.ReadUInt8();
            // The array length comes from the packet. A zero count gives an empty but non-null
            // array, which Read can serialize again.
            info.MapLevelListInfos = new List<string>[mapchapter];
            for (int i = 0; i < mapchapter; i++)
            {
                info.MapLevelListInfos[i] = new List<string>();
                byte levelview = pkt.ReadUInt8();
                for (int j = 0; j < levelview; j++)
                    info.MapLevelListInfos[i].Add(pkt.ReadString());
            }

            byte count = pkt.ReadUInt8();
            for (int i = 0; i < count; i++)
            {
                int levelIndex = pkt.ReadInt32();
                FightMarkInfo data = new FightMarkInfo();
                data.level = pkt.ReadUInt8();
                data.mark = (FightReport.FIGHT_MARK)pkt.ReadUInt32();
                info.fightMarks.Add(levelIndex, data);
            }

            count = pkt.ReadUInt8();
            for (int i = 0; i < count; i++)
            {
                int levelIndex = pkt.ReadInt32();
                FightMarkInfo data = new FightMarkInfo();
                data.level = pkt.ReadUInt8();
                data.mark = (FightReport.FIGHT_MARK)pkt.ReadUInt32();
                info.heroFightMarks.Add(levelIndex, data);
            }
            count = pkt.ReadUInt8();
            for (int i = 0; i < count; i++)
            {
                MapAchievementInfo data = new MapAchievementInfo();
                data.curRewardIndex = pkt.ReadUInt8();
                data.mapAchievement = MapAchievement.Write(ref pkt);
                // Entry i corresponds to map i+1, matching the one-based map index of
                // RefreshTotalStars. The entry has not been added to MapAchievementList yet, so
                // the search inside cannot update it, and only the returned total is stored here.
                data.curStartCount = info.RefreshTotalStars(i + 1, false);
                info.MapAchievementList.Add(data);
            }
            return info;
        }

        public void parseHeroLevelNumInfo(string info)
        {
            if (heroLevelRemainNums == null)
            {
                heroLevelRemainNums = new Dictionary<int, int>();
            }
            else
            {
                heroLevelRemainNums.Clear();
            }
            string[] arrayHeroLevelNumInfo = info.Split(',');
            foreach (string keyValue in arrayHeroLevelNumInfo)
            {

                if (string.IsNullOrEmpty(keyValue))
                {
                    continue;
                }
                string[] arrayKeyValue = keyValue.Split(':');
                arrayKeyValue[0] = arrayKeyValue[0].Replace("@", string.Empty);
                heroLevelRemainNums.Add(int.Parse(arrayKeyValue[0]), int.Parse(arrayKeyValue[1]));
            }
        }

        /// <summary>
        /// Stores the remaining count for one hero-trial level under its flat index, overwriting
        /// any earlier value. heroLevelRemainNums must already exist.
        /// </summary>
        public void SetHeroLevelNum(byte mapIndex, byte level, int num)
        {
            int index = GetUnlockIndex(mapIndex, level);
            if (heroLevelRemainNums.ContainsKey(index))
            {
                heroLevelRemainNums[index] = num;
            }
            else
            {
                heroLevelRemainNums.Add(index, num);
            }
        }

        /// <summary>
        /// Records a result under the flat index of mapIndex and info.level. An existing entry is
        /// replaced only by a numerically smaller mark, which RefreshTotalStars scores higher as 3
        /// minus the mark. A stored mark of 2 is replaced by a new 0, but a stored 0 is kept
        /// against a new 2, so a worse replay never lowers stars.
        /// </summary>
        public void AddFightMarkInfo(int mapIndex, bool bHero, FightMarkInfo info)
        {
            int index = GetUnlockIndex((byte)mapIndex, info.level);
            if (!bHero)
            {
                if(fightMarks.ContainsKey(index))
                {
                    if (fightMarks[index].mark > info.mark)
                    {
                        fightMarks[index] = info;
                    }
                }
                else
                {
                    fightMarks.Add(index, info);
                }
            }
            else 
            {
                if (heroFightMarks.ContainsKey(index))
                {
                    if (heroFightMarks[index].mark > info.mark)
                    {
                        heroFightMarks[index] = info;
                    }
                }
                else
                {
                    heroFightMarks.Add(index, info);
                }
            }
        }

        /// <summary>
        /// Looks up the stored mark by flat index. A level that was never recorded reports
        /// FIGHT_MARK.NONE.
        /// </summary>
        public FightReport.FIGHT_MARK GetFightMark(int mapIndex, int level, bool bHero)
        {
            int index = GetUnlockIndex((byte)mapIndex, (byte)level);
            if (!bHero)
            {
                if (fightMarks.ContainsKey(index))
                 return fightMarks[index].mark;
            }
            else
            {
                if (heroFightMarks.ContainsKey(index))
                    return heroFightMarks[index].mark;
            }
            return FightReport.FIGHT_MARK.NONE;
        }
        /// <summary>
        /// 通过查询管理器，来刷新当前记录进度数据
        /// </summary>
        public byte RefreshTotalStars(int mapIndex, bool bHero)
        {
            // Sums stars over every mark whose flat index falls on mapIndex. Each mark scores 3
            // minus its numeric value and NONE scores nothing, so marks of value 0 and 1 on two
            // levels total 5.
            int totalStars = 0;
            // mapIndex is one-based for MapListInfo but is compared directly with the map part of
            // the flat index, so map 1 covers flat keys 20 to 39. MapListInfo must hold at least
            // mapIndex entries.
            String mapStr = MapListInfo[(mapIndex - 1)];
            if (!bHero)
            {
                byte key = 0, value = 0;
                foreach (KeyValuePair<int, FightMarkInfo> pair in fightMarks)
                {
                    GetUnlockLevel(pair.Key, ref key, ref  value);
                    if (key != mapIndex)
                    {
                        continue;
                    }
                    if (pair.Value.mark != FightReport.FIGHT_MARK.NONE)
                    {
                        totalStars += 3 - (int)pair.Value.mark;
                    }
                }
                for (int i = 0; i < MapAchievementList.Count; i++)
                {
                    // MapAchievementInfo is a struct, so the local copy is updated and then
                    // written back into the list. Changing only the copy would leave the list as
                    // it was.
                    MapAchievementInfo mapAchievementInfo = MapAchievementList[i];
                    // Matches the achievement name against the map id. The first match wins and
                    // the loop stops there.
                    if (mapAchievementInfo.mapAchievement != null && mapAchievementInfo.mapAchievement.name.Equals(mapStr))
                    {
                        mapAchievementInfo.curStartCount = (byte)totalStars;
                        MapAchievementList[i] = mapAchievementInfo;
                        break;
                    }
                }
            }
            else
            {
                // Same summation over heroFightMarks, updating HeroMapAchievementList instead.
                byte key = 0, value = 0;
                foreach (KeyValuePair<int, FightMarkInfo> pair in heroFightMarks)
                {
                    GetUnlockLevel(pair.Key, ref key, ref  value);
                    if (key != mapIndex)
                    {
                        continue;
                    }
                    if (pair.Value.mark != FightReport.FIGHT_MARK.NONE)
                    {
                        totalStars += 3 - (int)pair.Value.mark;
                    }
                }
                for (int i = 0; i < HeroMapAchievementList.Count; i++)
                {
                    MapAchievementInfo mapAchievementInfo = HeroMapAchievementList[i];
                    if (mapAchievementInfo.mapAchievement != null && mapAchievementInfo.mapAchievement.name.Equals(mapStr))
                    {
                        mapAchievementInfo.curStartCount = (byte)totalStars;
                        HeroMapAchievementList[i] = mapAchievementInfo;
                        break;
                    }
                }
            }
            // Returned as a byte. This is the same value the matched list entry received.
            return (byte)totalStars;

        }
    };

    /// <summary>
    /// Per-level parameters applied by Init and LvUp. Read serializes them field by field, and
    /// Write reads them back in the same order.
    /// </summary>
    public class UpdateData
    {
        public byte lv = 1;
        public uint money = 0;
        public uint updateTime = 0;
        public string recruitHeros = string.Empty;
        public byte heroCount = 1;
        public byte mmCount = 1;
        public byte guardLevel = 1;
        public byte guardFloor = 1;
        public UpdateData()
        {
        }
        public static void Read(UpdateData updateData, ref MxNetwork.MxNwkPacket pkt)
        {
            pkt.Write(updateData.lv);
            pkt.Write(updateData.money);
            pkt.Write(updateData.updateTime);
            pkt.Write(updateData.recruitHeros);
            pkt.Write(updateData.heroCount);
            pkt.Write(updateData.mmCount);
            pkt.Write(updateData.guardLevel);
            pkt.Write(updateData.guardFloor);

        }
        /// <summary>
        /// An object initializer runs its assignments in textual order, so the reads happen in the
        /// same order Read wrote the fields.
        /// </summary>
        public static UpdateData Write(ref MxNetwork.MxNwkPacket pkt)
        {
            return new UpdateData
            {
                lv = pkt.ReadUInt8(),
                money = pkt.ReadUInt32(),
                updateTime = pkt.ReadUInt32(),
                recruitHeros = pkt.ReadString(),
                heroCount = pkt.ReadUInt8(),
                mmCount = pkt.ReadUInt8(),
                guardLevel = pkt.ReadUInt8(),
                guardFloor = pkt.ReadUInt8(),
            };
        }
    };

    /// <summary>
    /// Shared static slot for one Mansion instance. It stays null until some caller assigns it.
    /// </summary>
    public static Mansion Main = null;

    public string cid = string.Empty;
    public string name = string.Empty;
    public byte lv = 1;
    public uint exp = 0;
    public uint expMax = 1000;
    public DateTime updateTime = new DateTime();
    public DateTime createTime = DateTime.Now;
    public ulong money = 99999;     // money 黄金
    public ulong gold = 9999;       // gold 宝石
    public ulong expPill = 100;     // expPill 仙石
    public uint heroToken = 0;
    public uint heroPoint = 0;
    public byte heroCount = 0;
    public byte mmCount = 0;

    public int developRes = 0;

    /// <summary>
    /// Write raises this once for each unread email while it reads the email list.
    /// </summary>
    public uint unreadedEmailCount = 0;

    public HashSet<string> FriendsList = new HashSet<string>();
    public List<EmailData> EmailList = new List<EmailData>();
    public StatisticsData Statistics = new StatisticsData();
    public List<InstItem> SkillList = new List<InstItem>();
    public string curHostSkill = string.Empty;
    /// <summary>
    /// Equipment counts stored as decimal strings keyed by name. AddEquip parses and rewrites them.
    /// </summary>
    public Dictionary<string, string> EquipList = new Dictionary<string, string>();
    public List<TaskData> TaskList = new List<TaskData>();
    public AchievementInfo AchievementList = null;
    public Dictionary<string, InstCharacter> HeroNpces = new Dictionary<string, InstCharacter>();
    public Dictionary<string, InstCharacter> ServantNpces = new Dictionary<string, InstCharacter>();
    /// <summary>
    /// Keyed by GetCaptureMMKey(hostName, name), not by name alone.
    /// </summary>
    public Dictionary<string, InstCharacter> CaptureServantNpces = new Dictionary<string, InstCharacter>();
    public Dictionary<string, GuardInfo> GuardNpces = new Dictionary<string, GuardInfo>();
    public Dictionary<string, GuardInfo> GearInfos = new Dictionary<string, GuardInfo>();
    public Dictionary<string, GuardInfo> HeroSoulInfos = new Dictionary<string, GuardInfo>();
    public Dictionary<string, GuardInfo> SynthesisItemInfos = new Dictionary<string, GuardInfo>();
    public List<DefendInfo> DefendList = new List<DefendInfo>();
    public byte BuyDefendFloorCount = 0;
    public DefendData defendData = null;
    public List<MineData> mineList = null;
    public HouseDevice PillDevice = null;
    public PvPSystemInfo pvpSystemInfo = null;
    public CorpsData corpsData = null;
    public List<RecruitData> RecruitHeros = null;
    public PvEStageInfo pveStageInfo = null;

    /// <summary>
    /// Five fixed slots of character names. The array length is also the number of names Read
    /// writes and Write reads, with no count prefix.
    /// </summary>
    public string[] Formation = new string[5];
    public List<InstCharacter> MMFormation = new List<InstCharacter>();
    public string curPVPMansion = string.Empty;
    /// <summary>
    /// Init resets this to zeros when the level is 1.
    /// </summary>
    public int[] primerList = new int[1];
    public PrimerData[] primerDatas = new PrimerData[1];
    public ushort cureProductivity = 0;
    public VipInfo CurVipInfo = null;
    public ActionData actionData = null;

    public uint RecieveBroadcastSystemIndex = 0;
    public uint RecieveBroadcastUserIndex = 0;

    /// <summary>
    /// Fills every formation slot with an empty string, so unassigned slots are never null.
    /// </summary>
    public Mansion()
    {
        for (int i = 0; i < Formation.Length; i++)
            Formation[i] = string.Empty;
    }

    /// <summary>
    /// Formats a span with day, hour, minute and second units and omits zero parts. With withMs the
    /// units are short and seconds are always appended: 1 day, 2 h, 0 min, 5 s gives "1天2时5秒".
    /// Without it, seconds are dropped and the longer unit names are used, giving "1天2小时", and a
    /// span under one minute yields an empty string.
    /// </summary>
    public static string GetTimeString(TimeSpan time, bool withMs)
    {
        string str = string.Empty;
        if (time.Days > 0)
            str += time.Days.ToString() + "天";
        if (withMs)
        {
            if (time.Hours > 0)
                str += time.Hours.ToString() + "时";
            if (time.Minutes > 0)
                str += time.Minutes.ToString() + "分";
            str += time.Seconds.ToString() + "秒";
        }
        else
        {
            if (time.Hours > 0)
                str += time.Hours.ToString() + "小时";
            if (time.Minutes > 0)
                str += time.Minutes.ToString() + "分钟";
        }
        return str;
    }

    /// <summary>
    /// Linear search of SkillList by the wrapped item's name. A null or empty name returns null
    /// without searching.
    /// </summary>
    public InstItem GetHostSkill(string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;
        foreach (InstItem item in SkillList)
        {
            if (item.Item.name.Equals(name))
                return item;
        }
        return null;
    }

    /// <summary>
    /// Adds count, which may be negative to take items away, to the stored string count and returns
    /// the new total. When the total drops to zero or below, the entry is removed and 0 is
    /// returned: a stored "3" plus -5 gives -2, so the key disappears. A new name with a
    /// non-positive count is not added.
    /// </summary>
    public int AddEquip(string name, int count)
    {
        string countString = null;
        if (EquipList.TryGetValue(name, out countString))
        {
            int c = int.Parse(countString);
            c += count;
            if (c <= 0)
            {
                EquipList.Remove(name);
                return 0;
            }
            else
            {
                EquipList[name] = c.ToString();
                return c;
            }
        }
        else
        {
            if (count <= 0)
                return 0;
            EquipList.Add(name, count.ToString());
            return count;
        }
    }

    /// <summary>
    /// Writes the scalar account fields. WriteBaseData reads them in the same order and widths:
    /// money, gold and expPill as 64-bit, developRes as signed 32-bit.
    /// </summary>
    public static void ReadBaseData(Mansion mansion, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(mansion.cid);
        pkt.Write(mansion.name);
        pkt.Write(mansion.lv);
        pkt.Write(mansion.exp);
        pkt.Write(mansion.expMax);
        pkt.Write(mansion.money);
        pkt.Write(mansion.gold);
        pkt.Write(mansion.expPill);
        pkt.Write(mansion.heroToken);
        pkt.Write(mansion.heroPoint);
        pkt.Write(mansion.heroCount);
        pkt.Write(mansion.mmCount);
        pkt.Write(mansion.developRes);
        pkt.Write(mansion.BuyDefendFloorCount);
        pkt.Write(mansion.cureProductivity);
    }

    /// <summary>
    /// Returns a new Mansion holding only the base fields. Its collections stay at constructor
    /// defaults until the other Write methods fill them.
    /// </summary>
    public static Mansion WriteBaseData(ref MxNetwork.MxNwkPacket pkt)
    {
        Mansion mansion = new Mansion();
        mansion.cid = pkt.ReadString();
        mansion.name = pkt.ReadString();
        mansion.lv = pkt.ReadUInt8();
        mansion.exp = pkt.ReadUInt32();
        mansion.expMax = pkt.ReadUInt32();
        mansion.money = pkt.ReadUInt64();
        mansion.gold = pkt.ReadUInt64();
        mansion.expPill = pkt.ReadUInt64();
        mansion.heroToken = pkt.ReadUInt32();
        mansion.heroPoint = pkt.ReadUInt32();
        mansion.heroCount = pkt.ReadUInt8();
        mansion.mmCount = pkt.ReadUInt8();
        mansion.developRes = pkt.ReadInt32();
        mansion.BuyDefendFloorCount = pkt.ReadUInt8();
        mansion.cureProductivity = pkt.ReadUInt16();
        return mansion;
    }

    /// <summary>
    /// InstCharacter.Read writes heroes and servants without their dictionary keys. Hero souls send
    /// only name and count, so unuseCount and unlock are not carried.
    /// </summary>
    public static void ReadCharacterData(Mansion mansion, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write((byte)mansion.HeroNpces.Count);
        foreach (KeyValuePair<string, InstCharacter> pair in mansion.HeroNpces)
        {
            InstCharacter.Read(pair.Value, ref pkt);
        }

        pkt.Write((byte)mansion.ServantNpces.Count);
        foreach (KeyValuePair<string, InstCharacter> pair in mansion.ServantNpces)
        {
            InstCharacter.Read(pair.Value, ref pkt);
        }

        pkt.Write((byte)mansion.HeroSoulInfos.Count);
        foreach (KeyValuePair<string , GuardInfo> pair in mansion.HeroSoulInfos)
        {
            pkt.Write(pair.Value.name);
            pkt.Write(pair.Value.count);
        }
    }

    /// <summary>
    /// Heroes go through AddHero, which replaces by base name, and servants go through AddServant,
    /// which may rename them. Hero souls are added directly, so a name already in HeroSoulInfos
    /// makes Add throw.
    /// </summary>
    public static void WriteCharacterData(ref Mansion mansion, ref MxNetwork.MxNwkPacket pkt)
    {
        int count = (int)pkt.ReadUInt8();
        for (int i = 0; i < count; i++)
        {
            InstCharacter instChar = InstCharacter.Write(ref pkt);
            mansion.AddHero(instChar);
        }

        count = (int)pkt.ReadUInt8();
        for (int i = 0; i < count; i++)
        {
            InstCharacter instChar = InstCharacter.Write(ref pkt);
            mansion.AddServant(instChar);
        }

        count = (int)pkt.ReadUInt8();
        for (int i = 0; i < count; i++)
        {
            GuardInfo npce = new GuardInfo();
            npce.name = pkt.ReadString();
            npce.count = pkt.ReadUInt32();
            mansion.HeroSoulInfos.Add(npce.name, npce);
        }
    }

    /// <summary>
    /// Equipment counts travel as the stored strings, and synthesis items as name and count.
    /// </summary>
    public static void ReadEquipData(Mansion mansion, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write((byte)mansion.EquipList.Count);
        foreach (KeyValuePair<string, string> pair in mansion.EquipList)
        {
            pkt.Write(pair.Key);
            pkt.Write(pair.Value);
        }

        pkt.Write((byte)mansion.SynthesisItemInfos.Count);
        foreach (KeyValuePair<string, GuardInfo> pair in mansion.SynthesisItemInfos)
        {
            pkt.Write(pair.Value.name);
            pkt.Write(pair.Value.count);
        }
    }

    /// <summary>
    /// EquipList is cleared before reading but SynthesisItemInfos is not. Reading into a mansion
    /// that already holds a synthesis item of the same name throws on Add.
    /// </summary>
    public static void WriteEquipData(ref Mansion mansion, ref MxNetwork.MxNwkPacket pkt)
    {
        mansion.EquipList.Clear();
        int count = (int)pkt.ReadUInt8();
        for (int i = 0; i < count; i++)
        {
            string name = pkt.ReadString();
            string countStr = pkt.ReadString();
            mansion.EquipList.Add(name, countStr);
        }

        count = (int)pkt.ReadUInt8();
        for (int i = 0; i < count; i++)
        {
            GuardInfo guardInfo = new GuardInfo();
            guardInfo.name = pkt.ReadString();
            guardInfo.count = pkt.ReadUInt32();
            mansion.SynthesisItemInfos.Add(guardInfo.name, guardInfo);
        }
    }

    /// <summary>
    /// Writes the remaining account sections. The friend count is a full int while the other counts
    /// are single bytes, and the five formation names go out with no count. The nested sections end
    /// the packet in a fixed order that Write mirrors.
    /// </summary>
    public static void Read(Mansion mansion, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write(mansion.FriendsList.Count);
        foreach (string fname in mansion.FriendsList)
        {
            pkt.Write(fname);
        }
        pkt.Write((byte)mansion.EmailList.Count);
        foreach (EmailData data in mansion.EmailList)
        {
            EmailData.Read(data, ref pkt);
        }
        pkt.Write((byte)mansion.SkillList.Count);
        foreach (InstItem item in mansion.SkillList)
        {
            // Each skill is written as its equipment definition followed by its instance data.
            // Write restores the pair and links them together.
            BaseEquip.Read(item.Item as BaseEquip, ref pkt);
            InstItem.Read(item, ref pkt);
        }
        pkt.Write(mansion.curHostSkill);

        for (int i = 0; i < mansion.Formation.Length; i++)
        {
            pkt.Write(mansion.Formation[i]);
        }

        pkt.Write((byte)mansion.MMFormation.Count);
        for (int i = 0; i < mansion.MMFormation.Count; i++)
        {
            pkt.Write(mansion.MMFormation[i].name);
        }

        VipInfo.Read(mansion.CurVipInfo, ref pkt);
        ActionData.Read(mansion.actionData, ref pkt);
        StatisticsData.Read(mansion.Statistics, ref pkt);
        HouseDevice.Read(mansion.PillDevice, ref pkt);
        PvEStageInfo.Read(mansion.pveStageInfo, ref pkt);
    }

    /// <summary>
    /// Fills the given mansion and returns it. Friends, emails and skills are appended to the
    /// existing collections rather than replacing them.
    /// </summary>
    public static Mansion Write(ref Mansion mansion, ref MxNetwork.MxNwkPacket pkt)
    {
        int count = pkt.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            string fname = pkt.ReadString();
            mansion.FriendsList.Add(fname);
        }
        count = pkt.ReadUInt8();
        for (int i = 0; i < count; i++)
        {
            EmailData data = EmailData.Write(ref pkt);
            mansion.EmailList.Add(data);
            if (!data.hasRead)
            {
                mansion.unreadedEmailCount++;
            }
        }
        count = pkt.ReadUInt8();
        for (int i = 0; i < count; i++)
        {
            BaseEquip equip = BaseEquip.WriteEquip(ref pkt);
            InstItem item = InstItem.Write(ref pkt);
            item.Item = equip;
            mansion.SkillList.Add(item);
        }
        mansion.curHostSkill = pkt.ReadString();

        for (int i = 0; i < mansion.Formation.Length; i++)
        { 
            mansion.Formation[i] = pkt.ReadString();
        }

        // Formation members arrive as names, and SetMMFormation resolves them against
        // ServantNpces. Servants must already be loaded at this point, or their names are dropped.
        count = pkt.ReadUInt8();
        string[] mmNames = new string[count];
        for (int i = 0; i < count; i++)
        {
            mmNames[i] = pkt.ReadString();
        }

        mansion.SetMMFormation(mmNames);

        mansion.CurVipInfo = VipInfo.Write(ref pkt);
        mansion.actionData = ActionData.Write(ref pkt);
        mansion.Statistics = StatisticsData.Write(ref pkt);
        mansion.PillDevice = HouseDevice.Write(ref pkt);
        mansion.pveStageInfo = PvEStageInfo.Write(ref pkt);
        return mansion;
    }

    /// <summary>
    /// Applies level data. It resets exp to 0 and, at level 1, zeroes primerList. LvUp copies the
    /// same fields but keeps exp and primerList.
    /// </summary>
    public void Init(UpdateData updateData)
    {
        lv = updateData.lv;
        exp = 0;
        expMax = updateData.money;
        updateTime = new DateTime();
        heroCount = updateData.heroCount;
        mmCount = updateData.mmCount;
        if (lv == 1)
        {
            for (int i = 0; i < primerList.Length;i++)
            {
                primerList[i] = 0;
            }
        }
    }

    public void LvUp(UpdateData updateData)
    {
        lv = updateData.lv;
        expMax = updateData.money;
        updateTime = new DateTime();
        heroCount = updateData.heroCount;
        mmCount = updateData.mmCount;
    }

    /// <summary>
    /// Parses comma-separated entries of the form nameXunused/total. "Archer[Locked]X2/5" gives
    /// name "Archer", unlock false, unuseCount 2 and count 5; without the suffix, unlock is true.
    /// Parsing stops at the first empty entry, so a trailing comma ends the loop. The dictionary is
    /// cleared first.
    /// </summary>
    public void ParseGuardInfo(string guardInfo)
    {
        GuardNpces.Clear();
        string[] arrayGuardInfo = guardInfo.Split(',');
        for (int i = 0; i < arrayGuardInfo.Length; i++)
        {
            if (arrayGuardInfo[i].Equals(string.Empty))
                break;
            string[] arrayInfo = arrayGuardInfo[i].Split('X');
            string[] arrayCount = arrayInfo[1].Split('/');
            GuardInfo npce = new GuardInfo();
            npce.name = arrayInfo[0];
            npce.unlock = true;
            npce.unuseCount = uint.Parse(arrayCount[0]);
            npce.count = uint.Parse(arrayCount[1]);
            if(arrayInfo[0].EndsWith("[Locked]"))
            {
                // Cuts the name from the first '[' onward to drop the suffix.
                int index = arrayInfo[0].IndexOf('[');
                npce.name = arrayInfo[0].Remove(index);
                npce.unlock = false;
            }
            GuardNpces.Add(npce.name, npce);
        }
    }

    /// <summary>
    /// Same format as ParseGuardInfo but without the locked suffix. Every gear entry is marked
    /// unlocked.
    /// </summary>
    public void ParseGearInfo(string gearInfo)
    {
        GearInfos.Clear();
        string[] arrayGearInfo = gearInfo.Split(',');
        for (int i = 0; i < arrayGearInfo.Length; i++)
        {
            if (arrayGearInfo[i].Equals(string.Empty))
                break;
            string[] arrayInfo = arrayGearInfo[i].Split('X');
            string[] arrayCount = arrayInfo[1].Split('/');
            GuardInfo npce = new GuardInfo();
            npce.name = arrayInfo[0];
            npce.unlock = true;
            npce.unuseCount = uint.Parse(arrayCount[0]);
            npce.count = uint.Parse(arrayCount[1]);
            GearInfos.Add(npce.name, npce);
        }
    }

    /// <summary>
    /// Entries take the form nameXcount with no unused part. "SoulX7" gives count 7, and unuseCount
    /// stays 0.
    /// </summary>
    public void ParseHeroSoulInfo(string heroSoulInfo)
    {
        HeroSoulInfos.Clear();
        string[] arrayHeroSoulInfo = heroSoulInfo.Split(',');
        for (int i = 0; i < arrayHeroSoulInfo.Length; i++)
        {
            if (arrayHeroSoulInfo[i].Equals(string.Empty))
                break;
            string[] arrayInfo = arrayHeroSoulInfo[i].Split('X');
            GuardInfo npce = new GuardInfo();
            npce.name = arrayInfo[0];
            npce.count = uint.Parse(arrayInfo[1]);
            HeroSoulInfos.Add(npce.name, npce);
        }
    }

    /// <summary>
    /// Same nameXcount layout as ParseHeroSoulInfo, filling SynthesisItemInfos.
    /// </summary>
    public void ParseSynthesisItemInfo(string syntesisItemInfo)
    {
        SynthesisItemInfos.Clear();
        string[] arraySyntesisItemInfo = syntesisItemInfo.Split(',');
        for (int i = 0; i < arraySyntesisItemInfo.Length; i++)
        {
            if (arraySyntesisItemInfo[i].Equals(string.Empty))
                break;
            string[] arrayInfo = arraySyntesisItemInfo[i].Split('X');
            GuardInfo npce = new GuardInfo();
            npce.name = arrayInfo[0];
            npce.count = uint.Parse(arrayInfo[1]);
            SynthesisItemInfos.Add(npce.name, npce);
        }
    }

    /// <summary>
    /// Keys the hero by its base definition name. Any hero already under that name is removed
    /// first, so the new instance replaces the old one instead of Add throwing. A null argument is
    /// ignored.
    /// </summary>
    public void AddHero(InstCharacter instChar)
    {
        if (instChar == null)
            return;
        RemoveHero(instChar.bsc.name);
        HeroNpces.Add(instChar.bsc.name, instChar);
    }

    public void RemoveHero(string name)
    {
        if (!HeroNpces.ContainsKey(name))
            return;
        HeroNpces.Remove(name);
    }

    public InstCharacter GetHero(string name)
    {
        if (name == null || name.Equals(string.Empty))
            return null;
        if (HeroNpces.ContainsKey(name))
            return HeroNpces[name];
        return null;
    }

    /// <summary>
    /// Sums strength over all heroes in uint arithmetic. With no heroes the result is 0.
    /// </summary>
    public uint GetTotalStrength()
    {
        uint total = 0;
        foreach (KeyValuePair<string, InstCharacter> pair in HeroNpces)
        {
            total += pair.Value.strength;
        }
        return total;
    }

    /// <summary>
    /// Joins the host and servant names with '_', so "Lord" and "Cat" give "Lord_Cat".
    /// </summary>
    public static string GetCaptureMMKey(string hostName, string mmName)
    {
        return hostName + "_" + mmName;
    }

    /// <summary>
    /// Inverse of GetCaptureMMKey. It succeeds only when the key splits into exactly two parts:
    /// "Lord_Cat" sets both names and returns true, while "Lord_Big_Cat" returns false and leaves
    /// both outputs empty.
    /// </summary>
    public static bool ParseCaptrueMMKey(string key, ref string hostName, ref string mmName)
    {
        hostName = string.Empty;
        mmName = string.Empty;
        string[] infos = key.Split('_');
        if (infos.Length == 2)
        {
            hostName = infos[0];
            mmName = infos[1];
            return true;
        }
        return false;
    }

    public InstCharacter GetCaptureServant(string key)
    {
        if (CaptureServantNpces.ContainsKey(key))
            return CaptureServantNpces[key];
        return null;
    }

    /// <summary>
    /// Replaces any captured servant already stored under the same host_name key. A null argument
    /// is ignored.
    /// </summary>
    public void AddCaptureServant(InstCharacter instChar)
    {
        if (instChar == null)
            return;
        string key = GetCaptureMMKey(instChar.hostName, instChar.name);
        RemoveCaptureServant(key);
        CaptureServantNpces.Add(key, instChar);
    }

    public void RemoveCaptureServant(string key)
    {
        if (!CaptureServantNpces.ContainsKey(key))
            return;
        CaptureServantNpces.Remove(key);
    }

    public InstCharacter GetServant(string name)
    {
        if (ServantNpces.ContainsKey(name))
            return ServantNpces[name];
        return null;
    }

    /// <summary>
    /// Servants are keyed by instance name. An instance still named after its base definition gets
    /// the current servant count appended, so adding base "Cat" to an empty dictionary stores
    /// "Cat0". A name already present makes Dictionary.Add throw, and a null argument is ignored.
    /// </summary>
    public void AddServant(InstCharacter instChar)
    {
        if (instChar == null)
            return;
        if (instChar.name == instChar.bsc.name)
        {
            instChar.name += ServantNpces.Count.ToString();
        }
        ServantNpces.Add(instChar.name, instChar);
    }

    public void RemoveServant(string name)
    {
        if (!ServantNpces.ContainsKey(name))
            return;
        ServantNpces.Remove(name);
    }

    /// <summary>
    /// Rejects an empty or already used new name. It then re-keys the servant by removing it and
    /// adding it under the new name; AddServant still appends a count if the new name equals the
    /// base name.
    /// </summary>
    public bool RenameServant(string name, string newName)
    {
        if (newName.Equals(string.Empty))
            return false;
        if (ServantNpces.ContainsKey(newName))
            return false;
        InstCharacter instChar = GetServant(name);
        RemoveServant(name);
        instChar.name = newName;
        AddServant(instChar);
        return true;
    }

    /// <summary>
    /// An existing guard gains count in both count and unuseCount and keeps its unlock flag. The
    /// unlock argument applies only to a new entry.
    /// </summary>
    public void AddGuard(string name, uint count, bool unlock)
    {
        if (GuardNpces.ContainsKey(name))
        {
            GuardInfo gInfo = GuardNpces[name];
            gInfo.count += count;
            gInfo.unuseCount += count;
            return;
        }
        GuardInfo npce = new GuardInfo();
        npce.name = name;
        npce.unlock = unlock;
        npce.count = count;
        npce.unuseCount = count;
        GuardNpces.Add(name, npce);
    }

    /// <summary>
    /// Lowers only count and leaves unuseCount unchanged. The entry is dropped once count reaches
    /// zero, and unknown names are ignored.
    /// </summary>
    public void RemoveGuard(string name, int count)
    {
        if (!GuardNpces.ContainsKey(name))
            return;
        GuardInfo gInfo = GuardNpces[name];
        gInfo.count -= (uint)count;
        if (GuardNpces[name].count <= 0)
        {
            GuardNpces.Remove(name);
        }
    }

    public GuardInfo GetGuard(string name)
    {
        if (GuardNpces.ContainsKey(name))
            return GuardNpces[name];
        return null;
    }

    /// <summary>
    /// Unlocks an owned guard, or creates a zero-count unlocked entry so the unlock is recorded
    /// before any guards are owned.
    /// </summary>
    public void UnlockGuard(string name)
    {
        if (GuardNpces.ContainsKey(name))
        {
            GuardNpces[name].unlock = true;
        }
        else
            AddGuard(name, 0, true);
    }

    /// <summary>
    /// Gear follows the guard rules, except that new entries are always unlocked.
    /// </summary>
    public void AddGear(string name, uint count)
    {
        if (GearInfos.ContainsKey(name))
        {
            GuardInfo gInfo = GearInfos[name];
            gInfo.count += count;
            gInfo.unuseCount += count;
            return;
        }
        GuardInfo npce = new GuardInfo();
        npce.name = name;
        npce.unlock = true;
        npce.count = count;
        npce.unuseCount = count;
        GearInfos.Add(name, npce);
    }

    /// <summary>
    /// Same decrement-and-drop rule as RemoveGuard.
    /// </summary>
    public void RemoveGear(string name, int count)
    {
        if (!GearInfos.ContainsKey(name))
            return;
        GuardInfo gInfo = GearInfos[name];
        gInfo.count -= (uint)count;
        if (GearInfos[name].count <= 0)
        {
            GearInfos.Remove(name);
        }
    }

    public GuardInfo GetGear(string name)
    {
        if (GearInfos.ContainsKey(name))
            return GearInfos[name];
        return null;
    }

    /// <summary>
    /// Hero souls share the gear rules. Entries from ParseHeroSoulInfo start with unuseCount 0,
    /// while this method raises count and unuseCount together.
    /// </summary>
    public void AddHeroSoul(string name, uint count)
    {
        if (HeroSoulInfos.ContainsKey(name))
        {
            GuardInfo gInfo = HeroSoulInfos[name];
            gInfo.count += count;
            gInfo.unuseCount += count;
            return;
        }
        GuardInfo npce = new GuardInfo();
        npce.name = name;
        npce.unlock = true;
        npce.count = count;
        npce.unuseCount = count;
        HeroSoulInfos.Add(name, npce);
    }

    public void RemoveHeroSoul(string name, int count)
    {
        if (!HeroSoulInfos.ContainsKey(name))
            return;
        GuardInfo gInfo = HeroSoulInfos[name];
        gInfo.count -= (uint)count;
        if (HeroSoulInfos[name].count <= 0)
        {
            HeroSoulInfos.Remove(name);
        }
    }

    public GuardInfo GetHeroSoul(string name)
    {
        if (HeroSoulInfos.ContainsKey(name))
            return HeroSoulInfos[name];
        return null;
    }

    /// <summary>
    /// Synthesis items use the same add rules as gear and hero souls.
    /// </summary>
    public void AddSynthesisItem(string name, uint count)
    {
        if (SynthesisItemInfos.ContainsKey(name))
        {
            GuardInfo gInfo = SynthesisItemInfos[name];
            gInfo.count += count;
            gInfo.unuseCount += count;
            return;
        }
        GuardInfo npce = new GuardInfo();
        npce.name = name;
        npce.unlock = true;
        npce.count = count;
        npce.unuseCount = count;
        SynthesisItemInfos.Add(name, npce);
    }

    /// <summary>
    /// Same decrement-and-drop rule as RemoveGuard, applied to SynthesisItemInfos.
    /// </summary>
    public void RemoveSynthesisItem(string name, int count)
    {
        if (!SynthesisItemInfos.ContainsKey(name))
            return;
        GuardInfo gInfo = SynthesisItemInfos[name];
        gInfo.count -= (uint)count;
        if (SynthesisItemInfos[name].count <= 0)
        {
            SynthesisItemInfos.Remove(name);
        }
    }

    public GuardInfo GetSynthesisItem(string name)
    {
        if (SynthesisItemInfos.ContainsKey(name))
            return SynthesisItemInfos[name];
        return null;
    }

    /// <summary>
    /// Returns the live array, so changes the caller makes alter this mansion's formation directly.
    /// </summary>
    public string[] GetFormation()
    {
        return Formation;
    }

    /// <summary>
    /// Copies up to the shorter of the two lengths. Slots past names.Length keep their previous
    /// values.
    /// </summary>
    public void SetFormation(string[] names)
    {
        for (int i = 0; i < names.Length && i < Formation.Length; i++)
        {
            Formation[i] = names[i];
        }
    }

    /// <summary>
    /// Rebuilds the list from names, skipping empty names and any name with no servant in
    /// ServantNpces. The result can therefore be shorter than the input.
    /// </summary>
    public void SetMMFormation(string[] names)
    {    
        MMFormation.Clear();
        for (int i = 0; i < names.Length; i++)
        {
            if (names[i].Equals(string.Empty))
                continue;
            InstCharacter instChar = GetServant(names[i]);
            if (instChar != null)
                MMFormation.Add(instChar);
        }
    }
};
