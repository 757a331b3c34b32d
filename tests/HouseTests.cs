/*
 * Exercises the client's mansion screens and message senders against a server player created fresh
 * for each test, then checks that the client's Mansion.Main and the server player's Mansion agree.
 * Each test logs in through Enter with a setup lambda, builds bare views on new GameObjects, wires
 * only the fields the test reads, and fires handlers by SendMessage or direct calls. Engine.Until
 * polls until the client state changes, and only then are the server values asserted. Static UI
 * fields are cleared before a view is made, so that waits on them see values filled by this test.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Formation, mansion, stove, prison, defence, mines, VIP, tasks, statistics.</summary>
public class HouseTests
{
    /// <summary>A player made on the server and changed there before it logs in through the login scene.</summary>
    static GameServer.Player Enter(Action<Mansion> setup)
    {
        // The name is "h" plus the first ten hex digits of a new GUID, eleven characters in all,
        // so each test gets its own player and no mansion state carries over between tests.
        return Servers.LoggedIn("h" + Guid.NewGuid().ToString("N").Substring(0, 10), setup);
    }

    /// <summary>
    /// The name is set on both the base character and the instance, so lookups by either one find
    /// it.
    /// </summary>
    static InstCharacter Npc(string name)
    {
        return new InstCharacter { bsc = new BaseCharacter { name = name }, name = name };
    }

    /// <summary>
    /// Unity runs Awake inside AddComponent but Start only on a later frame, so callers can set the
    /// view's fields before its Start reads them.
    /// </summary>
    static T View<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    /// <summary>
    /// The wait ends only when the error on screen equals the text for this code. A successful
    /// reply never satisfies it, and the label names the refusal if it never appears.
    /// </summary>
    static void Refused(uint code)
    {
        Engine.Until(() => Servers.ShownError() == NetMsgError.Instance().GetError(code), "refusal " + code);
    }

    [Fact]
    public void FormationSeatCorpsAndRaceFormAreSaved()
    {
        // Seat 0 is emptied so that 关羽 landing there can only come from the save. The servant is
        // then addressed by its name plus "0".
        GameServer.Player player = Enter(m => { m.AddHero(Npc("关羽")); m.Formation[0] = string.Empty; m.AddServant(Npc("貂蝉")); m.SetMMFormation(new[] { "貂蝉0" }); });
        UIFormationOption option = View<UIFormationOption>("Formation");
        option.CurSelectHero = View<UICharacter>("Selected");
        UIFormationSeat seat = View<UIFormationSeat>("Seat");
        seat.UIHero = View<UICharacter>("SeatHero");
        option.Seats = new[] { seat };
        // One frame lets the views' Start run before any selection is made.
        Engine.Frames(1);

        UICharacter hero = View<UICharacter>("Hero");
        hero.InstChar = Mansion.Main.GetHero("关羽");
        // The order matters: the hero is picked first, then the seat it goes to, then Confirm
        // sends the formation.
        option.SelectHero(hero);
        seat.gameObject.SendMessage("Select");
        option.gameObject.SendMessage("Confirm");
        Engine.Until(() => Mansion.Main.Formation[0] == "关羽", "the saved formation");
        Assert.Equal("关羽", player.Mansion.Formation[0]);
        Assert.Equal("貂蝉0", player.Mansion.MMFormation.Single().name);

        // NewCorpsData is static. Just creating the UICorpsRank view below is what sends it, as
        // the wait that follows shows.
        UICorpsOption.NewCorpsData = new CorpsData();
        UICorpsOption.NewCorpsData.MemberInfos[0].Index = 2;
        UICorpsOption.NewCorpsData.MemberInfos[0].HeroName = "关羽";
        View<UICorpsRank>("CorpsRank");
        Engine.Until(() => Mansion.Main.corpsData.MemberInfos[0].Hero != null, "the saved corps");
        Assert.Equal(2, Mansion.Main.corpsData.MemberInfos[0].Index);
        Assert.Equal("关羽", player.Mansion.corpsData.MemberInfos[0].HeroName);

        UIItemList forms = View<UIItemList>("RaceForms");
        forms.ItemType = BaseItem.ITEM_TYPE.阵型;
        forms.Grid = View<UIGrid>("Grid");
        forms.PrefabItem = EngineLoop.Prefab("Item").AddComponent<UIItem>();
        // Two formation items are expected; the named one is then picked from them.
        Engine.Until(() => forms.Grid.transform.childCount == 2, "the race formation list");
        forms.Grid.GetComponentsInChildren<UIItem>().First(i => i.baseItem.name == "雁行阵").gameObject.SendMessage("Select");
        Engine.Until(() => Mansion.Main.corpsData.RaceFormName == "雁行阵", "the race formation");
        Assert.Equal("雁行阵", player.Mansion.corpsData.RaceFormName);
    }

    static InstItem HostSkill(string name)
    {
        return new InstItem { Item = new BaseEquip { name = name, itemType = BaseItem.ITEM_TYPE.主公技 } };
    }

    [Fact]
    public void MansionShowsTheNextLevelAndSelectsAHostSkill()
    {
        GameServer.Player player = Enter(m => m.SkillList.Add(HostSkill("天雷")));
        UIMansionUpdate update = View<UIMansionUpdate>("MansionUpdate");
        // With the current-level display off, the label shows the next level, so a level-1 player
        // reads "2".
        update.ShowCurLvData = false;
        update.LbLv = View<UILabel>("NextLv");
        update.UICurHostSkill = View<UIItem>("CurSkill");
        UIMansionUpdate.Reset();
        Engine.Until(() => update.LbLv.text == "2", "the next level");

        UIItem skill = View<UIItem>("Skill");
        skill.baseItem = Mansion.Main.GetHostSkill("天雷").Item;
        skill.gameObject.SendMessage("Select");
        // One frame passes between selecting the skill and SetHostSkill, so the selection is in
        // place when it is sent.
        Engine.Frames(1);
        update.gameObject.SendMessage("SetHostSkill");
        Engine.Until(() => Mansion.Main.curHostSkill == "天雷", "the selected host skill");
        Assert.Equal("天雷", player.Mansion.curHostSkill);
    }

    [Fact]
    public void WonPveLevelRaisesTheMansionAndShowsTheLevelUp()
    {
        // Experience starts exactly one map-level reward short of expMax, so the win fills the
        // bar. After the level-up, exp is 0 and expMax is 2000.
        GameServer.Player player = Enter(m => m.exp = m.expMax - GameServer.Maps.Level(1, 1).Exp);
        // The battle scene's room, which the end of the battle is told to.
        View<Room>("Room");
        FightMsg.Instance().SubmitPVEOver(1, 1, 1, true, new FightResult());
        Engine.Until(() => Mansion.Main.lv == 2, "the level-up");
        Assert.Equal(new uint[] { 0, 2000 }, new[] { Mansion.Main.exp, Mansion.Main.expMax });
        Assert.Equal(new uint[] { 2, 0, 2000 }, new[] { player.Mansion.lv, player.Mansion.exp, player.Mansion.expMax });
        // One frame lets the level-up popups appear under UIShowMsgError. The second popup shows
        // each value one higher than the first.
        Engine.Frames(1);
        UIMansionUpdate[] popup = UIShowMsgError.Instance.GetComponentsInChildren<UIMansionUpdate>();
        Assert.Equal(new[] { "2", "6", "3", "3", "7", "4" }, new[] { popup[0].LbLv.text, popup[0].LbHeroCount.text, popup[0].LbMMCount.text, popup[1].LbLv.text, popup[1].LbHeroCount.text, popup[1].LbMMCount.text });
    }

    [Fact]
    public void HostSkillEatsSoulsUnlessTooFew()
    {
        GameServer.Player player = Enter(m =>
        {
            m.SkillList.Add(HostSkill("天雷"));
            m.AddHeroSoul("关羽将魂", 3);
        });
        // The skill's item is put into the static HostSkillList under its name before the submit.
        BaseItem.HostSkillList["天雷"] = Mansion.Main.GetHostSkill("天雷").Item;
        // Five souls are asked for while three are held, so the request is refused and the count
        // stays at 3.
        CharacterMsg.Instance().SubmitUpdateMansionSkill("天雷", "关羽将魂", 5);
        Refused(9054);
        Assert.Equal(3u, Mansion.Main.GetHeroSoul("关羽将魂").count);

        // Eating two souls takes the count from 3 to 1 and gives 20 skill experience on both
        // sides.
        CharacterMsg.Instance().SubmitUpdateMansionSkill("天雷", "关羽将魂", 2);
        Engine.Until(() => Mansion.Main.GetHeroSoul("关羽将魂").count == 1, "the eaten souls");
        Assert.Equal(20ul, Mansion.Main.GetHostSkill("天雷").Exp);
        Assert.Equal(20ul, player.Mansion.GetHostSkill("天雷").Exp);
    }

    [Fact]
    public void StoveUpgradesAndThePillHouseCollects()
    {
        GameServer.Player player = Enter(m => { });
        // Clearing the static next device makes the waits below depend on this view filling it
        // again.
        UIUpdateStove.sUpdateDev = null;
        UIUpdateStove stove = View<UIUpdateStove>("UpdateStove");
        stove.LbUnlockLevel = View<UILabel>("Unlock");
        stove.UIUpdateDevice = View<UIHouseDevice>("NextDevice");
        Engine.Until(() => stove.LbUnlockLevel.text == "5", "the next stove");
        ulong money = Mansion.Main.money;

        // The upgrade takes the stove from key "1" to "5", the level the unlock label showed, and
        // costs 1000 money.
        stove.gameObject.SendMessage("UpdateStove");
        Engine.Until(() => Mansion.Main.PillDevice.key == "5", "the upgraded stove");
        Assert.Equal(money - 1000, Mansion.Main.money);
        Assert.Equal("5", player.Mansion.PillDevice.key);

        // Only the server's lastTime is moved two hours back, and that yields 40 pills when
        // collected.
        player.Mansion.PillDevice.lastTime = DateTime.Now.AddHours(-2);
        ulong pills = Mansion.Main.expPill;
        View<UIPillHouse>("PillHouse").gameObject.SendMessage("ColletPill");
        Engine.Until(() => Mansion.Main.expPill == pills + 40, "the collected pills");
        Assert.Equal(pills + 40, player.Mansion.expPill);
    }

    [Fact]
    public void StoveUpgradeShortOfMoneyIsRefused()
    {
        // Ten money is far below the 1000 the upgrade costs, so the stove stays at "1" and no
        // money is taken.
        GameServer.Player player = Enter(m => m.money = 10);
        UIUpdateStove.sUpdateDev = null;
        UIUpdateStove stove = View<UIUpdateStove>("UpdateStove");
        Engine.Until(() => UIUpdateStove.sUpdateDev != null, "the next stove");
        stove.gameObject.SendMessage("UpdateStove");
        Refused(9049);
        Assert.Equal("1", Mansion.Main.PillDevice.key);
        Assert.Equal(10ul, player.Mansion.money);
    }

    [Fact]
    public void PrisonTeachesAndAddsLife()
    {
        GameServer.Player player = Enter(m => { m.AddServant(Npc("貂蝉")); m.GetServant("貂蝉0").Life = 600; m.gold = 15; });
        InstCharacter servant = Mansion.Main.GetServant("貂蝉0");
        UIPrison prison = View<UIPrison>("Prison");
        prison.UIMM = View<UICharacter>("MM");
        prison.UIMM.InstChar = servant;

        // The lesson is finished before any life is added. AddLife then adds one life without
        // spending gold.
        prison.TeachOver(true);
        prison.gameObject.SendMessage("AddLife");
        Engine.Until(() => servant.Life == 601, "one more life");
        Assert.Equal(15ul, Mansion.Main.gold);
        // A bought life costs 10 gold, 15 → 5. The second purchase with 5 gold left is refused,
        // and life and gold stay unchanged.
        prison.gameObject.SendMessage("AddLifeByGold");
        Engine.Until(() => servant.Life == 602, "a bought life");
        Assert.Equal(5ul, Mansion.Main.gold);

        prison.gameObject.SendMessage("AddLifeByGold");
        Refused(9048);
        Assert.Equal(602, servant.Life);
        Assert.Equal(5ul, Mansion.Main.gold);
        Assert.Equal(602, player.Mansion.GetServant("貂蝉0").Life);
    }

    [Fact]
    public void DefenceScreenShowsThePlayersDefence()
    {
        // The defend count of 8 set on the server must reach the label. The floor label shows "1".
        Enter(m => m.defendData.defendCount = 8);
        UIDefendData defend = View<UIDefendData>("Defend");
        defend.LbDefendCount = View<UILabel>("DefendCount");
        defend.LbFloorCount = View<UILabel>("FloorCount");
        Engine.Until(() => defend.LbDefendCount.text == "8", "the defence data");
        Assert.Equal("1", defend.LbFloorCount.text);
    }

    [Fact]
    public void MineIsSearchedMinedAndCollected()
    {
        GameServer.Player player = Enter(m => m.AddHero(Npc("关羽")));
        // Both static mine fields are cleared, so the wait below sees a list fetched for this
        // player.
        UIMineMgr.sCurMineList = null;
        UIMineMgr.mCurMineData = null;
        UIMineMgr mgr = View<UIMineMgr>("MineMgr");
        Engine.Until(() => UIMineMgr.sCurMineList != null, "the mine list");
        Assert.Equal(3, UIMineMgr.sCurMineList.Count);

        // Searching puts the found mine in slot 0 of the client's mine list.
        mgr.gameObject.SendMessage("Search");
        Engine.Until(() => Mansion.Main.mineList[0].mineName == "金矿", "the found mine");

        // The static corps data carries the guard, and creating a second UIMineMgr sends it as
        // that mine's defence formation.
        UICorpsOption.NewCorpsData = new CorpsData();
        UICorpsOption.NewCorpsData.MemberInfos[0] = new CorpsData.MemberInfo { Index = 1, HeroName = "关羽", Hero = Mansion.Main.GetHero("关羽") };
        View<UIMineMgr>("MineMgr2");
        Engine.Until(() => Mansion.Main.mineList[0].defendFormation.Count == 1, "the mine's guards");
        Assert.Equal("关羽", player.Mansion.mineList[0].defendFormation[0].heroName);

        UIMineData data = View<UIMineData>("Mine");
        data.InstData = Mansion.Main.mineList[0];
        data.gameObject.SendMessage("MineStart");
        // A default DateTime means the mine has not started.
        Engine.Until(() => Mansion.Main.mineList[0].startTime != new DateTime(), "the start");
        Assert.NotEqual(new DateTime(), player.Mansion.mineList[0].startTime);

        // Thirty minutes and a little more puts the mine just past its run time. Receiving it pays
        // 300 money and clears mineId.
        player.Mansion.mineList[0].startTime = DateTime.Now.AddMinutes(-30.01);
        ulong money = Mansion.Main.money;
        data.gameObject.SendMessage("Recieve");
        Engine.Until(() => Mansion.Main.mineList[0].mineId == string.Empty, "the mine reward");
        Assert.Equal(money + 300, Mansion.Main.money);
        Assert.Equal(money + 300, player.Mansion.money);
    }

    [Fact]
    public void VipListShowsTheNextLevelAndACooledDownFunctionIsFreeAgain()
    {
        VipContext.INFO_TYPE type = VipContext.INFO_TYPE.大转盘;
        GameServer.Player player = Enter(m =>
        {
            // Two uses are set together with a 60 cooldown on the wheel function, so the view can
            // find the cooldown over.
            m.CurVipInfo.instInfos[(int)type].useNum = 2;
            m.CurVipInfo.vipContext.vipDatas[(int)type].cooldown = 60;
        });
        UIVipContextList.VipContextList.Clear();
        UIVipContextList list = View<UIVipContextList>("VipList");
        list.LbNextLvRmb = View<UILabel>("NextRmb");
        Engine.Until(() => list.LbNextLvRmb.text == "100", "the VIP list");

        // Up to here the count is still 2; only the UIVipInfo view, once created, resets it to 0
        // on both sides.
        Assert.Equal(2, Mansion.Main.CurVipInfo.instInfos[(int)type].useNum);
        UIVipInfo info = View<UIVipInfo>("Vip");
        info.InfoType = type;
        info.LbUseNum = View<UILabel>("UseNum");
        Engine.Until(() => info.LbUseNum.text == "0", "the refreshed free uses");
        Assert.Equal(0, player.Mansion.CurVipInfo.instInfos[(int)type].useNum);
    }

    [Fact]
    public void CompletedTaskGivesItsRewardAndTheNextTask()
    {
        // The second task's unlock level is one above the player's, which keeps it hidden later in
        // the test.
        GameServer.Player player = Enter(m => m.TaskList[1].unlockLv = (byte)(m.lv + 1));
        Assert.Equal(2, Mansion.Main.TaskList.Count);
        // One recruit completes the first task, and the list update marks it complete.
        CharacterMsg.Instance().SubmitGetRecruit(1);
        Engine.Until(() => Mansion.Main.TaskList[0].completeFlag == 1, "the task list update");
        UIMainHouse house = View<UIMainHouse>("MainHouse");
        // The tip starts inactive, so only the view turning it on after a frame can pass the
        // check.
        house.TipTask = new GameObject("TipTask");
        house.TipTask.SetActive(false);
        Engine.Frames(1);
        Assert.True(house.TipTask.activeSelf);

        UITaskList list = View<UITaskList>("TaskList");
        list.Grid = View<UIGrid>("Grid");
        list.TaskPrefab = EngineLoop.Prefab("Task").AddComponent<UITaskData>();
        Engine.Frames(1);
        UITaskData row = list.Grid.GetComponentInChildren<UITaskData>();
        ulong money = Mansion.Main.money;
        row.gameObject.SendMessage("GetReward");
        // Collecting the reward pays 500 money and replaces the row's task in place with the next
        // one, 招募2.
        Engine.Until(() => row.InstData.id == "招募2", "the next task");
        Assert.Equal(money + 500, Mansion.Main.money);
        Assert.Equal(money + 500, player.Mansion.money);
        Assert.Equal("招募2", player.Mansion.TaskList[0].id);

        // The task above the player's level is hidden until the player reaches that level.
        GameObject locked = list.Grid.transform.GetComponentsInChildren<UITaskData>(true).Single(t => t.InstData.id == "斗将").gameObject;
        Assert.False(locked.activeSelf);
        // Raising only the client level is enough for the hidden row to show on the next frame.
        Mansion.Main.lv++;
        Engine.Frames(1);
        Assert.True(locked.activeSelf);
    }

    [Fact]
    public void UnfinishedTaskRewardIsRefused()
    {
        GameServer.Player player = Enter(m => { });
        ulong money = player.Mansion.money;
        // 斗将 has not been completed, so its reward is refused. Money and the completion flag stay
        // unchanged.
        CharacterMsg.Instance().SubmitGetTaskReward(StatisticsData.INFO_TYPE.斗将);
        Refused(9056);
        Assert.Equal(money, Mansion.Main.money);
        Assert.Equal(0, player.Mansion.TaskList[1].completeFlag);
    }

    [Fact]
    public void StatisticsLabelFollowsTheRecruitCount()
    {
        GameServer.Player player = Enter(m => { });
        UIStatisticsData stats = View<UIStatisticsData>("Statistics");
        stats.LbRecruitNum = View<UILabel>("Recruits");
        // Ten recruits in one request must show as "10" on the statistics label.
        CharacterMsg.Instance().SubmitGetRecruit10(1);
        Engine.Until(() => stats.LbRecruitNum.text == "10", "the statistics update");
    }
}
