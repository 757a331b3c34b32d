/*
 * Displays a HouseDevice that is assigned from outside. Each frame it loads the device's model
 * under PrefabAnchor when the device name changes. It also estimates the stored output from the
 * elapsed hours since lastTime at the device's hourly productivity, capped at countMax, and shows
 * that in the labels and slider.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/HouseDevice")]
public class UIHouseDevice : MonoBehaviour
{
	public UILabel		LbName;
	public UILabel		LbDescription;
	public UILabel		LbProductivity;
	public UILabel		LbCurCount;
	public UILabel		LbMaxCount;
	public UILabel		LbUpdateMoney;

	public UISprite		SptIcon;
	public UISlider		SldCount;

	public Transform	PrefabAnchor;

	public HouseDevice		InstDevice { get; set; }

	public string		PrefabPath = string.Empty;

	GameObject mPrefab = null;

	void Start()
	{
	}

	void Update()
	{
		if (InstDevice != null)
		{
			if (PrefabAnchor != null)
			{
				// A new model is loaded only when none exists or the device name changed. The old
				// model is destroyed first so only one stays under the anchor.
				if ((mPrefab == null) || !mPrefab.name.Equals(InstDevice.name))
				{
					if (mPrefab != null)
					{
						Object.DestroyObject(mPrefab);
					}
					mPrefab = GameDate.Instance().InitGameObj(InstDevice.name, GameDate.ResType.道具, PrefabAnchor);
				}
			}
			UpdateUI();
		}
	}

	private void UpdateUI()
	{
		if (LbName != null)
		{
			LbName.text = InstDevice.name;
		}

		if (LbDescription != null)
		{
			LbDescription.text = InstDevice.description;
		}

		if (LbProductivity != null)
		{
			LbProductivity.text = InstDevice.productivity.ToString();
		}
		
		// Elapsed hours times productivity plus the saved count, truncated to uint. If 2.5 hours
		// passed at 40 per hour with 10 saved, that gives 110.
		uint iCurCount = (uint)((System.DateTime.Now - InstDevice.lastTime).TotalHours * InstDevice.productivity + InstDevice.curCount);

		// The estimate never shows more than the capacity, so 110 with a maximum of 100 reads 100.
		if (iCurCount > InstDevice.countMax)
		{
			iCurCount = InstDevice.countMax;
		}
		if (LbCurCount != null)
		{
			LbCurCount.text = iCurCount.ToString();
		}

		if (LbMaxCount != null)
		{
			LbMaxCount.text = InstDevice.countMax.ToString();
		}

		if (LbUpdateMoney != null)
		{
			LbUpdateMoney.text = InstDevice.updateMoney.ToString();
		}

		if (SptIcon != null)
		{
			// The sprite is changed and resized only when the device name differs, not every
			// frame.
			if (!SptIcon.spriteName.Equals(InstDevice.name))
			{
				SptIcon.spriteName = InstDevice.name;
				SptIcon.MakePixelPerfect();
			}
		}

		if (SldCount != null)
		{
			// The slider shows the capped fraction of capacity, for example 100 / 100 = 1.
			SldCount.sliderValue = (float)iCurCount / InstDevice.countMax;
		}
	}
}
