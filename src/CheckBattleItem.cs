/*
 * Rebuilds a battle summary panel from the current Room state: portraits of living and dead
 * enemies, gold and item rewards, the first formation member with a skill, the hero's stance and
 * the master skill. CheckItem does all of this in one block per panel. It skips any panel whose
 * reference is null or whose object is not active in the hierarchy. Each grid block works in the
 * same order: retire the old children, spawn fresh prefabs under the grid, then call Reposition to
 * lay them out.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckBattleItem : MonoBehaviour {

	public UIGrid Monstors;
	public UIGrid RewardItems;
	public UIGrid MM;
	public GameObject BattleState;
	public GameObject MasterSkill;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	

	/// <summary>
	/// Spawns one enemy portrait under Monstors for 怪物, 护卫 and NULL entries; any other type
	/// produces nothing. The NPC is built by Assign from the info alone, so only the fields the
	/// caller sets matter.
	/// </summary>
	void CreatMonster(BaseStage.NpcInfo i,bool isdead)
	{
		if(	i.type == BaseStage.NPC_TYPE.怪物 ||  
		   i.type == BaseStage.NPC_TYPE.护卫 ||
		   i.type == BaseStage.NPC_TYPE.NULL)
		{
			GameObject go1 = GameDate.Instance().InitGameObjWithZ("Buttel-guaiwu", GameDate.ResType.道具, Monstors.transform);
			go1.GetComponent<UICharacter>().InstChar = Assign.Instance().CreatNpc(i).attribute;

			// 护卫 portraits shrink their model to 70% on X and Y.
			if(i.type == BaseStage.NPC_TYPE.护卫)
			{
				go1.transform.FindChild("Anim").transform.localScale = new Vector3(0.7f,0.7f,1.0f);
			}
			// Dead entries keep their portrait but show the IsDead marker.
			go1.transform.FindChild("IsDead").gameObject.SetActive(isdead);
		}
	}

	void CheckItem()
	{
		if(Monstors != null && Monstors.gameObject.activeInHierarchy)
		{
			// Old children are not removed at once. A visible child is hidden now and destroyed on
			// the next refresh, when it is found inactive. Hiding leaves childCount unchanged and
			// Destroy takes effect after the frame, so indexing by i stays valid through the loop.
			for(int i = 0;i<Monstors.transform.childCount;i++)
			{
				GameObject _o = Monstors.transform.GetChild(i).gameObject;
				if(_o.activeInHierarchy)
				{
					_o.SetActive(false);
				}
				else
				{
					Destroy(_o);
				}
			}

			// Living enemies are added before the dead from Room.Deaders, so survivors come first
			// in the grid.
			foreach (GameObject sortedItem in Room.Instance().VisibleEnemy)
			{
				BaseStage.NpcInfo info = new BaseStage.NpcInfo();
				AssignLiving live = sortedItem.GetComponent<GuarderLogic>().attribute;
				info.type = live.type;
				info.name = live.attribute.name;
				CreatMonster(info,false);
			}

			foreach(BaseStage.NpcInfo info in Room.Instance().Deaders)
			{
				CreatMonster(info,true);
			}
			
			Monstors.Reposition();
		}

		if(RewardItems != null && RewardItems.gameObject.activeInHierarchy)
		{
			for(int i = 0;i<RewardItems.transform.childCount;i++)
			{
				GameObject _o = RewardItems.transform.GetChild(i).gameObject;
				if(_o.activeInHierarchy)
				{
	
					_o.SetActive(false);
				}
				else
				{
		
					Destroy(_o);
				}
			}
			
			// The gold label is set inside the reward block, so it only changes while RewardItems
			// is present and active.
			Room.Instance().GetGold.text = Room.Instance().FightResult.money.ToString();

			foreach (FightResult.PickInfo item in Room.Instance().PickItems)
			{
				GameObject go = GameDate.Instance().InitGameObjWithZ("Buttel-xiangzi", GameDate.ResType.道具, RewardItems.transform);
				BaseItem bi;
				// TryGetValue leaves bi null when the name is not an item, which sends the entry
				// to the guard branch below.
				BaseItem.ItemList.TryGetValue(item.name,out bi);
				go.GetComponent<UIItem>().baseItem = bi;

				UILabel numer = go.transform.FindChild("NUMBER").GetComponent<UILabel>();
				if(numer != null)
				{
					// The count label reads "X" plus the count, e.g. a count of 3 shows "X3".
					numer.text = "X" + item.count.ToString();
				}

				AssignLiving al = new AssignLiving();
				al.bi = bi;
				al.StructionName = item.name;

				Transform rewardModel = go.transform.FindChild("Anim");
				// The box's own sprite is hidden; the item types below add their own model under
				// Anim instead.
				rewardModel.GetComponentInChildren<UISprite>().enabled = false;
				
				if(bi != null)
				{		
					switch(bi.itemType)
					{
					case BaseItem.ITEM_TYPE.将魂:
					{
						GameObject child = GameDate.Instance().InitGameObjWithZ("ObjJianghun", GameDate.ResType.道具, rewardModel);
						child.GetComponentInChildren<NpcLogic>().InstNpc = al;
						child.GetComponentInChildren<Collider>().enabled = false;
						UISprite sp = child.transform.FindChild("Sprite").GetComponent<UISprite>();
						// The sprite name drops the last two characters of the item name, e.g.
						// "abcd12" gives "abcd", so names need at least two characters.
						sp.spriteName = al.StructionName.Remove(al.StructionName.Length -2 , 2);
						sp.MakePixelPerfect();
						break;
					}
					// 护符 and 饰品 share the same prefab and use the full item name as the sprite
					// name.
					case BaseItem.ITEM_TYPE.护符:
					{
						GameObject child = GameDate.Instance().InitGameObjWithZ("ObjShiping", GameDate.ResType.道具, rewardModel);
						child.GetComponentInChildren<NpcLogic>().InstNpc = al;
						child.GetComponentInChildren<Collider>().enabled = false;
						UISprite sp = child.transform.FindChild("Sprite").GetComponent<UISprite>();
						sp.spriteName = al.StructionName;
						sp.MakePixelPerfect();
						break;
					}
					case BaseItem.ITEM_TYPE.饰品:
					{
						GameObject child = GameDate.Instance().InitGameObjWithZ("ObjShiping", GameDate.ResType.道具, rewardModel);
						child.GetComponentInChildren<NpcLogic>().InstNpc = al;
						child.GetComponentInChildren<Collider>().enabled = false;
						UISprite sp = child.transform.FindChild("Sprite").GetComponent<UISprite>();
						sp.spriteName = al.StructionName;
						sp.MakePixelPerfect();
						break;
					}
					}
				}						
				else
				{
					BaseStage.NpcInfo info = new BaseStage.NpcInfo();
					// A name that is not an item but is a key of GuardList is shown as a 护卫
					// character, moved and shrunk to 70%. Any other unknown name leaves the box
					// with no model.
					if(BaseCharacter.GuardList.ContainsKey(item.name))
					{
						info.name = item.name;
						info.type = BaseStage.NPC_TYPE.护卫;
						go.GetComponent<UICharacter>().InstChar = Assign.Instance().CreatNpc(info).attribute;
						rewardModel.transform.localPosition = new Vector3(-171,95,-10);
						rewardModel.transform.localScale = new Vector3(.7f,.7f,1f);	
					}

				}				
			}
			RewardItems.Reposition();
		}
		
		if(MM != null && MM.gameObject.activeInHierarchy)
		{
			for(int i = 0;i<MM.transform.childCount;i++)
			{
				GameObject _o = MM.transform.GetChild(i).gameObject;
				if(_o.activeInHierarchy)
				{
					_o.SetActive(false);
				}
				else
				{
					Destroy(_o);
				}
			}
			
			// Only the first member of MMFormation is shown, with the skill at index 1 of its
			// list, so that list needs at least two entries.
			if(Mansion.Main.MMFormation.Count != 0)
			{
				GameObject go = GameDate.Instance().InitGameObjWithZ("Buttel-meizi", GameDate.ResType.道具, MM.transform);
				go.GetComponent<UICharacter>().InstChar = Mansion.Main.MMFormation[0];
				go.GetComponent<UIItem>().baseItem = Mansion.Main.MMFormation[0].bsc.skills[1];
				go.GetComponent<SelectMMState>().ShowState(Room.Instance().MMState);
				MM.Reposition();
			}
		}
		
		// The stance panel is rebuilt only while the hero's stance is not 普通.
		if(BattleState != null && Room.Instance().HeroDate.BattleState.state !=GuarderLogic.BATTLE_STATE.普通 && BattleState.activeInHierarchy)
		{
			for(int i = 0;i<BattleState.transform.childCount;i++)
			{
				GameObject _o = BattleState.transform.GetChild(i).gameObject;
				if(_o.activeInHierarchy)
				{
					_o.SetActive(false);
				}
				else
				{
					Destroy(_o);
				}
			}
	
			GameObject go = GameDate.Instance().InitGameObjWithZ("Buttel-zitai", GameDate.ResType.道具, BattleState.transform);
	
			// The icon sprite and the title both use the stance's enum name, so the sprites must
			// be named after the enum values.
			go.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = Room.Instance().HeroDate.BattleState.state.ToString();
			go.transform.FindChild("name").GetComponent<UILabel>().text = Room.Instance().HeroDate.BattleState.state.ToString();
			go.transform.FindChild("baoji-number").GetComponent<UILabel>().text = Room.Instance().HeroDate.BattleState.rate.ToString() + "%";
			// The cost label is set only for 暴击姿态 and 格挡姿态; other stances keep the prefab's own
			// text.
			switch(Room.Instance().HeroDate.BattleState.state)
			{
			case GuarderLogic.BATTLE_STATE.暴击姿态:
				go.transform.FindChild("xiaohao-number").GetComponent<UILabel>().text = Date.Instance().CriticalExpense.ToString() + "%";
				break;
			case GuarderLogic.BATTLE_STATE.格挡姿态:
				go.transform.FindChild("xiaohao-number").GetComponent<UILabel>().text = Date.Instance().BlockExpense.ToString() + "%";
				break;
			}
		}
		
		if(MasterSkill != null && MasterSkill.activeInHierarchy && Room.Instance().MasterSkill != null)
		{
			MasterSkill.GetComponent<UIItem>().baseItem = Room.Instance().MasterSkill;
			// The slot's InstItem gets a new BaseEquip object filled by CloneTo, not the
			// Room.MasterSkill object itself.
			InstItem it = new InstItem();
			it.Item = new BaseEquip();
			Room.Instance().MasterSkill.CloneTo(it.Item);
			MasterSkill.GetComponent<UIItem>().InstItem = it;

		}
	}
}
