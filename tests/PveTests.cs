/*
 * Covers PvE play: map and level lists, starting and sweeping levels, map star rewards, elite
 * tries and their VIP reset, the gold, guard and tower stages, event rewards and the new-player
 * tutorial. Enter logs in a fresh player with 10 stamina, so a started level can be seen dropping
 * it to 9. Cleared marks map 1, level 1 as passed so that sweeps are allowed. Screens are bare
 * GameObjects with their component and the few labels that are read. Each flow is triggered by
 * SendMessage, a click or a FightMsg call, then waited for with Engine.Until. Values are then read
 * from the returned server player to show that the server kept the change.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>PvE maps and levels, events, tutorial, elite tries reset.</summary>
public class PveTests
{
    /// <summary>
    /// Counts the accounts made in this run, and the count becomes part of each name next to the
    /// GUID part.
    /// </summary>
    static int s_accounts;

    /// <summary>A player with stamina (and, as every new mansion, its start hero in the front
    /// formation), set up on the server, logged in through the login scene; booted runs between
    /// the boot and the login.</summary>
    static GameServer.Player Enter(Action<Mansion> setup, Action<string> booted = null)
    {
        string account = "pve" + (++s_accounts) + Guid.NewGuid().ToString("N").Substring(0, 6);
        return Servers.LoggedIn(account, m =>
        {
            m.actionData.curNum = 10;
            m.actionData.useFlags = new byte[] { 1, 2 };
            setup(m);
        }, booted);
    }

    static void Cleared(Mansion mansion, bool hero)
    {
        // Puts the player at level 2 and marks map 1, level 1 as passed with an S. The mark goes
        // into the elite table when hero is true and into the normal table otherwise.
        mansion.pveStageInfo.level = 2;
        (hero ? mansion.pveStageInfo.heroFightMarks : mansion.pveStageInfo.fightMarks)[Mansion.PvEStageInfo.GetUnlockIndex(1, 1)] =
            new Mansion.PvEStageInfo.FightMarkInfo { level = 1, mark = FightReport.FIGHT_MARK.S };
    }

    static T Screen<T>(string name) where T : MonoBehaviour
    {
        return new GameObject(name).AddComponent<T>();
    }

    static UILabel Label(MonoBehaviour parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go.AddComponent<UILabel>();
    }

    /// <summary>Opens the map list with one title: the current map is chosen and its levels asked for.</summary>
    static UIMapListTitle OpenMapList()
    {
        // Cleared so that the title chooses its map afresh instead of keeping one from an earlier
        // test.
        UIMapListTitle.CurMap = null;
        UIMapListTitle.CurMapName = null;
        UIMapListTitle title = Screen<UIMapListTitle>("Title1");
        title.LbName = Label(title, "Name");
        Screen<UIMapList>("MapList").MapTitles = new[] { title };
        // Passes once the first map's level list has an entry. The null-conditional treats a
        // missing list as not yet loaded.
        Engine.Until(() => Mansion.Main.pveStageInfo.MapLevelListInfos[0]?.Count > 0, "the levels of the map");
        return title;
    }

    [Fact]
    public void MapListLevelAndStart()
    {
        GameServer.Player player = Enter(m => { });
        UIMapListTitle title = OpenMapList();
        Assert.Equal("黄巾之乱", title.LbName.text);
        // [^1] is the last achievement entry.
        Assert.Equal("黄巾之乱", Mansion.Main.pveStageInfo.MapAchievementList[^1].mapAchievement.name);

        UIMapLevelList list = Screen<UIMapLevelList>("Levels");
        list.MapLevels = new[] { Screen<UIMapLevel>("Level1"), Screen<UIMapLevel>("Level2") };
        // Two frames let the list fill its entries. The second level stays hidden because the map
        // has a single level.
        Engine.Frames(2);
        UIMapLevel level = list.MapLevels[0];
        Assert.Equal("涿郡", level.Name);
        Assert.False(list.MapLevels[1].gameObject.activeSelf);

        UIMap map = Screen<UIMap>("Map");
        map.LbDescription = Label(map, "Description");
        level.gameObject.SendMessage("Select");
        Engine.Until(() => map.LbDescription.text == "黄巾兵聚于涿郡", "the level");

        level.gameObject.SendMessage("StartFight");
        Engine.Until(() => Assign.Instance().CurStagte.stage != null && Assign.Instance().CurStagte.stage.name == "涿郡", "the stage");
        Assert.Equal(BaseStage.BATTLE_TYPE.PVE, Assign.Instance().Battletype);
        Assert.Equal("1", Assign.Instance().CurStagte.stage.key);
        // Starting the level costs one stamina, 10 down to 9, on both the client and the server.
        Assert.Equal(9f, Mansion.Main.actionData.curNum);
        Assert.Equal(9f, player.Mansion.actionData.curNum);
    }

    [Fact]
    public void MapListNotKnownYetIsAskedFor()
    {
        Enter(m => { });
        // Dropping the client's map list makes the title request it from the server.
        Mansion.Main.pveStageInfo.MapListInfo = null;
        UIMapListTitle title = OpenMapList();
        Assert.Equal("黄巾之乱", title.LbName.text);
        Assert.Equal(new[] { "黄巾之乱" }, Mansion.Main.pveStageInfo.MapListInfo);
        Assert.Equal(new[] { "涿郡" }, Mansion.Main.pveStageInfo.MapLevelListInfos[0]);
    }

    [Fact]
    public void SweepAndMapRewardAreKept()
    {
        GameServer.Player player = Enter(m => Cleared(m, false));
        OpenMapList();
        UISweepResultMgr result = Screen<UISweepResultMgr>("SweepResult");
        result.SweepReportObj = new GameObject("Report");
        result.SweepReportObj.SetActive(false);
        UIMapLevel level = Screen<UIMapLevel>("Level1");
        level.MapName = "黄巾之乱";
        level.MapIndex = 1;
        level.Index = 1;
        ulong money = Mansion.Main.money;

        // Ten sweeps use all 10 stamina, pay 1000 money and count 10 uses on the VIP sweep
        // counter.
        level.gameObject.SendMessage("StartSweep10");
        Engine.Until(() => result.SweepReportObj.activeSelf, "the sweep report");
        Assert.Equal(0f, Mansion.Main.actionData.curNum);
        Assert.Equal(money + 1000, Mansion.Main.money);
        Assert.Equal(10, Mansion.Main.CurVipInfo.instInfos[(int)VipContext.INFO_TYPE.扫荡次数].useNum);
        Assert.Equal(money + 1000, player.Mansion.money);

        // The star reward adds 500 more money and moves the reward index to 1.
        Screen<UIMap>("Map").gameObject.SendMessage("GetStarReward");
        Engine.Until(() => Mansion.Main.pveStageInfo.MapAchievementList[0].curRewardIndex == 1, "the map reward");
        Assert.Equal(money + 1500, Mansion.Main.money);
        Assert.Equal(1, player.Mansion.pveStageInfo.MapAchievementList[0].curRewardIndex);
        Assert.Equal(money + 1500, player.Mansion.money);
    }

    [Fact]
    public void RefusalsLeaveTheStateAsItWas()
    {
        GameServer.Player player = Enter(m => { });
        OpenMapList();
        // No stars have been earned yet, so the reward is refused with 9056 and the index stays 0.
        Screen<UIMap>("Map").gameObject.SendMessage("GetStarReward");
        Engine.Until(() => Servers.ShownError() == NetMsgError.Instance().GetError(9056), "too few stars");
        Assert.Equal(0, Mansion.Main.pveStageInfo.MapAchievementList[0].curRewardIndex);

        // Stamina is emptied only on the server, so the client still holds 10. The server refuses
        // with 9057 and the client value stays as it was.
        player.Mansion.actionData.curNum = 0;
        UIMapLevel level = Screen<UIMapLevel>("Level1");
        level.MapName = "黄巾之乱";
        level.MapIndex = 1;
        level.Index = 1;
        level.gameObject.SendMessage("StartFight");
        Engine.Until(() => Servers.ShownError() == NetMsgError.Instance().GetError(9057), "too little stamina");
        Assert.Equal(10f, Mansion.Main.actionData.curNum);
    }

    [Fact]
    public void EliteTriesAreUsedAndResetFromTheVipScreen()
    {
        GameServer.Player player = Enter(m => Cleared(m, true));
        // Elite tries are keyed by the unlock index of map 1, level 1.
        int key = Mansion.PvEStageInfo.GetUnlockIndex(1, 1);
        UIMapLevel level = Screen<UIMapLevel>("Elite1");
        level.MapName = "黄巾之乱";
        level.MapIndex = 1;
        level.Index = 1;
        level.IsHero = true;
        level.gameObject.SendMessage("StartSweep");
        Engine.Until(() => Mansion.Main.pveStageInfo.heroLevelRemainNums.ContainsKey(key), "the elite sweep");
        Assert.Equal(0, Mansion.Main.pveStageInfo.heroLevelRemainNums[key]);
        // The server keeps the tries as a key:count string, and one sweep leaves a count of 0.
        Assert.Equal(key + ":0", player.Mansion.pveStageInfo.heroLevelNumInfo);

        level.gameObject.SendMessage("StartSweep");
        Engine.Until(() => Servers.ShownError() == NetMsgError.Instance().GetError(9055), "no tries left");

        UIVipInfo vip = Screen<UIVipInfo>("VipReset");
        vip.InfoType = VipContext.INFO_TYPE.精英次数重置;
        // Buying the elite reset clears the tries on both the client and the server.
        vip.gameObject.SendMessage("Buy");
        Engine.Until(() => Mansion.Main.pveStageInfo.heroLevelRemainNums.Count == 0, "the reset");
        Assert.Equal(string.Empty, player.Mansion.pveStageInfo.heroLevelNumInfo);
        Assert.Empty(player.Mansion.pveStageInfo.heroLevelRemainNums);
    }

    [Fact]
    public void GoldGuardAndTowerStagesStart()
    {
        Enter(m => m.CurVipInfo.vipContext = GameServer.Server.VipLevel(1));
        UIPVE_GetMoney gold = Screen<UIPVE_GetMoney>("GetMoney");
        gold.LbMoneyReward = Label(gold, "MoneyReward");
        gold.gameObject.SendMessage("ShowStage1");
        // ShowStage1 asks for stage 1, and its reward label then reads 1000.
        Engine.Until(() => gold.LbMoneyReward.text == "1000", "the gold stage");
        gold.gameObject.SendMessage("StartFight");
        Engine.Until(() => Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.智勇夺金, "the gold stage fight");
        Assert.Equal("山贼营寨", Assign.Instance().CurStagte.stage.name);
        Assert.Equal(1u, UIPVE_GetMoney.SelfLevel);

        Screen<UIPVE_GetGuard>("GetGuard").gameObject.SendMessage("StartFight");
        Engine.Until(() => Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.征募卫兵, "the guard stage fight");
        Assert.Equal(BaseStage.NPC_TYPE.护卫, Assign.Instance().CurStagte.stage.NpcInfos[0].type);
        Assert.NotNull(UIPVE_GetGuard.InstData);

        // Cleared so that the value set after the tower screen is created comes from its own
        // request.
        UITowerMgr.CurTowerData = null;
        Screen<UITowerMgr>("Tower");
        Engine.Until(() => UITowerMgr.CurTowerData != null, "the tower");
        Assert.Equal(1, UITowerMgr.CurTowerData.Index);
        UICamera.Click(Screen<UIPVE_Infinite>("Infinite").gameObject);
        Engine.Until(() => Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.排行榜, "the tower fight");
        Assert.Equal(1u, UIPVE_Infinite.SelfLevel);
    }

    [Fact]
    public void EventEndsPayTheirRewards()
    {
        GameServer.Player player = Enter(m => { });
        ulong money = Mansion.Main.money;
        FightMsg.Instance().SubmitPVEStageMoneyInfo(1);
        Engine.Until(() => UIPVE_GetMoney.InstData != null, "the gold stage");
        // Reset so the first reply is seen moving the level from 0 to 1. The won fight then moves
        // it to 2 and pays 1000.
        UIPVE_GetMoney.SelfLevel = 0;
        FightMsg.Instance().SubmitPVEGetMoney(false, null);
        Engine.Until(() => UIPVE_GetMoney.SelfLevel == 1, "the first floor");
        FightMsg.Instance().SubmitPVEGetMoney(true, new FightResult());
        Engine.Until(() => Mansion.Main.money == money + 1000, "the gold stage reward");
        Assert.Equal(money + 1000, player.Mansion.money);
        Assert.Equal(2u, UIPVE_GetMoney.SelfLevel);

        UITowerMgr.CurTowerData = null;
        UITowerMgr tower = Screen<UITowerMgr>("Tower");
        Engine.Until(() => UITowerMgr.CurTowerData != null, "the tower");
        tower.gameObject.SendMessage("GetRewardOfDay");
        // Before any floor is passed, the daily reward is refused with a plain text message
        // instead of a coded error.
        Engine.Until(() => Servers.ShownError() == "还没有通过任何关卡", "no floor passed");
        FightMsg.Instance().SubmitPVEInfinite(2);
        Engine.Until(() => UIPVE_Infinite.SelfLevel == 2, "the second floor");
        FightMsg.Instance().SubmitPVEInfiniteList();
        Engine.Until(() => UITowerMgr.CurTowerData.Index == 2, "the tower at the second floor");
        tower.gameObject.SendMessage("GetRewardOfDay");
        // At the second floor the daily reward is 10 hero points, and a second claim is refused
        // with 9091.
        Engine.Until(() => Mansion.Main.heroPoint == 10, "the daily points");
        Assert.Equal(10u, player.Mansion.heroPoint);
        tower.gameObject.SendMessage("GetRewardOfDay");
        Engine.Until(() => Servers.ShownError() == NetMsgError.Instance().GetError(9091), "the points taken");
    }

    /// <summary>The tutorial files as they ship, into the data folder of the boot.</summary>
    static void ShipTutorial(string account)
    {
        foreach (string file in new[] { "story.xml", "xinshouliucheng.xml" })
        {
            // The shipped files come from the test output folder and go into the data folder the
            // boot uses, before the login reads them.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Data/StreamingAssets", file), Application.dataPath + "/StreamingAssets/" + file);
        }
    }

    [Fact]
    public void NewCharactersTutorialPlaysItsStoryAndFight()
    {
        string account = "primer" + Guid.NewGuid().ToString("N").Substring(0, 8);
        Servers.Boot();
        ShipTutorial(account);
        Servers.Login(account);
        // A fresh account has no character, so result 9008 opens character creation.
        Engine.Until(() => Application.loadedLevelName == Scenes.CreateCharacter, "result 9008");
        Program.Touch("Name=" + account);
        Program.Touch("Create");
        Engine.Until(() => Application.loadedLevelName == "Lobby", "the lobby");
        GameServer.Player player = Servers.Game.Players[account];
        // After the lobby loads for a new character, the story's first line shows and then the
        // tutorial fight starts.
        Engine.Until(() => UIStory.Instance.LbDialog.text == "主公，黄巾贼作乱，百姓苦不堪言。", "the story");
        Engine.Until(() => Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.新手教程, "the tutorial fight");
        Assert.Equal("初战黄巾", Assign.Instance().CurStagte.stage.name);
        // The first tutorial phase is recorded as 1.
        Assert.Equal(1, Mansion.Main.primerList[0]);

        ulong money = Mansion.Main.money;
        // Finishing the tutorial stage pays 500 money.
        FightMsg.Instance().SubmitPrimerStageOver("初战黄巾", new FightResult());
        Engine.Until(() => Mansion.Main.money == money + 500, "the tutorial reward");
        Assert.Equal(money + 500, player.Mansion.money);
    }

    [Fact]
    public void TutorialFinishedOnThisDeviceIsToldToTheServer()
    {
        GameServer.Player player = Enter(m => { }, account =>
        {
            ShipTutorial(account);
            // A local save marks this account's tutorial phase as -1. After the login the server's
            // record holds -1 as well.
            File.WriteAllText(Application.persistentDataPath + "/" + account + ".xml", "<Root><Primer Phase=\"-1\" /></Root>");
        });
        Engine.Until(() => player.Mansion.primerList[0] == -1, "the finished tutorial on the server");
    }
}
