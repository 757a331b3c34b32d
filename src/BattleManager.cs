/*
 * Runs a battle one formation group at a time. AddBattleSort builds an ordered list of groups
 * around the guarder that started the fight. Each UpdateBattle call made after the current delay
 * lets every able member of the next group attack. FormGroupAttack counts the groups still to act
 * and FormGroupDelay holds when the last group acted, so together they pace the turns. Once the
 * count reaches zero, the next eligible call clears the list and marks the room as out of battle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BattleManager
{

    private float delay = 1.1f;
	/// <summary>
	/// Set by the constructor, so it refers to the most recently constructed manager.
	/// </summary>
	public static BattleManager Instance;
    private int FormGroupAttack;
    private float FormGroupDelay;
    private List<List<GameObject>> BattleSorted;


	public BattleManager()
	{
		Instance = this;
	}

	public void UpdateBattle()
	{
        // Waits delay seconds after the last group; with FormGroupDelay at 0 this only needs
        // Time.time to exceed delay itself.
        if (Time.time > (FormGroupDelay + delay))
        {
            if (FormGroupAttack > 0)
            {
                int UpdateIndex = 0;
                GuarderLogic targetLg = null;
                foreach (var FG in BattleSorted)
                {
                    // Groups are taken in list order: with 3 groups, counts 3, 2 and 1 pick
                    // indexes 0, 1 and 2 on successive turns.
                    if (UpdateIndex == BattleSorted.Count - FormGroupAttack)
                    {
                        int IdleCount = 0;
                        foreach (var obj in FG)
                        {
                            if (obj != null)
                            {
                                GuarderLogic battleLg = obj.GetComponent<GuarderLogic>();
                                // Dead, stunned or blocked members count as idle and skip both
                                // targeting and attacking.
                                if (!battleLg.isLive || battleLg.isStun || !battleLg.IsCanAttack)
                                {
                                    IdleCount++;
                                    continue;
                                }

                                //根据优先级获取打击目标
                                GuarderLogic lg = battleLg.GetAvaliableTarget();
                                if (lg != null)
                                {
                                    // targetLg is shared across the group's members, so a member
                                    // that finds no target of its own still attacks the last
                                    // target another member found.
                                    targetLg = lg;
                                }
                                else
                                {
                                    if (Room.Instance().IsAutoMode)
                                    {
                                        FormGroupAttack = 0;
                                        FormGroupDelay = 0;
                                        Room.Instance().AutoModeBegin = false;
                                        Room.Instance().TurnOver.Invoke();
                                        return;

                                    }

                                }
                            }

                            // When the target has died, another live member of its formation group
                            // in VisibleEnemy takes its place. If none is found the sequence
                            // stops, and the next call clears the list because the count is zero.
                            if (targetLg != null && !targetLg.isLive)
                            {
                                foreach (var enemy in Room.Instance().VisibleEnemy)
                                {
                                    if (enemy == null)
                                        continue;

                                    GuarderLogic SkillTargetLg = enemy.GetComponent<GuarderLogic>();
                                    if (SkillTargetLg.FormGroupId == targetLg.FormGroupId && SkillTargetLg.isLive && SkillTargetLg.FormGroupId != 31)
                                    {
                                        targetLg = SkillTargetLg;
                                        break;
                                    }
                                }

                                if (!targetLg.isLive)
                                {
                                    FormGroupAttack = 0;
                                    FormGroupDelay = 0;
                                    return;
                                }
                            }
                            if (obj != null && targetLg != null && targetLg.isLive)
                            {

                                bool IsImmdiateAtk = true;
                                GuarderLogic objLg = obj.GetComponent<GuarderLogic>();
                                // Members with either automatic attack type skip Attack and keep
                                // the 1.1 second delay; for the rest, Attack's result chooses 1.1
                                // or 3.1 seconds before the next group.
                                if (objLg.attribute.attribute.bsc.atkType != BaseCharacter.ATK_TYPE.三回合自动
                                    && objLg.attribute.attribute.bsc.atkType != BaseCharacter.ATK_TYPE.每回合自动)
                                {

                                    IsImmdiateAtk = objLg.Attack(targetLg.gameObject, 1);
                                }
                                if (IsImmdiateAtk)
                                {
                                    delay = 1.1f;
                                }
                                else
                                {
                                    delay = 3.1f;
                                }
                            }
                        }
                        // After the last group FormGroupDelay is reset, so the clean-up branch
                        // runs on the next eligible call; otherwise the next group waits delay
                        // seconds from now.
                        FormGroupAttack--;
                        if (FormGroupAttack == 0)
                            FormGroupDelay = 0;
                        else
                            FormGroupDelay = Time.time;
                        // A group whose members were all idle adds no wait. Null entries are not
                        // counted, so a group containing one never takes this path.
                        if (IdleCount == FG.Count)
                        {
                            FormGroupDelay = 0;
                        }
                        break;
                    }
                    UpdateIndex++;
                }
            }
            else
            {
                if (BattleSorted != null)
                {
                    if (BattleSorted.Count != 0)
                    {
                        BattleSorted.Clear();
                        Room.Instance().IsInBattle = false;
                    }
                }
            }
        }
	}

    /// <summary>
    /// Replaces any sorted list in progress and restarts the count at its full size, with no wait
    /// before the first group.
    /// </summary>
    public void AddBattleSort(GuarderLogic BattleLg)
    {
        if (BattleLg.FormGroupId == 31)
        {
            //无阵型
            Dictionary<string, List<GameObject>> FG = new Dictionary<string, List<GameObject>>();
            List<GameObject> objs = new List<GameObject>();
            objs.Add(BattleLg.gameObject);
            FG.Add(BattleLg.attribute.attribute.name, objs);
            BattleSorted = Room.Instance().InBattleFromGroup(FG);
        }
        else
        {
            var FormGroupMembers = Room.Instance().GetFormGroupbyId(BattleLg.FormGroupId);
            BattleSorted = Room.Instance().InBattleFromGroup(FormGroupMembers);
        }
        FormGroupAttack = BattleSorted.Count;
        FormGroupDelay = 0;
    }
}
