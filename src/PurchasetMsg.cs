/*
 * Sends purchase, store, mini-game, payment and stamina requests to the server as numbered
 * packets, and applies the server's replies to shared client state. Each Submit method builds an
 * NPT_REQUEST packet with an ID and its fields, then hands it to NetworkDispatcher. Init registers
 * a parser under the same ID; that parser gets both the reply and the request it answers. Every
 * parser returns early on a nonzero result, then reads fields in a fixed order and writes them
 * into static state such as Mansion.Main, the StoreData lists and the UIStoreList and UIMoneyTree
 * fields. Each read consumes the packet in sequence, so field order and widths must match the
 * server's layout exactly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MxNetwork;

//attention! do not change the name
//be in accord with the server
public class PurchasetMsg
{
    /// <summary>
    /// Prices and ratios for the actions below. Within this class only CureGold is read, by
    /// GetHeroRecover.
    /// </summary>
    public UInt16 UnlockGuardGold;
    public UInt16 RandomDefendGold;
    public UInt16 BuyFloorGold1;
    public UInt16 BuyFloorGold2;
    public UInt16 BuyFloorGold3;
    public UInt16 RecruitGold;
    public UInt16 CureGold;
    public UInt16[] FightRecover;
    public UInt16 WeaponSwapGold;
    public UInt16 EquipSale; //装备出售的换算比例%
    public UInt16 SoulSale; //魂石出售的换算比例%
    public UInt16 SoulPill; //用魂石兑换仙丹的比例%
    public UInt16 SoulMoney; //用魂石兑换金币的比例%
    public UInt32 Recruit10Money;
    public UInt32 Recruit10Gold;

    public UInt32 PillToExp;

    public PurchasetMsg()
    {

    }

    /// <summary>
    /// Created eagerly and returned by Instance(). The constructor is public, so other instances
    /// can be made, but Init and Destroy should be called on this shared one so the same delegates
    /// are added and removed.
    /// </summary>
    private static PurchasetMsg mInstance = new PurchasetMsg();
    public static PurchasetMsg Instance()
    {
        return mInstance;
    }

    /// <summary>
    /// Removes the same ID and handler pairs that Init adds. When a new message is added, update
    /// both lists together.
    /// </summary>
    public void Destroy()
    {
        NetworkDispatcher.Instance.RemoveParser(3001, OnParseSpendGoldList);
        NetworkDispatcher.Instance.RemoveParser(3002, OnParseSpendGold);
        NetworkDispatcher.Instance.RemoveParser(3005, OnParseUnlockGuard);
        NetworkDispatcher.Instance.RemoveParser(3006, OnParseAddGear);
        NetworkDispatcher.Instance.RemoveParser(3008, OnParseIncreaseDefendCount);
        NetworkDispatcher.Instance.RemoveParser(3009, OnParseIncreaseDefendFloor);
        NetworkDispatcher.Instance.RemoveParser(3010, OnParseIncreaseGuardLv);
        NetworkDispatcher.Instance.RemoveParser(3011, OnParseStoreListFunction);
        NetworkDispatcher.Instance.RemoveParser(3012, OnParseStoreListFight);
        NetworkDispatcher.Instance.RemoveParser(3013, OnParseStoreUseItem);
        NetworkDispatcher.Instance.RemoveParser(3014, OnParseFightRecover);
        NetworkDispatcher.Instance.RemoveParser(3015, OnParseStoreListPVP);
        NetworkDispatcher.Instance.RemoveParser(3016, OnParseStoreListPoint);
        NetworkDispatcher.Instance.RemoveParser(3017, OnParseStorePointBuy);
        NetworkDispatcher.Instance.RemoveParser(3018, OnParseStorePointRefresh);
        NetworkDispatcher.Instance.RemoveParser(3019, OnParseMGameGetGold);
        NetworkDispatcher.Instance.RemoveParser(3020, OnParseMGameGetGoldComplete);
        NetworkDispatcher.Instance.RemoveParser(3021, OnParseMGameTurntable);
        NetworkDispatcher.Instance.RemoveParser(3022, OnParseMGameGetTurntable);
        NetworkDispatcher.Instance.RemoveParser(3023, OnParseMGameSpankingStart);
        NetworkDispatcher.Instance.RemoveParser(3024, OnParseMGameSpanking);
        NetworkDispatcher.Instance.RemoveParser(3025, OnParsePaymentGetList);
        NetworkDispatcher.Instance.RemoveParser(3026, OnParsePaymentForGold);
        NetworkDispatcher.Instance.RemoveParser(3027, OnParsePaymentComplete);
        NetworkDispatcher.Instance.RemoveParser(3028, OnParsePaymentGetMoneyTree);
        NetworkDispatcher.Instance.RemoveParser(3029, OnParsePaymentGetTreeReward);
        NetworkDispatcher.Instance.RemoveParser(3030, OnParseActionBuyMax);
    }

    /// <summary>
    /// Binds each reply ID to its parser. This must run before any of the Submit calls below expect
    /// a reply to be handled.
    /// </summary>
    public void Init()
    {
        NetworkDispatcher.Instance.AddParser(3001, OnParseSpendGoldList);
        NetworkDispatcher.Instance.AddParser(3002, OnParseSpendGold);
        NetworkDispatcher.Instance.AddParser(3005, OnParseUnlockGuard);
        NetworkDispatcher.Instance.AddParser(3006, OnParseAddGear);
        NetworkDispatcher.Instance.AddParser(3008, OnParseIncreaseDefendCount);
        NetworkDispatcher.Instance.AddParser(3009, OnParseIncreaseDefendFloor);
        NetworkDispatcher.Instance.AddParser(3010, OnParseIncreaseGuardLv);
        NetworkDispatcher.Instance.AddParser(3011, OnParseStoreListFunction);
        NetworkDispatcher.Instance.AddParser(3012, OnParseStoreListFight);
        NetworkDispatcher.Instance.AddParser(3013, OnParseStoreUseItem);
        NetworkDispatcher.Instance.AddParser(3014, OnParseFightRecover);
        NetworkDispatcher.Instance.AddParser(3015, OnParseStoreListPVP);
        NetworkDispatcher.Instance.AddParser(3016, OnParseStoreListPoint);
        NetworkDispatcher.Instance.AddParser(3017, OnParseStorePointBuy);
        NetworkDispatcher.Instance.AddParser(3018, OnParseStorePointRefresh);
        NetworkDispatcher.Instance.AddParser(3019, OnParseMGameGetGold);
        NetworkDispatcher.Instance.AddParser(3020, OnParseMGameGetGoldComplete);
        NetworkDispatcher.Instance.AddParser(3021, OnParseMGameTurntable);
        NetworkDispatcher.Instance.AddParser(3022, OnParseMGameGetTurntable);
        NetworkDispatcher.Instance.AddParser(3023, OnParseMGameSpankingStart);
        NetworkDispatcher.Instance.AddParser(3024, OnParseMGameSpanking);
        NetworkDispatcher.Instance.AddParser(3025, OnParsePaymentGetList);
        NetworkDispatcher.Instance.AddParser(3026, OnParsePaymentForGold);
        NetworkDispatcher.Instance.AddParser(3027, OnParsePaymentComplete);
        NetworkDispatcher.Instance.AddParser(3028, OnParsePaymentGetMoneyTree);
        NetworkDispatcher.Instance.AddParser(3029, OnParsePaymentGetTreeReward);
        NetworkDispatcher.Instance.AddParser(3030, OnParseActionBuyMax);
    }

    public UInt32 GetHeroRecover(InstCharacter instChar)
    {
        // A missing character, or one below level 10, costs nothing and returns 0 at once.
        if (instChar == null || instChar.Lv < 10) return 0;

        int requestCount = 0;

        return (uint)(requestCount * CureGold);
    }

    #region 购买金魂
    /// <summary>
    /// The request carries only the packet ID; the server answers with the full goods list.
    /// </summary>
    public void SubmitSpendGoldList()
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3001);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    //response
    void OnParseSpendGoldList(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        // On a nonzero result the server refused, and the goods list keeps its previous contents.
        if (pkt.GetPacketResult() != 0) return;

        // The list is cleared first so each reply replaces it instead of appending. The count
        // comes as an Int32. Each PurchaseData.Write call gets the packet by ref and must consume
        // exactly one entry, so the next entry starts where it stopped.
        UIPurchaseSpendGold.Goods.Clear();
        int amount = pkt.ReadInt32();
        for (int i = 0; i < amount; ++i)
        {
            UIPurchaseSpendGold.Goods.Add(PurchaseData.Write(ref pkt));
        }
    }

    public void SubmitSpendGold(PurchaseData data)
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3002);
        // Goods are identified to the server by name only.
        msg.Write(data.name);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    //response
    void OnParseSpendGold(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // Reply layout: new gold balance (UInt64), purchase type (UInt32), reward amount (UInt32),
        // then one more UInt32 that is read to keep the position in step.
        Mansion.Main.gold = pkt.ReadUInt64();
        PurchaseData.PURCHASE_TYPE type = (PurchaseData.PURCHASE_TYPE)pkt.ReadUInt32();
        UInt32 reward = pkt.ReadUInt32();
        UInt32 _2EveryPayCount = pkt.ReadUInt32();
        // The gold balance is replaced outright, while the reward is added to one currency chosen
        // by type. For example, type 黄金 with reward 500 adds 500 to money; type 仙丹 adds to
        // expPill; any other type changes only gold.
        if (type == PurchaseData.PURCHASE_TYPE.黄金)
            Mansion.Main.money += reward;
        else if (type == PurchaseData.PURCHASE_TYPE.仙丹)
            Mansion.Main.expPill += reward;

        // The reply can arrive while the window is closed, so the UI is refreshed only when its
        // instance exists.
        if (UIPurchaseSpendGold.Instance != null)
        {
            UIPurchaseSpendGold.Instance.Refresh();
        }
    }
    #endregion

    #region 宅邸翻倍
    public void SubmitHousePillDouble(byte devIdx)
    {
        // Sends ID 3007 with a single byte index.
        MxNetwork.MxNwkPacket msg = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3007);
        msg.Write(devIdx);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseHousePillDouble(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
    {
        // The reply carries nothing past the result code.
        if (pkt.GetPacketResult() != 0) return;
    }
    #endregion

    #region 解锁守卫
    public void SubmitUnlockGuard(string name)
    {
        MxNetwork.MxNwkPacket msg = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3005);
        // The guard to unlock is named by string.
        msg.Write(name);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    //response
    void OnParseUnlockGuard(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // Reply layout: cost (UInt16), then the absolute gold balance, then the unlocked guard's
        // name. The cost is read only to move past it; the balance comes from the server instead
        // of being computed locally.
        UInt16 cost = pkt.ReadUInt16();
        Mansion.Main.gold = pkt.ReadUInt64();
        string name = pkt.ReadString();

        //add
        Mansion.Main.UnlockGuard(name);

        Date.Instance().UnlockGuarder();
    }
    #endregion

    #region 购买装备
    public void SubmitAddGear(string name)
    {
        MxNetwork.MxNwkPacket msg = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3006);
        msg.Write(name);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    //response
    void OnParseAddGear(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // Same layout as the unlock-guard reply. Exactly one of the named gear is added.
        UInt16 cost = pkt.ReadUInt16();
        Mansion.Main.gold = pkt.ReadUInt64();
        string name = pkt.ReadString();

        Mansion.Main.AddGear(name, 1);
    }
    #endregion

    #region 随机机会+1
    public void SubmitIncreaseDefendCount(int floor, BaseStage.NPC_TYPE type)
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        // The request carries only the packet ID.
        msg.SetPacketID(3008);
        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseIncreaseDefendCount(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // Reply layout: cost (UInt16), gold (UInt64), defend count (byte), bought count (UInt16).
        // Both counts overwrite the local values instead of adding to them.
        UInt16 cost = pkt.ReadUInt16();
        Mansion.Main.gold = pkt.ReadUInt64();
        byte defendCount = pkt.ReadUInt8();
        UInt16 tempDefendCount = pkt.ReadUInt16();

        Mansion.Main.defendData.defendCount = defendCount;
        Mansion.Main.defendData.BuyDefendCount = tempDefendCount;
    }
    #endregion

    #region 随机层数+1
    public void SubmitIncreaseDefendFloor()
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3009);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseIncreaseDefendFloor(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // Here the cost is a UInt32, unlike the UInt16 cost in the neighbouring replies. If the
        // width differs from what the server writes, every later field is misread.
        UInt32 cost = pkt.ReadUInt32();
        Mansion.Main.gold = pkt.ReadUInt64();
        Mansion.Main.defendData.floorCount = pkt.ReadUInt8();
        Mansion.Main.defendData.BuyDefendFloor = pkt.ReadUInt16();
    }
    #endregion

    #region 提升守护战力
    public void SubmitIncreaseGuardLv(string name)
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3010);
        msg.Write(name);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseIncreaseGuardLv(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // The name is read from the request packet, which is the name SubmitIncreaseGuardLv sent.
        // The guard must be found by that old name, because the reply's name replaces it below.
        string name_rq = pkt_rq.ReadString();

        UInt32 cost = pkt.ReadUInt32();
        // This upgrade is paid in expPill, so the reply sets that balance instead of gold.
        Mansion.Main.expPill = pkt.ReadUInt64();
        string name = pkt.ReadString();

        DefendData.GuardInfo guardInfo = null;
        // Linear search; the first guard whose name matches is used.
        foreach (DefendData.GuardInfo info in Mansion.Main.defendData.guardInfos)
        {
            if (info.name.Equals(name_rq))
            {
                guardInfo = info;
                break;
            }
        }

        // The level rises by one locally, and the cost in the reply is stored as the price of the
        // next upgrade.
        guardInfo.lv++;
        guardInfo.buyNextGold = cost;
        guardInfo.name = name;
    }
    #endregion

    #region 商店列表（功能）
    public void SubmitStoreListFunction()
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3011);
        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseStoreListFunction(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // Cleared first so each reply replaces the previous list; entries are keyed by their name.
        StoreData.FunctionList.Clear();

        string tempFuncType = pkt.ReadString();
        // The count is a single byte, so a reply holds at most 255 entries.
        byte count = pkt.ReadUInt8();
        for (UInt16 i = 0; i < count; ++i)
        {
            StoreData data = StoreData.Write(ref pkt);
            StoreData.FunctionList.Add(data.name, data);
        }

        // The store type string is stored only after the list has been rebuilt.
        UIStoreList.StoreFunction = tempFuncType;
    }
    #endregion

    #region 商店列表（战斗）
    public void SubmitStoreListFight()
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3012);
        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseStoreListFight(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        StoreData.FightList.Clear();

        string tempFightType = pkt.ReadString();
        byte count = pkt.ReadUInt8();
        for (UInt16 i = 0; i < count; ++i)
        {
            StoreData data = StoreData.Write(ref pkt);
            StoreData.FightList.Add(data.name, data);
        }

        UIStoreList.StoreFight = tempFightType;
    }
    #endregion

    #region 购买道具并使用
    public void SubmitStoreUseItem(string store, string item)
    {
        // Checks locally before spending: a temporary item is built through Assign.CreatNpc and
        // itemLogic decides whether it can be used. If not, error 9083 is shown and no request is
        // sent.
        BaseStage.NpcInfo npcInfo = new BaseStage.NpcInfo();
        itemLogic itemLogicIns = new itemLogic();
        npcInfo.name = item;
        npcInfo.type = BaseStage.NPC_TYPE.道具;
        itemLogicIns.item = Assign.Instance().CreatNpc(npcInfo);
        if (!itemLogicIns.CheckItemUseable())
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9083);           
            return;
        }

        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3013);
        msg.Write(store);
        msg.Write(item);
        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseStoreUseItem(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // Reply layout: cost (UInt16), then item name. The item is rebuilt and used at slot 0 with
        // a null target.
        UInt16 cost = pkt.ReadUInt16();
        string name = pkt.ReadString();

        /*处理*/
        BaseStage.NpcInfo npcInfo = new BaseStage.NpcInfo();
        itemLogic itemLogicIns = new itemLogic();
        npcInfo.name = name;
        npcInfo.type = BaseStage.NPC_TYPE.道具;
        itemLogicIns.item = Assign.Instance().CreatNpc(npcInfo);
        itemLogicIns.slot = 0;
        itemLogicIns.UseItem(null);

        // Unlike most replies here, this one subtracts the cost from the local gold balance
        // instead of receiving a new absolute balance.
        Mansion.Main.gold -= cost;
    }
    #endregion

    #region 战斗回复
    public void SubmitFightRecover(byte num)
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3014);
        // The amount is sent as one byte.
        msg.Write(num);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseFightRecover(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // The reply echoes the amount, then the cost and the absolute gold balance. The echoed
        // amount is what Room applies.
        byte num = pkt.ReadUInt8();
        UInt16 cost = pkt.ReadUInt16();
        Mansion.Main.gold = pkt.ReadUInt64();

        //process
        Room.Instance().ReceiveRmbRecover(num);
    }
    #endregion

    #region 商店（pvp）
    public void SubmitStoreListPVP()
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3015);
        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseStoreListPVP(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // Both lists are cleared before the two sections are read.
        StoreData.PvPList.Clear();
        BaseItem.PVPItemList.Clear();
        // First section: a one-byte count, followed by that many BaseItem entries.
        int count = pkt.ReadUInt8();
        for (int i = 0; i < count; ++i)
        {
            BaseItem item = BaseItem.Write(ref pkt);
            BaseItem.PVPItemList.Add(item.name, item);
            // The indexer inserts the item or replaces an existing one with the same name in the
            // global item list.
            BaseItem.ItemList[item.name] = item;
        }

        // Second section: a store type string, which is read only to advance, then a one-byte
        // count and that many StoreData entries. The count variable is reused for this second
        // section.
        string tempFightType = pkt.ReadString();
        count = pkt.ReadUInt8();
        for (int i = 0; i < count; ++i)
        {
            StoreData data = StoreData.Write(ref pkt);
            StoreData.PvPList.Add(data.name, data);
        }
    }
    #endregion

    #region 商店列表（点券）
    public void SubmitStoreListPoint()
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3016);
        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseStoreListPoint(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        StoreData.PointList.Clear();
        // Comma-separated refresh times; for example "a,b" becomes two entries. An empty string
        // becomes a single empty entry.
        UIStoreList.StorePointRefreshTimes = pkt.ReadString().Split(',');
        byte count = pkt.ReadUInt8();
        for (int i = 0; i < count; ++i)
        {
            StoreData data = StoreData.Write(ref pkt);
            // Keyed by the name up to the first 'X', so "PotionX5" is stored under "Potion". A
            // name with no 'X' is used whole. OnParseStorePointBuy looks goods up by this trimmed
            // key.
            StoreData.PointList.Add(data.name.Split('X')[0], data);
        }

        // The store type is set after the list is rebuilt.
        UIStoreList.RefreshStoreType = UIStoreList.STORE_TYPE.点券;
    }

    public void SubmitStorePointBuy(string goodsName)
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3017);
        msg.Write(goodsName);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseStorePointBuy(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // Reply layout: goods name, cost (UInt16), point balance (UInt32), a UInt32 maximum, then
        // a one-byte item count. Each item is sent as an InstItem followed by its BaseItem.
        string goodsName = pkt.ReadString();
        UInt16 cost = pkt.ReadUInt16();
        UInt32 curCost = pkt.ReadUInt32();
        UInt32 curMax = pkt.ReadUInt32();
        List<InstItem> items = new List<InstItem>();
        UInt16 itemCount = pkt.ReadUInt8();
        for (UInt16 i = 0; i < itemCount; ++i)
        {
            InstItem instItem = InstItem.Write(ref pkt);
            instItem.Item = BaseItem.Write(ref pkt);
            items.Add(instItem);
        }

        #region 奖励通知
        // The reward label is rebuilt as name + 'X' + cost. For example, "Potion" with cost 5
        // gives "PotionX5", the same form the list keys strip.
        CommunicationMsg.Instance().AddReward(goodsName + 'X' + cost.ToString(), items, true);
        #endregion

        // The point balance is replaced by the value from the reply.
        Mansion.Main.heroPoint = curCost;

        // An entry is marked sold only if its key is still present, since the list may have been
        // rebuilt by a refresh in the meantime.
        if (StoreData.PointList.ContainsKey(goodsName))
        {
            StoreData.PointList[goodsName].isSaled = true;
        }
    }

    public void SubmitStorePointRefresh(bool bAuto)
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3018);
        // The flag travels as a single byte, 1 or 0.
        msg.Write(bAuto ? (byte)1 : (byte)0);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseStorePointRefresh(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        // Uses the same layout and parsing as the 3016 list reply; if one changes, the other must
        // change with it.
        if (pkt.GetPacketResult() != 0) return;

        StoreData.PointList.Clear();
        UIStoreList.StorePointRefreshTimes = pkt.ReadString().Split(',');
        byte count = pkt.ReadUInt8();
        for (int i = 0; i < count; ++i)
        {
            StoreData data = StoreData.Write(ref pkt);
            StoreData.PointList.Add(data.name.Split('X')[0], data);
        }

        UIStoreList.RefreshStoreType = UIStoreList.STORE_TYPE.点券;
    }
    #endregion

    #region 小游戏
    public void SubmitMGameGetGold()
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3019);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseMGameGetGold(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // On success this only sets a static flag on jiebaoshi_ctrl.
        jiebaoshi_ctrl.isBg = true;
    }

    public void SubmitMGameGetGoldComplete(int gold, int money)
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3020);
        // Both amounts are sent as int.
        msg.Write(gold);
        msg.Write(money);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseMGameGetGoldComplete(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // Reply layout: earned gold, total gold, earned money, total money. Only the totals are
        // applied, and they replace the local balances.
        UInt32 earnGold = pkt.ReadUInt32();
        UInt64 gold = pkt.ReadUInt64();
        UInt32 earnMoney = pkt.ReadUInt32();
        UInt64 money = pkt.ReadUInt64();

        Mansion.Main.gold = gold;
        Mansion.Main.money = money;
    }

    public void SubmitMGameGetTurntable()
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        // 3022 fetches the turntable contents; 3021, below, performs a spin.
        msg.SetPacketID(3022);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseMGameGetTurntable(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        TurntableData.CurTurntable = TurntableData.Write(ref pkt);
    }

    public void SubmitMGameTurntable()
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3021);

        NetworkDispatcher.Instance.SendRequestToServer(msg);

        // The index is reset to -1 right after sending, so -1 means "spin pending". A refused spin
        // leaves it at -1.
        TurntableData.ResultIndex = -1;
    }

    void OnParseMGameTurntable(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // Reply layout: result index (Int32), reward type (UInt32), amount (UInt32).
        int resultIndex = pkt.ReadInt32();
        TurntableData.REWARD_TYPE type = (TurntableData.REWARD_TYPE)pkt.ReadUInt32();
        UInt32 count = pkt.ReadUInt32();
        AddReward(type, count);

        // The reward is applied before the index is published, so balances are already updated
        // when the index changes.
        TurntableData.ResultIndex = resultIndex;
    }

    public void SubmitMGameSpankingStart()
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3023);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseMGameSpankingStart(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // The mini-game starts only after the server accepts the request.
        dapigu_ctl.Instance.Begin();
    }

    public void SubmitMGameSpanking(bool successful)
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3024);
        // The outcome travels as one byte, 1 or 0.
        msg.Write(successful ? (byte)1 : (byte)0);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseMGameSpanking(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // The gold balance is replaced, and the count feeds only the reward notice text.
        UInt64 gold = pkt.ReadUInt64();
        UInt32 count = pkt.ReadUInt32();

        CommunicationMsg.Instance().AddReward("宝石X" + count.ToString(), null, true);
        Mansion.Main.gold = gold;
    }

    //helper
    public void AddReward(TurntableData.REWARD_TYPE type, UInt32 count)
    {
        // Maps a reward type to one balance and adds the count to it. An unlisted type changes
        // nothing. 黄金 goes to money, and 宝石 goes to gold.
        switch (type)
        {
            case TurntableData.REWARD_TYPE.黄金:
                Mansion.Main.money += count;
                break;
            case TurntableData.REWARD_TYPE.仙石:
                Mansion.Main.expPill += count;
                break;
            case TurntableData.REWARD_TYPE.令牌:
                Mansion.Main.heroToken += count;
                break;
            case TurntableData.REWARD_TYPE.宝石:
                Mansion.Main.gold += count;
                break;
        }
    }
    #endregion

    #region 充值
    public void SubmitPaymentGetList()
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3025);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParsePaymentGetList(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // Reply layout: type string, one-byte count, StoreDataRMB entries, an Int32 day count, a
        // range string and a receive-date string.
        StoreData.RMBList.Clear();
        string tempRmbType = pkt.ReadString();
        byte count = pkt.ReadUInt8();
        for (UInt16 i = 0; i < count; ++i)
        {
            StoreDataRMB data = StoreDataRMB.WriteRMB(ref pkt);
            // Entries are stored in the shared StoreData.RMBList, keyed by name.
            StoreData.RMBList.Add(data.name , data);
        }
        UIStoreList.StoreRMB = tempRmbType;

        UIMoneyTree.ContinueDays = pkt.ReadInt32();

        string tempRange = pkt.ReadString();
        string tempRecieveDate = pkt.ReadString();

        // Empty strings leave the previous dates unchanged. The range must hold two dates
        // separated by '|', and DateTime.Parse reads each one with the current culture.
        if (!string.IsNullOrEmpty(tempRange))
        {
            UIMoneyTree.StartDate = DateTime.Parse(tempRange.Split('|')[0]);
            UIMoneyTree.OverDate = DateTime.Parse(tempRange.Split('|')[1]);
        }
        if (!string.IsNullOrEmpty(tempRecieveDate))
        {
            UIMoneyTree.RecieveDate = DateTime.Parse(tempRecieveDate);
        }
    }

    public void SubmitPaymentForGold(string item)
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3026);
        msg.Write(item);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParsePaymentForGold(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // Reply layout: serial, product ID, price (double). These go to the SDK's buyGoods with a
        // quantity of 1.
        string serial = pkt.ReadString();
        string productId = pkt.ReadString();
        double price = pkt.ReadDouble();

        // Without an SDK instance the reply is read and nothing else happens.
        if (SDKPluginWrapper.Instance != null)
        {
            //关闭等
            UILoading.Instance.HideLoading();

            // Only for the "MI" SDK type, character info is set before the purchase call.
            if (UIServerList.sdkType.Equals("MI"))
                SDKPluginWrapper.Instance.setCharacterInfo(Mansion.Main.name, Mansion.Main.cid, UIServerList.mCurSelectServer.name, Mansion.Main.lv, Mansion.Main.CurVipInfo.lv, (long)Mansion.Main.gold, string.Empty);

            SDKPluginWrapper.Instance.buyGoods(UIServerList.uid, Mansion.Main.name, Mansion.Main.cid, serial, productId, 1, price);
        }
    }

    public void SubmitPaymentComplete(string serial)
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3027);
        // The serial identifies the payment being confirmed.
        msg.Write(serial);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParsePaymentComplete(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;
        //计费回调重置为false
        SDKPluginWrapper.Instance.paymentSuccessful = false;

        //处理缓存
        byte oldVipLv = Mansion.Main.CurVipInfo.lv;

        // Reply layout: gold, VIP level (byte), first-buy flag (byte), total spent (double),
        // product name, hero flag (byte) with an optional InstCharacter, then a VipContext only
        // when the new level is above 0. Which fields follow depends on these values, so the
        // server must use the same conditions.
        Mansion.Main.gold = pkt.ReadUInt64();
        Mansion.Main.CurVipInfo.lv = pkt.ReadUInt8();
        Mansion.Main.CurVipInfo.hasFirstBuy = (pkt.ReadUInt8() == 0) ? false : true;
        Mansion.Main.CurVipInfo.spendRmb = pkt.ReadDouble();
        string tempProductName = pkt.ReadString();
        if (pkt.ReadUInt8() != 0)//hero
        {
            InstCharacter instChar = InstCharacter.Write(ref pkt);
            // The hero is added only if none with the same bsc.name is already owned.
            if (Mansion.Main.GetHero(instChar.bsc.name) == null)
                Mansion.Main.AddHero(instChar);
        }
        if (Mansion.Main.CurVipInfo.lv > 0)
        {
            Mansion.Main.CurVipInfo.vipContext = VipContext.Write(ref pkt);
            // The reward notice and level-up display appear only when the level changed. For
            // example, going from 2 to 3 shows them, while 3 to 3 only refreshes the context.
            if (Mansion.Main.CurVipInfo.lv != oldVipLv)
            {
                #region 奖励通知
                CommunicationMsg.Instance().AddReward(Mansion.Main.CurVipInfo.vipContext.reward, null, false);
                #endregion

                UIVipContextList.ShowVipLivUp();
            }
        }
        // A purchase whose product name matches this fixed string flags the money tree for
        // refresh.
        if (tempProductName.Equals("摇钱树"))
        {
            UIMoneyTree.NeedRefresh = true;
        }
    }

    public void SubmitPaymentGetMoneyTree()
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3028);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParsePaymentGetMoneyTree(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // Reads the same tail as the 3025 list reply: one StoreDataRMB, the day count, the range
        // string and the receive date, with the same empty-string rules.
        StoreDataRMB storeData = StoreDataRMB.WriteRMB(ref pkt);
        UIMoneyTree.ContinueDays = pkt.ReadInt32();
        string tempRange = pkt.ReadString();
        string tempRecieveDate = pkt.ReadString();

        UIMoneyTree.MoneyTreeData = storeData;
        if (!string.IsNullOrEmpty(tempRange))
        {
            UIMoneyTree.StartDate = DateTime.Parse(tempRange.Split('|')[0]);
            UIMoneyTree.OverDate = DateTime.Parse(tempRange.Split('|')[1]);
        }
        if (!string.IsNullOrEmpty(tempRecieveDate))
        {
            UIMoneyTree.RecieveDate = DateTime.Parse(tempRecieveDate);
        }
    }

    public void SubmitPaymentGetTreeReward()
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3029);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParsePaymentGetTreeReward(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;

        // The reply carries only the new gold balance, which replaces the local one.
        Mansion.Main.gold = pkt.ReadUInt64();
    }
    #endregion

    #region 补充体力
    public void SubmitActionBuyMax()
    {
        MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
        msg.SetPacketID(3030);

        NetworkDispatcher.Instance.SendRequestToServer(msg);
    }

    void OnParseActionBuyMax(MxNwkPacket pkt, MxNwkPacket pkt_rq)
    {
        if (pkt.GetPacketResult() != 0) return;
        // The stamina value is read as a float, and the last-use time is stamped with the local
        // clock instead of a time from the server.
        Mansion.Main.actionData.curNum = pkt.ReadFloat();
        Mansion.Main.actionData.lastUseTime = DateTime.Now;
    }

    #endregion
}
