/*
 * Drives a synthesis panel for items of type BaseItem.ITEM_TYPE.碎片. Update watches
 * UIItem.sCurInstItem and adopts a new fragment as InstData. LateUpdate then redraws through
 * UpdateUI every frame: the labels, a slot group sized to the recipe, and owned-versus-required
 * counts for the fragment and each material. SelectMaterial1..5 open one material slot, fill
 * GridMaterial with matching owned equipment and set curMaterialIndex. OnSelectGrid then adds or
 * removes picks in that slot's set, capped at the recipe count. Synthesis sends the recipe key to
 * the server, and ShowFx spawns the craft effect and replays the slot tweens.
 */
using UnityEngine;
using System.Collections.Generic;
[AddComponentMenu("MM/ShareUI/ItemSynthesis")]
public class UIItemSynthesis : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it points at the most recently awakened panel or
	/// is null.
	/// </summary>
	public static UIItemSynthesis Instance = null;

	public UILabel LbName;
	public UILabel LbLv;
	public UILabel LbCurCount;
	public UILabel LbMaxCount;
	public UILabel LbMaterialLv;

	public UIItem ShowItem;
	public UIItem TargetItem;

	public UIItem[] MaterialGroup1;
	public UIItem[] MaterialGroup2;
	public UIItem[] MaterialGroup3;
	public UIItem[] MaterialGroup4;
	public UIItem[] MaterialGroup5;
	/// <summary>
	/// One of MaterialGroup1..5, picked so its length is materialItems.Count + 1. Slot 0 shows the
	/// fragment itself and slot i shows material i - 1.
	/// </summary>
	private UIItem[] mCurMaterialGroup;

	/// <summary>
	/// Entry i is the container for group i + 1, toggled by showGroup.
	/// </summary>
	public GameObject[] ObjMaterialGroup = new GameObject[5];

	/// <summary>
	/// These strings are inserted as NGUI colour tags, "[colour]text[-]", around the count labels.
	/// </summary>
	public string ClrDisable;
	public string ClrNormal;
	public string ClrEnable;
	/// <summary>
	/// Tint for a material icon whose owned count is below the recipe count.
	/// </summary>
	public Color ClrIconDisable = Color.white;
	void Awake()
	{
		Instance = this;
	}
	void OnDestroy()
	{
		Instance = null;
	}
	public SynthesisData InstData
	{
		get;
		set;
	}
	/// <summary>
	/// One pick set per material slot, indexed by curMaterialIndex - 1; a HashSet ignores a second
	/// add of the same UIItem.
	/// </summary>
	HashSet<UIItem>[] mSelectItems
		= new HashSet<UIItem>[5];

	void Start()
	{
		for (int i = 0; i < mSelectItems.Length; ++i)
		{
			mSelectItems[i] = new HashSet<UIItem>();
		}
	}

	void Update()
	{
		if (UIItem.sCurInstItem == null)
		{
			return;
		}
		if (UIItem.sCurInstItem.baseItem == null)
		{
			return;
		}
		if (UIItem.sCurInstItem.baseItem.itemType != BaseItem.ITEM_TYPE.碎片)
		{
			return;
		}
		// Picks are reset only when the fragment name changes, so reselecting the same fragment
		// keeps the current picks and material slot.
		if (InstData == null
			|| !InstData.name.Equals(UIItem.sCurInstItem.baseItem.name))
		{
			// This cast assumes every item of this type is a SynthesisData.
			InstData = (SynthesisData)UIItem.sCurInstItem.baseItem;
			curMaterialIndex = 0;
			for (int i = 0; i < mSelectItems.Length; ++i)
			{
				if (mSelectItems[i] != null)
				{
					mSelectItems[i].Clear();
				}
			}
		}
	}
	/// <summary>
	/// Runs each LateUpdate, after Update may have swapped InstData, so the redraw always reflects
	/// the current fragment.
	/// </summary>
	void UpdateUI()
	{
		if (InstData == null)
		{
			return;
		}

		if (LbName != null)
		{
			LbName.text = InstData.name;
		}

		if (LbLv != null)
		{
			LbLv.text = InstData.targetLv.ToString();
		}

		if (LbMaxCount != null)
		{
			LbMaxCount.text = InstData.useCount.ToString();
		}

		if (LbMaterialLv != null)
		{
			LbMaterialLv.text = InstData.materialLv.ToString();
		}

		if(TargetItem != null)
		{
			// The target item is looked up only when its name differs from the recipe's, not on
			// every frame.
			if (TargetItem.baseItem == null
				|| !TargetItem.baseItem.name.Equals(InstData.targetItem))
			{
				TargetItem.baseItem = BaseItem.ItemList[InstData.targetItem];
			}
		}
		if (ShowItem != null)
		{
			ShowItem.baseItem = TargetItem.baseItem;
		}

		// A mismatched length triggers reselection; for example, 2 materials need length 3, giving
		// MaterialGroup3 and showGroup(3). Five or more materials leave the group null and no
		// slots are drawn.
		if (mCurMaterialGroup == null
			|| mCurMaterialGroup.Length != InstData.materialItems.Count + 1)
		{
			if (InstData.materialItems.Count == 0)
			{
				mCurMaterialGroup = MaterialGroup1;
				showGroup(1);
			}
			else if (InstData.materialItems.Count == 1)
			{
				mCurMaterialGroup = MaterialGroup2;
				showGroup(2);
			}
			else if (InstData.materialItems.Count == 2)
			{
				mCurMaterialGroup = MaterialGroup3;
				showGroup(3);
			}
			else if (InstData.materialItems.Count == 3)
			{
				mCurMaterialGroup = MaterialGroup4;
				showGroup(4);
			}
			else if (InstData.materialItems.Count == 4)
			{
				mCurMaterialGroup = MaterialGroup5;
				showGroup(5);
			}
			else
			{
				mCurMaterialGroup = null;
			}
		}
		if (mCurMaterialGroup != null)
		{
			// Target item
			mCurMaterialGroup[0].gameObject.SetActive(true);
			mCurMaterialGroup[0].baseItem = InstData;
			// The fragment count comes from GetSynthesisItem; with no entry it stays 0.
			uint count = 0;
			Mansion.GuardInfo info = Mansion.Main.GetSynthesisItem(InstData.name);
			if (info != null)
			{
				count = info.count;
			}
			string clrLb = ClrDisable;
			string clrLv = ClrNormal;
			// For example, owning 3 of 5 gives "[ClrDisable]3[-]/[ClrNormal]5[-]". At 5 or more,
			// both parts use ClrEnable.
			if (count >= InstData.useCount)
			{
				clrLv = clrLb = ClrEnable;
			}
			if (mCurMaterialGroup[0].LbCount != null)
			{
				mCurMaterialGroup[0].LbCount.text
					= "[" + clrLb + "]" + count.ToString() + "[-]/["
					+ clrLv + "]" + InstData.useCount.ToString() + "[-]";
			}

			// Material
			for (int i = 1; i < mCurMaterialGroup.Length; ++i)
			{
				if (mCurMaterialGroup[i] == null)
				{
					continue;
				}
				UIItem item = mCurMaterialGroup[i];
				// A slot's item is replaced only when its name no longer matches material i - 1.
				// The same assignment activates the slot.
				if (item.baseItem == null
					|| !item.baseItem.name.Equals(InstData.materialItems[i - 1].item))
				{
					item.gameObject.SetActive(true);
					item.baseItem = BaseItem.ItemList[InstData.materialItems[i - 1].item];
				}
				if (item != null)
				{
					string countString = string.Empty;
					// EquipList stores counts as strings keyed by item name. A missing name counts
					// as 0, and uint.Parse throws on a string that is not an unsigned integer.
					if (Mansion.Main.EquipList.TryGetValue(item.baseItem.name, out countString))
					{
						count = uint.Parse(countString);
					}
					else
					{
						count = 0;
					}
					clrLb = ClrDisable;
					clrLv = ClrNormal;
					if (count >= InstData.materialItems[i - 1].count)
					{
						clrLv = clrLb = ClrEnable;
					}
					if (item.LbCount != null)
					{
						item.LbCount.text
							= "[" + clrLb + "]" + count.ToString() + "[-]/["
							+ clrLv + "]" + InstData.materialItems[i - 1].count.ToString()
							+ "[-]";
					}
					// The icon goes white once enough is owned and uses ClrIconDisable otherwise,
					// matching the label colours.
					if (item.SptIcon != null)
					{
						if (count >= InstData.materialItems[i - 1].count)
						{
							item.SptIcon.color = Color.white;
						}
						else
						{
							item.SptIcon.color = ClrIconDisable;
						}
					}

					// Resetting idle tweens every frame holds the slots at their start pose until
					// ShowFx plays them.
					UITweener[] uits = mCurMaterialGroup[i].GetComponentsInChildren<UITweener>();
					if (uits != null)
					{
						foreach (UITweener uit in uits)
						{
							if (!uit.enabled)
							{
								uit.Reset();
							}
						}
					}
				}
			}
		}
	}
	void LateUpdate()
	{
		UpdateUI();
	}

	/// <summary>
	/// The index is 1-based and only that container stays active. SetActive is called only when the
	/// state would change.
	/// </summary>
	void showGroup(int index)
	{
		for (int i = 0; i < ObjMaterialGroup.Length; ++i)
		{
			if (ObjMaterialGroup[i] != null)
			{
				if (index == i + 1)
				{
					if (!ObjMaterialGroup[i].activeInHierarchy)
					{
						ObjMaterialGroup[i].SetActive(true);
					}
				}
				else
				{
					if (ObjMaterialGroup[i].activeInHierarchy)
					{
						ObjMaterialGroup[i].SetActive(false);
					}
				}
			}
		}
	}

	public GameObject ObjMaterialList;

	public UIGrid GridSelectMaterial;
	public UIItem PrefabSelectMaterial;
	/// <summary>
	/// The pick grid for the open slot is rebuilt only when its child count differs from the pick
	/// count, so unchanged picks cost nothing.
	/// </summary>
	void UpdateSelectMaterialList()
	{
		if (PrefabSelectMaterial == null
			|| GridSelectMaterial == null)
		{
			return;
		}
		if (curMaterialIndex == 0 || mSelectItems[curMaterialIndex - 1] == null)
		{
			return;
		}
		if (GridSelectMaterial.transform.childCount == mSelectItems[curMaterialIndex - 1].Count)
		{
			return;
		}
		ClearSelectMaterial();
		foreach (UIItem item in mSelectItems[curMaterialIndex - 1])
		{
			GameObject tmpObj = Instantiate(PrefabSelectMaterial.gameObject) as GameObject;
			tmpObj.transform.parent = GridSelectMaterial.transform;
			tmpObj.transform.localPosition = new Vector3(0, 0, 0);
			tmpObj.transform.localScale = new Vector3(1, 1, 1);
			// UIGrid sorts children by name, so the prefix 99 - Lv puts higher levels first; for
			// example, Lv 10 gives "89…", which sorts before Lv 5's "94…".
			tmpObj.name = (99 - item.InstItem.Lv).ToString() + item.InstItem.Item.name;
			UIItem uiEquip = tmpObj.GetComponent<UIItem>();
			uiEquip.InstItem = item.InstItem;
		}
		GridSelectMaterial.sorted = true;
		GridSelectMaterial.Reposition();
	}
	/// <summary>
	/// DestroyObject is deferred to the end of the frame. DetachChildren makes childCount read 0 at
	/// once, so a refill in the same frame counts only new tiles.
	/// </summary>
	void ClearSelectMaterial()
	{
		if (GridSelectMaterial == null)
		{
			return;
		}
		for (int i = 0; i < GridSelectMaterial.transform.childCount; ++i)
		{
			DestroyObject(GridSelectMaterial.transform.GetChild(i).gameObject);
		}
		GridSelectMaterial.transform.DetachChildren();
	}
	void Synthesis()
	{
		if (InstData == null)
		{
			return;
		}
		// Only the recipe key is sent; nothing local changes here.
		CharacterMsg.Instance().SubmitItemSynthesis(InstData.key);
	}
	
	/// <summary>
	/// The grid has already flipped HasSelected. If the add is refused, the flag is cleared so the
	/// tile does not show a pick that was not stored.
	/// </summary>
	void OnSelectGrid(UICorpsGrid selectGrid)
	{
		if (selectGrid == null
			|| selectGrid.UIEquip == null)
		{
			return;
		}
		if (selectGrid.HasSelected)
		{
			if (!AddSelectEquip(selectGrid.UIEquip))
			{
				selectGrid.HasSelected = false;
			}
		}
		else
		{
			RemoveSelectEquip(selectGrid.UIEquip);
		}
	}
	
	/// <summary>
	/// Returns false when no slot is open, when the slot already holds its recipe count (for
	/// example, a third pick when 2 are needed), or when the item is already picked.
	/// </summary>
	public bool AddSelectEquip(UIItem item)
	{
		if (curMaterialIndex == 0)
		{
			return false;
		}
		if (mSelectItems[curMaterialIndex - 1].Count
			>= InstData.materialItems[curMaterialIndex - 1].count)
		{
			return false;
		}
		if (mSelectItems[curMaterialIndex - 1].Add(item))
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Removing an item that is absent, or removing with no slot open, does nothing.
	/// </summary>
	public void RemoveSelectEquip(UIItem item)
	{
		if (curMaterialIndex == 0)
		{
			return;
		}
		if (mSelectItems[curMaterialIndex - 1].Remove(item))
		{
			
		}
	}

	public UIGrid GridMaterial;
	public UIItem PrefabMaterial;
	/// <summary>
	/// 0 means no material slot is open; 1 to 5 select slot index - 1 in mSelectItems and
	/// materialItems.
	/// </summary>
	int curMaterialIndex=0;
	
	void SelectMaterial1()
	{
		selectMaterial(1);
	}
	void SelectMaterial2()
	{
		selectMaterial(2);
	}
	void SelectMaterial3()
	{
		selectMaterial(3);
	}
	void SelectMaterial4()
	{
		selectMaterial(4);
	}
	void SelectMaterial5()
	{
		selectMaterial(5);
	}
	/// <summary>
	/// The index is 1-based and needs InstData set and the index within materialItems.Count.
	/// Existing picks for the slot are kept, but the pick grid is emptied.
	/// </summary>
	void selectMaterial(int index)
	{
		curMaterialIndex = index;
		if (mSelectItems[curMaterialIndex - 1] == null)
		{
			mSelectItems[curMaterialIndex - 1] = new HashSet<UIItem>();
		}

		ClearGridMaterial();
		if (ObjMaterialList != null)
		{
			ObjMaterialList.SetActive(true);
		}

		string materialItemName = InstData.materialItems[curMaterialIndex - 1].item;
		if (PrefabMaterial != null && GridMaterial != null)
		{
			// Only an EquipList entry whose key equals the material name produces a tile.
			foreach (KeyValuePair<string,string> gi in Mansion.Main.EquipList)
			{
				if (!materialItemName.Equals(gi.Key))
				{
					continue;
				}
				GameObject tmpObj = Instantiate(PrefabMaterial.gameObject) as GameObject;
				tmpObj.transform.parent = GridMaterial.transform;
				tmpObj.transform.localPosition = new Vector3(0, 0, 0);
				tmpObj.transform.localScale = new Vector3(1, 1, 1);
				tmpObj.name = materialItemName;
				UIItem uiEquip = tmpObj.GetComponent<UIItem>();
				uiEquip.baseItem = BaseItem.ItemList[materialItemName];
			}
			GridMaterial.sorted = true;
			GridMaterial.Reposition();
		}

		ClearSelectMaterial();
	}
	void ClearGridMaterial()
	{
		if (GridMaterial == null)
		{
			return;
		}
		for (int i = 0; i < GridMaterial.transform.childCount; ++i)
		{
			DestroyObject(GridMaterial.transform.GetChild(i).gameObject);
		}
		GridMaterial.transform.DetachChildren();
	}

	public Transform FxAnchor;
	public GameObject FxPrefab;
	/// <summary>
	/// Spawns the craft effect showing the target item and restarts every slot tween. Update resets
	/// those tweens once they stop.
	/// </summary>
	public void ShowFx()
	{
		if (FxPrefab == null || FxAnchor == null)
		{
			return;
		}
		GameObject go = Instantiate(FxPrefab) as GameObject;
		go.transform.parent = FxAnchor;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		UIItem uiItem = go.GetComponentInChildren<UIItem>();
		if (uiItem != null)
		{
			uiItem.baseItem = BaseItem.ItemList[InstData.targetItem];
		}

		// Every tween is forced on and played from its start; the reset in UpdateUI then holds it
		// once it finishes and disables itself.
		if (mCurMaterialGroup != null)
		{
			for (int i = 0; i < mCurMaterialGroup.Length; ++i)
			{
				if (mCurMaterialGroup[i] == null)
				{
					continue;
				}
				UITweener[] uits = mCurMaterialGroup[i].GetComponentsInChildren<UITweener>();
				if (uits != null)
				{
					foreach (UITweener uit in uits)
					{
						uit.enabled = true;
						uit.Reset();
						uit.Play(true);
					}
				}
			}
		}
	}
}
