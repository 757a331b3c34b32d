/*
 * Drives a hero screen that shows one hero's skills, weapon and three equipment slots, previews
 * the next level of each, and sends equip, remove, sell and level-up requests through
 * CharacterMsg. Two static properties, CurNpc and CurItem, carry the selection: handlers here or
 * other code set them, and Update copies them into the NPC widget before it resyncs the slots from
 * the hero's instEquips and instItems and refilters whichever equipment list is open. Start builds
 * a sorted hero list once from Mansion.Main.HeroNpces, and Next and Last step through it. Swapping
 * a filled equipment slot takes two calls: an OnSelect handler stores the pending item and shows a
 * resource tip, then ConfirmChange sends the request.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MM/ShareUI/NpcHouse")]
public class UINpcHouse : MonoBehaviour
{
	/// <summary>
	/// The hero whose data fills every slot; Update reassigns its InstChar whenever CurNpc changes.
	/// </summary>
	public UICharacter NPC;

	/// <summary>
	/// The hero named in equip and swap requests; OnSelectGrid sets it from the picked grid cell,
	/// so it can differ from NPC.
	/// </summary>
	public UICharacter SelectedNPCToEquip;
	
	/// <summary>
	/// Holds the skill being inspected; its InstItem and baseItem feed the skill preview, the
	/// one-level-ahead check in UpdateUI and SkillLvUp.
	/// </summary>
	public UIItem Skill;

	public UIItem Weapon;

	public UIItem Jewelry;

	public UIItem Amulet;

	public UIItem Boots;

	public UIItemList JewelryList;

	public UIItemList AmuletList;

	public UIItemList BootsList;

	public UIItem SelectWeapon;

	public UnityEngine.GameObject SelectWeaponObject;

	public Transform FxAnchorWeapon;

	public GameObject FxPrefabWeapon;

	public UIItem SelectSkill;

	public UnityEngine.GameObject SelectSkillObject;

	public Transform FxAnchorSkill;

	public GameObject FxPrefabSkill;

	/// <summary>
	/// Entries match the hero's instItems by index, so tab 0 always mirrors the first skill slot.
	/// </summary>
	public UIItem[] SkillTabs = new UIItem[3];

	public UIItem JewelryTab;

	public UIItem AmuletTab;

	public UIItem BootsTab;

	public UIItem LvUpJewelry;

	public UIItem SelectJewelry;

	public UnityEngine.GameObject SelectJewelryObject;
	
	public UnityEngine.GameObject SelectJewelryObjectNone;

	public Transform FxAnchorJewelry;

	public GameObject FxPrefabJewelry;

	public UIItem LvUpAmulet;
	
	public UIItem SelectAmulet;

	public UnityEngine.GameObject SelectAmuletObject;

	public UnityEngine.GameObject SelectAmuletObjectNone;

	public Transform FxAnchorAmulet;

	public UnityEngine.GameObject FxPrefabAmulet;

	public UIItem LvUpBoots;

	public UIItem SelectBoots;

	public UnityEngine.GameObject SelectBootsObject;

	public UnityEngine.GameObject SelectBootsObjectNone;

	public Transform FxAnchorBoots;

	public UnityEngine.GameObject FxPrefabBoots;

	/// <summary>
	/// Item chosen from outside this screen; Update reads it every frame and clears it when the
	/// shown hero changes.
	/// </summary>
	public static InstItem CurItem { get; set; }

	/// <summary>
	/// Item waiting for ConfirmChange after an OnSelect handler found the target slot already
	/// filled.
	/// </summary>
	private BaseItem curChangeEquip{ get; set; }

	/// <summary>
	/// Hero selected for display; setting it from anywhere makes the next Update switch the NPC
	/// widget to it.
	/// </summary>
	public static InstCharacter CurNpc { get; set; }

	public GameObject ObjQualityUp;

	public UICharacter LastQualityChar;

	public UICharacter NewQualityChar;

	/// <summary>
	/// Seconds left before ObjQualityUp is shown; any negative value means no countdown is running.
	/// </summary>
	private float curQualityUpTime = -1.0f;

	public float QualityUpShowDelayTime;

	public UISkillHouse SkillHouse;

	public GameObject ObjDevResTip;

	public UILabel LbDevResCount;

	/// <summary>
	/// Pairs a hero with the string key it is ordered by.
	/// </summary>
	public struct SortInfo
	{
		public string key;
		public InstCharacter npc;
	}

	/// <summary>
	/// Filled once in Start and ordered by SortByName; Next and Last walk it in that order.
	/// </summary>
	private List<SortInfo> heroSortList = new List<SortInfo>();

	/// <summary>
	/// Orders by the built key alone, so the digits placed at the front of each key decide the hero
	/// order.
	/// </summary>
	public static int SortByName(SortInfo a, SortInfo b)
	{
		return string.Compare(a.key,b.key);
	}

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no screen object exists.
	/// </summary>
	public static UINpcHouse Instance;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	void Start()
	{ 
		// Counts heroes in enumeration order; the count becomes the last tie-breaker in each key.
		int npcCount = 0;
		foreach (KeyValuePair<string, InstCharacter> kvp in Mansion.Main.HeroNpces)
		{
			uint count = 0;
			// The soul entry is looked up under the hero key plus a fixed suffix; a missing entry
			// counts as zero souls.
			Mansion.GuardInfo info = Mansion.Main.GetHeroSoul(kvp.Key + "将魂");
			if (info != null)
			{
				count = info.count;
			}
			uint invert = 99999u - count;
			npcCount++;
			string newKey = npcCount.ToString("D2") + kvp.Key;
			// Key layout is "0", five inverted soul digits, one inverted star digit, the two-digit
			// counter, then the hero key. For 120 souls, starNum 3 and the third hero this gives
			// "099879603" followed by the key, so more souls sort first, then more stars, then
			// enumeration order.
			newKey = "0" + invert.ToString("D5") + (9 - kvp.Value.bsc.starNum).ToString() + newKey;
			// One fixed hero key is replaced by eight zeros and its name, which puts it ahead of
			// every computed key whose first eight characters are not all zero.
			if (kvp.Key.Equals("关平"))
			{
				newKey = "00000000" + kvp.Key;
			}
			SortInfo info2;
			info2.key = newKey;
			info2.npc = kvp.Value;
			heroSortList.Add(info2);
		}
		heroSortList.Sort(SortByName);
	}

	void Update()
	{
		// A skill-type CurItem opens the skill preview and, when it has an owner and the NPC
		// widget exists, makes that owner the current hero.
		if (CurItem != null)
		{
			if (CurItem.Item.itemType == BaseItem.ITEM_TYPE.技能 &&
				this.Skill != null)
			{
				if (SelectSkillObject != null && !SelectSkillObject.activeInHierarchy)
				{
					SelectSkillObject.SetActive(true);
				}
				this.Skill.InstItem = CurItem;
				if (NPC != null && CurItem != null && (!string.IsNullOrEmpty(CurItem.ownerName)) )
				{
					CurNpc = Mansion.Main.GetHero(CurItem.ownerName);
				}
				ShowSkillLvUp();
			}
			else
			{
				// Any other item type closes the skill preview panel.
				if (SelectSkillObject != null && SelectSkillObject.activeInHierarchy)
				{
					SelectSkillObject.SetActive(false);
				}
			}
		}
		// Runs only when the selection differs from what is shown. CurItem is cleared here so an
		// item from the previous hero cannot set CurNpc back to its owner on the next frame.
		if (NPC != null && NPC.InstChar != CurNpc && CurNpc != null)
		{
			NPC.InstChar = CurNpc;
			NPC.Select();
			CurItem = null;
			if (this.Skill != null)
			{
				// The Skill slot is reset to the first skill only when it is empty or still shows
				// a skill owned by another hero.
				if (this.Skill.InstItem == null || !this.Skill.InstItem.ownerName.Equals(CurNpc.bsc.name))
				{
					ShowSkill1();
				}
			}
		}
		// These run every frame, so slots and list filters follow changes to the hero data without
		// explicit refresh calls.
		UpdateUI();
		refreshJewelryList();
		refreshAmuletList();
		refreshBootsList();
	}

	/// <summary>
	/// Keeps the widgets in step with NPC.InstChar; each assignment happens only when the shown
	/// item differs, so unchanged slots are not reassigned every frame.
	/// </summary>
	private void UpdateUI()
	{
		if (NPC == null || NPC.InstChar == null)
		{
			return;
		}
		// Slot indices in instEquips are 0 for jewelry, 1 for amulet and 2 for boots, the same
		// order used by the Show, OnSelect and refresh methods.
		if (this.Jewelry != null && this.Jewelry.InstItem != this.NPC.InstChar.instEquips[0])
		{
			this.Jewelry.InstItem = this.NPC.InstChar.instEquips[0];
		}
		if (this.Amulet != null && this.Amulet.InstItem != this.NPC.InstChar.instEquips[1])
		{
			this.Amulet.InstItem = this.NPC.InstChar.instEquips[1];
		}
		if (this.Boots != null && this.Boots.InstItem != this.NPC.InstChar.instEquips[2])
		{
			this.Boots.InstItem = this.NPC.InstChar.instEquips[2];
		}
		if (this.JewelryTab != null && this.JewelryTab.InstItem != this.NPC.InstChar.instEquips[0])
		{
			this.JewelryTab.InstItem = this.NPC.InstChar.instEquips[0];
		}
		if (this.AmuletTab != null && this.AmuletTab.InstItem != this.NPC.InstChar.instEquips[1])
		{
			this.AmuletTab.InstItem = this.NPC.InstChar.instEquips[1];
		}
		if (this.BootsTab != null && this.BootsTab.InstItem != this.NPC.InstChar.instEquips[2])
		{
			this.BootsTab.InstItem = this.NPC.InstChar.instEquips[2];
		}
		// Keeps the weapon preview one level ahead: once the weapon reaches the preview's level,
		// the preview is raised again. Example: weapon Lv 7 and preview Lv 7 lead to LvUp(8); at
		// weapon Lv 50 the preview stops moving.
		if (SelectWeaponObject != null && SelectWeaponObject.activeInHierarchy && SelectWeapon != null &&
			SelectWeapon.InstItem != null && SelectWeapon.InstItem.Lv <= Weapon.InstItem.Lv && Weapon.InstItem.Lv<50)
		{
			SelectWeapon.InstItem.LvUp((byte)(Weapon.InstItem.Lv + 1), BaseItem.ITEM_TYPE.装备, Weapon.baseItem);
		}
		for (int i=0;i<SkillTabs.Length;i++)
		{
			if (SkillTabs[i] != null &&
				this.SkillTabs[i].InstItem != this.NPC.InstChar.instItems[i])
			{
				this.SkillTabs[i].InstItem = this.NPC.InstChar.instItems[i];
			}
		}
		// A preview showing a different skill name than the Skill slot is rebuilt from scratch.
		if (SelectSkill != null && this.Skill != null && this.Skill.InstItem != null)
		{
			if (SelectSkill.InstItem == null || (!this.Skill.InstItem.Item.name.Equals(SelectSkill.InstItem.Item.name)))
			{
				ShowSkillLvUp();
			}
		}
		// Same one-level-ahead rule as the weapon; the effect values are then recomputed for this
		// hero at Skill level plus one, so the preview shows the numbers of the next level.
		if (SelectSkillObject != null && SelectSkillObject.activeInHierarchy && SelectSkill != null &&
			SelectSkill.InstItem != null && SelectSkill.InstItem.Lv <= this.Skill.InstItem.Lv && this.Skill.InstItem.Lv < 50)
		{
			BaseEquip item = (BaseEquip)SelectSkill.InstItem.Item;
			SelectSkill.InstItem.LvUp((byte)(this.Skill.InstItem.Lv + 1), BaseItem.ITEM_TYPE.技能, this.Skill.baseItem);
			item.InitEffectValue(NPC.InstChar,BaseCharacter.CharacterList[NPC.InstChar.name],NPC.InstChar.Lv, (byte)(this.Skill.InstItem.Lv+1));
		}
		if (ObjQualityUp != null)
		{
			// The countdown runs only after ShowQualityUpInfo arms it; once it drops below zero it
			// stays negative, so the panel is activated once per call.
			if (curQualityUpTime >= 0.0f)
			{
				curQualityUpTime -= Time.deltaTime;
				if (curQualityUpTime < 0.0f)
				{
					ObjQualityUp.SetActive(true);
				}
			}

			// While the panel is visible, LastQualityChar shows the hero one quality grade lower
			// and NewQualityChar shows the hero as it is now.
			if (ObjQualityUp.activeInHierarchy)
			{ 
				if (LastQualityChar != null)
				{
					// The lower-grade copy is rebuilt only when it is missing, belongs to another
					// hero, or is not exactly one grade below; otherwise the cached copy is kept.
					// Example: a grade 4 hero gets a fresh copy at the same level with
					// QualityUp(3).
					if ((LastQualityChar.InstChar == null) ||
					    (!LastQualityChar.InstChar.bsc.name.Equals(NPC.InstChar.bsc.name)) ||
					    (LastQualityChar.InstChar.qualityGrade != NPC.InstChar.qualityGrade - 1))
					{
						InstCharacter lastc = new InstCharacter();
						BaseCharacter bsc = BaseCharacter.CharacterList[NPC.InstChar.bsc.name];
						lastc.Create(bsc);
						lastc.Lv = NPC.InstChar.Lv;
						lastc.QualityUp((byte)(NPC.InstChar.qualityGrade - 1),bsc);
						LastQualityChar.InstChar = lastc;
					}
				}
				if (NewQualityChar != null)
				{
					if ((NewQualityChar.InstChar != NPC.InstChar)||
					    (NewQualityChar.InstChar.qualityGrade != NPC.InstChar.qualityGrade))
					{
						NewQualityChar.InstChar = NPC.InstChar;
					}
				}
			}
		}
	}

	/// <summary>
	/// Arms the countdown; UpdateUI opens ObjQualityUp once QualityUpShowDelayTime seconds have
	/// passed.
	/// </summary>
	public void ShowQualityUpInfo()
	{
		curQualityUpTime = QualityUpShowDelayTime;

	}

	/// <summary>
	/// Hides every selection panel; each equipment panel, filled or empty variant, also has its
	/// child item list cleared before it is hidden.
	/// </summary>
	public void Close()
	{
		if (SelectWeaponObject != null)
		{
			SelectWeaponObject.SetActive(false);
		}
		if (SelectSkillObject != null)
		{
			SelectSkillObject.SetActive(false);
		}
		if (SelectJewelryObject != null)
		{
			UIItemList itemList = SelectJewelryObject.GetComponentInChildren<UIItemList>();
			if (itemList != null)
			{
				itemList.Clear();
			}
			SelectJewelryObject.SetActive(false);
		}
		if (SelectAmuletObject != null)
		{
			UIItemList itemList = SelectAmuletObject.GetComponentInChildren<UIItemList>();
			if (itemList != null)
			{
				itemList.Clear();
			}
			SelectAmuletObject.SetActive(false);
		}
		if (SelectBootsObject != null)
		{
			UIItemList itemList = SelectBootsObject.GetComponentInChildren<UIItemList>();
			if (itemList != null)
			{
				itemList.Clear();
			}
			SelectBootsObject.SetActive(false);
		}
		if (SelectJewelryObjectNone != null)
		{
			UIItemList itemList = SelectJewelryObjectNone.GetComponentInChildren<UIItemList>();
			if (itemList != null)
			{
				itemList.Clear();
			}
			SelectJewelryObjectNone.SetActive(false);
		}
		if (SelectAmuletObjectNone != null)
		{
			UIItemList itemList = SelectAmuletObjectNone.GetComponentInChildren<UIItemList>();
			if (itemList != null)
			{
				itemList.Clear();
			}
			SelectAmuletObjectNone.SetActive(false);
		}
		if (SelectBootsObjectNone != null)
		{
			UIItemList itemList = SelectBootsObjectNone.GetComponentInChildren<UIItemList>();
			if (itemList != null)
			{
				itemList.Clear();
			}
			SelectBootsObjectNone.SetActive(false);
		}
	}

	/// <summary>
	/// The three ShowSkill methods differ only in the index: each points the Skill slot at
	/// instItems[n] and bsc.skills[n] and refreshes the preview, and does nothing if the hero has
	/// no skill in that slot.
	/// </summary>
	private void ShowSkill1()
	{ 
		if (this.Skill == null)
		{
			return;
		}
		if (NPC == null || NPC.InstChar == null)
		{
			return;
		}
		if (NPC.InstChar.instItems[0] == null)
		{
			return;
		}
		this.Skill.InstItem = NPC.InstChar.instItems[0];
		this.Skill.baseItem = NPC.InstChar.bsc.skills[0];
		ShowSkillLvUp();
	}

	private void ShowSkill2()
	{
		if (this.Skill == null)
		{
			return;
		}
		if (NPC == null || NPC.InstChar == null)
		{
			return;
		}
		if (NPC.InstChar.instItems[1] == null)
		{
			return;
		}
		this.Skill.InstItem = NPC.InstChar.instItems[1];
		this.Skill.baseItem = NPC.InstChar.bsc.skills[1];
		ShowSkillLvUp();
	}

	private void ShowSkill3()
	{
		if (this.Skill == null)
		{
			return;
		}
		if (NPC == null || NPC.InstChar == null)
		{
			return;
		}
		if (NPC.InstChar.instItems[2] == null)
		{
			return;
		}
		this.Skill.InstItem = NPC.InstChar.instItems[2];
		this.Skill.baseItem = NPC.InstChar.bsc.skills[2];
		ShowSkillLvUp();
	}

	/// <summary>
	/// Builds a separate preview item one level above the current skill instead of changing the
	/// shown one, fills its effect values for the current hero at that level, then hands it to
	/// SelectSkill. The preview panel is opened whenever both the skill and the hero are present.
	/// </summary>
	private void ShowSkillLvUp()
	{
		if (this.Skill == null || this.Skill.InstItem == null)
		{
			return;
		}
		if (NPC == null || NPC.InstChar == null)
		{
			return;
		}
		if (SelectSkillObject != null)
		{
			SelectSkillObject.SetActive(true);
		}
		if (SelectSkill != null)
		{
			InstItem item = new InstItem();
			item.LvUp((byte)(this.Skill.InstItem.Lv + 1), BaseItem.ITEM_TYPE.技能, this.Skill.InstItem.Item);
			BaseEquip bEquip = (BaseEquip)item.Item;
			bEquip.InitEffectValue(NPC.InstChar,BaseCharacter.CharacterList[NPC.InstChar.name],NPC.InstChar.Lv, (byte)(this.Skill.InstItem.Lv+1));
			SelectSkill.InstItem = item;
		}
	}

	private void ShowWeapon()
	{
		// This static is set before the checks below, so the weapon screen receives this hero's
		// weapon even when the Weapon widget is missing.
		UIWeaponHouse.CurSelectWeapon = this.NPC.InstChar.instWeapon;
		if (this.Weapon == null)
		{
			return;
		}
		if (NPC == null || NPC.InstChar == null)
		{
			return;
		}
		if (NPC.InstChar.instWeapon == null)
		{
			return;
		}
		this.Weapon.InstItem = NPC.InstChar.instWeapon;
		this.Weapon.baseItem = NPC.InstChar.bsc.weapon;
	}

	/// <summary>
	/// Like the skill preview, it builds a separate item at the weapon's level plus one from the
	/// weapon's base data, leaving the equipped weapon as it is.
	/// </summary>
	private void ShowWeaponLvUp()
	{
		if (this.Weapon == null)
		{
			return;
		}
		if (NPC == null || NPC.InstChar == null)
		{
			return;
		}
		if (NPC.InstChar.instWeapon == null)
		{
			return;
		}
		if (SelectWeaponObject != null)
		{
			SelectWeaponObject.SetActive(true);
		}
		if (SelectWeapon != null)
		{
			InstItem item = new InstItem();
			item.LvUp((byte)(this.Weapon.InstItem.Lv + 1), BaseItem.ITEM_TYPE.装备, this.Weapon.baseItem);
			SelectWeapon.InstItem = item;
		}
	}

	/// <summary>
	/// The empty-slot panel takes priority over the filled one. In the visible list each entry
	/// stays shown only if its profession is the value accepted for every hero or equals the hero's
	/// own; repositionNow is set only when an entry actually toggles, so the grid is not laid out
	/// again every frame.
	/// </summary>
	private void refreshJewelryList()
	{
		UIItemList curItemList = null;
		if (SelectJewelryObjectNone != null && SelectJewelryObjectNone.activeInHierarchy)
		{
			curItemList = SelectJewelryObjectNone.GetComponentInChildren<UIItemList>();
		}
		else if (SelectJewelryObject != null && SelectJewelryObject.activeInHierarchy)
		{
			curItemList = SelectJewelryObject.GetComponentInChildren<UIItemList>();
		}
		if (curItemList != null && curItemList.Grid != null)
		{
			for(int i=0;i<curItemList.Grid.transform.childCount;i++)
			{
				Transform child = curItemList.Grid.transform.GetChild(i);
				UIItem uIItem = child.GetComponent<UIItem>();
				if ((uIItem.baseItem.professionType != BaseCharacter.PROFESSION_TYPE.通用) &&
					(uIItem.baseItem.professionType != NPC.InstChar.bsc.professionType))
				{
					if (uIItem.gameObject.activeInHierarchy)
					{
						uIItem.gameObject.SetActive(false);
						curItemList.Grid.repositionNow = true;
					}
				}
				else
				{
					if (!uIItem.gameObject.activeInHierarchy)
					{
						uIItem.gameObject.SetActive(true);
						curItemList.Grid.repositionNow = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Same filtering rule as refreshJewelryList, applied to the boots panels.
	/// </summary>
	private void refreshBootsList()
	{
		UIItemList curItemList = null;
		if (SelectBootsObjectNone != null && SelectBootsObjectNone.activeInHierarchy)
		{
			curItemList = SelectBootsObjectNone.GetComponentInChildren<UIItemList>();
		}
		else if (SelectBootsObject != null && SelectBootsObject.activeInHierarchy)
		{
			curItemList = SelectBootsObject.GetComponentInChildren<UIItemList>();
		}
		if (curItemList != null && curItemList.Grid != null)
		{
			for(int i=0;i<curItemList.Grid.transform.childCount;i++)
			{
				Transform child = curItemList.Grid.transform.GetChild(i);
				UIItem uIItem = child.GetComponent<UIItem>();
				if ((uIItem.baseItem.professionType != BaseCharacter.PROFESSION_TYPE.通用) &&
				    (uIItem.baseItem.professionType != NPC.InstChar.bsc.professionType))
				{
					if (uIItem.gameObject.activeInHierarchy)
					{
						uIItem.gameObject.SetActive(false);
						curItemList.Grid.repositionNow = true;
					}
				}
				else
				{
					if (!uIItem.gameObject.activeInHierarchy)
					{
						uIItem.gameObject.SetActive(true);
						curItemList.Grid.repositionNow = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Same filtering rule as refreshJewelryList, applied to the amulet panels.
	/// </summary>
	private void refreshAmuletList()
	{
		UIItemList curItemList = null;
		if (SelectAmuletObjectNone != null && SelectAmuletObjectNone.activeInHierarchy)
		{
			curItemList = SelectAmuletObjectNone.GetComponentInChildren<UIItemList>();
		}
		else if (SelectAmuletObject != null && SelectAmuletObject.activeInHierarchy)
		{
			curItemList = SelectAmuletObject.GetComponentInChildren<UIItemList>();
		}
		if (curItemList != null && curItemList.Grid != null)
		{
			for(int i=0;i<curItemList.Grid.transform.childCount;i++)
			{
				Transform child = curItemList.Grid.transform.GetChild(i);
				UIItem uIItem = child.GetComponent<UIItem>();
				if ((uIItem.baseItem.professionType != BaseCharacter.PROFESSION_TYPE.通用) &&
				    (uIItem.baseItem.professionType != NPC.InstChar.bsc.professionType))
				{
					if (uIItem.gameObject.activeInHierarchy)
					{
						uIItem.gameObject.SetActive(false);
						curItemList.Grid.repositionNow = true;
					}
				}
				else
				{
					if (!uIItem.gameObject.activeInHierarchy)
					{
						uIItem.gameObject.SetActive(true);
						curItemList.Grid.repositionNow = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Hides the first list entry with this name only when Mansion.Main.EquipList no longer
	/// contains that key, so items still held stay listed; the loop stops at the first match either
	/// way.
	/// </summary>
	public void RemoveJewelry(string name)
	{
		if (JewelryList != null && JewelryList.Grid != null)
		{
			for (int i = 0; i < JewelryList.Grid.transform.childCount; i++)
			{
				UIItem uIItem = JewelryList.Grid.transform.GetChild(i).GetComponent<UIItem>();
				if (uIItem != null && uIItem.baseItem.name.Equals(name))
				{
					if (!Mansion.Main.EquipList.ContainsKey(name))
					{
						uIItem.gameObject.SetActive(false);
						JewelryList.Grid.Reposition();
					}
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Same rule as RemoveJewelry, over AmuletList.
	/// </summary>
	public void RemoveAmulet(string name)
	{
		if (AmuletList != null && AmuletList.Grid != null)
		{
			for (int i = 0; i < AmuletList.Grid.transform.childCount; i++)
			{
				UIItem uIItem = AmuletList.Grid.transform.GetChild(i).GetComponent<UIItem>();
				if (uIItem != null && uIItem.baseItem.name.Equals(name))
				{
					if (! Mansion.Main.EquipList.ContainsKey(name))
					{
						uIItem.gameObject.SetActive(false);
						AmuletList.Grid.Reposition();
					}
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Same rule as RemoveJewelry, over BootsList.
	/// </summary>
	public void RemoveBoots(string name)
	{
		if (BootsList != null && BootsList.Grid != null)
		{
			for (int i = 0; i < BootsList.Grid.transform.childCount; i++)
			{
				UIItem uIItem = BootsList.Grid.transform.GetChild(i).GetComponent<UIItem>();
				if (uIItem != null && uIItem.baseItem.name.Equals(name))
				{
					if (!Mansion.Main.EquipList.ContainsKey(name))
					{
						uIItem.gameObject.SetActive(false);
						BootsList.Grid.Reposition();
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Opens the jewelry panel for the current hero and closes the amulet and boots panels, so only
	/// one slot panel is open at a time.
	/// </summary>
	private void ShowJewelry()
	{
		if (NPC == null || NPC.InstChar == null)
		{
			return;
		}
		// With the slot empty, the panel opens only if EquipList holds a jewelry entry this hero
		// can use; entries valued "0" are skipped, and with no match an error is shown and nothing
		// opens.
		if (NPC.InstChar.instEquips[0] == null)
		{
			bool exit = false;
			foreach (KeyValuePair<string, string> kvp in Mansion.Main.EquipList)
			{
				if (kvp.Value.Equals("0"))
				{
					continue;
				}
				if (BaseItem.JewelryItemList.ContainsKey(kvp.Key))
				{
					if (BaseItem.JewelryItemList[kvp.Key].professionType == BaseCharacter.PROFESSION_TYPE.通用
					    || BaseItem.JewelryItemList[kvp.Key].professionType == NPC.InstChar.bsc.professionType)
					{
						exit = true;
						break;
					}
				}
			}
			if (!exit)
			{
				UIShowMsgError.Instance.ShowErrorInfo("没有可用的装备");
				return;
			}
		}
		if (this.Jewelry != null)
		{
			this.Jewelry.InstItem = NPC.InstChar.instEquips[0];
		}

		if (SelectAmuletObject != null && SelectAmuletObject.activeInHierarchy)
		{
			SelectAmuletObject.SetActive(false);
		}
		if (SelectBootsObject != null && SelectBootsObject.activeInHierarchy)
		{
			SelectBootsObject.SetActive(false);
		}
		if (SelectAmuletObjectNone != null && SelectAmuletObjectNone.activeInHierarchy)
		{
			SelectAmuletObjectNone.SetActive(false);
		}
		if (SelectBootsObjectNone != null && SelectBootsObjectNone.activeInHierarchy)
		{
			SelectBootsObjectNone.SetActive(false);
		}

		// When both panels exist, exactly one ends up active: the filled-slot panel when something
		// is equipped, the empty-slot panel otherwise.
		if (SelectJewelryObject != null)
		{
			if (NPC.InstChar.instEquips[0] != null)
			{
				SelectJewelryObject.SetActive(true);
			}
			else
			{
				SelectJewelryObject.SetActive(false);
			}
		}
		if (SelectJewelryObjectNone != null)
		{
			if (NPC.InstChar.instEquips[0] == null)
			{
				SelectJewelryObjectNone.SetActive(true);
			}
			else
			{
				SelectJewelryObjectNone.SetActive(false);
			}
		}
		// Filters the list at once rather than waiting for the next Update.
		refreshJewelryList();
	}

	/// <summary>
	/// Mirrors ShowJewelry for slot 1, checked against AmuletItemList, closing the jewelry and
	/// boots panels.
	/// </summary>
	private void ShowAmulet()
	{
		if (NPC == null || NPC.InstChar == null)
		{
			return;
		}
		if (NPC.InstChar.instEquips[1] == null)
		{
			bool exit = false;
			foreach (KeyValuePair<string, string> kvp in Mansion.Main.EquipList)
			{
				if (kvp.Value.Equals("0"))
				{
					continue;
				}
				if (BaseItem.AmuletItemList.ContainsKey(kvp.Key))
				{
					if (BaseItem.AmuletItemList[kvp.Key].professionType == BaseCharacter.PROFESSION_TYPE.通用
					    || BaseItem.AmuletItemList[kvp.Key].professionType == NPC.InstChar.bsc.professionType)
					{
						exit = true;
						break;
					}
				}
			}
			if (!exit)
			{
				UIShowMsgError.Instance.ShowErrorInfo("没有可用的装备");
				return;
			}
		}
		if (this.Amulet != null)
		{
			this.Amulet.InstItem = NPC.InstChar.instEquips[1];
		}
		
		if (SelectJewelryObject != null && SelectJewelryObject.activeInHierarchy)
		{
			SelectJewelryObject.SetActive(false);
		}
		if (SelectBootsObject != null && SelectBootsObject.activeInHierarchy)
		{
			SelectBootsObject.SetActive(false);
		}
		if (SelectJewelryObjectNone != null && SelectJewelryObjectNone.activeInHierarchy)
		{
			SelectJewelryObjectNone.SetActive(false);
		}
		if (SelectBootsObjectNone != null && SelectBootsObjectNone.activeInHierarchy)
		{
			SelectBootsObjectNone.SetActive(false);
		}
		
		if (SelectAmuletObject != null)
		{
			if (NPC.InstChar.instEquips[1] != null)
			{
				SelectAmuletObject.SetActive(true);
			}
			else
			{
				SelectAmuletObject.SetActive(false);
			}
		}
		if (SelectAmuletObjectNone != null)
		{
			if (NPC.InstChar.instEquips[1] == null)
			{
				SelectAmuletObjectNone.SetActive(true);
			}
			else
			{
				SelectAmuletObjectNone.SetActive(false);
			}
		}
		refreshAmuletList();
	}
	
	/// <summary>
	/// Mirrors ShowJewelry for slot 2, checked against BootsItemList, closing the jewelry and
	/// amulet panels.
	/// </summary>
	private void ShowBoots()
	{
		if (NPC == null || NPC.InstChar == null)
		{
			return;
		}
		if (NPC.InstChar.instEquips[2] == null)
		{
			bool exit = false;
			foreach (KeyValuePair<string, string> kvp in Mansion.Main.EquipList)
			{
				if (kvp.Value.Equals("0"))
				{
					continue;
				}
				if (BaseItem.BootsItemList.ContainsKey(kvp.Key))
				{
					if (BaseItem.BootsItemList[kvp.Key].professionType == BaseCharacter.PROFESSION_TYPE.通用
					    || BaseItem.BootsItemList[kvp.Key].professionType == NPC.InstChar.bsc.professionType)
					{
						exit = true;
						break;
					}
				}
			}
			if (!exit)
			{
				UIShowMsgError.Instance.ShowErrorInfo("没有可用的装备");
				return;
			}
		}
		if (this.Boots != null)
		{
			this.Boots.InstItem = NPC.InstChar.instEquips[2];
		}
		
		if (SelectAmuletObject != null && SelectAmuletObject.activeInHierarchy)
		{
			SelectAmuletObject.SetActive(false);
		}
		if (SelectJewelryObject != null && SelectJewelryObject.activeInHierarchy)
		{
			SelectJewelryObject.SetActive(false);
		}
		if (SelectJewelryObjectNone != null && SelectJewelryObjectNone.activeInHierarchy)
		{
			SelectJewelryObjectNone.SetActive(false);
		}
		if (SelectAmuletObjectNone != null && SelectAmuletObjectNone.activeInHierarchy)
		{
			SelectAmuletObjectNone.SetActive(false);
		}
		
		if (SelectBootsObject != null)
		{
			if (NPC.InstChar.instEquips[2] != null)
			{
				SelectBootsObject.SetActive(true);
			}
			else
			{
				SelectBootsObject.SetActive(false);
			}
		}
		if (SelectBootsObjectNone != null)
		{
			if (NPC.InstChar.instEquips[2] == null)
			{
				SelectBootsObjectNone.SetActive(true);
			}
			else
			{
				SelectBootsObjectNone.SetActive(false);
			}
		}
		refreshBootsList();
	}

	/// <summary>
	/// Unlike the skill and weapon previews, this sets Lv to the current level plus one and reuses
	/// the same Item without calling LvUp, then makes sure the preview widget is visible.
	/// </summary>
	private void ShowJewelryLvUp()
	{
		if (LvUpJewelry == null ||
		    Jewelry == null ||
		    Jewelry.InstItem == null)
		{
			return;
		}
		if (LvUpJewelry != null)
		{
			InstItem item = new InstItem();
			item.Lv = (byte)(Jewelry.InstItem.Lv + 1);
			item.Item = Jewelry.InstItem.Item;
			LvUpJewelry.InstItem = item;
			if (!LvUpJewelry.gameObject.activeInHierarchy)
			{
				LvUpJewelry.gameObject.SetActive(true);
			}
		}
	}
	
	private void ShowAmuletLvUp()
	{
		if (LvUpAmulet == null ||
		    Amulet == null ||
		    Amulet.InstItem == null)
		{
			return;
		}
		if (LvUpAmulet != null)
		{
			InstItem item = new InstItem();
			item.Lv = (byte)(Amulet.InstItem.Lv + 1);
			item.Item = Amulet.InstItem.Item;
			LvUpAmulet.InstItem = item;
			if (!LvUpAmulet.gameObject.activeInHierarchy)
			{
				LvUpAmulet.gameObject.SetActive(true);
			}
		}
	}
	
	private void ShowBootsLvUp()
	{
		if (LvUpBoots == null ||
		    Boots == null ||
		    Boots.InstItem == null)
		{
			return;
		}
		if (LvUpBoots != null)
		{
			InstItem item = new InstItem();
			item.Lv = (byte)(Boots.InstItem.Lv + 1);
			item.Item = Boots.InstItem.Item;
			LvUpBoots.InstItem = item;
			if (!LvUpBoots.gameObject.activeInHierarchy)
			{
				LvUpBoots.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// The count is computed from the item passed in, which the OnSelect handlers take from the
	/// slot being replaced.
	/// </summary>
	private void ShowDevResTip(InstItem inst)
	{
		if (ObjDevResTip != null)
		{
			ObjDevResTip.SetActive(true);
		}
		if (LbDevResCount != null)
		{
			LbDevResCount.text = InstItem.GetDevelopRes(InstItem.DevResRate,inst).ToString();
		}
	}

	/// <summary>
	/// Sends the swap an OnSelect handler deferred, choosing the request by the pending item's
	/// type, then hides the tip; with no pending item it only hides the tip.
	/// </summary>
	private void ConfirmChange()
	{
		if (curChangeEquip != null)
		{
			if (curChangeEquip.itemType == BaseItem.ITEM_TYPE.饰品)
			{
				CharacterMsg.Instance().SubmitJewelryChange(SelectedNPCToEquip.InstChar.name, curChangeEquip.name);
			}
			else if (curChangeEquip.itemType == BaseItem.ITEM_TYPE.护符)
			{
				CharacterMsg.Instance().SubmitAmuletChange(SelectedNPCToEquip.InstChar.name, curChangeEquip.name);
			}
			else if (curChangeEquip.itemType == BaseItem.ITEM_TYPE.靴子)
			{
				CharacterMsg.Instance().SubmitBootsChange(SelectedNPCToEquip.InstChar.name, curChangeEquip.name);
			}
		}
		if (ObjDevResTip != null)
		{
			ObjDevResTip.SetActive(false);
		}
	}

	/// <summary>
	/// Reacts to UICorpsGrid.CurGrid: an equipment cell is routed by item type to the matching
	/// OnSelect handler, otherwise a hero cell becomes both the displayed hero and the equip
	/// target. Equipment is checked first, so a cell holding both acts as equipment.
	/// </summary>
	private void OnSelectGrid()
	{
		if (UICorpsGrid.CurGrid.UIEquip != null &&
		    UICorpsGrid.CurGrid.UIEquip.baseItem != null)
		{
			if (UICorpsGrid.CurGrid.UIEquip.baseItem.itemType == BaseItem.ITEM_TYPE.护符)
			{
				OnSelectAmulet(UICorpsGrid.CurGrid.UIEquip.baseItem);
			}
			else if (UICorpsGrid.CurGrid.UIEquip.baseItem.itemType == BaseItem.ITEM_TYPE.饰品)
			{
				OnSelectJewelry(UICorpsGrid.CurGrid.UIEquip.baseItem);
			}
			else if (UICorpsGrid.CurGrid.UIEquip.baseItem.itemType == BaseItem.ITEM_TYPE.靴子)
			{
				OnSelectBoots(UICorpsGrid.CurGrid.UIEquip.baseItem);
			}
		}
		else if (UICorpsGrid.CurGrid.UIHero != null &&
		         UICorpsGrid.CurGrid.UIHero.InstChar != null)
		{
			CurNpc = UICorpsGrid.CurGrid.UIHero.InstChar;

			if (SelectedNPCToEquip != null)
			{
				SelectedNPCToEquip.InstChar = UICorpsGrid.CurGrid.UIHero.InstChar;
			}
		}
	}

	/// <summary>
	/// Level and profession are checked against the displayed NPC, while the slot check and the
	/// request use SelectedNPCToEquip. With the slot filled the change waits for ConfirmChange;
	/// with it empty the request is sent at once.
	/// </summary>
	public void OnSelectAmulet(BaseItem item)
	{
		if (item.useLv > NPC.InstChar.Lv)
		{
			// This error code goes with useLv above the hero's level; 9056 below goes with a
			// profession mismatch.
			UIShowMsgError.Instance.OnShowErrorInfo(9052);
			return;
		}
		if (item.professionType != BaseCharacter.PROFESSION_TYPE.通用 &&
		    item.professionType != NPC.InstChar.bsc.professionType)
		{
			UIShowMsgError.Instance.OnShowErrorInfo(9056);
			return;
		}
		if (SelectedNPCToEquip.InstChar.instEquips[1] != null)
		{
			ShowDevResTip(SelectedNPCToEquip.InstChar.instEquips[1]);
			curChangeEquip = item;
		}
		else
		{
			CharacterMsg.Instance().SubmitAmuletChange(SelectedNPCToEquip.InstChar.name, item.name);
		}
	}

	/// <summary>
	/// Same flow as OnSelectAmulet, for slot 0 and the jewelry request.
	/// </summary>
	public void OnSelectJewelry(BaseItem item)
	{
		if (item.useLv > NPC.InstChar.Lv)
		{
			UIShowMsgError.Instance.OnShowErrorInfo(9052);
			return;
		}
		if (item.professionType != BaseCharacter.PROFESSION_TYPE.通用 &&
		    item.professionType != NPC.InstChar.bsc.professionType)
		{
			UIShowMsgError.Instance.OnShowErrorInfo(9056);
			return;
		}

		if (SelectedNPCToEquip.InstChar.instEquips[0] != null)
		{
			ShowDevResTip(SelectedNPCToEquip.InstChar.instEquips[0]);
			curChangeEquip = item;
		}
		else
		{
			CharacterMsg.Instance().SubmitJewelryChange(SelectedNPCToEquip.InstChar.name, item.name);
		}
	}

	/// <summary>
	/// Same flow as OnSelectAmulet, for slot 2 and the boots request.
	/// </summary>
	public void OnSelectBoots(BaseItem item)
	{
		if (item.useLv > NPC.InstChar.Lv)
		{
			UIShowMsgError.Instance.OnShowErrorInfo(9052);
			return;
		}
		if (item.professionType != BaseCharacter.PROFESSION_TYPE.通用 &&
		    item.professionType != NPC.InstChar.bsc.professionType)
		{
			UIShowMsgError.Instance.OnShowErrorInfo(9056);
			return;
		}

		if (SelectedNPCToEquip.InstChar.instEquips[2] != null)
		{
			ShowDevResTip(SelectedNPCToEquip.InstChar.instEquips[2]);
			curChangeEquip = item;
		}
		else
		{
			CharacterMsg.Instance().SubmitBootsChange(SelectedNPCToEquip.InstChar.name, item.name);
		}
	}

	/// <summary>
	/// Asks for SelectedNPCToEquip to wear the item shown in the Jewelry slot; nothing is sent if
	/// there is no target, the slot is empty or its base item has another type.
	/// </summary>
	private void ChangeJewelry()
	{
		if (SelectedNPCToEquip == null || SelectedNPCToEquip.InstChar == null)
		{
			return;
		}
		if (Jewelry == null || Jewelry.InstItem == null)
		{
			return;
		}
		if (Jewelry.baseItem.itemType != BaseItem.ITEM_TYPE.饰品)
		{
			return;
		}
		CharacterMsg.Instance().SubmitJewelryChange(SelectedNPCToEquip.InstChar.name, Jewelry.baseItem.name);
	}

	private void ChangeAmulet()
	{
		if (SelectedNPCToEquip == null || SelectedNPCToEquip.InstChar == null)
		{
			return;
		}
		if (Amulet == null || Amulet.InstItem == null)
		{
			return;
		}
		if (Amulet.baseItem.itemType != BaseItem.ITEM_TYPE.护符)
		{
			return;
		}
		CharacterMsg.Instance().SubmitAmuletChange(SelectedNPCToEquip.InstChar.name, Amulet.baseItem.name);
	}

	private void ChangeBoots()
	{
		if (SelectedNPCToEquip == null || SelectedNPCToEquip.InstChar == null)
		{
			return;
		}
		if (Boots == null || Boots.InstItem == null)
		{
			return;
		}
		if (Boots.baseItem.itemType != BaseItem.ITEM_TYPE.靴子)
		{
			return;
		}
		CharacterMsg.Instance().SubmitBootsChange(SelectedNPCToEquip.InstChar.name, Boots.baseItem.name);
	}

	/// <summary>
	/// Sends the jewelry change for the displayed hero with an empty item name; it requires an item
	/// in the Jewelry slot first.
	/// </summary>
	private void TakeOffJewelry()
	{
		if (Jewelry == null || Jewelry.InstItem == null)
		{
			return;
		}
		if (NPC == null || NPC.InstChar == null)
		{
			return;
		}
		CharacterMsg.Instance().SubmitJewelryChange(NPC.InstChar.name,string.Empty);
	}

	private void TakeOffAmulet()
	{
		if (Amulet == null || Amulet.InstItem == null)
		{
			return;
		}
		if (NPC == null || NPC.InstChar == null)
		{
			return;
		}
		CharacterMsg.Instance().SubmitAmuletChange(NPC.InstChar.name,string.Empty);
	}

	private void TakeOffBoots()
	{
		if (Boots == null || Boots.InstItem == null)
		{
			return;
		}
		if (NPC == null || NPC.InstChar == null)
		{
			return;
		}
		CharacterMsg.Instance().SubmitBootsChange(NPC.InstChar.name,string.Empty);
	}

	/// <summary>
	/// Works from CurItem rather than a slot widget, so it targets whichever hero owns the item;
	/// unowned items and item types other than the three tested send nothing.
	/// </summary>
	private void TakeOffEquip()
	{
		if (CurItem == null || string.IsNullOrEmpty(CurItem.ownerName))
		{
			return;
		}
		if (CurItem.Item.itemType == BaseItem.ITEM_TYPE.饰品)
		{
			CharacterMsg.Instance().SubmitJewelryChange(CurItem.ownerName, string.Empty);
		}
		else if (CurItem.Item.itemType == BaseItem.ITEM_TYPE.护符)
		{
			CharacterMsg.Instance().SubmitAmuletChange(CurItem.ownerName, string.Empty);
		}
		else if (CurItem.Item.itemType == BaseItem.ITEM_TYPE.靴子)
		{
			CharacterMsg.Instance().SubmitBootsChange(CurItem.ownerName, string.Empty);
		}
	}

	private void SaleJewelry()
	{
		if (Jewelry == null || Jewelry.InstItem == null)
		{
			return;
		}
		// The error shows when the item has an owner, and the sale request is not sent.
		if (!string.IsNullOrEmpty(Jewelry.InstItem.ownerName))
		{
			UIShowMsgError.Instance.OnShowErrorInfo(9039);
			return;
		}
		CharacterMsg.Instance().SubmitSaleEquip(Jewelry.InstItem.Item.key);
	}

	private void SaleAmulet()
	{
		if (Amulet == null || Amulet.InstItem == null)
		{
			return;
		}
		if (!string.IsNullOrEmpty(Amulet.InstItem.ownerName))
		{
			UIShowMsgError.Instance.OnShowErrorInfo(9039);
			return;
		}
		CharacterMsg.Instance().SubmitSaleEquip(Amulet.InstItem.Item.key);
	}

	private void SaleBoots()
	{
		if (Boots == null || Boots.InstItem == null)
		{
			return;
		}
		if (!string.IsNullOrEmpty(Boots.InstItem.ownerName))
		{
			UIShowMsgError.Instance.OnShowErrorInfo(9039);
			return;
		}
		CharacterMsg.Instance().SubmitSaleEquip(Boots.InstItem.Item.key);
	}

	/// <summary>
	/// The request names the skill by 1-based slot: the loop finds the Skill slot's item by
	/// reference in instItems, so the third skill, index 2, is sent as 3. If no slot matches,
	/// nothing is sent.
	/// </summary>
	private void SkillLvUp()
	{
		if (this.Skill == null || this.Skill.InstItem == null)
		{
			return;
		}
		if (NPC == null || NPC.InstChar == null)
		{
			return;
		}
		for (int i = 0; i < NPC.InstChar.instItems.Length; i++)
		{
			if (NPC.InstChar.instItems[i] == this.Skill.InstItem)
			{
				CharacterMsg.Instance().SubmitSkillLvUp(NPC.InstChar.name, (byte)(i + 1));
				break;
			}
		}
	}

	private void WeaponLvUp()
	{
		if (this.Weapon == null)
		{
			return;
		}
		if (NPC == null || NPC.InstChar == null)
		{
			return;
		}
		if (NPC.InstChar.instWeapon == null)
		{
			return;
		}
		CharacterMsg.Instance().SubmitWeaponLvUp(NPC.InstChar.name);
	}

	/// <summary>
	/// Equipment level-ups identify the item by its ownerName and item key rather than by a hero
	/// slot.
	/// </summary>
	private void JewelryLvUp()
	{
		if (Jewelry == null || Jewelry.InstItem == null)
		{
			return;
		}
		CharacterMsg.Instance().SubmitEquipLvUp(BaseItem.ITEM_TYPE.饰品, Jewelry.InstItem.ownerName, Jewelry.InstItem.Item.key);
	}

	private void AmuletLvUp()
	{
		if (Amulet == null || Amulet.InstItem == null)
		{
			return;
		}
		CharacterMsg.Instance().SubmitEquipLvUp(BaseItem.ITEM_TYPE.护符, Amulet.InstItem.ownerName, Amulet.InstItem.Item.key);
	}
	
	private void BootsLvUp()
	{
		if (Boots == null || Boots.InstItem == null)
		{
			return;
		}
		CharacterMsg.Instance().SubmitEquipLvUp(BaseItem.ITEM_TYPE.靴子, Boots.InstItem.ownerName, Boots.InstItem.Item.key);
	}

	/// <summary>
	/// Each call creates a new effect instance under the anchor, placed at the anchor's origin with
	/// unit scale; the five ShowFx methods differ only in prefab and anchor.
	/// </summary>
	public void ShowFxWeapon()
	{
		if (FxPrefabWeapon == null || FxAnchorWeapon == null)
		{
			return;
		}
		GameObject ob = Object.Instantiate(FxPrefabWeapon) as GameObject;
		ob.transform.parent = FxAnchorWeapon;
		ob.transform.localPosition=new Vector3(0,0,0);
		ob.transform.localScale = new Vector3(1, 1, 1);
	}

	public void ShowFxSkill()
	{
		if (FxPrefabSkill == null || FxAnchorSkill == null)
		{
			return;
		}
		GameObject ob = Object.Instantiate(FxPrefabSkill) as GameObject;
		ob.transform.parent = FxAnchorSkill;
		ob.transform.localPosition=new Vector3(0,0,0);
		ob.transform.localScale = new Vector3(1, 1, 1);
	}

	public void ShowFxAmulet()
	{
		if (FxPrefabAmulet == null || FxAnchorAmulet == null)
		{
			return;
		}
		GameObject ob = Object.Instantiate(FxPrefabAmulet) as GameObject;
		ob.transform.parent = FxAnchorAmulet;
		ob.transform.localPosition=new Vector3(0,0,0);
		ob.transform.localScale = new Vector3(1, 1, 1);
	}

	public void ShowFxJewelry()
	{
		if (FxPrefabJewelry == null || FxAnchorJewelry == null)
		{
			return;
		}
		GameObject ob = Object.Instantiate(FxPrefabJewelry) as GameObject;
		ob.transform.parent = FxAnchorJewelry;
		ob.transform.localPosition=new Vector3(0,0,0);
		ob.transform.localScale = new Vector3(1, 1, 1);
	}

	public void ShowFxBoots()
	{
		if (FxPrefabBoots == null || FxAnchorBoots == null)
		{
			return;
		}
		GameObject ob = Object.Instantiate(FxPrefabBoots) as GameObject;
		ob.transform.parent = FxAnchorBoots;
		ob.transform.localPosition=new Vector3(0,0,0);
		ob.transform.localScale = new Vector3(1, 1, 1);
	}
	
	/// <summary>
	/// Moves to the entry after CurNpc in heroSortList; when CurNpc is last or not in the list the
	/// selection stays. Clearing CurItem stops an old skill item from setting CurNpc back to its
	/// owner in Update.
	/// </summary>
	private void Next()
	{
		bool find = false;
		for(int i=0;i<this.heroSortList.Count;i++)
		{
			if (find)
			{
				CurNpc = this.heroSortList[i].npc;
				CurItem = null;
				return;
			}
			if (this.heroSortList[i].npc == CurNpc)
			{
				find = true;
			}
		}
	}
	
	/// <summary>
	/// Moves to the entry before CurNpc; on the first entry, or when CurNpc is not in the list, the
	/// selection stays.
	/// </summary>
	private void Last()
	{
		InstCharacter last = null;
		for(int i=0;i<this.heroSortList.Count;i++)
		{
			if (this.heroSortList[i].npc == CurNpc)
			{
				if (last != null)
				{
					CurNpc = last;
					CurItem = null;
				}
				return;
			}
			last = this.heroSortList[i].npc;
		}
	}

	/// <summary>
	/// Opens the skill house panel and passes it the current hero.
	/// </summary>
	private void EatPill()
	{
		if (SkillHouse == null)
		{
			return;
		}
		SkillHouse.gameObject.SetActive(true);
		SkillHouse.SelectNpc(CurNpc);
	}

	/// <summary>
	/// Integer division sets the gate: depLv must stay below Lv / 5. Example: Lv 14 and depLv 2
	/// give 14 / 5 = 2, so the call is blocked and the message asks for level (2 + 1) * 5 = 15; at
	/// Lv 15 the scene load goes ahead.
	/// </summary>
	private void HeroDevelop()
	{
		if (CurNpc == null)
		{
			return;
		}
		if (CurNpc.depLv >= CurNpc.Lv/5)
		{
			int lvNeed = (CurNpc.depLv + 1) * 5;
			UIShowMsgError.Instance.ShowErrorInfo("提升将领等级到[FFCC00]" + lvNeed + "[-]级才能继续进化!");
			return;
		}
		UILoading.Instance.LoadScene("Zhuangbei");
	}
}
