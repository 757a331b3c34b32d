/*
 * Each test logs in a fresh player whose server-side Mansion is shaped by a setup delegate. It
 * then builds only the bare UI objects a screen reads. A purchase is triggered through
 * SendMessage, a click or a direct PurchasetMsg call, and Engine.Until waits for the reply.
 * Results are checked both on the client's Mansion.Main and on the server's player record, so each
 * test shows that the two agree. Static store lists are cleared before a store opens, so rows left
 * by earlier tests cannot satisfy the child counts. Refusals are recognised by the error text a
 * message box shows, looked up by code through NetMsgError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Defence purchases, recovery, PvP store, stores, payment, stamina and guards,
/// mini-games: the requests of PurchasetMsg.</summary>
public class PurchaseTests
{
    /// <summary>A player made on the server and changed there before it logs in through the login scene.</summary>
    static GameServer.Player Enter(Action<Mansion> setup)
    {
        // A ten-character GUID prefix keeps the accounts apart, so each test gets a new player.
        return Servers.LoggedIn("p" + Guid.NewGuid().ToString("N").Substring(0, 10), setup);
    }

    static T View<T>(string name, GameObject parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            // Parenting puts the view where lookups under the parent object can reach it.
            go.transform.parent = parent.transform;
        }
        return go.AddComponent<T>();
    }

    static GameObject Object(string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        return go;
    }

    static void Refused(uint code)
    {
        // Passes once any open error box shows the text registered for the code. Any is used
        // because boxes from earlier refusals may still be open.
        Engine.Until(() => UIShowMsgError.Instance.GetComponentsInChildren<Msgbx>().Any(b => b.Msg.text == NetMsgError.Instance().GetError(code)), "refusal " + code);
    }

    /// <summary>A store screen of one type, with a row prefab whose UIStoreItem shows the name.</summary>
    static UIStoreList Store(UIStoreList.STORE_TYPE type)
    {
        // The row prefab carries both UIStoreItem and UIPvPStoreItem, so one prefab serves the
        // ordinary stores and the PvP decoy store.
        GameObject prefab = EngineLoop.Prefab("Row");
        UIStoreItem item = prefab.AddComponent<UIStoreItem>();
        item.LbName = View<UILabel>("Name", prefab);
        new GameObject("Head").transform.parent = prefab.transform;
        prefab.AddComponent<UIPvPStoreItem>().StoreItem = item;
        UIStoreList list = View<UIStoreList>("Store" + type);
        list.StoreType = type;
        list.LbRefreshTimes = new UILabel[0];
        list.Grid = View<UIGrid>("Grid", list.gameObject);
        list.PrefabStoreItem = item;
        return list;
    }

    static GameObject Row(UIStoreList list, string name)
    {
        // Fails the test at once if the store made no row with that name.
        Transform row = list.Grid.transform.FindChild(name);
        Assert.NotNull(row);
        return row.gameObject;
    }

    [Fact]
    public void DefenceCountFloorAndGuardLevelAreBought()
    {
        GameServer.Player player = Enter(m =>
        {
            // Gold 100 pays for one more guard and one more floor and ends at 30, so the two
            // purchases cost 70 together. The pills pay for the guard level.
            m.gold = 100;
            m.expPill = 150;
            m.defendData.guardInfos.Add(new DefendData.GuardInfo { name = "刀盾卫", buyNextGold = 100 });
        });
        UIDefendData defend = View<UIDefendData>("Defend");
        defend.LbDefendCount = View<UILabel>("DefendCount", defend.gameObject);
        defend.LbFloorCount = View<UILabel>("FloorCount", defend.gameObject);
        // The screen asks for the defence data by itself, and purchases wait until that data is
        // in.
        Engine.Until(() => Mansion.Main.defendData != null, "the defence data");

        defend.gameObject.SendMessage("BuyDefendCount");
        // The count moves from the server's start value of 6 to 7.
        Engine.Until(() => defend.LbDefendCount.text == "7", "one more guard");
        defend.gameObject.SendMessage("BuyDefendFloor");
        Engine.Until(() => defend.LbFloorCount.text == "2", "one more floor");
        Assert.Equal(30ul, Mansion.Main.gold);
        Assert.Equal(7, player.Mansion.defendData.defendCount);
        Assert.Equal(2, player.Mansion.defendData.floorCount);

        UIDefendDataGird guard = View<UIDefendDataGird>("刀盾卫");
        guard.InstInfo = Mansion.Main.defendData.guardInfos.Single();
        guard.LbQuality = View<UILabel>("Quality", guard.gameObject);
        // The level-up is paid in experience pills, 150 down to 50. The quality label then shows
        // level 2.
        guard.gameObject.SendMessage("BuyLvUp");
        Engine.Until(() => guard.LbQuality.text == "2", "the guard's next level");
        Assert.Equal(50ul, Mansion.Main.expPill);
        Assert.Equal(2, player.Mansion.defendData.guardInfos.Single().lv);
    }

    [Fact]
    public void RecoveryHealsTheHeroForGems()
    {
        GameServer.Player player = Enter(m => m.gold = 100);
        Room room = View<Room>("Room");
        // Room and hero logic are disabled so that their per-frame updates do not run.
        room.enabled = false;
        room.HeroDate = View<GuarderLogic>("ObjHero");
        room.HeroDate.enabled = false;
        room.HeroDate.AnimSlot = Object("Slot");
        room.HeroDate.AnimSlot.transform.parent = room.HeroDate.transform;
        BaseCharacter bsc = new BaseCharacter { name = "关羽" };
        bsc.attributes[(int)BaseCharacter.ATTI_TYPE.生命] = 300;
        room.HeroDate.attribute = new AssignLiving { attribute = new InstCharacter { bsc = bsc, name = "关羽" } };
        // Life 10 of 300. The half recovery adds 150 for a total of 160, the full one fills to
        // 300, and together they take 30 of the 100 gold.
        room.HeroDate.HP = 10;

        room.gameObject.SendMessage("RmbRecover");
        Engine.Until(() => room.HeroDate.HP == 160, "half of the life back");
        room.gameObject.SendMessage("RmbRecoverFull");
        Engine.Until(() => room.HeroDate.HP == 300, "all of the life back");
        Assert.Equal(70ul, Mansion.Main.gold);
        Assert.Equal(70ul, player.Mansion.gold);
    }

    [Fact]
    public void PvPStoreListsDecoysForTheDefence()
    {
        Enter(m => { });
        // Cleared so that the wait for three entries counts only this reply. The item-table
        // entries are removed so the reply has to add them back with their types.
        StoreData.PvPList.Clear();
        BaseItem.PVPItemList.Clear();
        foreach (string name in new[] { "痒痒粉", "臭鸡蛋", "初级押注" })
        {
            BaseItem.ItemList.Remove(name);
        }
        // A defence info object for the chosen decoy to be added to. It is static and is set back
        // to null at the end.
        UIPvPDefendInfo.instDefendInfo = new PvPDefendInfo();
        UIPvPDefendInfo defend = View<UIPvPDefendInfo>("PvP");
        defend.GridSpoof = View<UIGrid>("Spoofs", defend.gameObject);
        defend.PrefabSpoof = EngineLoop.Prefab("Spoof").AddComponent<UIPvPShowSpoof>();
        defend.gameObject.SendMessage("FightReady");
        Engine.Until(() => StoreData.PvPList.Count == 3, "the PvP store");
        Assert.Equal(BaseItem.ITEM_TYPE.对赌, BaseItem.PVPItemList["初级押注"].itemType);

        UIStoreList spoofs = Store(UIStoreList.STORE_TYPE.恶搞);
        // Only two of the three PvP entries become rows in the decoy store.
        Engine.Until(() => spoofs.Grid.transform.childCount == 2, "the decoy rows");
        Engine.Frames(1);
        // Row names are an index followed by the item name. Adding the decoy creates a child with
        // that item's name in the defence grid.
        Row(spoofs, "01臭鸡蛋").SendMessage("AddSpoof");
        Assert.NotNull(defend.GridSpoof.transform.FindChild("臭鸡蛋"));
        UIPvPDefendInfo.instDefendInfo = null;
    }

    [Fact]
    public void StoresListSellPointGoodsAndSpendGemsOnGold()
    {
        GameServer.Player player = Enter(m =>
        {
            m.heroPoint = 120;
            m.gold = 50;
        });
        // Cleared so that the function store is fetched and filled anew.
        StoreData.FunctionList.Clear();
        UIStoreList function = Store(UIStoreList.STORE_TYPE.功能);
        Engine.Until(() => function.Grid.transform.childCount == 2, "the function store");
        Assert.Equal("功能", UIStoreList.StoreFunction);

        UIStoreList point = Store(UIStoreList.STORE_TYPE.点券);
        Engine.Until(() => point.Grid.transform.childCount == 3, "the point store");
        ulong money = Mansion.Main.money;
        // Buying 黄金 takes 100 hero points, 120 down to 20, and adds 5000 money.
        Row(point, "黄金").SendMessage("Purchase");
        Engine.Until(() => StoreData.PointList["黄金"].isSaled, "the bought goods");
        Assert.Equal(20u, Mansion.Main.heroPoint);
        Assert.Equal(money + 5000, Mansion.Main.money);
        Assert.Equal(money + 5000, player.Mansion.money);
        // Refresh clears the sold mark on the bought goods.
        point.gameObject.SendMessage("Refresh");
        Engine.Until(() => !StoreData.PointList["黄金"].isSaled, "the refreshed store");

        // Goods is static. Clearing it makes the screen ask the server for its offers again.
        UIPurchaseSpendGold.Goods.Clear();
        UIPurchaseSpendGold spend = View<UIPurchaseSpendGold>("SpendGold");
        spend.Grid = View<UIGrid>("Grid", spend.gameObject);
        spend.Prefab = EngineLoop.Prefab("Goods").AddComponent<UIPurchaseGoldGoods>();
        Engine.Until(() => spend.Grid.transform.childCount == 3, "the gold offers");
        GameObject first = spend.Grid.transform.GetChild(0).gameObject;
        // Only the first of the three gold offers is shown. Buying it for 10 gold, 50 down to 40,
        // adds 10000 money, hides that offer and shows the second.
        Assert.Equal(new[] { true, false, false }, Enumerable.Range(0, 3).Select(i => spend.Grid.transform.GetChild(i).gameObject.activeSelf));
        first.SendMessage("Purchase");
        Engine.Until(() => Mansion.Main.gold == 40, "the spent gems");
        Assert.Equal(money + 15000, Mansion.Main.money);
        Assert.True(spend.Grid.transform.GetChild(1).gameObject.activeSelf);
        Assert.False(first.activeSelf);
        Assert.Equal(40ul, player.Mansion.gold);
    }

    [Fact]
    public void PaymentListsProductsAndAPurchaseStaysUnpaid()
    {
        GameServer.Player player = Enter(m => { });
        StoreData.RMBList.Clear();
        UIStoreList rmb = Store(UIStoreList.STORE_TYPE.RMB);
        Engine.Until(() => rmb.Grid.transform.childCount == 2, "the payment products");
        Assert.Equal("RMB", UIStoreList.StoreRMB);
        // Listing the payment products also fills the money tree data.
        Assert.Equal("摇钱树", UIMoneyTree.MoneyTreeData.name);

        // Cleared so that the tree screen asks for the data itself. For this player it shows the
        // not-bought object.
        UIMoneyTree.MoneyTreeData = null;
        UIMoneyTree tree = View<UIMoneyTree>("MoneyTree");
        tree.ObjNotBuy = Object("NotBuy", false);
        Engine.Until(() => UIMoneyTree.MoneyTreeData != null && tree.ObjNotBuy.activeSelf, "the money tree, not bought");

        ulong gold = Mansion.Main.gold;
        Row(rmb, "rmb6").SendMessage("Purchase");
        // The SDK callback reports a serial that the server refuses with 9056. Gold stays as it
        // was and the first-purchase flag stays unset.
        SDKPluginWrapper.Instance.buyGoodsCBFunc("unpaid-serial,true");
        Refused(9056);
        Assert.Equal(gold, Mansion.Main.gold);
        Assert.Equal(gold, player.Mansion.gold);
        Assert.False(player.Mansion.CurVipInfo.hasFirstBuy);
        // Set back, because the wrapper is a shared instance.
        SDKPluginWrapper.Instance.paymentSuccessful = false;
    }

    [Fact]
    public void StaminaIsBoughtAndAGuardUnlocked()
    {
        GameServer.Player player = Enter(m =>
        {
            m.gold = 200;
            // Stamina 5 of 60 is filled to the maximum for 10 gold, so 200 becomes 190 before the
            // unlock.
            m.actionData.maxNum = 60;
            m.actionData.curNum = 5;
            m.actionData.buyMaxGold = 10;
            m.actionData.raiseTime = 10;
        });
        UIActionData action = View<UIActionData>("Action");
        action.LbCurNum = View<UILabel>("CurNum", action.gameObject);
        action.gameObject.SendMessage("BuyMax");
        Engine.Until(() => action.LbCurNum.text == "60", "the full stamina");
        Assert.Equal(60f, player.Mansion.actionData.curNum);

        BtnUnLock unlock = View<BtnUnLock>("Unlock");
        unlock.Hero = View<UICharacter>("Guard");
        unlock.Hero.enabled = false;
        unlock.Hero.InstChar = new InstCharacter { bsc = new BaseCharacter { name = "刀盾卫" }, name = "刀盾卫" };
        unlock.EnableTarget = Object("Unlocked", false);
        unlock.LbSpendUnlock = View<UILabel>("Spend", unlock.gameObject);
        // One frame runs so that the button is set up before it is clicked.
        Engine.Frames(1);
        UICamera.Click(unlock.gameObject);
        Engine.Until(() => unlock.EnableTarget.activeSelf, "the unlocked guard");
        Assert.False(unlock.gameObject.activeSelf);
        Assert.Equal(90ul, Mansion.Main.gold);
        // The unlock costs 100, taking gold from 190 to 90, and the spend label shows that
        // difference.
        Assert.Equal((190 - 90).ToString(), unlock.LbSpendUnlock.text);
        Assert.True(player.Mansion.GetGuard("刀盾卫").unlock);
        Assert.Equal(90ul, player.Mansion.gold);
    }

    [Fact]
    public void MiniGamesGiveTheirRewards()
    {
        GameServer.Player player = Enter(m => m.gold = 0);
        dapigu_ctl spanking = View<dapigu_ctl>("Spanking");
        // With a count range of 1 to 2 and a 0.2 second limit, a single hit earns the 10-gold
        // reward.
        spanking.TimeLimit = 0.2f;
        spanking.CountRange = new Vector2(1, 2);
        // Labels and report objects are shared, so the game has something to write to without
        // building a full screen.
        spanking.Millisecond = spanking.textHitNum = spanking.jieshao_cishu = spanking.shibai_cishu = View<UILabel>("Label", spanking.gameObject);
        spanking.Second = View<UILabel>("Second", spanking.gameObject);
        spanking.report = spanking.shibai = spanking.chenggong = spanking.cishuLable = Object("Report");
        dapigu_startbtn start = View<dapigu_startbtn>("Start");
        start.btn = start.pingbi = Object("Button");
        dapigu_click hit = View<dapigu_click>("Hit");
        hit.ase = View<TweenPosition>("Tween");
        hit.head1 = View<UISprite>("Head");
        hit.mother = spanking.gameObject;
        Engine.Frames(1);
        UICamera.Click(start.gameObject);
        Engine.Until(() => spanking.Second.text != "", "the spanking start");
        UICamera.Click(hit.gameObject);
        Engine.Until(() => Mansion.Main.gold == 10, "the spanking reward");

        jiebaoshi_ctrl gems = View<jiebaoshi_ctrl>("Gems");
        gems.DropItem = new List<GameObject>();
        gems.DropCount = new List<int>();
        gems.myTimer = 1f;
        gems.meizi_pos = gems.meizi_pos2 = gems.report = Object("Girl");
        gems.sec = gems.mmsec = gems.XunyunCDLable = gems.ReportNumber = View<UILabel>("Label", gems.gameObject);
        Caibaishi_start dig = View<Caibaishi_start>("Dig");
        dig.mother = gems.gameObject;
        dig.pingbi = dig.pingbi2 = Object("Blocker");
        Engine.Frames(1);
        UICamera.Click(dig.gameObject);
        Engine.Until(() => jiebaoshi_ctrl.isBg, "the gem digging start");
        gems.SendMessage("HitBaoShi_Big");
        // Digging the big gem pays 3 gold, taking the total from 10 to 13.
        Engine.Until(() => Mansion.Main.gold == 13, "the gems dug");

        TurntableData.CurTurntable = null;
        zhuanpan_ctrl wheel = View<zhuanpan_ctrl>("Wheel");
        wheel.zhuanpan = wheel.report = Object("Disc");
        wheel.tips = View<UILabel>("Tips", wheel.gameObject);
        wheel.JiangpingItem = EngineLoop.Prefab("Prize");
        wheel.JiangpingItem.AddComponent<zhuanpan_jiangping>();
        wheel.JiangpingRoot = Object("Prizes");
        // Ten prize rows are built from the prefab once the wheel's data arrives.
        Engine.Until(() => wheel.JiangpingRoot.transform.childCount == 10, "the wheel's prizes");
        ulong money = Mansion.Main.money;
        UICamera.Click(wheel.gameObject);
        // A second touch while the wheel still turns to the result asks for no other spin.
        Engine.Until(() => TurntableData.ResultIndex != -1, "the wheel's result");
        // One frame passes after the result, so the second touch lands while the wheel is still
        // turning.
        Engine.Frames(1);
        UICamera.Click(wheel.gameObject);
        Engine.Until(() => wheel.tips.text != "", "the wheel's stop");
        // The wheel lands on 1000 money. Gold stays at 13 from the earlier games.
        Assert.Equal("恭喜您获得黄金共计 1000个黄金!", wheel.tips.text);
        Assert.Equal(money + 1000, Mansion.Main.money);
        Assert.Equal(13ul, player.Mansion.gold);
        Assert.Equal(money + 1000, player.Mansion.money);
    }

    [Fact]
    public void RefusedPurchasesLeaveThePlayerAsItWas()
    {
        // Low gold, no pills and 100 hero points set the player up for the five refusals below.
        // The end checks that none of them changed the client or the server.
        GameServer.Player player = Enter(m =>
        {
            m.gold = 5;
            m.expPill = 0;
            m.heroPoint = 100;
            m.defendData.guardInfos.Add(new DefendData.GuardInfo { name = "弓弩卫", buyNextGold = 100 });
        });
        CharacterMsg.Instance().SubmitGetDefendData();
        Engine.Until(() => Mansion.Main.defendData != null, "the defence data");

        // Each request waits for its own code before the next is sent, so each refusal is matched
        // to its request.
        PurchasetMsg.Instance().SubmitIncreaseDefendCount(1, BaseStage.NPC_TYPE.护卫);
        Refused(9048);
        PurchasetMsg.Instance().SubmitIncreaseGuardLv("弓弩卫");
        Refused(9051);
        PurchasetMsg.Instance().SubmitStorePointBuy("点券3");
        Refused(9058);
        PurchasetMsg.Instance().SubmitMGameSpanking(true);
        Refused(9056);
        PurchasetMsg.Instance().SubmitPaymentGetTreeReward();
        Refused(9102);
        Assert.Equal(6, Mansion.Main.defendData.defendCount);
        Assert.Equal(1, Mansion.Main.defendData.guardInfos.Single().lv);
        Assert.Equal(5ul, Mansion.Main.gold);
        Assert.Equal(100u, Mansion.Main.heroPoint);
        Assert.Equal(5ul, player.Mansion.gold);
        Assert.Equal(6, player.Mansion.defendData.defendCount);
    }
}
