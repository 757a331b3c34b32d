/*
 * Shows a reward preview from InstRewardInfo. The string is polled every frame but rebuilt only
 * when it changes. It uses the same comma-separated nameXamount format as UIReward, and each entry
 * becomes a prefab cell under Grid. Unlike UIReward, heroes are built fresh from BaseCharacter
 * data rather than taken from the roster, and they are checked before equipment.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/RewardInfo")]
public class UIRewardInfo : MonoBehaviour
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
	
	public string InstRewardInfo{set;get;}
	
	/// <summary>
	/// Holds the string last built. Comparing against it keeps the grid from being torn down and
	/// rebuilt every frame.
	/// </summary>
	private string curRewardInfo = string.Empty;
	
	void Start ()
	{
		// This matches curRewardInfo's starting value, so nothing is built until a different
		// string is assigned.
		InstRewardInfo = string.Empty;
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateUI();
	}
	
	void UpdateUI()
	{
		if (Grid == null)
		{
			return;
		}
		
		if (curRewardInfo.Equals(InstRewardInfo))
		{
			return;
		}
		Clear();
		
		curRewardInfo = InstRewardInfo;
		
		string[] rewardList = curRewardInfo.Split(',');
		foreach (string reward in rewardList)
		{
			string[] info = reward.Split('X');
			
			string name = info[0];
			uint num = 0;
			if (info.Length > 1)
			{
				// An entry with no amount yields 0, and a non-numeric amount throws from
				// uint.Parse.
				num = uint.Parse(info[1]);
			}
			
			// 得到该奖励的物体
			GameObject show = null;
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
					// This throws if the name is absent from SoulItemList.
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
			else if (BaseCharacter.CharacterList.ContainsKey(name))
			{
				BaseCharacter baseChar = BaseCharacter.CharacterList[name];
				
				InstCharacter reWard = new InstCharacter();
				reWard.Create(baseChar);
				// The amount serves as both quality grade and level. For an entry with amount 3,
				// qualityGrade becomes 3 and LvUp is called with 3. The byte cast keeps only the
				// low 8 bits, so an amount of 300 gives a grade of 44.
				reWard.qualityGrade = (byte)num;
				reWard.LvUp((int)num, baseChar);
				
				show = Instantiate(HeroReward.gameObject) as GameObject;
				UICharacter uiChar = show.GetComponentInChildren<UICharacter>();
				if (uiChar != null)
				{
					uiChar.InstChar = reWard;
				}
			}
			else if (BaseItem.ItemList.ContainsKey(name))
			{
				show = Instantiate(EquipReward.gameObject) as GameObject;
				show.GetComponent<UIItem>().baseItem = BaseItem.ItemList[name];
			}
			
			if (show != null)
			{
				show.name = name;
				show.transform.parent = Grid.transform;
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
		
		for (int i = 0; i < Grid.transform.childCount; ++i)
		{
			DestroyObject(Grid.transform.GetChild(i).gameObject);
		}
		
		// Detaching right away matters because destruction is deferred to the end of the frame.
		// Without it, Reposition would still count the old cells.
		Grid.transform.DetachChildren();
	}
}
