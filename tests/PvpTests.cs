using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Defence test, battles and their report, PvP, corps race, plunder.</summary>
public class PvpTests
{
    /// <summary>A player made on the server with 关羽 in its formation and corps, logged in through the login scene.</summary>
    static GameServer.Player Enter(string prefix, Action<Mansion> setup = null)
    {
        return Servers.LoggedIn(prefix + Guid.NewGuid().ToString("N").Substring(0, 8), m =>
        {
            m.Formation[0] = "关羽";
            m.corpsData.AddMember(0, m.GetHero("关羽"));
            setup?.Invoke(m);
        });
    }

    static T View<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    static UILabel Label(string name)
    {
        return View<UILabel>(name);
    }

    /// <summary>The room of the battle scene, with the lists and objects its code reads (no board: its
    /// cells, walls and characters are art that the engine stand-in does not have).</summary>
    static Room BattleRoom()
    {
        View<UIStory>("Story");
        Room room = View<Room>("Room");
        room.GameStopWindow = new List<GameObject>();
        room.ItemSlots = new List<GameObject>();
        room.AssistantDate = new List<GuarderLogic>();
        room.MM = View<GuarderLogic>("MM");
        Engine.Frames(2);
        return room;
    }

    [Fact]
    public void PvpListFallsBackFromRefreshAndStartLoadsTheBattle()
    {
        GameServer.Player player = Enter("pvp");
        ulong money = Mansion.Main.money;
        UIPvPDefendInfo.instDefendInfo = null;

        // No opponent yet: the refresh of Start is refused with 9040 and the client asks for the list.
        UIPvPDefendInfo screen = View<UIPvPDefendInfo>("PvP");
        screen.LbName = Label("Name");
        Engine.Until(() => screen.LbName.text != "", "the opponent");
        Assert.Equal(player.PvpTarget.name, screen.LbName.text);
        Assert.Equal(money - 100, Mansion.Main.money);
        Assert.Equal(Mansion.Main.money, player.Mansion.money);

        // The button asks for the next opponent, again for the list's price.
        View<BtnPvP>("BtnPvP");
        UICamera.Click(GameObject.Find("BtnPvP"));
        Engine.Until(() => Mansion.Main.money == money - 200, "the next opponent");
        Engine.Frames(1);
        Assert.Equal(player.PvpTarget.name, screen.LbName.text);

        // The PvP store's list, and one of its items chosen as a decoy.
        StoreData.PvPList.Clear();
        screen.SendMessage("FightReady");
        Engine.Until(() => StoreData.PvPList.Count > 0, "the PvP store");
        screen.GridSpoof = View<UIGrid>("Spoofs");
        screen.PrefabSpoof = EngineLoop.Prefab("Spoof").AddComponent<UIPvPShowSpoof>();
        UIPvPStoreItem item = View<UIPvPStoreItem>("StoreItem");
        item.StoreItem = View<UIStoreItem>("Item");
        item.StoreItem.LbName = Label("ItemName");
        item.StoreItem.LbName.text = StoreData.PvPList.Keys.First();
        item.SendMessage("AddSpoof");
        Assert.NotNull(screen.GridSpoof.transform.FindChild(item.StoreItem.LbName.text));

        screen.gameObject.SendMessage("StartFight");
        Engine.Until(() => Application.loadedLevelName == "Battle", "the battle");
        Assert.Equal(BaseStage.BATTLE_TYPE.PVP, Assign.Instance().Battletype);
        Assert.Equal(player.PvpTarget.name, Assign.Instance().CurStagte.stage.name);
    }

    /// <summary>Asks for an opponent (for the list's price) and starts the PvP battle against it, in
    /// the battle scene's room.</summary>
    static Room PvpBattle()
    {
        ulong money = Mansion.Main.money - 100;
        FightMsg.Instance().SubmitPVPGetList();
        Engine.Until(() => Mansion.Main.money == money, "the opponent");
        View<UIPvPDefendInfo>("PvP").gameObject.SendMessage("StartFight");
        Engine.Until(() => Application.loadedLevelName == "Battle", "the battle");
        UIFightReport.CurReport = null;
        UIFightReport.ShowType = BaseStage.BATTLE_TYPE.UNKOWN;
        return BattleRoom();
    }

    [Fact]
    public void WonPvpBattleShowsTheReportAndTheDefenderCanTakeRevenge()
    {
        Servers.Game.CreatePlayer("victim" + Guid.NewGuid().ToString("N"), "pw", "victim" + Guid.NewGuid().ToString("N").Substring(0, 6));
        GameServer.Player player = Enter("war");
        ulong money = Mansion.Main.money - 100;
        Room room = PvpBattle();
        Mansion target = player.PvpTarget;
        ulong stake = UIPvPDefendInfo.instDefendInfo.money;

        // The exit door ends the battle with SendClearMsg.
        room.SendClearMsg(0);
        Engine.Until(() => UIFightReport.CurReport != null, "the report");
        UIFightReport report = View<UIFightReport>("Report");
        report.type = BaseStage.BATTLE_TYPE.PVP;
        report.LbMoney = Label("Money");
        Engine.Frames(1);
        Assert.Equal(stake.ToString(), report.LbMoney.text);
        // After the report the client asks for the next opponent, for the list's price.
        Engine.Until(() => Mansion.Main.money == money + stake - 100, "the loot and the next list");
        Assert.Equal(Mansion.Main.money, player.Mansion.money);

        // The defender is told of the raid when it logs in, and takes revenge from its report.
        string attacker = Mansion.Main.name;
        GameServer.Player defender = Servers.Game.Players.Values.First(p => p.Mansion == target);
        defender.Password = "pw";
        Servers.Boot();
        Servers.Login(defender.Account);
        Engine.Until(() => Application.loadedLevelName == "Lobby", "the defender's lobby");
        UIPVPSystemInfo info = View<UIPVPSystemInfo>("PvPReport");
        info.LbAttackerName = Label("Attacker");
        Engine.Frames(1);
        Assert.Equal(attacker, info.LbAttackerName.text);

        // The PvP screen lists the attackers to take revenge on.
        UIPvPDefendInfo pvp = View<UIPvPDefendInfo>("PvP");
        pvp.GridRegevenge = View<UIGrid>("Revenges");
        GameObject row = EngineLoop.Prefab("Revenge");
        pvp.PrefabRegevenge = row.AddComponent<UIRevengeInfo>();
        pvp.PrefabRegevenge.LbName = new GameObject("Name").AddComponent<UILabel>();
        pvp.PrefabRegevenge.LbName.transform.parent = row.transform;
        Engine.Frames(1);
        UIRevengeInfo revenge = pvp.GridRegevenge.GetComponentInChildren<UIRevengeInfo>();
        Assert.Equal(attacker, revenge.LbName.text);
        revenge.SendMessage("Revenge");
        Engine.Until(() => Application.loadedLevelName == "PVP", "the revenge screen");
        Assert.True(UIPvPDefendInfo.IsRevenge);
        Assert.Equal(attacker, UIPvPDefendInfo.instDefendInfo.mansionName);
        Assert.Equal(attacker, defender.PvpTarget.name);
    }

    [Fact]
    public void LostPvpBattleShowsTheDeathPanelAndChangesNothing()
    {
        GameServer.Player player = Enter("lost", m => m.lv = 3);
        PvpBattle();
        ulong money = Mansion.Main.money;
        Mansion target = player.PvpTarget;
        ulong targetMoney = target.money;

        // The battle's treat button gives the battle up.
        GameObject treat = View<BtnTreatLogic>("Treat").gameObject;
        treat.transform.parent = new GameObject("TreatPanel").transform;
        treat.GetComponent<BtnTreatLogic>().TreatOnClick = true;
        Engine.Frames(1);
        UICamera.Click(treat);
        Engine.Until(() => UIFightReport.ShowType == BaseStage.BATTLE_TYPE.PVP, "the report");
        UIFightReport report = View<UIFightReport>("Report");
        report.type = BaseStage.BATTLE_TYPE.PVP;
        report.DeathObject = new GameObject("Death");
        report.DeathObject.SetActive(false);
        Engine.Frames(1);
        Assert.True(report.DeathObject.activeSelf);
        Assert.Equal(money, Mansion.Main.money);
        Assert.Equal(money, player.Mansion.money);
        Assert.Equal(targetMoney, target.money);
    }

    [Fact]
    public void PveFloorsGoOnToTheNextStageAndTheLastPaysTheLevel()
    {
        GameServer.Player player = Enter("pve");
        ulong money = Mansion.Main.money;
        Assign.Instance().CurStagte.stage = null;

        // The first of two floors of level 2 of map 1 won: the next floor's stage is loaded.
        FightMsg.Instance().SubmitPVEOver(1, 2, 1, true, new FightResult());
        Engine.Until(() => Application.loadedLevelName == "Battle", "the next floor");
        Assert.Equal(2, Assign.Instance().CurStagte.stage.floor);

        // The battle scene's room ends the last floor with its win story and sends the result.
        UIMapListTitle.CurMap = View<UIMapListTitle>("Map");
        UIMapListTitle.CurMap.TitleIndex = 1;
        Room room = BattleRoom();
        UIFightReport.CurReport = null;
        room.SendClearMsg(0);
        Engine.Until(() => UIFightReport.CurReport != null, "the report");
        Assert.Equal(money + 150, Mansion.Main.money);
        Assert.Equal(Mansion.Main.money, player.Mansion.money);
        int key = Mansion.PvEStageInfo.GetUnlockIndex(1, 2);
        Assert.Equal(player.Mansion.pveStageInfo.fightMarks[key].mark, Mansion.Main.pveStageInfo.fightMarks[key].mark);
    }

    [Fact]
    public void DefenceTestFightsTheOwnGuardsAndReturns()
    {
        GameServer.Player player = Enter("def", m => m.defendData.guardInfos.Add(new DefendData.GuardInfo { name = "刀盾卫" }));
        UIDefendData screen = View<UIDefendData>("Defend");
        Engine.Frames(1);
        screen.gameObject.SendMessage("TestDefend");
        Engine.Until(() => Application.loadedLevelName == "Battle", "the defence test");
        Assert.Equal(BaseStage.BATTLE_TYPE.测试布防, Assign.Instance().Battletype);
        Assert.Equal("刀盾卫", Assign.Instance().CurStagte.stage.NpcInfos.Single().name);

        // Leaving the test battle goes back to the screen it started from.
        BattleRoom().SendClearMsg(0);
        Engine.Until(() => Application.loadedLevelName == "Lobby", "the lobby again");
    }

    /// <summary>Wins the fast race of the race scene, and runs its manager each frame, as the race
    /// screen does, until done.</summary>
    static void WinFastRace(Func<bool> done, string what)
    {
        CorpsRaceMgr.Instance().mRaceState = CorpsRaceMgr.RACE_STATE.FAST_RACE;
        CorpsRaceMgr.Instance().RaceOver(1);
        Engine.Until(() =>
        {
            CorpsRaceMgr.Instance().Update();
            return done();
        }, what);
    }

    [Fact]
    public void CorpsRaceWonTakesTheRankAndItsReward()
    {
        GameServer.Player player = Enter("race");
        ulong money = Mansion.Main.money;
        Mansion.Main.corpsData.Ranking[0] = null;
        UICorpsRank.sFriendCorps = null;
        UICorpsRank screen = View<UICorpsRank>("CorpsRank");
        for (int i = 0; i < screen.RankGrids.Length; i++)
        {
            screen.RankGrids[i] = View<UICorpsRankGird>("Rank" + i);
            screen.RankGrids[i].LbName = Label("RankName" + i);
        }
        Engine.Until(() => screen.RankGrids[0].LbName.text != "", "the ranking");
        UICorpsRankGird first = screen.RankGrids[0];
        Assert.Equal(1u, first.InstCorpsRank.Rank);

        first.gameObject.SendMessage("RaceStart");
        Engine.Until(() => Application.loadedLevelName == "Doujiang-fright", "the race");
        Assert.Equal("关羽", CorpsRaceMgr.Instance().MyFormation[0].name);

        // The race screen runs the manager each frame; its fast race is over, won (the fighters
        // themselves are art that the engine stand-in does not have).
        WinFastRace(() => Mansion.Main.corpsData.Rank == 1, "the race result");
        Assert.Equal(1u, player.Mansion.corpsData.Rank);
        Assert.Equal(money + 200, Mansion.Main.money);
        Assert.Equal(Mansion.Main.money, player.Mansion.money);

        screen = View<UICorpsRank>("CorpsRank");
        screen.SendMessage("GetRank10");
        Engine.Until(() => Mansion.Main.corpsData.Rank10[0]?.Name == Mansion.Main.name, "the top ten");
    }

    [Fact]
    public void FriendRaceTakesNoRankAndNoReward()
    {
        string friendName = "racefriend" + Guid.NewGuid().ToString("N").Substring(0, 8);
        GameServer.Player friend = Servers.Game.CreatePlayer(friendName, "pw", friendName);
        friend.Mansion.corpsData.Rank = 1;
        GameServer.Player player = Enter("race");
        ulong money = Mansion.Main.money;
        UICorpsRank.sFriendCorps = null;
        UICorpsRank ranking = View<UICorpsRank>("CorpsRank");
        Engine.Until(() => Mansion.Main.corpsData.Ranking.Any(r => r?.Name == friendName), "the ranking with the friend");
        uint rank = player.Mansion.corpsData.Rank;
        ranking.SendMessage("Close");
        Engine.Until(() => UICorpsRank.Instance == null, "the ranking closed");

        CommunicationMsg.Instance().SubmitShowFriendCorps(friendName);
        Engine.Until(() => Application.loadedLevelName == "Doujiang-select", "the friend's corps");
        UICorpsRank screen = View<UICorpsRank>("CorpsRank");
        screen.FriendCorps = View<UICorpsRankGird>("Friend");
        Engine.Until(() => screen.FriendCorps.InstCorpsRank != null, "the friend's entry");
        screen.FriendCorps.gameObject.SendMessage("RaceStart");
        Engine.Until(() => Application.loadedLevelName == "Doujiang-fright", "the race");
        WinFastRace(() => CorpsRaceMgr.Instance().mRaceState == CorpsRaceMgr.RACE_STATE.RACE_OVER, "the race's end");
        Engine.Frames(10);
        Assert.Equal(new ulong[] { money, money }, new[] { Mansion.Main.money, player.Mansion.money });
        Assert.Equal(new uint[] { rank, 1 }, new[] { player.Mansion.corpsData.Rank, friend.Mansion.corpsData.Rank });
    }

    [Fact]
    public void PlunderTakesAnUndefendedMineOnce()
    {
        GameServer.Player player = Enter("plunder", m => m.CurVipInfo.vipContext = GameServer.Server.VipLevel(1));
        ulong money = Mansion.Main.money;
        UIPlunderMgr.MineList = null;
        UICorpsOption.NewCorpsData = null;
        UIPlunderMgr screen = View<UIPlunderMgr>("Plunder");
        screen.LbPlunderName = Label("Name");
        Engine.Until(() => screen.LbPlunderName.text != "", "a mine owner");
        Assert.Equal(player.PlunderTarget.name, screen.LbPlunderName.text);

        // The mine view selects the first mine; the plunder takes its output.
        View<UIMineMgr>("Mines").SendMessage("Next");
        MineData mine = UIMineMgr.mCurMineData;
        screen.SendMessage("Plunder");
        Engine.Until(() => Mansion.Main.money == money + mine.mineOutput, "the plunder");
        Assert.Equal(Mansion.Main.money, player.Mansion.money);
        Assert.Equal(mine.mineIndex.ToString(), UIPlunderMgr.sPlunderMines);

        // The same mine again is refused: nothing changes.
        screen.SendMessage("Plunder");
        Engine.Until(() => UIShowMsgError.Instance.GetComponentInChildren<Msgbx>() != null, "the refusal");
        Assert.Equal(NetMsgError.Instance().GetError(9107), UIShowMsgError.Instance.GetComponentInChildren<Msgbx>().Msg.text);
        Assert.Equal(money + mine.mineOutput, Mansion.Main.money);
    }
}
