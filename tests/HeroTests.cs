// Tests of the hero and item requests of CharacterMsg, sent from their screens and
// answered by the game server stand-in.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Tables and lists, recruiting, souls, hero development, weapons and
/// equipment, synthesis and renaming, against the game server stand-in.</summary>
public class HeroTests
{
    static T Screen<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    /// <summary>A character view; its item arrays are empty, as Unity gives serialized arrays.</summary>
    static UICharacter Character(GameObject go)
    {
        UICharacter character = go.AddComponent<UICharacter>();
        character.Equips = new UIItem[0];
        character.Skills = new UIItem[0];
        return character;
    }

    static UILabel Label()
    {
        return new GameObject("Label").AddComponent<UILabel>();
    }

    static UIGrid Grid()
    {
        return new GameObject("Grid").AddComponent<UIGrid>();
    }

    [Fact]
    public void TablesArriveAtLoginAndListsAskForTheirOwn()
    {
        Servers.LoggedIn("heroes-tables");
        // Login alone fills the client tables: the hero count, a hero's skills, the jewelry and
        // the hero exp table all match the server's tables.
        Assert.Equal(GameServer.Tables.Heroes.Count, BaseCharacter.CharacterList.Count);
        Assert.Equal(GameServer.Tables.Hero("关羽").skillNames, BaseCharacter.CharacterList["关羽"].skillNames);
        Assert.True(BaseItem.JewelryItemList.ContainsKey("玉佩"));
        Assert.Equal(GameServer.Tables.Settings.HeroExp.Length, InstCharacter.HeroExpList.Count);

        // The hero table is cleared, so the lists below start without the table that the login
        // delivered.
        BaseCharacter.CharacterList.Clear();
        UICharacterList heroes = Screen<UICharacterList>("Heroes");
        heroes.CharType = BaseCharacter.CHAR_TYPE.男主;
        // This hero list uses the 男主 type with AllHero set; the monster list below uses 怪物, and
        // the gear list keeps its default item type.
        heroes.AllHero = true;
        heroes.Grid = Grid();
        heroes.PrefabCharacter = Character(EngineLoop.Prefab("Character"));
        UICharacterList monsters = Screen<UICharacterList>("Monsters");
        monsters.CharType = BaseCharacter.CHAR_TYPE.怪物;
        monsters.Grid = Grid();
        // Both character lists share one prefab, and the two item lists share one as well.
        monsters.PrefabCharacter = heroes.PrefabCharacter;
        UIItemList gear = Screen<UIItemList>("Gear");
        gear.Grid = Grid();
        gear.PrefabItem = EngineLoop.Prefab("Item").AddComponent<UIItem>();
        UIItemList jewelry = Screen<UIItemList>("Jewelry");
        jewelry.ItemType = BaseItem.ITEM_TYPE.饰品;
        jewelry.Grid = Grid();
        jewelry.PrefabItem = gear.PrefabItem;

        // The wait ends when three heroes, two gear items and one monster are listed together.
        Engine.Until(() => heroes.Grid.transform.childCount == 3 && gear.Grid.transform.childCount == 2
            && monsters.Grid.transform.childCount == 1, "the hero, monster and gear lists");
        // Of the three listed heroes, 关羽 comes first by the default string order.
        Assert.Equal("关羽", heroes.Grid.GetComponentsInChildren<UICharacter>().Select(c => c.InstChar.name).OrderBy(n => n).First());
        // Gear is listed again after the wait, so GearList holds 滚木.
        Assert.True(BaseItem.GearList.ContainsKey("滚木"));
        Assert.Equal("玉佩", jewelry.Grid.GetComponentInChildren<UIItem>().baseItem.name);
    }

    /// <summary>A row of the ten-recruit list: the soul, hero and item views that the screen finds by name.</summary>
    static GameObject RecruitRow(out UIRecruitHeroToSoul toSoul)
    {
        GameObject row = new GameObject("Row");
        new GameObject("Soul").AddComponent<UIHeroSoul>().transform.parent = row.transform;
        // The view names in the row are kept as the summary says the screen looks them up.
        Character(new GameObject("chaaracter")).transform.parent = row.transform;
        new GameObject("JianghunList-Item").AddComponent<UIItem>().transform.parent = row.transform;
        toSoul = new GameObject("ToSoul").AddComponent<UIRecruitHeroToSoul>();
        toSoul.transform.parent = row.transform;
        // The count label is not parented under the row; the test reads it through the returned
        // reference.
        toSoul.LbCount = new GameObject("Count").AddComponent<UILabel>();
        return row;
    }

    [Fact]
    public void RecruitOnceAndTenTimes()
    {
        GameServer.Player player = Servers.LoggedIn("heroes-recruit");
        UIRecruitHero screen = Screen<UIRecruitHero>("RecruitHero");
        // Only the first two of the ten rows are filled; the second one's soul view is kept for
        // the count check.
        screen.Recruit10Objs[0] = RecruitRow(out _);
        screen.Recruit10Objs[1] = RecruitRow(out UIRecruitHeroToSoul second);
        UIRecruitHero_Btn button = Screen<UIRecruitHero_Btn>("Recruit");
        // One frame lets the screen and the button start before the first recruit is sent.
        Engine.Frames(1);

        button.SendMessage("Recruit1");
        Engine.Until(() => Mansion.Main.GetHero("张飞") != null, "the recruited hero");

        ulong money = Mansion.Main.money;
        // Ten recruits cost 9000 money and bring 赵云, shown in the first row.
        screen.SendMessage("RecruitEx1");
        Engine.Until(() => Mansion.Main.GetHero("赵云") != null, "ten recruits");
        Assert.Equal(money - 9000, Mansion.Main.money);
        Assert.Equal("赵云", screen.Recruit10Objs[0].GetComponentInChildren<UICharacter>().InstChar.name);
        // The second row shows a count of 10, and the souls total 90.
        Assert.Equal("10", second.LbCount.text);
        Assert.Equal(90L, Mansion.Main.HeroSoulInfos.Values.Sum(s => (long)s.count));
        // On the server the recruits leave three heroes in all, and the money matches the client.
        Assert.Equal(3, player.Mansion.HeroNpces.Count);
        Assert.Equal(Mansion.Main.money, player.Mansion.money);

        // Only the server's gold is zeroed; the client still has 9999 gold, and the last assert
        // shows it stays so after the refusal.
        player.Mansion.gold = 0;
        screen.SendMessage("RecruitEx3");
        Engine.Until(() => Servers.ShownError() == NetMsgError.Instance().GetError(9048), "the refusal");
        Assert.Equal(9999u, Mansion.Main.gold);
    }

    [Fact]
    public void SoulsMakeAndRaiseAHeroFeedItAndSell()
    {
        // The setup runs on the server's mansion before the login, so the client receives these
        // souls, pills and life.
        GameServer.Player player = Servers.LoggedIn("heroes-souls", m =>
        {
            m.AddHeroSoul("张飞将魂", 25);
            m.AddHeroSoul("关羽将魂", 15);
            m.expPill = 1000;
            m.GetHero("关羽").Life = 500;
        });
        new GameObject("Panel");
        UIHeroSoulList list = Screen<UIHeroSoulList>("Souls");
        list.PrefabSoul = EngineLoop.Prefab("Soul").AddComponent<UIHeroSoul>();
        // Only grids 3 and 4 are filled; each holds the single soul view of one hero.
        list.Grids[3] = Grid();
        list.Grids[4] = Grid();
        Engine.Frames(1);
        UIHeroSoul zhang = list.Grids[3].GetComponentInChildren<UIHeroSoul>();
        UIHeroSoul guan = list.Grids[4].GetComponentInChildren<UIHeroSoul>();

        // The first request makes 张飞 from 10 souls, going from 25 to 15; the second raises quality
        // to 2 for 10 more, going from 15 to 5.
        zhang.SendMessage("GenericChar");
        Engine.Until(() => Mansion.Main.GetHero("张飞") != null, "the hero made of souls");
        Assert.Equal(15u, Mansion.Main.HeroSoulInfos["张飞将魂"].count);
        zhang.SendMessage("GenericChar");
        Engine.Until(() => Mansion.Main.GetHero("张飞").qualityGrade == 2, "the quality up");
        Assert.Equal(5u, Mansion.Main.HeroSoulInfos["张飞将魂"].count);
        Assert.Equal(2, player.Mansion.GetHero("张飞").qualityGrade);

        // One 关羽 soul adds 100 life, from 500 to 600, leaving 14 souls.
        guan.SendMessage("AddLife");
        Engine.Until(() => Mansion.Main.GetHero("关羽").Life == 600, "the life from a soul");
        Assert.Equal(14u, Mansion.Main.HeroSoulInfos["关羽将魂"].count);

        UISoulHouse house = Screen<UISoulHouse>("SoulHouse");
        house.CurSelectObject = Screen<UIHeroSoul>("Selected");
        house.CurSelectObject.LbCount = Label();
        house.TotalPrice = Label();
        house.SldCurSelectCount = new GameObject("Slider").AddComponent<UISlider>();
        house.SldCurSelectCount.sliderValue = 1;
        // With the slider at 1 and 关羽's 14 souls selected, two frames later the total shows 700.
        house.SelectSoul(guan);
        Engine.Frames(2);
        Assert.Equal("700", house.TotalPrice.text);
        ulong pills = Mansion.Main.expPill;
        // The sale removes all 14 souls and adds the 700 to pills on both sides.
        house.SendMessage("SaleSoul");
        Engine.Until(() => Mansion.Main.HeroSoulInfos["关羽将魂"].count == 0, "the sale");
        Assert.Equal(pills + 700, Mansion.Main.expPill);
        Assert.Equal(Mansion.Main.expPill, player.Mansion.expPill);
    }

    /// <summary>A mansion at level 10 whose 关羽 is at level 5, with pills to eat.</summary>
    static void Level5(Mansion m)
    {
        // Mansion level 10 lets the hero go above level 5; the 1000 pills are what the hero is fed
        // later.
        m.lv = 10;
        m.expPill = 1000;
        InstCharacter guan = m.GetHero("关羽");
        guan.LvUp(5, GameServer.Tables.Hero("关羽"));
        // The exp cap is set from index 4 of the hero exp table, the fifth entry, in line with
        // level 5.
        guan.ExpMax = GameServer.Tables.Settings.HeroExp[4];
    }

    [Fact]
    public void DevelopAHeroFeedItPillsAndLevelASkill()
    {
        GameServer.Player player = Servers.LoggedIn("heroes-develop", Level5);
        InstCharacter guan = Mansion.Main.GetHero("关羽");
        // The current hero is set statically before the develop screen starts, and the screen
        // shows that hero.
        UICharacter.sCurHero = guan;
        UIHeroDevelop develop = Screen<UIHeroDevelop>("HeroDevelop");
        develop.SelectHero = Character(new GameObject("Hero"));
        develop.GridEquip = Grid();
        GameObject cell = EngineLoop.Prefab("Cell");
        develop.EquipPrefab = cell.AddComponent<UIHeroDevelopGrid>();
        develop.EquipPrefab.EquipData = new GameObject("Item").AddComponent<UIItem>();
        develop.EquipPrefab.EquipData.transform.parent = cell.transform;
        // Two frames let the equipment grid fill before a cell is picked by its item name.
        Engine.Frames(2);
        develop.GridEquip.GetComponentsInChildren<UIHeroDevelopGrid>().First(g => g.EquipData.baseItem.name == "玉佩").SendMessage("Select");
        // Development uses the selected 玉佩, which leaves both the client's and the server's lists,
        // and raises depLv to 1.
        develop.SendMessage("Develop");
        Engine.Until(() => guan.depLv == 1, "the development level");
        Assert.False(Mansion.Main.EquipList.ContainsKey("玉佩"));
        Assert.Equal(1, player.Mansion.GetHero("关羽").depLv);
        Assert.False(player.Mansion.EquipList.ContainsKey("玉佩"));

        UISkillHouse pills = Screen<UISkillHouse>("SkillHouse");
        pills.UIHero = Character(new GameObject("Fed"));
        pills.UIHero.InstChar = guan;
        // Fast eating takes 50 of the 1000 pills and raises 关羽 to level 6.
        pills.SendMessage("EatFast");
        Engine.Until(() => guan.Lv == 6, "the level from pills");
        Assert.Equal(950UL, Mansion.Main.expPill);
        pills.SelectNpc(guan);
        // Work then runs for 30 frames before it ends; the pills must fall below 950, and exp and
        // pills must match the server.
        pills.SendMessage("WorkBegin");
        Engine.Frames(30);
        pills.SendMessage("WorkEnd");
        Engine.Until(() => Mansion.Main.expPill < 950, "the pills eaten over time");
        Assert.Equal(Mansion.Main.expPill, player.Mansion.expPill);
        Assert.Equal(guan.Exp, player.Mansion.GetHero("关羽").Exp);

        UINpcHouse house = Screen<UINpcHouse>("NpcHouse");
        house.NPC = Character(new GameObject("Npc"));
        house.Skill = Screen<UIItem>("Skill");
        // The current hero is set statically; one frame later SkillLvUp raises the first skill to
        // 2 for GetSkillLvUpMoney(2).
        UINpcHouse.CurNpc = guan;
        Engine.Frames(1);
        ulong money = Mansion.Main.money;
        house.SendMessage("SkillLvUp");
        Engine.Until(() => guan.instItems[0].Lv == 2, "the skill level");
        Assert.Equal(money - BaseItem.GetSkillLvUpMoney(2), Mansion.Main.money);
        Assert.Equal(2, player.Mansion.GetHero("关羽").instItems[0].Lv);
    }

    [Fact]
    public void WeaponsAndEquipmentLevelSwapChangeAndSell()
    {
        GameServer.Player player = Servers.LoggedIn("heroes-equip", m =>
        {
            // On top of Level5, the server mansion gets 张飞 as a second hero and one 明珠.
            Level5(m);
            InstCharacter zhang = new InstCharacter();
            zhang.Create(GameServer.Tables.Hero("张飞"));
            m.AddHero(zhang);
            m.AddEquip("明珠", 1);
        });
        InstCharacter guan = Mansion.Main.GetHero("关羽");
        InstCharacter zhangFei = Mansion.Main.GetHero("张飞");
        ulong money = Mansion.Main.money;

        UIWeaponHouse weapons = Screen<UIWeaponHouse>("WeaponHouse");
        weapons.SelectItem = Screen<UIItem>("Selected");
        weapons.ItemLvUp = Screen<UIItem>("Next");
        weapons.ItemLeft = Screen<UIItem>("Left");
        weapons.ItemRight = Screen<UIItem>("Right");
        weapons.SelectLvUp(guan);
        weapons.SendMessage("LvUp");
        Engine.Until(() => guan.instWeapon.Lv == 2, "the weapon level");
        // The swap takes the two heroes in order: 关羽 first, then 张飞.
        weapons.SelectSwap(guan);
        weapons.SelectSwap(zhangFei);
        weapons.SendMessage("LvSwap");
        Engine.Until(() => zhangFei.instWeapon.Lv == 2, "the swapped weapon levels");
        Assert.Equal(1, guan.instWeapon.Lv);
        // The level-up and the swap together take 211 money: 100 and 111.
        Assert.Equal(money - 100 - 111, Mansion.Main.money);

        UINpcHouse house = Screen<UINpcHouse>("NpcHouse");
        house.NPC = Character(new GameObject("Npc"));
        house.SelectedNPCToEquip = Character(new GameObject("ToEquip"));
        house.SelectedNPCToEquip.InstChar = guan;
        UINpcHouse.CurNpc = guan;
        Engine.Frames(1);
        // The three selections put jewelry, amulet and boots into slots 0 to 2; the wait is on the
        // last slot.
        house.OnSelectJewelry(BaseItem.JewelryItemList["玉佩"]);
        house.OnSelectAmulet(BaseItem.AmuletItemList["平安符"]);
        house.OnSelectBoots(BaseItem.BootsItemList["草鞋"]);
        Engine.Until(() => guan.instEquips[2] != null, "the equipment changes");
        Assert.Equal(new[] { "玉佩", "平安符", "草鞋" }, guan.instEquips.Select(e => e.Item.name));
        // After the changes, only 明珠 remains in the mansion's equipment list.
        Assert.Equal(new[] { "明珠" }, Mansion.Main.EquipList.Keys);

        // The equip screen works on the static current item, set here to the worn jewelry.
        UIEquipHouse.CurItem = guan.instEquips[0];
        Screen<UIEquipHouse>("EquipHouse").SendMessage("EquipLvUp");
        Engine.Until(() => guan.instEquips[0].Lv == 1, "the jewelry level");

        UIItem pearl = Screen<UIItem>("Pearl");
        pearl.baseItem = BaseItem.ItemList["明珠"];
        money = Mansion.Main.money;
        // Selling the single 明珠 empties the list and adds 200 money.
        pearl.SendMessage("Sale");
        Engine.Until(() => Mansion.Main.EquipList.Count == 0, "the sale");
        Assert.Equal(money + 200, Mansion.Main.money);

        // The server's copy holds the same levels, boots, weapon swap and money.
        InstCharacter kept = player.Mansion.GetHero("关羽");
        Assert.Equal(1, kept.instEquips[0].Lv);
        Assert.Equal("草鞋", kept.instEquips[2].Item.name);
        Assert.Equal(2, player.Mansion.GetHero("张飞").instWeapon.Lv);
        Assert.Equal(Mansion.Main.money, player.Mansion.money);
        Assert.Empty(player.Mansion.EquipList);

        // The worn jewelry can't be sold: the server's spare of the same name stays.
        player.Mansion.AddEquip("玉佩", 1);
        UIEquipHouse.CurItem = guan.instEquips[0];
        Screen<UIEquipHouse>("EquipHouse").SendMessage("SaleEquip");
        // The refusal is read at once, with no wait, so it is shown during the message itself.
        Assert.Equal(NetMsgError.Instance().GetError(9039), Servers.ShownError());
        Screen<UIEquipHouse>("EquipHouse").SendMessage("EquipLvUp");
        // Leveling the worn jewelry still goes through, and the server's spare 玉佩 stays.
        Engine.Until(() => guan.instEquips[0].Lv == 2, "the jewelry level");
        Assert.Contains("玉佩", player.Mansion.EquipList.Keys);
    }

    [Fact]
    public void TakingOffEquipmentEmptiesTheSlots()
    {
        GameServer.Player player = Servers.LoggedIn("heroes-takeoff", m =>
        {
            Level5(m);
            InstCharacter hero = m.GetHero("关羽");
            // The two items are put straight into slots 0 and 2 on the server before the login.
            hero.instEquips[0] = new InstItem { Item = GameServer.Tables.FindItem("玉佩"), ownerName = hero.name };
            hero.instEquips[2] = new InstItem { Item = GameServer.Tables.FindItem("草鞋"), ownerName = hero.name };
        });
        InstCharacter guan = Mansion.Main.GetHero("关羽");
        // Life is read with both items worn, for the check after they are taken off.
        int life = guan.GetCurValue(BaseCharacter.ATTI_TYPE.生命);
        UINpcHouse house = Screen<UINpcHouse>("NpcHouse");
        house.NPC = Character(new GameObject("Npc"));
        house.Jewelry = Screen<UIItem>("Jewelry");
        house.Boots = Screen<UIItem>("Boots");
        UINpcHouse.CurNpc = guan;
        Engine.Frames(1);
        var log = new System.IO.StringWriter();
        System.IO.TextWriter output = System.Console.Out;
        // Console output is captured while the two take-offs run and is restored before the
        // asserts.
        System.Console.SetOut(log);
        house.SendMessage("TakeOffJewelry");
        house.SendMessage("TakeOffBoots");
        Engine.Until(() => guan.instEquips[0] == null && guan.instEquips[2] == null, "the empty slots");
        System.Console.SetOut(output);
        // Nothing written during the take-offs may mention CharacterMsg.
        Assert.DoesNotContain("CharacterMsg", log.ToString());
        // Taking off both items lowers life by 50, and both slots are empty on the server.
        Assert.Equal(life - 50, guan.GetCurValue(BaseCharacter.ATTI_TYPE.生命));
        Assert.Null(player.Mansion.GetHero("关羽").instEquips[0]);
        Assert.Null(player.Mansion.GetHero("关羽").instEquips[2]);
    }

    [Fact]
    public void SynthesisMakesTheTargetFromFragmentsAndMaterials()
    {
        // The setup gives five 明珠 fragments and one 明珠.
        GameServer.Player player = Servers.LoggedIn("heroes-synthesis", m => { m.AddSynthesisItem("明珠碎片", 5); m.AddEquip("明珠", 1); });
        UIItemSynthesis synthesis = Screen<UIItemSynthesis>("ItemSynthesis");
        UIItem fragment = Screen<UIItem>("Fragment");
        fragment.baseItem = BaseItem.SynthesisItemList["明珠碎片"];
        // Selecting the fragment happens before the synthesis screen's first frame.
        fragment.SendMessage("Select");
        Engine.Frames(1);

        // The selected pearl of the jewelry list hides when it is sold, and shows again once one is made.
        UIItemList jewelry = Screen<UIItemList>("Jewelry");
        jewelry.ItemType = BaseItem.ITEM_TYPE.饰品;
        jewelry.Grid = Grid();
        jewelry.PrefabItem = EngineLoop.Prefab("Item").AddComponent<UIItem>();
        Engine.Frames(1);
        UIItem pearl = jewelry.Grid.GetComponentsInChildren<UIItem>().Single(i => i.baseItem.name == "明珠");
        pearl.SendMessage("Select");
        // Selecting and then selling the pearl hides its row until one is made again.
        pearl.SendMessage("Sale");
        Engine.Until(() => !pearl.gameObject.activeSelf, "the sold pearl hidden");
        synthesis.SendMessage("Synthesis");
        Engine.Until(() => Mansion.Main.EquipList.ContainsKey("明珠"), "the made item");
        // Two frames after the new 明珠 arrives, the pearl row shows again.
        Engine.Frames(2);
        Assert.True(pearl.gameObject.activeSelf);
        // After synthesis 玉佩 is gone as well, the fragments are gone on both sides, and the server
        // holds one 明珠.
        Assert.False(Mansion.Main.EquipList.ContainsKey("玉佩"));
        Assert.Null(Mansion.Main.GetSynthesisItem("明珠碎片"));
        Assert.Equal("1", player.Mansion.EquipList["明珠"]);
        Assert.Null(player.Mansion.GetSynthesisItem("明珠碎片"));
    }

    /// <summary>A rename screen for a servant, clicked as NGUI does; the label holds the input's
    /// caret after the name while the input has the focus.</summary>
    static UIRename Rename(string servant, string newName)
    {
        UIRename rename = Screen<UIRename>("Rename");
        rename.UIChar = Character(new GameObject("Servant"));
        rename.UIChar.InstChar = Mansion.Main.GetServant(servant);
        rename.LbNewName = Label();
        rename.LbNewName.text = newName + "|";
        rename.BtnRename = new GameObject("BtnRename");
        Engine.Frames(1);
        // The click comes first and OnSubmit second, matching the order NGUI uses for a button.
        UICamera.Click(rename.gameObject);
        rename.SendMessage("OnSubmit");
        return rename;
    }

    static void AddServants(Mansion m)
    {
        // Two servants are made from the first servant table entry; the tests find them as 侍女0 and
        // 侍女1.
        for (int i = 0; i < 2; i++)
        {
            InstCharacter servant = new InstCharacter();
            servant.Create(GameServer.Tables.Servants[0]);
            m.AddServant(servant);
        }
    }

    [Fact]
    public void RenameAServant()
    {
        GameServer.Player player = Servers.LoggedIn("heroes-rename", AddServants);
        UIRename rename = Rename("侍女0", "小红");
        // The servant's byName takes the new name, the screen hides itself, and the server holds
        // the same name.
        Engine.Until(() => Mansion.Main.GetServant("侍女0").byName == "小红", "the new name");
        Assert.False(rename.gameObject.activeSelf);
        Assert.Equal("小红", player.Mansion.GetServant("侍女0").byName);
    }

    [Fact]
    public void RefusalsLeaveThePlayerAsItWas()
    {
        GameServer.Player player = Servers.LoggedIn("heroes-refused", AddServants);
        // The new name is the other servant's, so it is refused with 9012, the rename button shows
        // again, and byName stays empty.
        UIRename rename = Rename("侍女0", "侍女1");
        Engine.Until(() => rename.BtnRename.activeSelf, "the rename refusal");
        Assert.Equal(NetMsgError.Instance().GetError(9012), Servers.ShownError());
        Assert.Equal(string.Empty, Mansion.Main.GetServant("侍女0").byName);

        // A name sent from the input (no button click first) is refused the same way, and the
        // input takes a new name again.
        UIRename typed = Screen<UIRename>("Typed");
        // The second screen shares the view and the label, but it has an input and has had no
        // click.
        typed.UIChar = rename.UIChar;
        typed.LbNewName = rename.LbNewName;
        typed.IptName = typed.gameObject.AddComponent<UIInput>();
        Engine.Frames(1);
        typed.SendMessage("OnSubmit");
        // Submitting turns the input off at once, and the refusal turns it on again.
        Assert.False(typed.IptName.enabled);
        Engine.Until(() => typed.IptName.enabled, "the input after the refusal");

        UIItemSynthesis synthesis = Screen<UIItemSynthesis>("ItemSynthesis");
        // The screen's data is set directly from the fragment's table entry, without selecting a
        // fragment first.
        synthesis.InstData = (SynthesisData)BaseItem.SynthesisItemList["明珠碎片"];
        synthesis.SendMessage("Synthesis");
        Engine.Until(() => Servers.ShownError() == NetMsgError.Instance().GetError(9054), "the synthesis refusal");
        // After the refusal the mansion still holds one 玉佩.
        Assert.Equal("1", Mansion.Main.EquipList["玉佩"]);

        UINpcHouse house = Screen<UINpcHouse>("NpcHouse");
        house.NPC = Character(new GameObject("Npc"));
        house.Skill = Screen<UIItem>("Skill");
        // Unlike the develop test, this player has no Level5 setup, and the skill level-up is
        // refused with 9067.
        UINpcHouse.CurNpc = Mansion.Main.GetHero("关羽");
        Engine.Frames(1);
        ulong money = Mansion.Main.money;
        house.SendMessage("SkillLvUp");
        Engine.Until(() => Servers.ShownError() == NetMsgError.Instance().GetError(9067), "the skill level refusal");
        // The skill stays at level 1, and no money is taken on either side.
        Assert.Equal(1, UINpcHouse.CurNpc.instItems[0].Lv);
        Assert.Equal(money, Mansion.Main.money);
        Assert.Equal(money, player.Mansion.money);
    }
}
