/*
 * Every frame, shows whether OwnerItem's item can be equipped by the NPC selected in UINpcHouse,
 * by switching between ObjEquipUse and ObjEquipUnuse. It also looks up the item the NPC already
 * wears in the matching jewelry, amulet or boots slot. It expects UINpcHouse.Instance and its NPC
 * to be present while it runs.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/CompareGrid")]
public class UICompareGrid : MonoBehaviour 
{
	public UIItem OwnerItem;
	public UIGrid AttributeGrid;
	public UIItemAttribute AttributePrefab;
	public GameObject ObjEquipUnuse;
	public GameObject ObjEquipUse;

	InstCharacter instOwner;
	public Color ClrValueUp;
	public Color ClrValueDown;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        UpdateUI();
	}

	void UpdateUI()
	{
		if(OwnerItem == null || OwnerItem.baseItem == null)
		{
			return;
		}

		BaseItem item1 = OwnerItem.baseItem;
		BaseItem item2 = null;

		// Only these three item types have a matching slot; for any other type item2 stays null.
		if (OwnerItem.baseItem.itemType == BaseItem.ITEM_TYPE.饰品) 
		{
            if (UINpcHouse.Instance.Jewelry != null)
            {
                item2 = UINpcHouse.Instance.Jewelry.baseItem;
            }
		} 
		else if (OwnerItem.baseItem.itemType == BaseItem.ITEM_TYPE.护符) 
		{
            if (UINpcHouse.Instance.Amulet != null)
            {
                item2 = UINpcHouse.Instance.Amulet.baseItem;
            }
		} 
		else if (OwnerItem.baseItem.itemType == BaseItem.ITEM_TYPE.靴子) 
		{
            if (UINpcHouse.Instance.Boots != null)
            {
                item2 = UINpcHouse.Instance.Boots.baseItem;
            }
		}
		// Follows the NPC currently shown in UINpcHouse, so switching NPCs updates the result on
		// the next frame.
		if (instOwner != UINpcHouse.Instance.NPC.InstChar) 
		{
			instOwner = UINpcHouse.Instance.NPC.InstChar;
		}
		if(instOwner != null)
		{
			// Usable means a useLv no higher than the NPC's level and a profession of 通用 or the
			// NPC's own; every other case shows ObjEquipUnuse. With no NPC, neither object is
			// changed.
			if(item1.useLv <= instOwner.Lv )
			{
				if(item1.professionType == BaseCharacter.PROFESSION_TYPE.通用 || item1.professionType == instOwner.bsc.professionType)
				{
					if(ObjEquipUnuse != null && ObjEquipUnuse.activeInHierarchy ){
						ObjEquipUnuse.SetActive(false);
					}
					if(ObjEquipUse != null && !ObjEquipUse.activeInHierarchy ){
						ObjEquipUse.SetActive(true);
					}
				}
				else
				{
					if(ObjEquipUnuse != null && !ObjEquipUnuse.activeInHierarchy ){
						ObjEquipUnuse.SetActive(true);
					}
					if(ObjEquipUse != null && ObjEquipUse.activeInHierarchy ){
						ObjEquipUse.SetActive(false);
					}
				}
			}
			else{
				if(ObjEquipUnuse != null && !ObjEquipUnuse.activeInHierarchy ){
					ObjEquipUnuse.SetActive(true);
				}
				if(ObjEquipUse != null && ObjEquipUse.activeInHierarchy ){
					ObjEquipUse.SetActive(false);
				}
			}
		}
		if(item2 == null)
		{
			return;
		}
	}
}
