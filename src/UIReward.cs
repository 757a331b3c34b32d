/*
 * Builds a reward panel from a comma-separated string such as 黄金X100,仙石X5. Each entry is split at
 * X into a name and an optional amount, matched against prefab templates and game data tables,
 * instantiated under Grid, and laid out with Grid.Reposition. A static Instance is set in Awake
 * and cleared in OnDestroy, so other code can reach the live panel. PlayRewardFx shows a floating
 * text effect and does not touch the panel.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MM/ShareUI/Reward")]
public class UIReward : MonoBehaviour
{
	public GameObject MansionExpReward;
	public GameObject MoneyReward;
	public GameObject PillReward;
	public GameObject GoldReward;
	public GameObject PointReward;
	public GameObject ActionReward;
	
	public UICharacter HeroReward;
	public UIItem EquipReward;
	public UIHeroSoul SoulReward;
	public UIGrid Grid;
	
	public GameObject RewardObject;
	
	public static UIReward Instance;

	// Use this for initialization
	void Awake()
	{
		Instance = this;
	}
	
	void OnDestroy()
	{
		Instance = null;
	}
	
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// Calling this again replaces the earlier contents, because Clear runs first and hides
	/// RewardObject before it is shown again.
	/// </summary>
	public void ShowReward(string rewardInfo, List<InstItem> equipList)
	{
		if (Grid == null)
		{
			return;
		}
		
		Clear();
		
		if (RewardObject != null)
		{
			RewardObject.SetActive(true);
		}

		
		string[] rewardList = rewardInfo.Split(',');
		foreach (string reward in rewardList)
		{
			string[] info = reward.Split('X');
			
			string name = info[0];
			uint num = 0;
			// An entry without X gets amount 0. A non-numeric amount makes uint.Parse throw, which
			// stops the rest of the build.
			if (info.Length > 1)
			{
				num = uint.Parse(info[1]);
			}
			
			// 得到该奖励的物体
			GameObject show = null;
			// Checks run in order and the first match wins: three exact names, then substring
			// matches, then equipment before heroes. A name that matches nothing adds no cell.
			if (name.Equals("主公经验"))
			{
				show = Instantiate(MansionExpReward) as GameObject;
				UILabel numLabel = show.GetComponentInChildren<UILabel>();
				if (numLabel != null)
				{
					numLabel.text = num.ToString();
				}
			}
			else if (name.Equals("黄金"))
			{
				show = Instantiate(MoneyReward) as GameObject;
				UILabel numLabel = show.GetComponentInChildren<UILabel>();
				if (numLabel != null)
				{
					numLabel.text = num.ToString();
				}
			}
			else if (name.Equals("仙石"))
			{
				show = Instantiate(PillReward) as GameObject;
				UILabel numLabel = show.GetComponentInChildren<UILabel>();
				if (numLabel != null)
				{
					numLabel.text = num.ToString();
				}
			}
			else if (name.Contains("将魂"))
			{
				show = Instantiate(SoulReward.gameObject) as GameObject;
				UIHeroSoul Soul = show.GetComponentInChildren<UIHeroSoul>();
				if (Soul != null)
				{
					// The indexer throws if the name is missing from SoulItemList.
					Soul.baseItem = BaseItem.SoulItemList[name];
				}
				UILabel numLabel = show.GetComponentInChildren<UILabel>();
				if(numLabel != null)
				{
					numLabel.text = name + "X"+ num.ToString();
				}
			}
			else if (name.Contains("宝石"))
			{
				show = Instantiate(GoldReward) as GameObject;
				UILabel numLabel = show.GetComponentInChildren<UILabel>();
				if (numLabel != null)
				{
					numLabel.text = num.ToString();
				}
			}
			else if (name.Contains("点券"))
			{
				show = Instantiate(PointReward) as GameObject;
				UILabel numLabel = show.GetComponentInChildren<UILabel>();
				if (numLabel != null)
				{
					numLabel.text = num.ToString();
				}
			}
			else if (name.Contains("体力"))
			{
				show = Instantiate(ActionReward) as GameObject;
				UILabel numLabel = show.GetComponentInChildren<UILabel>();
				if (numLabel != null)
				{
					numLabel.text = num.ToString();
				}
			}
			else if (BaseItem.ItemList.ContainsKey(name))
			{
				show = Instantiate(EquipReward.gameObject) as GameObject;
				show.GetComponent<UIItem>().baseItem = BaseItem.ItemList[name];
			}
			else if (BaseCharacter.CharacterList.ContainsKey(name))
			{
				// Heroes come from the player's own roster through Mansion.Main.GetHero. If it
				// returns null, no cell is added.
				InstCharacter reWard = Mansion.Main.GetHero(name);
				if (reWard != null)
				{
					show = Instantiate(HeroReward.gameObject) as GameObject;
					UICharacter uiChar = show.GetComponentInChildren<UICharacter>();
					if (uiChar != null)
					{
						uiChar.InstChar = reWard;
					}
				}
			}
			
			if (show != null)
			{
				show.name = name;
				show.transform.parent = Grid.transform;
				// Position and scale are reset after reparenting, so each cell starts at the grid
				// origin with unit scale before Reposition arranges it.
				show.transform.localPosition = new Vector3(0, 0, 0);
				show.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}
		
		Grid.Reposition();
	}
	
	void Clear()
	{
		if (Grid == null)
		{
			return;
		}
		
		if(RewardObject != null)
		{
			RewardObject.SetActive(false);
		}
		
		for (int i = 0; i < Grid.transform.childCount; ++i)
		{
			DestroyObject(Grid.transform.GetChild(i).gameObject);
		}
		
		// Destroy is deferred to the end of the frame. Detaching removes the doomed children from
		// Grid at once, so Reposition sees only the new cells.
		Grid.transform.DetachChildren();
	}
	
	public static void PlayRewardFx(string rewardInfo)
	{
		GameObject obj = GameDate.Instance().InitGameObjWithZ("fx_dropNumber", GameDate.ResType.特效);
		obj.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		// The text is wrapped in an NGUI colour tag. The effect must contain a child named number
		// that carries a UILabel.
		obj.transform.FindChild("number").GetComponent<UILabel>().text = "[01941A]" + rewardInfo + "[-]";
	}
}
