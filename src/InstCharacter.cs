/*
 * Models one character built from a BaseCharacter template, with level, experience, quality grade,
 * depLv, skill slots, a weapon, equipment and current attribute values. Create builds it from a
 * template, and Write rebuilds it from a packet in the field order that Read writes; both end by
 * setting each current value to GetMaxValue. LvUp and QualityUp recompute base attributes from a
 * growth template and refill current values. InstItem pairs a BaseItem with a level and
 * experience, and its Read/Write pair carries only those numbers and an owner name.
 */
using System;
using System.Collections.Generic;
using MxNetwork;
using UnityEngine;
public class InstCharacter
{
	public enum STATE
	{
		FREE = 0,
		GUARDERING = 1,
		LVUP = 2,
		CURE = 3,
		PILL = 4,
		PREPARE = 5,
		CAPTURED = 6
	}
	/// <summary>
	/// Current attribute values, indexed by ATTI_TYPE cast to int, one slot per type. Values above
	/// 65535 wrap when stored.
	/// </summary>
	public ushort[] attributes = new ushort[(int)BaseCharacter.ATTI_TYPE.MAX];
	public BaseCharacter bsc = null;
	public byte Lv = 1;
	public uint strength = 0;
	public ulong Exp = 0ul;
	public ulong ExpMax = 100ul;
	public int Life = 0;
	public byte qualityGrade = 1;
	public InstCharacter.STATE state = InstCharacter.STATE.FREE;
	public byte defendFloor = 0;
	public string hostName = string.Empty;
	public string name = string.Empty;
	public string byName = string.Empty;
	public DateTime lastFightOverTime = DateTime.Now;
	public DateTime capturedTime = DateTime.Now;
	public string captureMansion = string.Empty;
	/// <summary>
	/// Skill slots at the same index as bsc.skills; for a 将领, slots 1 and 2 carry unlock levels
	/// from BaseEquip.
	/// </summary>
	public InstItem[] instItems = new InstItem[3];
	public InstItem[] instEquips = new InstItem[3];
	public InstItem instWeapon = null;
	public string[] curEquipNames = new string[3];
	public uint depExp = 0u;
	public uint depExpMax = 4294967295u;
	public byte depLv = 0;
	public static int[] QualityLimitLv = new int[5];
	public static int baseDepExp = 0;
	public static byte deltaDepLv = 0;
	public static List<uint> HeroExpList = new List<uint>();
	/// <summary>
	/// Writes npc into pkt in this order: the template, the names, then the level and experience
	/// fields. Next come three flagged skill slots (flag byte, InstItem numbers, BaseEquip data), a
	/// flagged weapon without its item, and three equipment slots, each led by its item name. Skill
	/// items must be BaseEquip for the casts to succeed.
	/// </summary>
	public static void Read(InstCharacter npc, ref MxNwkPacket pkt)
	{
		BaseCharacter.Read(npc.bsc, ref pkt);
		pkt.Write(npc.hostName);
		pkt.Write(npc.name);
		pkt.Write(npc.byName);
		pkt.Write(npc.Lv);
		pkt.Write(npc.Exp);
		pkt.Write(npc.ExpMax);
		pkt.Write(npc.strength);
		pkt.Write(npc.qualityGrade);
		pkt.Write(npc.depExp);
		pkt.Write(npc.depExpMax);
		pkt.Write(npc.depLv);
		for (int i = 0; i < npc.instItems.Length; i++)
		{
			if (npc.instItems[i] != null)
			{
				pkt.Write((byte)1);
				InstItem.Read(npc.instItems[i], ref pkt);
				BaseEquip.Read((BaseEquip)npc.instItems[i].Item, ref pkt);
			}
			else
			{
				pkt.Write((byte)0);
			}
		}
		if (npc.instWeapon != null)
		{
			pkt.Write((byte)1);
			InstItem.Read(npc.instWeapon, ref pkt);
		}
		else
		{
			pkt.Write((byte)0);
		}
		for (int j = 0; j < npc.instEquips.Length; j++)
		{
			if (npc.instEquips[j] != null)
			{
				// An empty name marks an empty slot on reading, so a filled slot needs an item
				// with a non-empty name or Write will not read its InstItem fields.
				pkt.Write(npc.instEquips[j].Item.name);
				InstItem.Read(npc.instEquips[j], ref pkt);
			}
			else
			{
				pkt.Write(string.Empty);
			}
		}
	}
	/// <summary>
	/// Reads an instance in the order that Read writes it. Life, state, the times and curEquipNames
	/// are not in the packet and keep their field defaults.
	/// </summary>
	public static InstCharacter Write(ref MxNwkPacket pkt)
	{
		InstCharacter instCharacter = new InstCharacter();
		instCharacter.bsc = BaseCharacter.Write(ref pkt);
		instCharacter.hostName = pkt.ReadString();
		instCharacter.name = pkt.ReadString();
		instCharacter.byName = pkt.ReadString();
		instCharacter.Lv = pkt.ReadUInt8();
		instCharacter.Exp = pkt.ReadUInt64();
		instCharacter.ExpMax = pkt.ReadUInt64();
		instCharacter.strength = pkt.ReadUInt32();
		instCharacter.qualityGrade = pkt.ReadUInt8();
		instCharacter.depExp = pkt.ReadUInt32();
		instCharacter.depExpMax = pkt.ReadUInt32();
		instCharacter.depLv = pkt.ReadUInt8();
		bool flag = false;
		for (int i = 0; i < instCharacter.instItems.Length; i++)
		{
			flag = (pkt.ReadUInt8() != 0);
			if (flag)
			{
				instCharacter.instItems[i] = InstItem.Write(ref pkt);
				// The skill's BaseEquip follows its InstItem in the stream, and its Lv is then
				// synced to the instance level.
				instCharacter.instItems[i].Item = BaseEquip.WriteEquip(ref pkt);
				instCharacter.instItems[i].ownerName = instCharacter.name;
				((BaseEquip)instCharacter.instItems[i].Item).Lv = instCharacter.instItems[i].Lv;
				// For a 将领, skill slots 1 and 2 get their unlock levels from BaseEquip; slot
				// 0 keeps the one that came from the packet.
				if (instCharacter.bsc.charType == BaseCharacter.CHAR_TYPE.将领)
				{
					if (i == 1)
					{
						((BaseEquip)instCharacter.instItems[i].Item).unlockLv = BaseEquip.Skill2Unlock;
					}
					else
					{
						if (i == 2)
						{
							((BaseEquip)instCharacter.instItems[i].Item).unlockLv = BaseEquip.Skill3Unlock;
						}
					}
				}
			}
		}
		flag = (pkt.ReadUInt8() != 0);
		if (flag)
		{
			instCharacter.instWeapon = InstItem.Write(ref pkt);
			// Only the weapon's numbers are in the packet; the item itself is taken from the
			// template's weapon.
			instCharacter.instWeapon.Item = instCharacter.bsc.weapon;
			instCharacter.instWeapon.ownerName = instCharacter.name;
		}
		for (int j = 0; j < instCharacter.instEquips.Length; j++)
		{
			string text = pkt.ReadString();
			if (!string.IsNullOrEmpty(text))
			{
				instCharacter.instEquips[j] = InstItem.Write(ref pkt);
				// An unknown name leaves Item null, because TryGetValue sets its out value to
				// default on a miss.
				BaseItem.ItemList.TryGetValue(text, out instCharacter.instEquips[j].Item);
				instCharacter.instEquips[j].ownerName = instCharacter.name;
			}
		}
		// Current values are not in the packet, so they start at their maxima. This runs after the
		// weapon and equipment are attached because GetMaxValue adds both.
		for (int k = 0; k < (int)BaseCharacter.ATTI_TYPE.MAX; k++)
		{
			instCharacter.attributes[k] = (ushort)instCharacter.GetMaxValue((BaseCharacter.ATTI_TYPE)k);
		}
		return instCharacter;
	}
	/// <summary>
	/// Resets the level to 1, experience to 0 and current values to full. bsc.skills must have at
	/// most three entries, since each index is used in instItems.
	/// </summary>
	public void Create(BaseCharacter bc)
	{
		if (this.bsc == null)
		{
			this.bsc = bc.Clone();
		}
		this.hostName = string.Empty;
		this.name = this.bsc.name;
		this.Lv = 1;
		this.Exp = 0uL;
		this.ExpMax = InstCharacter.GetExpMax((int)this.Lv);
		this.Life = this.bsc.Life;
		this.capturedTime = DateTime.Now;
		for (int i = 0; i < this.bsc.skills.Length; i++)
		{
			if (this.bsc.skills[i] != null)
			{
				this.instItems[i] = new InstItem();
				this.instItems[i].LvUp(1, BaseItem.ITEM_TYPE.技能, this.bsc.skills[i]);
				if (this.bsc.charType == BaseCharacter.CHAR_TYPE.将领)
				{
					this.instItems[i].ownerName = this.bsc.name;
					if (i == 1)
					{
						((BaseEquip)this.instItems[i].Item).unlockLv = BaseEquip.Skill2Unlock;
					}
					else
					{
						if (i == 2)
						{
							((BaseEquip)this.instItems[i].Item).unlockLv = BaseEquip.Skill3Unlock;
						}
					}
				}
			}
		}
		if (this.bsc.weapon != null)
		{
			this.instWeapon = new InstItem();
			this.instWeapon.ownerName = this.bsc.name;
			this.instWeapon.LvUp(1, BaseItem.ITEM_TYPE.装备, this.bsc.weapon);
		}
		for (int j = 0; j < this.curEquipNames.Length; j++)
		{
			this.curEquipNames[j] = string.Empty;
		}
		for (int k = 0; k < (int)BaseCharacter.ATTI_TYPE.MAX; k++)
		{
			this.attributes[k] = (ushort)this.GetMaxValue((BaseCharacter.ATTI_TYPE)k);
		}
	}
	/// <summary>
	/// Subtracts ExpMax once when it is reached. Example: Exp 90 and ExpMax 100, adding 30 gives
	/// 120, which is stored as 20.
	/// </summary>
	public void AddExp(uint exp)
	{
		this.Exp += (ulong)exp;
		if (this.Exp >= this.ExpMax)
		{
			this.Exp -= this.ExpMax;
		}
	}
	/// <summary>
	/// Base value, plus 5% of it per depLv (truncated), plus weapon and equipment values, floored
	/// at 0. Example: base 100, depLv 3, weapon 20 and equipment 7 give 100 + 15 + 20 + 7 = 142.
	/// </summary>
	public int GetMaxValue(BaseCharacter.ATTI_TYPE type)
	{
		int num = this.bsc.attributes[(int)type];
		num += (int)((double)num * 0.05 * (double)this.depLv);
		if (this.instWeapon != null)
		{
			num += this.instWeapon.GetEquipValue(type);
		}
		num += this.GetAddonValue(type);
		if (num < 0)
		{
			num = 0;
		}
		return num;
	}
	public int GetCurValue(BaseCharacter.ATTI_TYPE type)
	{
		return (int)this.attributes[(int)type];
	}
	public void SetCurValue(BaseCharacter.ATTI_TYPE type, int value)
	{
		if (value < 0)
		{
			value = 0;
		}
		this.attributes[(int)type] = (ushort)value;
	}
	/// <summary>
	/// Sums every non-null equipment slot; with all slots empty the result is 0.
	/// </summary>
	public int GetAddonValue(BaseCharacter.ATTI_TYPE type)
	{
		int num = 0;
		for (int i = 0; i < this.instEquips.Length; i++)
		{
			if (this.instEquips[i] != null)
			{
				num += this.instEquips[i].GetEquipValue(type);
			}
		}
		return num;
	}
	public void InitSkillValue(BaseCharacter initData)
	{
		for (int i = 0; i < this.instItems.Length; i++)
		{
			if (this.instItems[i] != null)
			{
				BaseEquip baseEquip = (BaseEquip)this.instItems[i].Item;
				baseEquip.Lv = this.instItems[i].Lv;
				baseEquip.InitEffectValue(this, initData, this.Lv, this.instItems[i].Lv);
			}
		}
	}
	public uint RefreshStrength()
	{
		return 0u;
	}
	/// <summary>
	/// lv is stored as a byte, so 256 becomes 0.
	/// </summary>
	public void LvUp(int lv, BaseCharacter initData)
	{
		this.Lv = (byte)lv;
		this.ExpMax = InstCharacter.GetExpMax((int)this.Lv);
		// 妹子 characters keep their attributes; only Lv and ExpMax change for them.
		if (this.bsc.charType != BaseCharacter.CHAR_TYPE.妹子)
		{
			for (int k = 0; k < (int)BaseCharacter.ATTI_TYPE.MAX; k++)
			{
				// Growth is computed from initData rather than from bsc, so repeated calls
				// recompute from the same starting values instead of compounding.
				this.bsc.attributes[k] = (ushort)InstCharacter.GetAttributeGrowth((BaseCharacter.ATTI_TYPE)k, (int)this.Lv, this.qualityGrade, initData);
				this.attributes[k] = (ushort)this.GetMaxValue((BaseCharacter.ATTI_TYPE)k);
			}
		}
		if (this.bsc.charType == BaseCharacter.CHAR_TYPE.怪物 || this.bsc.charType == BaseCharacter.CHAR_TYPE.护卫 || this.bsc.charType == BaseCharacter.CHAR_TYPE.将领)
		{
			this.InitSkillValue(initData);
		}
		this.RefreshStrength();
	}
	/// <summary>
	/// Re-runs LvUp at the current level so that the new grade enters the growth exponent.
	/// </summary>
	public void QualityUp(byte grade, BaseCharacter initData)
	{
		this.qualityGrade = grade;
		this.LvUp((int)this.Lv, initData);
	}
	/// <summary>
	/// base * lv^(growth/100 + 0.05*quality), rounded up. Example: base 10, growth 50, quality 2,
	/// lv 4 gives 10 * 4^0.6 ≈ 22.97, returned as 23. For 设施, 生命 does not grow.
	/// </summary>
	public static int GetAttributeGrowth(BaseCharacter.ATTI_TYPE type, int lv, byte qualityGrade, BaseCharacter initBsc)
	{
		if (initBsc.charType == BaseCharacter.CHAR_TYPE.设施 && type == BaseCharacter.ATTI_TYPE.生命)
		{
			return initBsc.attributes[(int)type];
		}
		int num = (int)Math.Ceiling((double)initBsc.attributes[(int)type] * Math.Pow((double)lv, (double)initBsc.attributesGrowth[(int)type] * 0.01 + (double)((float)qualityGrade * 0.05f)));
		return num;
	}
	/// <summary>
	/// (crit - fromLv) * 0.02, scaled by 1 + (fromLv - toLv). Example: crit 20, fromLv 10 and toLv
	/// 8 give 0.2, then 0.2 + 0.2 * 2 = 0.6.
	/// </summary>
	public static float GetCritRate(int crit, int fromLv, int toLv)
	{
		float num = (float)(crit - fromLv) * 0.02f;
		num += num * (float)(fromLv - toLv);
		return num;
	}
	/// <summary>
	/// Returns HeroExpList[lv - 1], or 0 when lv is past the list. Example: with three entries, lv
	/// 3 reads entry 2 and lv 4 returns 0.
	/// </summary>
	public static ulong GetExpMax(int lv)
	{
		if (lv > InstCharacter.HeroExpList.Count)
		{
			return 0uL;
		}
		return (ulong)InstCharacter.HeroExpList[lv - 1];
	}
}
public class InstItem
{
	public BaseItem Item = null;
	public byte Lv = 0;
	public ulong Exp = 0ul;
	public ulong ExpMax = 99999ul;
	public bool IsStudying = false;
	public TimeSpan updateTime = TimeSpan.Zero;
	public static int DevResRate = 0;
	public static int DevResExp = 0;
	public static byte MaxLvLimitBase = 0;
	public string ownerName = string.Empty;
	/// <summary>
	/// Writes Lv, Exp, ExpMax and ownerName. Item is not written, so callers send or restore it
	/// separately, as InstCharacter.Read and Write do.
	/// </summary>
	public static void Read(InstItem item, ref MxNwkPacket pkt)
	{
		pkt.Write(item.Lv);
		pkt.Write(item.Exp);
		pkt.Write(item.ExpMax);
		pkt.Write(item.ownerName);
	}
	public static InstItem Write(ref MxNwkPacket pkt)
	{
		return new InstItem
		{
			Lv = pkt.ReadUInt8(),
			Exp = pkt.ReadUInt64(),
			ExpMax = pkt.ReadUInt64(),
			ownerName = pkt.ReadString()
		};
	}
	/// <summary>
	/// For 技能 and 主公技, fills this.Item (a new BaseEquip if there is none) from baseItem through
	/// CloneTo, and ExpMax comes from GetSkillLvUpMoney(Lv). For 装备, Item refers to baseItem and
	/// ExpMax uses the next level's weapon cost. Other types change nothing.
	/// </summary>
	public void LvUp(byte Lv, BaseItem.ITEM_TYPE type, BaseItem baseItem)
	{
		if (type == BaseItem.ITEM_TYPE.技能)
		{
			this.Lv = Lv;
			this.ExpMax = BaseItem.GetSkillLvUpMoney(Lv);
			if (baseItem != null)
			{
				if (this.Item == null)
				{
					this.Item = new BaseEquip();
				}
				BaseEquip skillEquip = (BaseEquip)baseItem;
				skillEquip.CloneTo(this.Item);
				skillEquip.Lv = Lv;
			}
		}
		else
		{
			if (type == BaseItem.ITEM_TYPE.装备)
			{
				this.Lv = Lv;
				// Lv + 1 is computed as int, so level 255 asks for 256 rather than wrapping.
				this.ExpMax = BaseItem.GetWeaponLvUpMoney(Lv + 1);
				this.Item = baseItem;
			}
			else
			{
				if (type == BaseItem.ITEM_TYPE.主公技)
				{
					this.Lv = Lv;
					this.ExpMax = BaseItem.GetSkillLvUpMoney(Lv);
					if (baseItem != null)
					{
						if (this.Item == null)
						{
							this.Item = new BaseEquip();
						}
						BaseEquip lordSkillEquip = (BaseEquip)baseItem;
						lordSkillEquip.CloneTo(this.Item);
						lordSkillEquip.Lv = Lv;
					}
				}
			}
		}
	}
	/// <summary>
	/// value + growthValue * Lv, or 0 when the item has no entry for the type. Example: value 10,
	/// growth 3 and Lv 4 give 22.
	/// </summary>
	public int GetEquipValue(BaseCharacter.ATTI_TYPE type)
	{
		if (!this.Item.attributeParams.ContainsKey(type))
		{
			return 0;
		}
		BaseItem.AttributeParam attributeParam = this.Item.attributeParams[type];
		int num = attributeParam.value + attributeParam.growthValue * (int)this.Lv;
		return num;
	}
	public int GetMaxLvLimit()
	{
		return InstItem.MaxLvLimitBase * this.Item.qualityGrade;
	}
	/// <summary>
	/// (useLv + Lv) * rate, or 0 when inst or its Item is null. Example: useLv 5, Lv 2 and rate 10
	/// give 70.
	/// </summary>
	public static int GetDevelopRes(int devResRate, InstItem inst)
	{
		if (inst == null || inst.Item == null)
		{
			return 0;
		}
		return ((int)inst.Item.useLv + (int)inst.Lv) * devResRate;
	}
}
