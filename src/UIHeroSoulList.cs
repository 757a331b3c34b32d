/*
 * On Start, creates one UIHeroSoul cell for every owned soul with a non-zero count and puts it in
 * the grid for its hero's star rating. Each cell's name begins with a sort key, so sorted grids
 * list larger counts first and break ties by higher star rating.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MM/ShareUI/HeroSoulList")]
public class UIHeroSoulList : MonoBehaviour
{
	public UIHeroSoul	PrefabSoul;
	public UIGrid[]		Grids	= new UIGrid[5];

	void Start()
	{
		UpdateHeroSoul();
	}

	void Update()
	{
	}

	void UpdateHeroSoul()
	{
		int count = 0;
		foreach (KeyValuePair<string, Mansion.GuardInfo> soul in Mansion.Main.HeroSoulInfos)
		{
			string charName = soul.Key.Replace("将魂", string.Empty);

			BaseCharacter bc = null;
			if (!BaseCharacter.CharacterList.TryGetValue(charName, out bc))
			{
				continue;
			}

			
			// Star ratings map to grid index starNum-1. A rating outside 1 to Grids.Length throws
			// IndexOutOfRangeException.
			if (Grids[bc.starNum-1] == null)
			{
				continue;
			}
			
			
			UIGrid grid = Grids[bc.starNum-1];

			Mansion.GuardInfo gi = soul.Value;
			if (gi.count == 0)
			{
				continue;
			}

			//后面的逻辑 表示按照数量降序排，如果数量相同的按照品质降序排
			uint rCount = 99999 - gi.count;

			count ++;

			GameObject item = Object.Instantiate(PrefabSoul.gameObject) as GameObject;
			item.name			= count.ToString("D2") + soul.Key;
			
			if (bc!=null)
			{
				// Take a soul counted 12, with 4 stars, as the 3rd cell. It becomes "0" + "99987"
				// + "5" + "03" + key. Because a larger count gives a smaller number and more stars
				// give a smaller digit, ascending name order puts big counts and high stars first.
				item.name		= "0" + (rCount).ToString("D5") + (9 - bc.starNum).ToString() +item.name;
			}
			else
			{
				item.name		= "1" + rCount.ToString("D5") + "9" + item.name;
			}

			item.transform.parent			= grid.transform;
			item.transform.localPosition	= new Vector3(0f, 0f, 0f);
			item.transform.localScale		= new Vector3(1f, 1f, 1f);
	
			UIHeroSoul uiItem = item.GetComponent<UIHeroSoul>();
			if (uiItem != null)
			{
				uiItem.baseItem = BaseItem.SoulItemList[soul.Key];

				if (uiItem.SoulObject != null)
				{
					BoxCollider bc1 = uiItem.SoulObject.GetComponentInChildren<BoxCollider>();
					// The collider object takes the soul name so UIHeroSoul.PlayQualityUp can find
					// it with GameObject.Find.
					bc1.name = soul.Key;
				}
			}
		}
		foreach( UIGrid grid in Grids)
		{
			if (grid == null)
			{
				continue;
			}
			// With sorted set, NGUI's UIGrid orders children by name when repositioning, which
			// applies the prefixes built above.
			grid.sorted = true;	
			grid.Reposition();
		}
	}
}
