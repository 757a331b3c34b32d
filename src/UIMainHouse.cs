/*
 * Sets the visibility of each notification marker on the main screen once, in Start, from
 * Mansion.Main state. Each Check method drives one marker and skips it when no object is assigned.
 * The hero marker combines hero upgrade checks with soul counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[AddComponentMenu("MM/ShareUI/MainHouse")]
public class UIMainHouse : MonoBehaviour {
	
	// Hero
	public GameObject TipHero;
	public GameObject TipSignIn;
	public GameObject TipRecruit;
	public GameObject TipCollectPill;
	public GameObject TipTask;
	public GameObject TipAchievement;
	public GameObject TipStarsReward;

	// Use this for initialization
	void Start () {
		// Any hero with an available upgrade shows the marker; otherwise soul counts decide.
		if (TipHero != null)
		{
			bool hasHero = false;
			foreach (KeyValuePair<string, InstCharacter> npc in Mansion.Main.HeroNpces)
			{
				if (CheckHero(npc.Value))
				{
					hasHero = true;
					break;
				}
			}
			if (!hasHero)
			{
				hasHero = CheckSoul();
			}
			TipHero.SetActive(hasHero);
		}
	
		// Recruit
		CheckRecruit();
		// CollectPill
		CheckCollectPill();
		// Achievement
		CheckAchievement();
		// Sign
		CheckSignIn();
		// StarsReward
		CheckStarsReward();
		// Task
		CheckTask();
	}
	// Update is called once per frame
	void Update () {
		
	}
	void UpdateUI()
	{
		
	}

	#region hero
	/// <summary>
	/// Returns true at the first upgrade found: spare equipment when depLv &lt; Lv / 5 (integer
	/// division, so Lv 23 gives 4), an unlocked item or weapon below the hero's level, or an empty
	/// slot that some owned item fits. Slots 0 to 2 also need type 饰品, 护符 or 靴子; a slot index above
	/// 2 is not filtered by type.
	/// </summary>
	bool CheckHero(InstCharacter npc)
	{
		// equip
		if (npc.depLv < npc.Lv / 5)
		{
			foreach (KeyValuePair<string, string> info in Mansion.Main.EquipList)
			{
				if (!info.Value.Equals("0"))
				{
					return true;
				}
			}
		}
		// mansion item
		foreach (InstItem ii in npc.instItems)
		{
			if (ii == null)
			{
				continue;
			}
			// Items whose unlockLv is above the hero's level cannot be upgraded yet, so they are
			// skipped.
			if (npc.Lv < ((BaseEquip)ii.Item).unlockLv)
			{
				continue;
			}
			if (ii.Lv < npc.Lv)
			{
				return true;
			}
		}
		// weapon
		if (npc.instWeapon != null
			&& npc.instWeapon.Lv < npc.Lv)
		{
			return true;
		}
		// equip
		for (int i = 0; i < npc.instEquips.Length; ++i)
		{
			if (npc.instEquips[i] != null)
			{
				continue;
			}
			foreach (KeyValuePair<string, string> info in Mansion.Main.EquipList)
			{
				BaseItem bi = null;
				if (!BaseItem.ItemList.TryGetValue(info.Key, out bi))
				{
					continue;
				}
				if (i == 0 && bi.itemType != BaseItem.ITEM_TYPE.饰品)
				{
					continue;
				}
				else if (i == 1 && bi.itemType != BaseItem.ITEM_TYPE.护符)
				{
					continue;
				}
				else if (i == 2 && bi.itemType != BaseItem.ITEM_TYPE.靴子)
				{
					continue;
				}
				if (bi.useLv > npc.Lv)
				{
					continue;
				}
				if (bi.professionType != BaseCharacter.PROFESSION_TYPE.通用
				    && bi.professionType != npc.bsc.professionType)
				{
					continue;
				}
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// The hero name is the soul key with 将魂 removed. An unowned hero needs totalCount1; an owned
	/// hero of qualityGrade 1 to 4 needs totalCount2 to totalCount5; any other grade is skipped.
	/// For example, an owned grade-2 hero with totalCount3 30 and 30 souls returns true.
	/// </summary>
	bool CheckSoul()
	{
		foreach (KeyValuePair<string, Mansion.GuardInfo> info in Mansion.Main.HeroSoulInfos)
		{
			if (info.Value.count == 0)
			{
				continue;
			}
			InstCharacter inst = Mansion.Main.GetHero(info.Key.Replace("将魂",string.Empty));
			HeroSoul bi = (HeroSoul)BaseItem.SoulItemList[info.Key];
			int count = bi.totalCount1;
			if (inst != null)
			{
				if (inst.qualityGrade == 1)
				{
					count = bi.totalCount2;
				}
				else if (inst.qualityGrade == 2)
				{
					count = bi.totalCount3;
				}
				else if (inst.qualityGrade == 3)
				{
					count = bi.totalCount4;
				}
				else if (inst.qualityGrade == 4)
				{
					count = bi.totalCount5;
				}
				else
				{
					continue;
				}
			}
			if (info.Value.count >= count)
			{
				return true;
			}
		}
		return false;
	}
	#endregion

	/// <summary>
	/// The first recruit kind shows the marker and returns early when it has a free use. Otherwise
	/// the third kind decides.
	/// </summary>
	void CheckRecruit()
	{
		if (TipRecruit == null)
		{
			return;
		}
		VipInfo.InstInfo instInfo = Mansion.Main.CurVipInfo.instInfos[(uint)VipContext.INFO_TYPE.招募刷新1];
		VipData vipData = Mansion.Main.CurVipInfo.vipContext.vipDatas[(uint)VipContext.INFO_TYPE.招募刷新1];
		bool free = false;
		if (vipData.freeDelta > 0)
		{
			TimeSpan ts = DateTime.Now - instInfo.lastFreeUseData;
			if (ts.TotalMinutes < vipData.freeDelta)
			{
				free = true;
			}
		}
		bool cooldown = false;
		if (vipData.cooldown > 0)
		{
			TimeSpan ts = DateTime.Now - instInfo.lastFreeUseData;
			if (ts.TotalMinutes < vipData.cooldown)
			{
				cooldown = true;
			}
		}
		// A free use needs useNum below freeNum and lastFreeUseData older than both freeDelta and
		// cooldown minutes. For example, freeDelta 10 with the last use 4 minutes ago gives no
		// marker.
		if (instInfo.useNum < vipData.freeNum && !free && !cooldown)
		{
			TipRecruit.SetActive(true);
			return;
		}

		TipRecruit.SetActive(false);
		instInfo = Mansion.Main.CurVipInfo.instInfos[(uint)VipContext.INFO_TYPE.招募刷新3];
		vipData = Mansion.Main.CurVipInfo.vipContext.vipDatas[(uint)VipContext.INFO_TYPE.招募刷新3];
		free = false;
		if (vipData.freeDelta > 0)
		{
			TimeSpan ts = DateTime.Now - instInfo.lastFreeUseData;
			if (ts.TotalMinutes < vipData.freeDelta)
			{
				free = true;
			}
		}
		cooldown = false;
		if (vipData.cooldown > 0)
		{
			TimeSpan ts = DateTime.Now - instInfo.lastFreeUseData;
			if (ts.TotalMinutes < vipData.cooldown)
			{
				cooldown = true;
			}
		}
		if (instInfo.useNum < vipData.freeNum && !free && !cooldown)
		{
			TipRecruit.SetActive(true);
		}
		else
		{
			TipRecruit.SetActive(false);
		}
	}
	void CheckCollectPill()
	{
		if (TipCollectPill != null)
		{
			HouseDevice device = Mansion.Main.PillDevice;
			// The projection is hours elapsed times productivity plus curCount, truncated to uint.
			// For example, 2.5 h × 10 + 5 = 30, and the marker shows only when that exceeds
			// countMax.
			uint count = (uint)((DateTime.Now - device.lastTime).TotalHours * device.productivity + device.curCount);
			if (count > device.countMax)
			{
				TipCollectPill.SetActive(true);
			}
			else
			{
				TipCollectPill.SetActive(false);
			}
		}
	}
	void CheckAchievement()
	{
		if (TipAchievement == null)
		{
			return;
		}
		bool hasAchievement = false;
		foreach (AchievementInfo.AchievementInst i in Mansion.Main.AchievementList.achievementList)
		{
			if (i.achievement == null)
			{
				continue;
			}
			// Only the first incomplete stage is tested. The marker shows if the value has reached
			// that stage's aim.
			for (int j = 0; j < i.completeFlags.Length; ++j)
			{
				if (i.completeFlags[j] == 0)
				{
					if (i.value >= i.achievement.aims[j])
					{
						hasAchievement = true;
					}
					break;
				}
			}
			if (hasAchievement)
			{
				break;
			}
		}
		TipAchievement.SetActive(hasAchievement);
	}
	void CheckSignIn()
	{
		if (TipSignIn == null)
		{
			return;
		}
		// With no sign-in data, the marker is left as it is.
		if (SignInData.InstData == null)
		{
			return;
		}
		bool hasTip = false;
		if (!SignInData.InstData.IsSignInOfDay(DateTime.Today.DayOfWeek))
		{
			hasTip = true;
		}
		else
		{
			// Once today is signed, the marker shows for any unclaimed streak reward whose num is
			// at most signInContinuousNum.
			for (int i = 0; i < SignInData.InstData.signInAchievements.Count; ++ i)
			{
				SignInData.SignInAchievement signInAchievement
					= SignInData.InstData.signInAchievements[i];
				if (SignInData.InstData.IsRecieveAchievement(signInAchievement.name))
				{
					continue;
				}
				if (SignInData.InstData.signInContinuousNum >= signInAchievement.num)
				{
					hasTip = true;
					break;
				}
			}
		}
		TipSignIn.SetActive(hasTip);
	}
	void CheckStarsReward()
	{
		if (TipStarsReward == null)
		{
			return;
		}
		bool hasStarsReward = false;
		uint tmpStarsCount = 0;
		for (int i = 0; i < Mansion.Main.pveStageInfo.MapAchievementList.Count; ++i)
		{
			Mansion.PvEStageInfo.MapAchievementInfo mapAchievementInfo
				= Mansion.Main.pveStageInfo.MapAchievementList[i];
			if (mapAchievementInfo.mapAchievement == null)
			{
				continue;
			}
			// Stars from the normal and hero maps at the same index are summed. A reward is due
			// while curRewardIndex is within aimRewards and the sum reaches that index's aimStars.
			tmpStarsCount = mapAchievementInfo.curStartCount;
			tmpStarsCount += Mansion.Main.pveStageInfo.HeroMapAchievementList[i].curStartCount;
			if (mapAchievementInfo.curRewardIndex
			    < mapAchievementInfo.mapAchievement.aimRewards.Length
			    && tmpStarsCount
			    >= mapAchievementInfo.mapAchievement.aimStars[mapAchievementInfo.curRewardIndex])
			{
				hasStarsReward = true;
				break;
			}
		}
		TipStarsReward.SetActive(hasStarsReward);
	}
	void CheckTask()
	{
		if (TipTask == null)
		{
			return;
		}
		bool hasTask = false;
		foreach (TaskData td in Mansion.Main.TaskList)
		{
			// UpdateState changes each task's state as it is checked. Tasks after the first
			// completed one are not updated here.
			td.UpdateState(Mansion.Main.Statistics);
			if (td.completeFlag == 1)
			{
				hasTask = true;
				break;
			}
		}
		TipTask.SetActive(hasTask);
	}
}
