/*
 * Holds one level's setup: identity and level numbers, floor count, per-floor text tables for
 * NPCs, drops, pickups and formation groups, sweep rewards and three story lists. Read writes most
 * fields and the lists into a packet, each list with a byte count, and Write reads them back in
 * the same order. SetSweepBootyInfo rolls a concrete reward list from a rule string. The getters
 * pick the entry of a table that applies to a floor through parseNpcInfo.
 */
using System;
using System.Collections.Generic;
using MxNetwork;
public class LevelData
{
	public struct BootyInfo
	{
		public string name;
		public byte count;
	}
	public byte Index = 0;
	public string Name = string.Empty;
	public string Description = string.Empty;
	public byte Lv = 0;
	public byte DevLv = 0;
	public byte Quality = 1;
	public byte FloorCount = 0;
	public List<LevelData.BootyInfo> SweepBooty;
	public string style = string.Empty;
	/// <summary>
	/// Newline-separated per-floor table, in the same form as the other strings the getters below
	/// pass to parseNpcInfo.
	/// </summary>
	public string FixNpcInfo = string.Empty;
	public string RandomNpcInfo = string.Empty;
	public string HeroFixNpcInfo = string.Empty;
	public string HeroRandomNpcInfo = string.Empty;
	public string ResourceInfo = string.Empty;
	public string PickupInfo = string.Empty;
	public string PickupRewardInfo = string.Empty;
	public string FixDropInfo = string.Empty;
	public string HeroFixDropInfo = string.Empty;
	public string RandomDropInfo = string.Empty;
	public string SweepDropInfo = string.Empty;
	public string HeroSweepDropInfo = string.Empty;
	public string FormGroup = string.Empty;
	public string HeroFormGroup = string.Empty;
	public List<string> BeginStroy;
	public List<string> WinnerStroy;
	public List<string> LoserStroy;
	/// <summary>
	/// Writes the level into pkt. ResourceInfo, PickupInfo, PickupRewardInfo, FixDropInfo,
	/// HeroFixDropInfo and RandomDropInfo are not written, so a level built by Write has them empty
	/// and their getters return empty strings.
	/// </summary>
	public static void Read(LevelData map, ref MxNwkPacket pkt)
	{
		pkt.Write(map.Index);
		pkt.Write(map.Name);
		pkt.Write(map.Description);
		pkt.Write(map.Lv);
		pkt.Write(map.DevLv);
		pkt.Write(map.Quality);
		pkt.Write(map.FloorCount);
		pkt.Write(map.FixNpcInfo);
		pkt.Write(map.RandomNpcInfo);
		pkt.Write(map.HeroFixNpcInfo);
		pkt.Write(map.HeroRandomNpcInfo);
		pkt.Write(map.SweepDropInfo);
		pkt.Write(map.HeroSweepDropInfo);
		pkt.Write(map.style);
		pkt.Write(map.FormGroup);
		pkt.Write(map.HeroFormGroup);
		// A null list is written as count 0, which Write turns back into null.
		if (map.SweepBooty != null)
		{
			pkt.Write((byte)map.SweepBooty.Count);
			for (int i = 0; i < map.SweepBooty.Count; i++)
			{
				LevelData.BootyInfo bootyInfo = map.SweepBooty[i];
				pkt.Write(bootyInfo.name);
				pkt.Write(bootyInfo.count);
			}
		}
		else
		{
			pkt.Write((byte)0);
		}
		if (map.BeginStroy != null)
		{
			pkt.Write((byte)map.BeginStroy.Count);
			for (int j = 0; j < map.BeginStroy.Count; j++)
			{
				pkt.Write(map.BeginStroy[j]);
			}
		}
		else
		{
			pkt.Write((byte)0);
		}
		if (map.WinnerStroy != null)
		{
			pkt.Write((byte)map.WinnerStroy.Count);
			for (int k = 0; k < map.WinnerStroy.Count; k++)
			{
				pkt.Write(map.WinnerStroy[k]);
			}
		}
		else
		{
			pkt.Write((byte)0);
		}
		if (map.LoserStroy != null)
		{
			pkt.Write((byte)map.LoserStroy.Count);
			for (int l = 0; l < map.LoserStroy.Count; l++)
			{
				pkt.Write(map.LoserStroy[l]);
			}
		}
		else
		{
			pkt.Write((byte)0);
		}
	}
	public static LevelData Write(ref MxNwkPacket pkt)
	{
		LevelData levelData = new LevelData();
		levelData.Index = pkt.ReadUInt8();
		levelData.Name = pkt.ReadString();
		levelData.Description = pkt.ReadString();
		levelData.Lv = pkt.ReadUInt8();
		levelData.DevLv = pkt.ReadUInt8();
		levelData.Quality = pkt.ReadUInt8();
		levelData.FloorCount = pkt.ReadUInt8();
		levelData.FixNpcInfo = pkt.ReadString();
		levelData.RandomNpcInfo = pkt.ReadString();
		levelData.HeroFixNpcInfo = pkt.ReadString();
		levelData.HeroRandomNpcInfo = pkt.ReadString();
		levelData.SweepDropInfo = pkt.ReadString();
		levelData.HeroSweepDropInfo = pkt.ReadString();
		levelData.style = pkt.ReadString();
		levelData.FormGroup = pkt.ReadString();
		levelData.HeroFormGroup = pkt.ReadString();
		// Each list is created only when its count is above zero, so an empty list arrives as
		// null.
		byte b = pkt.ReadUInt8();
		for (int i = 0; i < (int)b; i++)
		{
			if (levelData.SweepBooty == null)
			{
				levelData.SweepBooty = new List<LevelData.BootyInfo>();
			}
			LevelData.BootyInfo item = default(LevelData.BootyInfo);
			item.name = pkt.ReadString();
			item.count = pkt.ReadUInt8();
			levelData.SweepBooty.Add(item);
		}
		byte b2 = pkt.ReadUInt8();
		for (int j = 0; j < (int)b2; j++)
		{
			if (levelData.BeginStroy == null)
			{
				levelData.BeginStroy = new List<string>();
			}
			levelData.BeginStroy.Add(pkt.ReadString());
		}
		byte b3 = pkt.ReadUInt8();
		for (int k = 0; k < (int)b3; k++)
		{
			if (levelData.WinnerStroy == null)
			{
				levelData.WinnerStroy = new List<string>();
			}
			levelData.WinnerStroy.Add(pkt.ReadString());
		}
		byte b4 = pkt.ReadUInt8();
		for (int l = 0; l < (int)b4; l++)
		{
			if (levelData.LoserStroy == null)
			{
				levelData.LoserStroy = new List<string>();
			}
			levelData.LoserStroy.Add(pkt.ReadString());
		}
		return levelData;
	}
	/// <summary>
	/// Replaces SweepBooty with a random roll of a rule string whose entries are split by '$', each
	/// in the form namesXcount. names may start with chance% (chance out of 1000) and lists
	/// comma-separated choices; count is a number or an inclusive range a-b. Example: 300%a,bX1-3
	/// adds a or b with a count from 1 to 3 about 30% of the time. Entries without an 'X' are
	/// skipped, and malformed numbers throw.
	/// </summary>
	public void SetSweepBootyInfo(string info, System.Random rdm)
	{
		if (this.SweepBooty == null)
		{
			this.SweepBooty = new List<LevelData.BootyInfo>();
		}
		this.SweepBooty.Clear();
		string[] array = info.Split(new char[]
		{
			'$'
		});
		for (int i = 0; i < array.Length; i++)
		{
			string[] array2 = array[i].Split(new char[]
			{
				'X'
			});
			if (array2.Length >= 2)
			{
				string text = array2[0];
				if (array2[0].Contains("%"))
				{
					string[] array3 = text.Split(new char[]
					{
						'%'
					});
					int num = int.Parse(array3[0]);
					text = array3[1];
					// Next(1000) returns 0 to 999, so chance 300 keeps the entry for 300 of the
					// 1000 outcomes and chance 0 never keeps it.
					if (rdm.Next(1000) >= num)
					{
						continue;
					}
				}
				string[] array4 = text.Split(new char[]
				{
					','
				});
				string[] array5 = array2[1].Split(new char[]
				{
					'-'
				});
				int num2 = 0;
				if (array5.Length > 1)
				{
					// The upper bound gets +1 because Next excludes it; the result passes through
					// byte, so counts above 255 wrap.
					num2 = (int)((byte)rdm.Next(int.Parse(array5[0]), int.Parse(array5[1]) + 1));
				}
				else
				{
					num2 = (int)byte.Parse(array5[0]);
				}
				LevelData.BootyInfo item = default(LevelData.BootyInfo);
				// One of the comma-separated names is chosen uniformly.
				item.name = array4[rdm.Next(array4.Length)];
				item.count = (byte)num2;
				this.SweepBooty.Add(item);
			}
		}
	}
	/// <summary>
	/// isHero picks the Hero table; the other getters below each read a single table through
	/// parseNpcInfo.
	/// </summary>
	public string GetFixNpcInfo(byte floor, bool isHero)
	{
		if (isHero)
		{
			return LevelData.parseNpcInfo(floor, this.HeroFixNpcInfo);
		}
		return LevelData.parseNpcInfo(floor, this.FixNpcInfo);
	}
	public string GetRandomNpcInfo(byte floor, bool isHero)
	{
		if (isHero)
		{
			return LevelData.parseNpcInfo(floor, this.HeroRandomNpcInfo);
		}
		return LevelData.parseNpcInfo(floor, this.RandomNpcInfo);
	}
	public string GetResourceInfo(byte floor)
	{
		return LevelData.parseNpcInfo(floor, this.ResourceInfo);
	}
	public string GetPickupInfo(byte floor)
	{
		return LevelData.parseNpcInfo(floor, this.PickupInfo);
	}
	public string GetPickupRewardInfo(byte floor)
	{
		return LevelData.parseNpcInfo(floor, this.PickupRewardInfo);
	}
	public string GetFixDropInfo(byte floor)
	{
		return LevelData.parseNpcInfo(floor, this.FixDropInfo);
	}
	public string GetHeroFixDropInfo(byte floor)
	{
		return LevelData.parseNpcInfo(floor, this.HeroFixDropInfo);
	}
	public string GetRandomDropInfo(byte floor)
	{
		return LevelData.parseNpcInfo(floor, this.RandomDropInfo);
	}
	public string GetFormGroup(byte floor)
	{
		return LevelData.parseNpcInfo(floor, this.FormGroup);
	}
	public string GetHeroFormGroup(byte floor)
	{
		return LevelData.parseNpcInfo(floor, this.HeroFormGroup);
	}
	public static string parseNpcInfo(byte floor, string info)
	{
		string result = string.Empty;
		string[] array = info.Split(new char[]
		{
			'\n'
		});
		for (int i = 0; i < array.Length; i++)
		{
			string[] array2 = array[i].Split(new char[]
			{
				'#'
			});
			if (array2.Length > 1)
			{
				string[] array3 = array2[0].Split(new char[]
				{
					'-'
				});
				if (array3.Length > 1)
				{
					if ((int)byte.Parse(array3[1]) >= (int)floor)
					{
						result = array2[1];
						break;
					}
				}
				else
				{
					if (array3.Length > 0 && (int)byte.Parse(array3[0]) == (int)floor)
					{
						result = array2[1];
						break;
					}
				}
			}
		}
		return result;
	}
}
