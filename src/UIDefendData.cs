/*
 * Shows the player's defense stats and a grid of guards. Start requests the defend data if it is
 * missing. Update requests the guard list once while it is empty; when the grid has no children
 * and defend data exists, it adds one item per guard info. Labels are refreshed every frame. The
 * buy and test handlers only send requests, and results come back through Mansion.Main.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/DefendData")]
public class UIDefendData : MonoBehaviour
{
	public UILabel LbLv;
	public UILabel LbFloorCount;
	public UILabel LbDefendCount;
	public UILabel LbExp;
	public UILabel LbExpMax;
	public UILabel LbBuyDefendCount;
	public UILabel LbBuyDefendFloor;
	public UISlider SldExp;
	public UIGrid Gird;
	public UIDefendDataGird PrefabDefendGird;
	/// <summary>
	/// Stops the guard-list request from being sent every frame while waiting. It is reset when the
	/// list arrives, so a later empty list sends a new request.
	/// </summary>
	private bool bWait = false;

	private void Start()
	{
		if (Mansion.Main.defendData == null)
		{	//主角可以没有防御数据.当我们领主进去的时候,就应该拿到这个数据.
			CharacterMsg.Instance().SubmitGetDefendData();
		}
	}

	private void Update()
	{
		if (Gird != null && PrefabDefendGird != null)
		{
			if (BaseCharacter.GuardList.Count == 0)
			{
				if (!bWait)
				{
					bWait = true;
					CharacterMsg.Instance().SubmitGetNpcGuard();
				}
			}
			else
			{
				if (bWait)
				{
					bWait = false;
				}

				// The grid is filled only while it is empty, so later changes to guardInfos
				// neither add nor remove items.
				if (Gird.transform.childCount == 0 && Mansion.Main.defendData != null)
				{
					foreach (DefendData.GuardInfo info in Mansion.Main.defendData.guardInfos)
					{
						GameObject item = Instantiate(PrefabDefendGird.gameObject) as GameObject;
						item.transform.parent = Gird.transform;
						item.transform.localPosition = new Vector3(0, 0, 0);
						item.transform.localScale = new Vector3(1, 1, 1);
						item.name = info.name;
						
						UIDefendDataGird guard = item.GetComponent<UIDefendDataGird>();
						guard.InstInfo = info;
					}
					
					Gird.sorted = true;
					Gird.Reposition();
				}
			}
		}

		UpdateUI();
	}

	private void UpdateUI()
	{
		DefendData instData = Mansion.Main.defendData;
		if (instData == null)
			return;

		if (LbLv != null)
		{
			LbLv.text = instData.lv.ToString();
		}

		if (LbFloorCount != null)
		{
			LbFloorCount.text = instData.floorCount.ToString();
		}

		if (LbDefendCount != null)
		{
			LbDefendCount.text = instData.defendCount.ToString();
		}
		
		if (LbExp != null)
		{
			LbExp.text = instData.exp.ToString();
		}
		
		if (LbExpMax != null)
		{
			LbExpMax.text = instData.expMax.ToString();
		}
		
		if (SldExp != null)
		{
			// Fraction of experience: exp 30 of expMax 120 gives 0.25.
			SldExp.sliderValue = (float)instData.exp / (float)instData.expMax;
		}
		
		if (LbBuyDefendCount != null)
		{
			LbBuyDefendCount.text = instData.BuyDefendCount.ToString();
		}
		
		if (LbBuyDefendFloor != null)
		{
			LbBuyDefendFloor.text = instData.BuyDefendFloor.ToString();
		}
	}

	private void BuyDefendCount()
	{
		PurchasetMsg.Instance().SubmitIncreaseDefendCount(1, BaseStage.NPC_TYPE.护卫);
	}

	private void BuyDefendFloor()
	{
		PurchasetMsg.Instance().SubmitIncreaseDefendFloor();
	}
	
	private void TestDefend()
	{
		// The test is sent only when CheckFormation passes.
		if (!FightMsg.Instance().CheckFormation())
			return;
		
		FightMsg.Instance().SubmitPVPTestDefend();
	}
}
