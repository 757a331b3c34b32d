/*
 * Sends the client's battle-related requests to the server and handles their replies: map stages,
 * sweeps, arena fights, corps rankings, the tower, money and guard stages, tutorial stages and
 * mine plunder. Init registers one private handler per message ID with NetworkDispatcher and
 * Destroy removes the same pairs, so Init must run before any reply is handled here. Submit
 * methods write their arguments into a request packet. Each handler receives the reply together
 * with that request and, where it needs them, reads the request fields back in the order they were
 * written. Handlers return without reading anything when the reply result is nonzero; otherwise
 * they update Mansion.Main, static UI fields, Assign or Date, often passing a FightReport through
 * ParserFightReport.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using MxNetwork;
using UnityEngine;

public class FightMsg
{
    public FightMsg() { }

    /// <summary>
    /// Single shared instance, built when the class is first used; Instance() returns this same
    /// object every time.
    /// </summary>
    private static FightMsg mInstance = new FightMsg();

    public static FightMsg Instance()
    {
        return mInstance;
    }

    /// <summary>
    /// Removes exactly the ID and handler pairs that Init adds, with the same IDs and methods, so
    /// after it none of these replies reaches this object.
    /// </summary>
    public void Destroy()
    {
        NetworkDispatcher.Instance.RemoveParser(2001, OnParsePVEMapList);
        NetworkDispatcher.Instance.RemoveParser(2002, OnParsePVEMap);
        NetworkDispatcher.Instance.RemoveParser(2006, OnParsePVEGetMapReward);
        NetworkDispatcher.Instance.RemoveParser(2003, OnParsePVEMapLevel);
        NetworkDispatcher.Instance.RemoveParser(2004, OnParsePVEStart);
        NetworkDispatcher.Instance.RemoveParser(2005, OnParsePVEOver);
        NetworkDispatcher.Instance.RemoveParser(2007, OnParsePVESweep);
        NetworkDispatcher.Instance.RemoveParser(2008, OnParsePVEHeroNumReset);

        NetworkDispatcher.Instance.RemoveParser(2009, OnParsePVPGetList);
        NetworkDispatcher.Instance.RemoveParser(2010, OnParsePVPUpdateList);
        NetworkDispatcher.Instance.RemoveParser(2011, OnParsePVPStart);
        NetworkDispatcher.Instance.RemoveParser(2013, OnParsePVPOver);
        NetworkDispatcher.Instance.RemoveParser(2014, OnParsePVPRevenge);
        NetworkDispatcher.Instance.RemoveParser(2015, OnParsePVPTestDefend);

        NetworkDispatcher.Instance.RemoveParser(2016, OnParsePVPRaceStart);
        NetworkDispatcher.Instance.RemoveParser(2017, OnParsePVPRace);
        NetworkDispatcher.Instance.RemoveParser(2018, OnParsePVPRaceList);
        NetworkDispatcher.Instance.RemoveParser(2019, OnParsePVPRaceRank10);

        NetworkDispatcher.Instance.RemoveParser(2020, OnParsePVEInfinite);
        NetworkDispatcher.Instance.RemoveParser(2021, OnParsePVEInfiniteList);
        NetworkDispatcher.Instance.RemoveParser(2022, OnParsePVEGetInfiniteReward);
        NetworkDispatcher.Instance.RemoveParser(2023, OnParsePVEGetMoney);
        NetworkDispatcher.Instance.RemoveParser(2024, OnParsePVEStageMoneyInfo);
        NetworkDispatcher.Instance.RemoveParser(2025, OnParsePVEGetGuard);
        NetworkDispatcher.Instance.RemoveParser(2026, OnParsePrimerGetStage);
        NetworkDispatcher.Instance.RemoveParser(2027, OnParsePrimerStageOver);

        NetworkDispatcher.Instance.RemoveParser(2028, OnParsePlunderMineStart);
        NetworkDispatcher.Instance.RemoveParser(2029, OnParsePlunderMineOver);
        NetworkDispatcher.Instance.RemoveParser(2030, OnParsePlunderGetMine);

    }

    /// <summary>
    /// Replies are routed by message ID, so each ID here must match the one the paired Submit
    /// method passes to SetPacketID, or the reply never reaches its handler.
    /// </summary>
    public void Init()
    {
        NetworkDispatcher.Instance.AddParser(2001, OnParsePVEMapList);
        NetworkDispatcher.Instance.AddParser(2002, OnParsePVEMap);
        NetworkDispatcher.Instance.AddParser(2006, OnParsePVEGetMapReward);
        NetworkDispatcher.Instance.AddParser(2003, OnParsePVEMapLevel);
        NetworkDispatcher.Instance.AddParser(2004, OnParsePVEStart);
        NetworkDispatcher.Instance.AddParser(2005, OnParsePVEOver);
        NetworkDispatcher.Instance.AddParser(2007, OnParsePVESweep);
        NetworkDispatcher.Instance.AddParser(2008, OnParsePVEHeroNumReset);

        NetworkDispatcher.Instance.AddParser(2009, OnParsePVPGetList);
        NetworkDispatcher.Instance.AddParser(2010, OnParsePVPUpdateList);
        NetworkDispatcher.Instance.AddParser(2011, OnParsePVPStart);
        NetworkDispatcher.Instance.AddParser(2013, OnParsePVPOver);
        NetworkDispatcher.Instance.AddParser(2014, OnParsePVPRevenge);
        NetworkDispatcher.Instance.AddParser(2015, OnParsePVPTestDefend);


        NetworkDispatcher.Instance.AddParser(2016, OnParsePVPRaceStart);
        NetworkDispatcher.Instance.AddParser(2017, OnParsePVPRace);
        NetworkDispatcher.Instance.AddParser(2018, OnParsePVPRaceList);
        NetworkDispatcher.Instance.AddParser(2019, OnParsePVPRaceRank10);

        NetworkDispatcher.Instance.AddParser(2020, OnParsePVEInfinite);
        NetworkDispatcher.Instance.AddParser(2021, OnParsePVEInfiniteList);
        NetworkDispatcher.Instance.AddParser(2022, OnParsePVEGetInfiniteReward);
        NetworkDispatcher.Instance.AddParser(2023, OnParsePVEGetMoney);
        NetworkDispatcher.Instance.AddParser(2024, OnParsePVEStageMoneyInfo);
        NetworkDispatcher.Instance.AddParser(2025, OnParsePVEGetGuard);
        NetworkDispatcher.Instance.AddParser(2026, OnParsePrimerGetStage);
        NetworkDispatcher.Instance.AddParser(2027, OnParsePrimerStageOver);

        NetworkDispatcher.Instance.AddParser(2028, OnParsePlunderMineStart);
        NetworkDispatcher.Instance.AddParser(2029, OnParsePlunderMineOver);
        NetworkDispatcher.Instance.AddParser(2030, OnParsePlunderGetMine);

    }

    // 检查布阵
    public bool CheckFormation()
    {
        // Only the first three formation slots are checked. If all three are null or empty, error
        // 9062 is shown and false returned, and the calling Submit methods then send nothing.
        if (string.IsNullOrEmpty(Mansion.Main.Formation[0])
            && string.IsNullOrEmpty(Mansion.Main.Formation[1])
            && string.IsNullOrEmpty(Mansion.Main.Formation[2]))
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9062);
            return false;
        }

        return true;
    }

    public void HeroFightOver()
    {
    }

    public void ParserFightReport(FightReport report)
    {
        if (report == null)
        {
            return;
        }

        // Currencies are added, not replaced, and money receives both the base amount and the
        // bonus.
        Mansion.Main.money += report.money;
        Mansion.Main.money += report.moneyAddon;
        Mansion.Main.expPill += report.pill;
        Mansion.Main.gold += report.gold;
        Mansion.Main.heroToken += report.token;
        // Experience is applied only when the report grants some; with exp zero the level-ups in
        // lvUpNpces are skipped as well.
        if (report.exp > 0)
        {
            for (int i = 0; i < Mansion.Main.Formation.Length; ++i)
            {
                if (string.IsNullOrEmpty(Mansion.Main.Formation[i]))
                {
                    continue;
                }

                InstCharacter hero = Mansion.Main.GetHero(Mansion.Main.Formation[i]);
                if (hero != null)
                {
                    hero.Exp += report.exp;
                    // maxExps is indexed by formation slot, so it needs an entry for every slot
                    // holding a found hero. A positive entry is a new cap: Exp 90, ExpMax 100 and
                    // a gain of 30 give 120, which drops to 20 before ExpMax takes the new value.
                    if (report.maxExps[i] > 0)
                    {
                        if (hero.Exp >= hero.ExpMax)
                            hero.Exp -= hero.ExpMax;
                        hero.ExpMax = report.maxExps[i];
                    }
                }
            }

            // Each listed name gains one level. Formation heroes had their overflow removed above;
            // names found only through GetServant have ExpMax subtracted here before levelling.
            foreach (string heroName in report.lvUpNpces)
            {
                InstCharacter hero = Mansion.Main.GetHero(heroName);
                if (hero != null)
                {
                    BaseCharacter oBSClist = BaseCharacter.CharacterList[heroName];
                    hero.LvUp(hero.Lv + 1, oBSClist);
                }
                else
                {
                    hero = Mansion.Main.GetServant(heroName);
                    if (hero != null)
                    {
                        // The servant's base data is looked up by its own bsc.name, not by the
                        // name in the report.
                        BaseCharacter oBSClist = BaseCharacter.CharacterList[hero.bsc.name];
                        hero.Exp -= hero.ExpMax;
                        hero.LvUp(hero.Lv + 1, oBSClist);
                    }
                }
            }
        }

        // Entries with an empty name are skipped, and types other than the ones tested below add
        // nothing.
        foreach (FightReport.RewardInfo tempInfo in report.pickupItems)
        {
            if (tempInfo.name.Equals(string.Empty))
            {
                continue;
            }

            if (tempInfo.type == BaseStage.NPC_TYPE.护卫)
            {
                Mansion.Main.AddGuard(tempInfo.name, tempInfo.count, false);
            }
            else if (tempInfo.type == BaseStage.NPC_TYPE.将魂)
            {
                Mansion.Main.AddHeroSoul(tempInfo.name, tempInfo.count);
            }
            else if (tempInfo.type == BaseStage.NPC_TYPE.碎片)
            {
                Mansion.Main.AddSynthesisItem(tempInfo.name, tempInfo.count);
            }
            else if (tempInfo.type == BaseStage.NPC_TYPE.靴子
                || tempInfo.type == BaseStage.NPC_TYPE.饰品
                || tempInfo.type == BaseStage.NPC_TYPE.护符)
            {
                Mansion.Main.AddEquip(tempInfo.name, tempInfo.count);
            }
        }
        // Heroes delivered whole by the report are added to the roster after all item rewards.
        foreach (InstCharacter kvp in report.heros)
        {
            Mansion.Main.AddHero(kvp);
        }
    }

    // 请求爬塔的当前关卡数
    public void SubmitPVEMapList()
    {
        // The request has no body; OnParsePVEMapList handles the reply.
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2001);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    // 回复当前关卡
    private void OnParsePVEMapList(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        // Reply body: a one-byte count followed by that many strings, so at most 255 entries.
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        List<string> stringList = new List<string>();
        byte stringSize = pkt.ReadUInt8();
        for (int i = 0; i < stringSize; ++i)
        {
            stringList.Add(pkt.ReadString());
        }

        // If the map list UI is not open, the received list is dropped.
        if (UIMapList.Instance != null)
            UIMapList.Instance.UpdateMapList(stringList);
    }

    // 请求章节当前每个关卡的状态
    public void SubmitPVEMap(string mapName, int mapIndex)
    {
        // mapIndex goes out as an int, while the reply carries its own index back as a single
        // byte.
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2002);
        pkt.Write(mapName);
        pkt.Write(mapIndex);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    // 回复当前章节每个关卡的状态
    private void OnParsePVEMap(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        string mapName = pkt.ReadString();
        byte mapIndex = pkt.ReadUInt8();
        List<string> stringList = new List<string>();
        byte stringSize = pkt.ReadUInt8();
        for (int i = 0; i < stringSize; ++i)
        {
            stringList.Add(pkt.ReadString());
        }

        // The reply index is 1-based: index 1 fills slot 0 of MapLevelListInfos, and an index of 0
        // would be out of range.
        Mansion.Main.pveStageInfo.MapLevelListInfos[mapIndex - 1] = stringList;

        byte availableRewardIndex = pkt.ReadUInt8();
        byte availableReward2Index = pkt.ReadUInt8();
        // The two entries built below share this one MapAchievement; they differ only in their
        // reward index and in the star total from RefreshTotalStars with false or true.
        MapAchievement mapAchi = MapAchievement.Write(ref pkt);

        Mansion.PvEStageInfo.MapAchievementInfo mapAchiInfo = new Mansion.PvEStageInfo.MapAchievementInfo();
		mapAchiInfo.curRewardIndex = availableRewardIndex;
        mapAchiInfo.mapAchievement = mapAchi;
        mapAchiInfo.curStartCount = Mansion.Main.pveStageInfo.RefreshTotalStars(mapIndex, false);
        // Each reply appends a new entry; OnParsePVEGetMapReward later looks entries up by
        // achievement name.
        Mansion.Main.pveStageInfo.MapAchievementList.Add(mapAchiInfo);

        Mansion.PvEStageInfo.MapAchievementInfo mapAchiInfo2 = new Mansion.PvEStageInfo.MapAchievementInfo();
        mapAchiInfo2.curRewardIndex = availableReward2Index;
        mapAchiInfo2.mapAchievement = mapAchi;
        mapAchiInfo2.curStartCount = Mansion.Main.pveStageInfo.RefreshTotalStars(mapIndex, true);
        Mansion.Main.pveStageInfo.HeroMapAchievementList.Add(mapAchiInfo2);
    }

    // 请求PVE章节奖励
    public void SubmitPVEGetMapReward(string mapName, int mapIndex, bool hero)
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2006);
        pkt.Write(mapName);
        pkt.Write(mapIndex);
        // The hero flag decides which achievement list the reply handler updates.
        pkt.Write(hero ? (byte)1 : (byte)0);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    // 回复PVE章节奖励
    private void OnParsePVEGetMapReward(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // Reply body: a reward title, a one-byte count, then for each item an InstItem followed by
        // its BaseItem.
        List<InstItem> itemList = new List<InstItem>();

        string itemName = pkt.ReadString();
        byte count = pkt.ReadUInt8();
        for (int i = 0; i < count; ++i)
        {
            InstItem item = InstItem.Write(ref pkt);
            item.Item = BaseItem.Write(ref pkt);
            itemList.Add(item);
        }

        CommunicationMsg.Instance().AddReward(itemName, itemList, true);

        // Request fields are read back in the order SubmitPVEGetMapReward wrote them: string, int,
        // byte.
        string requestMapName = pkt_rq.ReadString();
        int requestMapIndex = pkt_rq.ReadInt32();
        bool hero = pkt_rq.ReadUInt8() != 0 ? true : false;

        Mansion.PvEStageInfo.MapAchievementInfo mapAchiInfo;
        // Only the first entry whose achievement name matches is advanced; with no match nothing
        // changes. The entry is copied out, incremented and stored back at the same index, so the
        // change reaches the list whether the entry type is a value or a reference type.
        if (hero)
        {
            for (int i = 0; i < Mansion.Main.pveStageInfo.HeroMapAchievementList.Count; ++i)
            {
                if (Mansion.Main.pveStageInfo.HeroMapAchievementList[i].mapAchievement.name.Equals(requestMapName))
                {
                    mapAchiInfo = Mansion.Main.pveStageInfo.HeroMapAchievementList[i];
                    ++mapAchiInfo.curRewardIndex;
                    Mansion.Main.pveStageInfo.HeroMapAchievementList[i] = mapAchiInfo;
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < Mansion.Main.pveStageInfo.MapAchievementList.Count; ++i)
            {
                if (Mansion.Main.pveStageInfo.MapAchievementList[i].mapAchievement.name.Equals(requestMapName))
                {
                    mapAchiInfo = Mansion.Main.pveStageInfo.MapAchievementList[i];
                    ++mapAchiInfo.curRewardIndex;
                    Mansion.Main.pveStageInfo.MapAchievementList[i] = mapAchiInfo;
                    break;
                }
            }
        }

        // A static flag is set here instead of calling a map UI instance.
        UIMap.sNeedRefreshReward = true;
    }

    // 请求每个关卡的状态
    public void SubmitPVEMapLevel(string mapName, int index)
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2003);
        pkt.Write(mapName);
        // index is cast to a byte, so only 0 to 255 survive unchanged.
        pkt.Write((byte)index);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    // 回复每个关卡的状态
    private void OnParsePVEMapLevel(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        LevelData ld = LevelData.Write(ref pkt);
        // The decoded level data goes straight to the static UIMap.UpdateLevel.
        UIMap.UpdateLevel(ld);
    }

    // 请求扫荡
    public void SubmitPVESweep(string mapName, int mapIndex, int index, bool bHero, int num)
    {
        // Every numeric argument goes out as one byte; values above 255 wrap, so num 300 arrives
        // as 44.
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2007);
        pkt.Write(mapName);
        pkt.Write((byte)mapIndex);
        pkt.Write((byte)index);
        pkt.Write(bHero ? (byte)1 : (byte)0);
        pkt.Write((byte)num);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    // 回复扫荡
    private void OnParsePVESweep(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // The five request fields are read back in write order; reqNum is the number of sweeps
        // that was asked for.
        string mapName = pkt_rq.ReadString();
        byte mapIndex = pkt_rq.ReadUInt8();
        byte index = pkt_rq.ReadUInt8();
        byte hero = pkt_rq.ReadUInt8();
        byte reqNum = pkt_rq.ReadUInt8();

        // Reply order: report count, actionData.curNum as a float, the VIP sweep use count, for
        // hero stages the remaining level count, then the reports.
        byte rptNum = pkt.ReadUInt8();
        Mansion.Main.actionData.curNum = pkt.ReadFloat();
        // lastUseTime takes the local clock each time curNum is replaced from the server.
        Mansion.Main.actionData.lastUseTime = System.DateTime.Now;
        // The sweep use count is replaced with the server value, not incremented.
        Mansion.Main.CurVipInfo.instInfos[(uint)VipContext.INFO_TYPE.扫荡次数].useNum = pkt.ReadInt32();
        if (hero != 0)
        {
            int levelNum = pkt.ReadInt32();
            Mansion.Main.pveStageInfo.SetHeroLevelNum(mapIndex, index, levelNum);
        }

        FightReport[] reps = new FightReport[rptNum];

        // Each report is applied to the roster as soon as it is read, before any result view
        // opens.
        for (int i = 0; i < rptNum; ++i)
        {
            reps[i] = FightReport.Write(ref pkt);
            ParserFightReport(reps[i]);
        }

		if(UISweepResultMgr.Instance != null)
		{
			// A request for more than one sweep shows all reports together; a single sweep shows
			// only reps[0], so at least one report must arrive.
			if(reqNum > 1)
                UISweepResultMgr.Instance.ShowTenSweep(reps);
			else
                UISweepResultMgr.Instance.ShowSingleSweep(reps[0]);
		}
    }

    // 请求重设英雄可挑战次数
    public void SubmitPVEHeroNumReset()
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2008);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    // 回复重设英雄可挑战次数
    private void OnParsePVEHeroNumReset(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // Clearing both the text and the remaining-count collection resets the stored count of
        // every hero stage at once.
        Mansion.Main.pveStageInfo.heroLevelNumInfo = string.Empty;
        Mansion.Main.pveStageInfo.heroLevelRemainNums.Clear();
    }

    // 请求挑战关卡
    public void SubmitPVEStart(string mapName, int mapIndex, int node, int floor, bool hero)
    {
        // The formation is checked only when floor is 1; requests for later floors go out without
        // it.
        if (floor == 1 && !CheckFormation())
        {
            return;
        }
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2004);
        pkt.Write(mapName);
        pkt.Write((byte)mapIndex);
        pkt.Write((byte)node);
        pkt.Write((byte)floor);
        pkt.Write(hero ? (byte)1 : (byte)0);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    // 回复挑战关卡
    private void OnParsePVEStart(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // Reply: curNum, the stage, then three formation slots, each a presence byte followed by a
        // character only when that byte is nonzero.
        Mansion.Main.actionData.curNum = pkt.ReadFloat();
        Mansion.Main.actionData.lastUseTime = System.DateTime.Now;
        BaseStage bS = BaseStage.Write(ref pkt);
        for (int i = 0; i < 3; ++i)
        {
            byte isNull = pkt.ReadUInt8();
            if (isNull == 0)
            {
                bS.MyFormation[i] = null;
            }
            else
            {
                bS.MyFormation[i] = InstCharacter.Write(ref pkt);
            }

        }

        // The stage must exist before the battle type is set and LoadBattle starts it.
        Assign.Instance().CreateStage(bS);
        Assign.Instance().Battletype = BaseStage.BATTLE_TYPE.PVE;
        Assign.Instance().LoadBattle();
    }

    // 战斗结束
    public void SubmitPVEOver(int map, int node, int floor, bool bWin, FightResult rt)
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2005);
        pkt.Write((byte)map);
        pkt.Write((byte)node);
        pkt.Write((byte)floor);
        pkt.Write((byte)(bWin ? 1 : 0));
        // Hero or normal mode is taken from the static UIMap.IsHeroFight at send time, not from a
        // parameter.
        pkt.Write(UIMap.IsHeroFight ? (byte)1 : (byte)0);
        // FightResult.Read appends rt after the five header bytes.
        FightResult.Read(rt, ref pkt);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    // 回复战斗结束
    private void OnParsePVEOver(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // Reads the first two bytes of the request back under these names.
        byte node = pkt_rq.ReadUInt8();
        byte floor = pkt_rq.ReadUInt8();

        HeroFightOver();

        // The connect message box is dismissed before the reply body is processed.
        Date.Instance().DestoryConnectMsgBox();
        // isNull nonzero means a report follows; the hero flag byte is present either way.
        byte isNull = pkt.ReadUInt8();
        bool hero = pkt.ReadUInt8() != 0 ? true : false;
        if (isNull != 0)
        {
            FightReport Report = FightReport.Write(ref pkt);
            ParserFightReport(Report);

            Date.Instance().ReceiveReport(Report);

            // A null nextStage means no follow-up stage. Only then does the reply carry the new
            // map, level, curNum and, for hero mode, the remaining count, so these reads must stay
            // inside this branch.
            if (Report.nextStage == null)
            {
                //创建一个战胜一次关卡的记录结构描述信息，填充数据并添加到关卡记录结构中去
                Mansion.PvEStageInfo.FightMarkInfo fightInfo = new Mansion.PvEStageInfo.FightMarkInfo();
                fightInfo.level = Report.level;
                fightInfo.mark = Report.mark;
                Mansion.Main.pveStageInfo.AddFightMarkInfo(node, hero, fightInfo);
                Mansion.Main.pveStageInfo.RefreshTotalStars(node, hero);

                byte map = pkt.ReadUInt8();
                byte level = pkt.ReadUInt8();
                Mansion.Main.actionData.curNum = pkt.ReadFloat();
                Mansion.Main.actionData.lastUseTime = System.DateTime.Now;
                if (hero)
                {
                    int levelNum = pkt.ReadInt32();
                    Mansion.Main.pveStageInfo.SetHeroLevelNum(node, floor, levelNum);
                }

                // Stored progress changes only when the level differs from the saved one, hero and
                // normal progress being kept apart.
                if (hero)
                {
                    if (Mansion.Main.pveStageInfo.heroLevel != level)
                    {
                        Mansion.Main.pveStageInfo.heroMap = map;
                        Mansion.Main.pveStageInfo.heroLevel = level;
                    }
                }
                else
                {
                    if (Mansion.Main.pveStageInfo.level != level)
                    {
                        // The unlock index is computed from the previous map and level, so it must
                        // run before they are overwritten below; it is queued only if the unlock
                        // UI says that index still needs unlocking.
                        int unlockIndex = Mansion.PvEStageInfo.GetUnlockIndex(Mansion.Main.pveStageInfo.map, Mansion.Main.pveStageInfo.level);
                        if (UIUnlockGameFuncMgr.Instance.NeedUnlockFunc(unlockIndex))
                        {
                            Mansion.Main.pveStageInfo.unlockIndex.Add(unlockIndex);
                        }

                        Mansion.Main.pveStageInfo.map = map;
                        Mansion.Main.pveStageInfo.level = level;
                    }
                }

            }
        }
        else
        {
            // A reply without a report still reaches Date, as a null report.
            Date.Instance().ReceiveReport(null);
        }
    }

    //请求军团PVP对手列表
    public void SubmitPVPGetList()
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2009);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    //回复军团PVP对手列表
    private void OnParsePVPGetList(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // Reply: a money cost, then the opponent info; the cost is subtracted only after the info
        // has been stored and saved.
        uint money = pkt.ReadUInt32();

        UIPvPDefendInfo.instDefendInfo = PvPDefendInfo.Write(ref pkt);

        // Each fresh list leaves revenge mode.
        UIPvPDefendInfo.IsRevenge = false;

        // 保存
        Assign.Instance().SavePvPDefendInfo(UIPvPDefendInfo.instDefendInfo);

        Mansion.Main.money -= money;
    }

    //请求刷新军团PVP对手列表
    public void SubmitPVPUpdateList()
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2010);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    //回复刷新军团PVP对手列表
    private void OnParsePVPUpdateList(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            // Result 9040 is the only error with a follow-up: a full list request through
            // SubmitPVPGetList. Every other error is ignored.
            if (pkt.GetPacketResult() == 9040)
            {
                SubmitPVPGetList();
            }
            return;
        }

        UIPvPDefendInfo.instDefendInfo = PvPDefendInfo.Write(ref pkt);

        UIPvPDefendInfo.IsRevenge = false;

        // 保存
        Assign.Instance().SavePvPDefendInfo(UIPvPDefendInfo.instDefendInfo);
    }

    //请求开始PVP战斗
    public void SubmitPVPStart(PvPAttackerInfo info)
    {
        // Nothing is sent when the formation check fails.
        if (!CheckFormation())
        {
            return;
        }
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2011);
        PvPAttackerInfo.Read(info, ref pkt);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    //回复开始军团PVP战斗
    private void OnParsePVPStart(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // gold is replaced by the server value. The heroes that follow are appended to
        // UIPvPDefendInfo.instDefendInfo, so one of the list replies must have set it beforehand.
        uint money = pkt.ReadUInt32();
        Mansion.Main.gold = pkt.ReadUInt64();

        byte byteNum = pkt.ReadUInt8();
        for (int i = 0; i < byteNum; ++i)
        {
            InstCharacter hero = InstCharacter.Write(ref pkt);
            UIPvPDefendInfo.instDefendInfo.pvpHeros.Add(hero);
        }

        BaseStage bS = BaseStage.Write(ref pkt);

        // Same start order as PvE, with TimeBegin called once the battle is loaded.
        Assign.Instance().CreateStage(bS);
        Assign.Instance().Battletype = BaseStage.BATTLE_TYPE.PVP;
        Assign.Instance().LoadBattle();
        Assign.Instance().TimeBegin();
    }

    //请求结束PVP战斗
    public void SubmitPVPOver(bool bWin, FightResultPVP rt)
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2013);
        pkt.Write((byte)(bWin ? 1 : 0));
        FightResultPVP.Read(rt, ref pkt);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    //回复结束军团PVP战斗
    private void OnParsePVPOver(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        HeroFightOver();


        // Reply: a win byte, then a presence byte. A win with nonzero presence carries only a next
        // stage, placed in a fresh report; a win with zero carries a full report that is applied
        // before a new opponent list is requested. A loss passes a null report.
        bool bWin = pkt.ReadUInt8() != 0 ? true : false;
        byte isNull = pkt.ReadUInt8();
        if (bWin)
        {
            if (isNull != 0)
            {
                FightReport Report = new FightReport();
                Report.nextStage = BaseStage.Write(ref pkt);
                Date.Instance().ReceiveReport(Report);
            }
            else
            {

                FightReport Report = FightReport.Write(ref pkt);


                ParserFightReport(Report);

                Date.Instance().ReceiveReport(Report);

                SubmitPVPGetList();
            }
        }
        else
        {
            Date.Instance().ReceiveReport(null);
        }
    }

    //军团PVP复仇
    public void SubmitPVPRevenge(string enemyName)
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2014);
        pkt.Write(enemyName);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    //回复军团PVP复仇
    private void OnParsePVPRevenge(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // Revenge info goes only to the system info UI; instDefendInfo is left unchanged.
        PvPDefendInfo tempInfo = PvPDefendInfo.Write(ref pkt);

        UIPVPSystemInfo.ShowRevengeInfo(tempInfo);
    }

    //测试军团PVP防守
    public void SubmitPVPTestDefend()
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2015);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    //回复测试军团PVP防守
    private void OnParsePVPTestDefend(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // Battletype is not set here, so this battle runs under whatever type Assign last held.
        BaseStage bS = BaseStage.Write(ref pkt);

        Assign.Instance().CreateStage(bS);
        Assign.Instance().LoadBattle();
    }

    //请求击败军团
    public void SubmitPVPRaceStart(string name)
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2016);
        pkt.Write(name);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    //回复击败军团
    private void OnParsePVPRaceStart(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }
        // The ranking UI is told before the formation is read, and skipped when it is not open.
        string name = pkt.ReadString();
        if (UICorpsRank.Instance != null)
            UICorpsRank.Instance.StartRace(name);

        // The reply must hold one entry per MyFormation slot, each a presence byte plus a
        // character when that byte is nonzero.
        for (int i = 0; i < CorpsRaceMgr.Instance().MyFormation.Length; ++i)
        {
            byte b = pkt.ReadUInt8();
            if (b == 0)
            {
                CorpsRaceMgr.Instance().MyFormation[i] = null;
            }
            else
            {
                CorpsRaceMgr.Instance().MyFormation[i] = InstCharacter.Write(ref pkt);
            }
        }
    }

    //请求挑战结束
    public void SubmitPVPRace(string enemyName, bool bWin)
    {
        // Rank 0 means not found: the rank comes from the first non-null Ranking entry whose Name
        // matches. A name absent from Ranking shows error 9007 and never reaches the server.
        uint rank = 0;
        for (int i = 0; i < Mansion.Main.corpsData.Ranking.Length; ++i)
        {
            if (Mansion.Main.corpsData.Ranking[i] != null && Mansion.Main.corpsData.Ranking[i].Name.Equals(enemyName))
            {
                rank = Mansion.Main.corpsData.Ranking[i].Rank;
                break;
            }
        }

        if (rank == 0)
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9007);
            return;
        }

        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2017);
        pkt.Write(enemyName);
        // rank is written as a uint.
        pkt.Write(rank);
        pkt.Write(bWin ? (byte)1 : (byte)0);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    //回复挑战结束
    private void OnParsePVPRace(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // The 64-bit rank from the server is cast down to uint.
        Mansion.Main.corpsData.Rank = (uint)pkt.ReadInt64();
        string enemyName = pkt.ReadString();
        bool bWin = pkt.ReadUInt8() != 0 ? true : false;
        string itemList = pkt.ReadString();

        // Reward text is shown only when it is not empty; a win also reloads the ranking through
        // SubmitPVPRaceList.
        if (!string.IsNullOrEmpty(itemList))
            CommunicationMsg.Instance().AddReward(itemList, null, true);

        if (bWin)
        {
            SubmitPVPRaceList();
        }
    }

    //请求军团排名榜
    public void SubmitPVPRaceList()
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2018);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    //回复军团排名榜
    private void OnParsePVPRaceList(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }
        // The count decides the layout. Below 7, two fixed entries fill slots 0 and 1 and the rest
        // start at slot 2, so num 5 fills slots 0 to 6. From 7 up, entries fill slots from 0, so
        // num 10 fills 0 to 9. Ranking must be long enough in both cases.
        int num = pkt.ReadUInt8();

        if (num < 7)
        {
            Mansion.Main.corpsData.Ranking[0] = CorpsRank.Write(ref pkt);
            Mansion.Main.corpsData.Ranking[1] = CorpsRank.Write(ref pkt);
            for (int i = 0; i < num; ++i)
            {
                Mansion.Main.corpsData.Ranking[i + 2] = CorpsRank.Write(ref pkt);
            }
        }
        else
        {
            for (int i = 0; i < num; ++i)
            {
                Mansion.Main.corpsData.Ranking[i] = CorpsRank.Write(ref pkt);
            }
        } 
    }

    //请求军团排名首十名列表
    public void SubmitPVPRaceRank10()
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2019);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    //回复军团排名首十名列表
    private void OnParsePVPRaceRank10(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // Rank10 needs at least byteNum slots; slots past the count keep their earlier values.
        byte byteNum = pkt.ReadUInt8();
        for (int i = 0; i < byteNum; ++i)
        {
            Mansion.Main.corpsData.Rank10[i] = CorpsRank.Write(ref pkt);
        }

    }

    // 请求挑战爬塔
    public void SubmitPVEInfinite(byte floor)
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2020);
        // floor is one byte, and the reply handler reads it back from this request.
        pkt.Write(floor);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    // 回复无尽无职爬塔
    private void OnParsePVEInfinite(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        HeroFightOver();

        // Floor 1 is the case where the reply also carries the player's three formation slots.
        byte floor = pkt_rq.ReadUInt8();

        int level = pkt.ReadInt32();
        bool isNull = pkt.ReadUInt8() != 0 ? true : false;

        // The report always carries the level, cast to a byte, so 300 would become 44.
        UIPVE_Infinite.SelfLevel = (uint)level;

        FightReport Report = new FightReport();
        Report.level = (byte)level;
        // isNull false means another stage follows; true means the run ended and the reply holds
        // the new heroPoint and tower data instead of a stage.
        if (!isNull)
        {
            Report.nextStage = BaseStage.Write(ref pkt);
            if (floor == 1)
            {
                for (int i = 0; i < 3; ++i)
                {
                    byte b = pkt.ReadUInt8();
                    if (b == 0)
                    {
                        Report.nextStage.MyFormation[i] = null;
                    }
                    else
                    {
                        Report.nextStage.MyFormation[i] = InstCharacter.Write(ref pkt);
                    }
                }
            }
        }
        else
        {
            Mansion.Main.heroPoint = pkt.ReadUInt32();
            UITowerMgr.CurTowerData = TowerData.Write(ref pkt);
        }

        // Date receives a report in both cases.
        Date.Instance().ReceiveReport(Report);
    }

    // 请求爬塔排行榜
    public void SubmitPVEInfiniteList()
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2021);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    // 回复无尽无职爬塔排行榜
    private void OnParsePVEInfiniteList(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // The tower data is replaced as a whole.
        UITowerMgr.CurTowerData = TowerData.Write(ref pkt);
    }

    // 请求领取无尽爬塔的奖励
    public void SubmitPVEGetInfiniteReward()
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2022);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    // 领取无尽爬塔的奖励
    private void OnParsePVEGetInfiniteReward(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }
        // heroPoint takes the absolute total from the server; num is used only in the reward text.
        uint mPoint = pkt.ReadUInt32();
        ushort num = pkt.ReadUInt16();
        CommunicationMsg.Instance().AddReward("点券X" + num, null, true);

        Mansion.Main.heroPoint = mPoint;
    }

    // 赚取金币
    public void SubmitPVEGetMoney(bool over, FightResult rt)
    {
        // Needs InstData from an earlier OnParsePVEStageMoneyInfo reply; without it nothing is
        // sent.
        if (UIPVE_GetMoney.InstData == null)
        {
            return;
        }

        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2023);
        pkt.Write(UIPVE_GetMoney.InstData.id);
        pkt.Write((byte)(over ? 1 : 0));
        // A flag byte says whether a FightResult follows; the reply handler reads this flag back
        // to tell a start from a finished fight.
        if (rt != null)
        {
            pkt.Write((byte)1);
            FightResult.Read(rt, ref pkt);
        }
        else
        {
            pkt.Write((byte)0);
        }
        NetworkDispatcher.Instance.SendRequestToServer(pkt);

    }

    // 回复赚取金币
    private void OnParsePVEGetMoney(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        string name = pkt_rq.ReadString();
        bool over = pkt_rq.ReadUInt8() != 0 ? true : false;
        // isNotFight is true when the request held no FightResult; in that case the reply includes
        // the player's formation slots.
        bool isNotFight = pkt_rq.ReadUInt8() == 0 ? true : false;

        // The 64-bit level goes to the UI as a uint and to the report as a byte.
        long level = pkt.ReadInt64();
        bool isNull = pkt.ReadUInt8() != 0 ? true : false;

        UIPVE_GetMoney.SelfLevel = (uint)level;

        // isNull false means a next stage follows; true means the run is over and a full report is
        // applied and passed on.
        if (!isNull)
        {
            FightReport Report = new FightReport();
            Report.level = (byte)level;
            Report.nextStage = BaseStage.Write(ref pkt);
            if (isNotFight)
            {
                for (int i = 0; i < 3; ++i)
                {
                    byte b = pkt.ReadUInt8();
                    if (b == 0)
                    {
                        Report.nextStage.MyFormation[i] = null;
                    }
                    else
                    {
                        Report.nextStage.MyFormation[i] = InstCharacter.Write(ref pkt);
                    }
                }
            }

            Date.Instance().ReceiveReport(Report);
        }
        else
        {
            FightReport Report = FightReport.Write(ref pkt);
            Report.level = (byte)level;
            ParserFightReport(Report);

            Date.Instance().ReceiveReport(Report);
        }
    }

    // 石像面板信息
    public void SubmitPVEStageMoneyInfo(byte index)
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2024);
        pkt.Write(index);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    // 石像信息
    private void OnParsePVEStageMoneyInfo(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        int roleLv = pkt_rq.ReadUInt8();

        // The InstData stored here is what SubmitPVEGetMoney requires before it can send.
        UIPVE_GetMoney.InstData = PVEStageGetMoney.Write(ref pkt);

    }

    // 战胜王城赚取护卫
    public void SubmitPVEGetGuard(bool over, FightResult rt)
    {
        // Same flag layout as SubmitPVEGetMoney, but without a leading id.
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2025);
        pkt.Write((byte)(over ? 1 : 0));
        if (rt != null)
        {
            pkt.Write((byte)1);
            FightResult.Read(rt, ref pkt);
        }
        else
        {
            pkt.Write((byte)0);
        }
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    // 回复战胜王城赚取护卫
    private void OnParsePVEGetGuard(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        HeroFightOver();

        long level = pkt.ReadInt64();
        bool isNull = pkt.ReadUInt8() != 0 ? true : false;

        UIPVE_GetGuard.SelfLevel = (uint)level;

        if (!isNull)
        {
            // The money data is read before the stage, matching the reply order.
            UIPVE_GetGuard.InstData = PVEDataGetMoney.Write(ref pkt);
            FightReport Report = new FightReport();
            Report.level = (byte)level;
            Report.nextStage = BaseStage.Write(ref pkt);
            Date.Instance().ReceiveReport(Report);
        }
        else
        {
            uint exp = pkt.ReadUInt32();
            uint expMax = pkt.ReadUInt32();
            DefendData defendData = Mansion.Main.defendData;
            // Guard experience is added and at most one level is gained per reply: exp 80, expMax
            // 100 and a gain of 30 give 110, so lv rises by one, exp becomes 10 and expMax takes
            // the server value.
            if (defendData != null)
            {
                defendData.exp += exp;
                if (defendData.exp >= defendData.expMax)
                {
                    ++defendData.lv;
                    defendData.exp -= defendData.expMax;
                    defendData.expMax = expMax;
                }
            }

            FightReport Report = FightReport.Write(ref pkt);
            Report.level = (byte)level;
            ParserFightReport(Report);
            // money is overwritten only after ParserFightReport has added the report's own money,
            // so the roster gets the server money while Date sees the guard experience in this
            // field.
            Report.money = exp;

            Date.Instance().ReceiveReport(Report);
        }
    }

    // 请求闯关
    public void SubmitPrimerGetStage(string name)
    {
        // Nothing is sent when the formation check fails.
        if (!CheckFormation())
        {
            return;
        }
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2026);
        pkt.Write(name);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    // 回复闯关
    private void OnParsePrimerGetStage(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        BaseStage bS = BaseStage.Write(ref pkt);

        Assign.Instance().CreateStage(bS);
        // The battle type is set between stage creation and LoadBattle, as in the other start
        // handlers.
        Assign.Instance().Battletype = BaseStage.BATTLE_TYPE.新手教程;
        Assign.Instance().LoadBattle();

    }

    // 闯关结束
    public void SubmitPrimerStageOver(string name, FightResult rt)
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2027);
        pkt.Write(name);
        FightResult.Read(rt, ref pkt);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    // 回复闯关结束
    private void OnParsePrimerStageOver(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        HeroFightOver();

        // The reply always holds a full report, which is applied before it reaches Date.
        FightReport Report = FightReport.Write(ref pkt);
        ParserFightReport(Report);

        Date.Instance().ReceiveReport(Report);
    }

    #region 军团矿对战

    // 玩家攻打军团矿
    public void SubmitPlunderMineStart(byte mineIndex,string formation)
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2028);
        // mineIndex and formation are read back by the reply handler in this order.
        pkt.Write(mineIndex);
        pkt.Write(formation);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    private void OnParsePlunderMineStart(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        byte mineIndex = pkt_rq.ReadUInt8();
        string formation = pkt_rq.ReadString();

        // Reply: defender formation text, reward text, then two static plunder strings that are
        // updated whatever the outcome.
        string strDefFormation = pkt.ReadString();
        string rptList = pkt.ReadString();
        UIPlunderMgr.sPlunderHeros = pkt.ReadString();
        UIPlunderMgr.sPlunderMines = pkt.ReadString();

        // 挂了
        if (string.IsNullOrEmpty(strDefFormation))
        {
            // An empty defender formation ends the attack at once; only the reward text is shown
            // and no race starts.
            CommunicationMsg.Instance().AddReward(rptList, null, true);
        }
        else
        {
            // Two sides: slot 0 is the player with the current plunder corps, slot 1 the defender
            // built from the parsed formation.
            CorpsRank[] ranks = new CorpsRank[2];
            ranks[0] = new CorpsRank();
            ranks[0].Name = Mansion.Main.name;
            ranks[0].Lv = Mansion.Main.lv;
            ranks[0].Corps = UIPlunderMgr.Instance.sCurPlunderCorps;

            MineData defData = new MineData();
            defData.ParserDefendFormation(strDefFormation);

            CorpsData corps = new CorpsData();
            foreach (var v in defData.defendFormation)
            {
                BaseCharacter baseCharacter;
                // Heroes whose names are not in CharacterList are skipped, so the defending corps
                // can have fewer members than the formation lists.
                if (!BaseCharacter.CharacterList.TryGetValue(v.heroName, out baseCharacter))
                {
                    continue;
                }

                InstCharacter instCharacter = new InstCharacter();
                instCharacter.Create(baseCharacter);
                // Each defender is created from base data, then raised to the level given in the
                // formation.
                instCharacter.LvUp(v.heroLv, baseCharacter);

                corps.AddMember(v.posIndex, instCharacter);
            }

            ranks[1] = new CorpsRank();
            ranks[1].Name = UIPlunderMgr.sPlunderName;
            ranks[1].Corps = corps;

            // The race starts with the PLUNDER type.
            CorpsRaceMgr.Instance().Init(ranks, CorpsRaceMgr.RACE_TYPE.PLUNDER);
        }
    }

    // 玩家攻打军团矿结束
    public void SubmitPlunderMineOver(bool isWin,byte mineIndex,string formation)
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2029);
        pkt.Write(isWin ? (byte)1 : (byte)0);
        pkt.Write(mineIndex);
        pkt.Write(formation);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    private void OnParsePlunderMineOver(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // The win flag comes from the request; sPlunderMines is updated either way, but rewards
        // are shown only on a win.
        bool isWin = pkt_rq.ReadUInt8() != 0 ? true : false;
        UIPlunderMgr.sPlunderMines = pkt.ReadString();
        string rptList = pkt.ReadString();
        if (isWin)
        {
            CommunicationMsg.Instance().AddReward(rptList, null, true);
        }
    }

    // 资源矿
    public void SubmitPlunderGetMine(bool free)
    {
        MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        pkt.SetPacketID(2030);
        // The free flag goes out as one byte.
        pkt.Write(free ? (byte)1 : (byte)0);
        NetworkDispatcher.Instance.SendRequestToServer(pkt);
    }

    // 资源矿回复
    private void OnParsePlunderGetMine(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0)
        {
            return;
        }

        // An empty name means no target: the UI gets an empty list and the other plunder fields
        // keep their old values.
        UIPlunderMgr.sPlunderName = pkt.ReadString();
        if (!string.IsNullOrEmpty(UIPlunderMgr.sPlunderName))
        {
            UIPlunderMgr.sPlunderLv = pkt.ReadUInt8();
            // The 64-bit value is read as TimeSpan ticks of 100 ns and subtracted from the local
            // clock; 600000000 ticks sets the date one minute back.
            UIPlunderMgr.sPlunderDate = System.DateTime.Now - new System.TimeSpan(pkt.ReadInt64());
            UIPlunderMgr.sPlunderHeros = pkt.ReadString();
            UIPlunderMgr.sPlunderMines = pkt.ReadString();

            List<MineData> dataList = new List<MineData>();
            // One-byte count, so at most 255 mines.
            byte num = pkt.ReadUInt8();
            for (int i = 0; i < num; ++i)
            {
                MineData oneMineData = MineData.Write(ref pkt);
                dataList.Add(oneMineData);
            }

            // The current mine selection is cleared before the new list is shown.
            UIMineMgr.mCurMineData = null;

            if (UIPlunderMgr.Instance != null)
                UIPlunderMgr.Instance.ShowMine(dataList);
        }
        else
        {
            if (UIPlunderMgr.Instance != null)
                UIPlunderMgr.Instance.ShowMine(new List<MineData>());
        }
    }

    #endregion
}
