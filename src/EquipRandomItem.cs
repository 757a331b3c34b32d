/*
 * On click, equips one random item from the first InvDatabase's list onto the assigned equipment,
 * with a quality from 0 to 11 and a level within the item's range.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		List<InvBaseItem> items = InvDatabase.list[0].items;
		if (items.Count == 0) return;

		const int elementCount = 12;
		int random = Random.Range(0, items.Count);
		InvBaseItem bi = items[random];
		
		// The new item's ID is the list index that was picked.
		InvGameItem item = new InvGameItem(random, bi);
		item.quality = (InvGameItem.Quality)Random.Range(0, elementCount);
		item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
		equipment.Equip(item);
	}
}
