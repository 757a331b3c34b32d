/*
 * Collects incoming quest items into a chain of matching names, and once four have gathered it
 * removes the chain and credits a money reward to the room's fight result. One shared instance
 * holds the list of chains. AddQuistItem only ever works on the first chain, because both battle
 * modes return during the first loop pass. AddToResult turns the completing item into a reward
 * based on the current battle type.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestLogic {
    /// <summary>
    /// Chains of collected items. The constructor seeds one empty chain; after Clear there are
    /// none, and AddQuistItem then appends one.
    /// </summary>
    private List<List<QuestItem>> QuistItemList;
    /// <summary>
    /// Last reward chosen in 智勇夺金 mode, which is also added to the fight result money.
    /// </summary>
    public uint gift;
    private QuestEvent QuestCompelet;
    /// <summary>
    /// The name the current 智勇夺金 chain must match; it stays empty while the chain holds only 万能宝珠
    /// items.
    /// </summary>
    public string compareName = string.Empty;
    private QuestLogic() {
        QuistItemList = new List<List<QuestItem>>();
        QuistItemList.Add(new List<QuestItem>());
    }
    private static QuestLogic mInstance=new QuestLogic();
    public static QuestLogic Instance() {
        return mInstance;
    }

    public void Clear() {
        QuistItemList.Clear();
    }

    /// <summary>
    /// Returns 成功 while a chain grows, 失败 when a mismatch breaks it, and 完成 when the fourth item
    /// completes it.
    /// </summary>
    public Result AddQuistItem(QuestItem questitem) {
        for (int i = 0; i < QuistItemList.Count; i++) {
            List<QuestItem> current = QuistItemList[i];
            if (Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.征募卫兵) {
                if (current.Count > 0) {
                    if (current[0].name == questitem.name) {
                        current.Add(questitem);
                        // More than three means this item was the fourth; the finished chain is
                        // dropped before the reward is paid.
                        if (current.Count > 3) {
                            QuistItemList.Remove(current);
                            if (QuestCompelet != null) {
                                QuestCompelet();
                            }
                            // The item is a struct copy, so its Value is set to the sum of all
                            // four entries. For example, four entries of Value 5 give 20.
                            questitem.Value = current[0].Value + current[1].Value + current[2].Value + current[3].Value;
                            AddToResult(questitem);
                            return Result.完成;
                        } else {
                            return Result.成功;
                        }
                    } else {
                        // A mismatch restarts the chain with the new item as its first entry.
                        current.Clear();
                        current.Add(questitem);
                        return Result.失败;
                    }
                } else {
                    current.Add(questitem);
                    return Result.成功;
                }
            } else if (Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.智勇夺金) {
				compareName = string.Empty;
                // The first name that is not the 万能宝珠 wildcard sets the name the chain must match.
                foreach(QuestItem q in current)
                {
                    if(q.name=="万能宝珠"){continue;}
                    else{
                        compareName= q.name;
                        break;
                    }
                }
                if (current.Count > 0) {
					// An item is accepted if it has the same name, is itself the wildcard, or
					// joins a chain made only of wildcards.
					if (compareName == questitem.name || questitem.name=="万能宝珠" || compareName==string.Empty) {
                        current.Add(questitem);
						compareName = questitem.name;
                        if (current.Count > 3) {
                            QuistItemList.Remove(current);
                            if (QuestCompelet != null) {
                                QuestCompelet();
                            }
                            questitem.Value = 2;
                            AddToResult(questitem);
                            return Result.完成;
                        } else {
                            return Result.成功;
                        }
                    } else {
                        // Unlike 征募卫兵 mode, the mismatched item is discarded rather than starting
                        // a new chain.
                        current.Clear();
                        return Result.失败;
                    }
                } else {
					current.Add(questitem);
					compareName = questitem.name;
                    return Result.成功;
                }
            }
        }
        // Reached when no chain exists (after Clear or removal) or in other battle types. When the
        // list was empty, the new chain becomes index 0 and takes the item.
        QuistItemList.Add(new List<QuestItem>());
        QuistItemList[0].Add(questitem);
        return Result.成功;
    }
    public void AddToResult(QuestItem im) {
        int money = 0;
        // Rewards depend on the battle type; other battle types pay nothing.
        switch (Assign.Instance().Battletype) {
            case BaseStage.BATTLE_TYPE.征募卫兵:
                switch (im.name) {
                    case "短斧护卫":
                        money = 10;
                        break;
                    case "狂战护卫":
                        money = 20;
                        break;
                    case "巨盾护卫":
                        money = 30;
                        break;
                    case "毒爪护卫":
                        money = 40;
                        break;
                    case "弓箭护卫":
                        money = 50;
                        break;
                    case "魔法护卫":
                        money = 80;
                        break;
                }
                // Base pay by guard name (0 if the name is unknown) plus the summed value. For
                // example, 狂战护卫 with Value 20 pays 40.
                money = money + im.Value;
                GameDate.Instance().DropNumber(GameObject.Find("Panel1").transform, (uint)money, "+", "\n防御经验", 1.8f, 0.5f, Color.white);
                Room.Instance().FightResult.money +=(uint)money;
                break;
            case BaseStage.BATTLE_TYPE.智勇夺金:
                // The decimal text of Value is checked for digits in the order 4, 3, 2.
                // AddQuistItem passes 2, so that case pays moneyReward.
                if (im.Value.ToString().Contains("4")) {
                    gift = 4000;
				} else if (im.Value.ToString().Contains("3")) {
                    gift = 3000;
				} else if (im.Value.ToString().Contains("2")) {
                    gift = UIPVE_GetMoney.InstData.moneyReward;
                }
                else{
                    gift = 1000;
                }
                Room.Instance().FightResult.money += gift;
                break;
        }
    }
    public struct QuestItem {
        public byte slot;
        public string name;
        public int Value;
    }
    public enum Result {
        成功,
        失败,
        完成,
        /// <summary>
        /// An alias with the same underlying value as 成功, so the two cannot be told apart.
        /// </summary>
        进行中 = 成功,
    }
    private delegate void QuestEvent();
}
