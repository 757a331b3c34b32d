// Stand-in for the game server: the requests of PurchasetMsg (stores, gold spending, defence
// purchases, recovery, stamina, mini-games, payment), with the goods of Data/Store.json. A purchase
// with real money stays unpaid: nothing here marks a payment as paid.
using System;
using System.Collections.Generic;
using System.Linq;
using MxNetwork;

namespace GameServer
{
    /// <summary>The records of Data/Store.json.</summary>
    public class StoreRecords
    {
        public class Shop<T>
        {
            public string Type;
            public List<BaseItem> Items = new List<BaseItem>();
            public List<T> Goods;
        }

        public uint DefendCountGold, DefendFloorGold;
        public uint GuardLvPill;
        public ushort[] FightRecoverGold;
        public uint SpankingGems;
        public List<PurchaseData> SpendGold;
        public Shop<StoreData> Function, Fight, Pvp, Point;
        public List<TurntableData.RewardInfo> Turntable;
        public Shop<StoreDataRMB> Payment;

        public static readonly StoreRecords Data = DataFiles.Load<StoreRecords>("Store.json");
    }

    public partial class Player
    {
        /// <summary>The ids of the point store goods bought since its last refresh.</summary>
        public readonly HashSet<string> PointsBought = new HashSet<string>();
        /// <summary>The mini-game started and not yet finished (its start packet id), or 0.</summary>
        public uint MiniGame;
        /// <summary>The turntable spins made: the next stops on the next slot.</summary>
        public int Spins;
    }

    public partial class Server
    {
        static StoreRecords Store => StoreRecords.Data;

        partial void RegisterPurchase()
        {
            On((PACKET_DEFINE)3001u, (s, rq, r) =>
            {
                r.Write(Store.SpendGold.Count);
                foreach (PurchaseData data in Store.SpendGold)
                {
                    PurchaseData.Read(data, ref r);
                }
            });
            On((PACKET_DEFINE)3002u, SpendGold);
            On((PACKET_DEFINE)3005u, UnlockGuard);
            On((PACKET_DEFINE)3006u, AddGear);
            // The client reads nothing from the answer to the pill house double.
            On((PACKET_DEFINE)3007u, (s, rq, r) => { });
            On((PACKET_DEFINE)3008u, (s, rq, r) => IncreaseDefend(s, r, false));
            On((PACKET_DEFINE)3009u, (s, rq, r) => IncreaseDefend(s, r, true));
            On((PACKET_DEFINE)3010u, IncreaseGuardLv);
            On((PACKET_DEFINE)3011u, (s, rq, r) => WriteShop(Store.Function, r, null));
            On((PACKET_DEFINE)3012u, (s, rq, r) => WriteShop(Store.Fight, r, null));
            On((PACKET_DEFINE)3013u, StoreUseItem);
            On((PACKET_DEFINE)3014u, FightRecover);
            On((PACKET_DEFINE)3015u, (s, rq, r) =>
            {
                r.Write((byte)Store.Pvp.Items.Count);
                foreach (BaseItem item in Store.Pvp.Items)
                {
                    BaseItem.Read(item, ref r);
                }
                WriteShop(Store.Pvp, r, null);
            });
            On((PACKET_DEFINE)3016u, (s, rq, r) => WriteShop(Store.Point, r, s.Player.PointsBought));
            On((PACKET_DEFINE)3017u, StorePointBuy);
            On((PACKET_DEFINE)3018u, (s, rq, r) =>
            {
                s.Player.PointsBought.Clear();
                WriteShop(Store.Point, r, s.Player.PointsBought);
            });
            On((PACKET_DEFINE)3019u, (s, rq, r) => s.Player.MiniGame = 3019u);
            On((PACKET_DEFINE)3020u, GemGameComplete);
            On((PACKET_DEFINE)3021u, Turntable);
            On((PACKET_DEFINE)3022u, (s, rq, r) =>
            {
                TurntableData wheel = new TurntableData();
                wheel.RewardList.AddRange(Store.Turntable);
                TurntableData.Read(wheel, ref r);
            });
            On((PACKET_DEFINE)3023u, (s, rq, r) => s.Player.MiniGame = 3023u);
            On((PACKET_DEFINE)3024u, Spanking);
            On((PACKET_DEFINE)3025u, (s, rq, r) =>
            {
                r.Write(Store.Payment.Type);
                r.Write((byte)Store.Payment.Goods.Count);
                foreach (StoreDataRMB data in Store.Payment.Goods)
                {
                    StoreDataRMB.Read(data, ref r);
                }
                WriteMoneyTreeState(r);
            });
            On((PACKET_DEFINE)3026u, PaymentForGold);
            // Only the payment SDK (on Android) pays, and nothing here does: no serial is paid.
            On((PACKET_DEFINE)3027u, (s, rq, r) => throw new Refusal(9056));
            On((PACKET_DEFINE)3028u, (s, rq, r) =>
            {
                StoreDataRMB.Read(Store.Payment.Goods.First(g => g.name == "摇钱树"), ref r);
                WriteMoneyTreeState(r);
            });
            // The money tree is a purchase with real money, so it is never bought here.
            On((PACKET_DEFINE)3029u, (s, rq, r) => throw new Refusal(9102));
            On((PACKET_DEFINE)3030u, ActionBuyMax);
        }

        /// <summary>Gives a reward by its kind, as the client's AddReward names them.</summary>
        static void Reward(Mansion mansion, string kind, uint count)
        {
            switch (kind)
            {
                case "黄金": mansion.money += count; break;
                case "宝石": mansion.gold += count; break;
                case "仙石": case "仙丹": mansion.expPill += count; break;
                case "令牌": mansion.heroToken += count; break;
                case "点券": mansion.heroPoint += count; break;
            }
        }

        /// <summary>A store list: its type, then its goods; sold marks the goods bought.</summary>
        static void WriteShop(StoreRecords.Shop<StoreData> shop, MxNwkPacket reply, HashSet<string> sold)
        {
            reply.Write(shop.Type);
            reply.Write((byte)shop.Goods.Count);
            foreach (StoreData goods in shop.Goods)
            {
                StoreData.Read(new StoreData { id = goods.id, name = goods.name, gold = goods.gold, count = goods.count, isSaled = sold != null && sold.Contains(goods.id) }, ref reply);
            }
        }

        /// <summary>The days bought in a row, the bought range and the last reward date: never bought.</summary>
        static void WriteMoneyTreeState(MxNwkPacket reply)
        {
            reply.Write(0);
            reply.Write(string.Empty);
            reply.Write(string.Empty);
        }

        void SpendGold(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            string name = request.ReadString();
            PurchaseData data = Store.SpendGold.FirstOrDefault(g => g.name == name) ?? throw new Refusal(9079);
            Pay(mansion, 0, data.gold);
            Reward(mansion, data.type.ToString(), data.count);
            const int type = (int)VipContext.INFO_TYPE.兑换黄金;
            int useNum = ++mansion.CurVipInfo.instInfos[type].useNum;
            // The use count of the offer goes as the VIP info update, so the screen shows the next offer.
            Push(session, PACKET_DEFINE._1048_UPDATE_VIP_INFO, m =>
            {
                m.Write((uint)type);
                m.Write(useNum);
                m.Write(mansion.CurVipInfo.instInfos[type].buyNum);
                m.Write(TimeSpan.Zero.ToString());
                m.Write(0u);
            });
            reply.Write(mansion.gold);
            reply.Write((uint)data.type);
            reply.Write(data.count);
            reply.Write((uint)useNum);
        }

        void UnlockGuard(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            string name = request.ReadString();
            if (Tables.Guards.All(g => g.name != name))
            {
                throw new Refusal(9035);
            }
            if (mansion.GetGuard(name) != null && mansion.GetGuard(name).unlock)
            {
                throw new Refusal(9020);
            }
            ushort cost = Tables.Settings.UnlockGuardGold;
            Pay(mansion, 0, cost);
            mansion.UnlockGuard(name);
            // An unlocked guard joins the defence, where its level can be bought.
            if (mansion.defendData.guardInfos.All(g => g.name != name))
            {
                mansion.defendData.guardInfos.Add(new DefendData.GuardInfo { name = name, buyNextGold = Store.GuardLvPill });
            }
            reply.Write(cost);
            reply.Write(mansion.gold);
            reply.Write(name);
        }

        void AddGear(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            string name = request.ReadString();
            BaseEquip gear = Tables.Gear.FirstOrDefault(g => g.name == name) ?? throw new Refusal(9038);
            Pay(mansion, 0, gear.costGold);
            mansion.AddGear(name, 1);
            reply.Write((ushort)gear.costGold);
            reply.Write(mansion.gold);
            reply.Write(name);
        }

        /// <summary>One more guard in the defence, or one more floor, for its price in gems: the reply
        /// carries the price (two bytes for a guard, four for a floor), the gems and the new count.</summary>
        void IncreaseDefend(Session session, MxNwkPacket reply, bool floor)
        {
            Mansion mansion = session.Player.Mansion;
            DefendData defend = mansion.defendData;
            uint cost = floor ? Store.DefendFloorGold : Store.DefendCountGold;
            Pay(mansion, 0, cost);
            if (floor)
            {
                reply.Write(cost);
            }
            else
            {
                reply.Write((ushort)cost);
            }
            reply.Write(mansion.gold);
            reply.Write(floor ? ++defend.floorCount : ++defend.defendCount);
            reply.Write((ushort)(floor ? defend.BuyDefendFloor = cost : defend.BuyDefendCount = cost));
        }

        /// <summary>A guard's next level costs its shown price in 仙石; the reply carries the next price.</summary>
        void IncreaseGuardLv(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            string name = request.ReadString();
            DefendData.GuardInfo info = mansion.defendData.guardInfos.FirstOrDefault(g => g.name == name) ?? throw new Refusal(9035);
            if (mansion.expPill < info.buyNextGold)
            {
                throw new Refusal(9051);
            }
            mansion.expPill -= info.buyNextGold;
            info.lv++;
            info.buyNextGold = Store.GuardLvPill;
            reply.Write(info.buyNextGold);
            reply.Write(mansion.expPill);
            reply.Write(info.name);
        }

        void StoreUseItem(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            string store = request.ReadString();
            string item = request.ReadString();
            StoreRecords.Shop<StoreData> shop = store == Store.Fight.Type ? Store.Fight : Store.Function;
            StoreData goods = shop.Goods.FirstOrDefault(g => g.id == item) ?? throw new Refusal(9079);
            Pay(session.Player.Mansion, 0, goods.gold);
            reply.Write(goods.gold);
            reply.Write(goods.name);
        }

        void FightRecover(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            byte num = request.ReadUInt8();
            ushort cost = Store.FightRecoverGold[num == 0 ? 0 : 1];
            Pay(session.Player.Mansion, 0, cost);
            reply.Write(num);
            reply.Write(cost);
            reply.Write(session.Player.Mansion.gold);
        }

        /// <summary>A point store good, named "KINDXCOUNT", costs its price in 点券 and sells once until a refresh.</summary>
        void StorePointBuy(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            string id = request.ReadString();
            StoreData goods = Store.Point.Goods.FirstOrDefault(g => g.id == id) ?? throw new Refusal(9079);
            if (session.Player.PointsBought.Contains(id))
            {
                throw new Refusal(9080);
            }
            if (mansion.heroPoint < goods.gold)
            {
                throw new Refusal(9058);
            }
            mansion.heroPoint -= goods.gold;
            string[] kind = goods.name.Split('X');
            Reward(mansion, kind[0], uint.Parse(kind[1]));
            session.Player.PointsBought.Add(id);
            reply.Write(kind[0]);
            reply.Write(ushort.Parse(kind[1]));
            reply.Write(mansion.heroPoint);
            reply.Write(mansion.heroPoint);
            reply.Write((byte)0);
        }

        /// <summary>Ends the mini-game that the start packet began; one without a start is refused.</summary>
        static void EndMiniGame(Player player, uint start)
        {
            if (player.MiniGame != start)
            {
                throw new Refusal(9056);
            }
            player.MiniGame = 0;
        }

        void GemGameComplete(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            EndMiniGame(session.Player, 3019u);
            uint gems = (uint)Math.Max(0, request.ReadInt32());
            uint money = (uint)Math.Max(0, request.ReadInt32());
            mansion.gold += gems;
            mansion.money += money;
            reply.Write(gems);
            reply.Write(mansion.gold);
            reply.Write(money);
            reply.Write(mansion.money);
        }

        /// <summary>The wheel stops on its slots in turn, one further each spin.</summary>
        void Turntable(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            TurntableData.RewardInfo slot = Store.Turntable[session.Player.Spins++ % Store.Turntable.Count];
            Reward(session.Player.Mansion, slot.rewardType.ToString(), slot.rewardCount);
            reply.Write(slot.index);
            reply.Write((uint)slot.rewardType);
            reply.Write(slot.rewardCount);
        }

        void Spanking(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            EndMiniGame(session.Player, 3023u);
            uint gems = request.ReadUInt8() != 0 ? Store.SpankingGems : 0u;
            session.Player.Mansion.gold += gems;
            reply.Write(session.Player.Mansion.gold);
            reply.Write(gems);
        }

        /// <summary>Answers a payment's serial for the payment SDK; the payment stays unpaid.</summary>
        void PaymentForGold(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            string id = request.ReadString();
            StoreDataRMB product = Store.Payment.Goods.FirstOrDefault(g => g.id == id) ?? throw new Refusal(9079);
            reply.Write(Guid.NewGuid().ToString("N"));
            reply.Write(product.id);
            reply.Write(product.rmb);
        }

        /// <summary>Fills the stamina to its most, for its price in gems.</summary>
        void ActionBuyMax(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            Pay(mansion, 0, mansion.actionData.buyMaxGold);
            mansion.actionData.curBuyNum++;
            mansion.actionData.curNum = Math.Max(mansion.actionData.curNum, mansion.actionData.maxNum);
            mansion.actionData.lastUseTime = DateTime.Now;
            reply.Write(mansion.actionData.curNum);
        }
    }
}
