/*
 * Holds one side of an automated team battle. Init spawns a character for each filled member slot
 * and records which of its skills have a nonzero use count. Each turn, GetNextHero picks the
 * acting member, and NextTurn awards points and chooses a skill whose cooldown counter has reached
 * its cooldown. Heros is indexed by member slot, and its entries are set to null when a member
 * dies (TurnOver, DeadEvent); RaceOver is raised when no filled slot remains. curHero is set only
 * by NextTurn and read by IsTurn.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CorpsRaceInfo
{
	public CorpsRank InitCorpsData;
	public int CurPoints;
	public HeroInfo[] Heros;
	public int GroupID = -1;
	/// <summary>
	/// Starts at -1 so the first GetNextHero call advances it to slot 0.
	/// </summary>
	public int curHeroIndex = -1;
	private GuarderLogic curHero = null;

	public bool IsTurn(GuarderLogic guarder)
	{
		if (curHero == null) return false;
		return guarder == curHero;
	}

	public void Init(CorpsRank data, int groupID)
	{
		GroupID = groupID;
		InitCorpsData = data;
		CurPoints = data.Corps.Points;
		Heros = new HeroInfo[data.Corps.MemberInfos.Length];

		for (int i = 0; i < data.Corps.MemberInfos.Length; i++)
		{
			if (Heros[i] != null)
			{
				Heros[i].Hero.gameObject.SetActive(false);
				GameObject.DestroyObject(Heros[i].Hero);
				Heros[i].Hero = null;
			}

			if (data.Corps.MemberInfos[i].Hero == null)
				continue;

			// Rebuilds the member from its base definition by name, then applies the stored
			// quality grade and level.
			BaseCharacter bsc = BaseCharacter.CharacterList[data.Corps.MemberInfos[i].Hero.bsc.name];
			InstCharacter guarder = new InstCharacter();
			guarder.Create(bsc);
			guarder.qualityGrade = data.Corps.MemberInfos[i].Hero.qualityGrade;
			guarder.LvUp(data.Corps.MemberInfos[i].Hero.Lv, bsc);

			Heros[i] = new HeroInfo();
			// The member's Index is passed as its position and groupID as its side.
			Heros[i].Hero = Room.Instance().CreateCharacter(guarder, (ushort)groupID, (int)data.Corps.MemberInfos[i].Index);

			// Keeps only skill slots that exist and have a nonzero useCount. SkillIndex maps
			// positions in CurCooldown back to slots of bsc.skills; for example, skills [null, A
			// with useCount 0, B] give SkillIndex [2].
			List<int> indexList = new List<int>();

			for (int j = 0; j < bsc.skills.Length; j++)
			{
				if (bsc.skills[j] == null)
					continue;

				if (bsc.skills[j].useCount == 0)
					continue;

				indexList.Add(j);
			}

			Heros[i].SkillIndex = indexList.ToArray();
			// Counters start at zero, so in NextTurn a skill with a positive Cooldown stays
			// blocked while its counter is below Cooldown.
			Heros[i].CurCooldown = new int[Heros[i].SkillIndex.Length];
		}
	}

	/// <summary>
	/// Advances round-robin; with 5 slots, index 4 wraps to 0. If that slot is empty or dead, it
	/// searches backward over every other slot for a living member and returns it with canAtk
	/// false, so the turn still gives points but no attack. Returns null when no other member
	/// lives.
	/// </summary>
	public HeroInfo GetNextHero()
	{
		curHeroIndex++;

		if (curHeroIndex >= Heros.Length)
			curHeroIndex = 0;

		if (Heros[curHeroIndex] != null && Heros[curHeroIndex].Hero.isLive)
		{
			Heros[curHeroIndex].canAtk = true;
			return Heros[curHeroIndex];
		}

		int lastIndex = curHeroIndex;
		//检查前一个是否是空, 如果不是前一个是刺客
		for (int i = 0; i < Heros.Length - 1; i++)
		{
			lastIndex--;

			if (lastIndex < 0)
				lastIndex = Heros.Length - 1;

			if (Heros[lastIndex] != null && Heros[lastIndex].Hero != null && Heros[lastIndex].Hero.isLive)
			{
				Heros[lastIndex].canAtk = false;
				return Heros[lastIndex];
			}
		}
		return null;
	}

	//GroupID 切换到下一个出手英雄
	public HeroInfo NextTurn(ref int index, HeroInfo nextHero)
	{
		//还原当前英雄的出手状态
		if (curHero != null)
		{
			// Restores the previous actor's normal scale, with X mirrored when GroupID is not 0 so
			// that side faces the other way.
			Transform animation = curHero.transform.Find("Animation");

			if (animation != null)
			{
				if (GroupID == 0)
				{
					animation.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				}
				else
				{
					animation.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
				}
			}
		}

		curHero = null;
		// index stays -1 when no skill is ready or the hero cannot attack.
		index = -1;

		// Points are awarded before the skill choice, also for a turn without an attack.
		AddPoint(nextHero);

		if (nextHero != null && nextHero.canAtk)
		{
			curHero = nextHero.Hero;
		}
		else
		{
			curHero = null;
		}

		//如果有下一个英雄.并且英雄可以出手,那么设置英雄的出手状态
		if (nextHero != null && nextHero.canAtk)
		{
			BaseEquip[] skills = nextHero.Hero.attribute.attribute.bsc.skills;

			int tempIndex = -1;

			// The loop does not stop at the first ready skill, so the last ready entry wins; if
			// positions 0 and 2 are ready, position 2 is cast. Skills with Cooldown 0 are always
			// ready.
			for (int i = 0; i < nextHero.SkillIndex.Length; i++)
			{
				BaseEquip skill = skills[nextHero.SkillIndex[i]];

				if (skill.Cooldown > 0 && nextHero.CurCooldown[i] < skill.Cooldown)
				{
					continue;
				}

				index = nextHero.SkillIndex[i];
				tempIndex = i;
			}

			if (tempIndex != -1)
			{
				// Setting the counter back to zero blocks the skill until CurCooldown
				// grows back to Cooldown again.
				nextHero.CurCooldown[tempIndex] = 0;
				// Enlarges the acting hero to 1.5 while keeping the side's X mirroring; the next
				// NextTurn call shrinks it back.
				Transform Animation = nextHero.Hero.transform.Find("Animation");

				if (Animation != null)
				{
					if (GroupID == 0)
					{
						Animation.localScale = new Vector3(1.5f, 1.5f, 1f);
					}
					else
					{
						Animation.localScale = new Vector3(-1.5f, 1.5f, 1f);
					}
				}

				nextHero.CurCastSkillIndex = index;
			}
		}
		return nextHero;
	}

	/// <summary>
	/// A null or non-attacking hero gives 1 point. An attacking hero gives 5 if its weapon type
	/// matches either adapter weapon of the corps's race form, 2 if it does not, and 1 when no race
	/// form is found by name. The total is then clamped: for example, 98 plus 5 with a maximum of
	/// 100 gives 100.
	/// </summary>
	public void AddPoint(HeroInfo nextHero)
	{
		//如果不能出手,那么增加1点
		if (nextHero == null || !nextHero.canAtk)
		{
			CurPoints += 1;
		}
		else
		{
			//计算出来手刺客点数， 如果 raceItem = null 那么每次出手给1点
			BaseItem raceItem = null;
			if (BaseItem.RaceFormItemList.TryGetValue(InitCorpsData.Corps.RaceFormName, out raceItem))
			{
				RaceForm raceForm = (RaceForm)raceItem;

				if (nextHero.Hero.attribute.attribute.bsc.weapon.weaponType == raceForm.adapterWeapon1 || nextHero.Hero.attribute.attribute.bsc.weapon.weaponType == raceForm.adapterWeapon2)
				{
					CurPoints += 5;
				}
				else
				{
					CurPoints += 2;
				}
			}
			else
			{
				CurPoints += 1;
			}
		}

		if (CurPoints > UICorpsRaceMgr.Instance.MaxPointNum)
		{
			CurPoints = UICorpsRaceMgr.Instance.MaxPointNum;
		}
	}

	/// <summary>
	/// Matches by the character's name, so every slot with that name is hidden and cleared.
	/// </summary>
	private void DeadEvent(ushort groupID, string name)
	{
		bool allGone = true;
		for (int i = 0; i < Heros.Length; i++)
		{
			if (Heros[i] == null)
				continue;

			if (Heros[i].Hero.attribute.attribute.name.Equals(name))
			{
				Heros[i].Hero.gameObject.SetActive(false);
				Heros[i] = null;
			}
			else
			{
				allGone = false;
			}
		}

		if (allGone)
		{
			CorpsRaceMgr.Instance().RaceOver(GroupID);
		}
	}

	/// <summary>
	/// Clears the slots of dead members; RaceOver also fires when every slot was already null.
	/// </summary>
	public void TurnOver()
	{
		bool allGone = true;
		for (int i = 0; i < Heros.Length; i++)
		{
			if (Heros[i] == null)
				continue;

			if (!Heros[i].Hero.isLive)
			{
				Heros[i] = null;
			}
			else
			{
				allGone = false;
			}
		}

		if (allGone)
		{
			CorpsRaceMgr.Instance().RaceOver(GroupID);
		}
	}

	//英雄信息
	public class HeroInfo
	{
		public GuarderLogic Hero;
		/// <summary>
		/// Holds a slot in bsc.skills, not a position in SkillIndex; it is -1 until NextTurn picks
		/// a skill.
		/// </summary>
		public int CurCastSkillIndex = -1;
		public int[] SkillIndex;
		/// <summary>
		/// Parallel to SkillIndex: CurCooldown[i] is the counter for skill slot SkillIndex[i].
		/// </summary>
		public int[] CurCooldown;
		public bool canAtk = true;
		public bool FirstAtk;
	}
}
