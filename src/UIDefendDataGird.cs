/*
 * Shows one guard's character, upgrade cost and level. Update rebuilds the shown character when
 * none is set or its star number differs from InstInfo.lv, using the base guard of the same name
 * levelled to the defense level. BuyLvUp sends an upgrade request for that guard by name.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/DefendDataGird")]
public class UIDefendDataGird : MonoBehaviour
{
	public UICharacter UIGuard;
	public UILabel LbBuyGold;
	public UILabel LbQuality;

	public DefendData.GuardInfo InstInfo
	{
		get;
		set;
	}
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if (InstInfo != null)
		{
			if (UIGuard != null)
			{
				if (UIGuard.InstChar == null || UIGuard.InstChar.bsc.starNum != InstInfo.lv)
				{
					foreach (System.Collections.Generic.KeyValuePair<string, BaseCharacter> info in BaseCharacter.GuardList)
					{
						if (info.Key.Equals(InstInfo.name))
						{
							InstCharacter instGuarder = new InstCharacter();
							instGuarder.Create(info.Value);
							instGuarder.LvUp(Mansion.Main.defendData.lv, info.Value);
							UIGuard.InstChar = instGuarder;
						}
					}
				}
			}

			if (LbBuyGold != null)
			{
				LbBuyGold.text = InstInfo.buyNextGold.ToString();
			}

			if (LbQuality != null)
			{
				LbQuality.text = InstInfo.lv.ToString();
			}
		}
	}

	private void BuyLvUp()
	{
		if (InstInfo == null)
			return;

		PurchasetMsg.Instance().SubmitIncreaseGuardLv(InstInfo.name);
	}
}
