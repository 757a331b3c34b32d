/*
 * Each frame, fills a panel for one VIP counter chosen by InfoType. Usage comes from
 * CurVipInfo.instInfos and limits come from vipContext.vipDatas, both indexed by the enum value.
 * Every label and button is optional and is skipped when unassigned. After the cooldown since the
 * last free use has passed, it asks CharacterMsg once for fresh VIP info.
 */
using UnityEngine;
using System;

[AddComponentMenu("MM/ShareUI/VipInfo")]
public class UIVipInfo : MonoBehaviour {

	public UILabel LbLv;
	public UILabel LbUseNum;
	public UILabel LbRemainFreeNum;
	public UILabel LbMaxFreeNum;
	public UILabel LbFreeDelta;
	public UILabel LbFreeCooldown;
	public UILabel LbBuyNum;
	public UILabel LbRemainBuyNum;
	public UILabel LbMaxBuyNum;
	public UILabel LbBuyNumGold;
	public UILabel LbGetExp;
	public GameObject BtnFree;
	public GameObject BtnBuy;
	public VipContext.INFO_TYPE InfoType = VipContext.INFO_TYPE.未知;

	private bool mHasRefreshVip = false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		UpdateUI();
	}

	void UpdateUI()
	{
		// The 未知 value marks an unset panel, so nothing is read or shown.
		if (InfoType == VipContext.INFO_TYPE.未知)
		    return;
		
	    VipInfo.InstInfo instInfo = Mansion.Main.CurVipInfo.instInfos[(uint)InfoType];
	    VipData vipData = Mansion.Main.CurVipInfo.vipContext.vipDatas[(uint)InfoType];

		if (LbLv != null)
			LbLv.text = vipData.lv.ToString();
		if (LbUseNum != null)
			LbUseNum.text = instInfo.useNum.ToString();
		if (LbMaxFreeNum != null)
			LbMaxFreeNum.text = vipData.freeNum.ToString();
		if (LbRemainFreeNum != null)
			LbRemainFreeNum.text = (vipData.freeNum - instInfo.useNum).ToString();

		if (vipData.freeDelta > 0)
		{
			if (LbFreeDelta != null)
				LbFreeDelta.text = String.Empty;

			// The countdown shows only while a free use is left and fewer than freeDelta minutes
			// have passed; with freeDelta 30 and 10 minutes elapsed, it shows 20 minutes.
			// Otherwise the label stays blank.
			if (instInfo.useNum < vipData.freeNum)
			{
				TimeSpan derta = DateTime.Now - instInfo.lastFreeUseData;
				if (derta.TotalMinutes < (double)vipData.freeDelta)
				{
					TimeSpan freeDelta = new TimeSpan(0, (int)vipData.freeDelta, 0);

					derta = instInfo.lastFreeUseData + freeDelta - DateTime.Now;
					if (LbFreeDelta != null)
						LbFreeDelta.text = Mansion.GetTimeString(derta, true);
				}
			}
		}

		if (vipData.cooldown > 0)
		{
			TimeSpan derta = DateTime.Now - instInfo.lastFreeUseData;
			if (derta.TotalMinutes < (double)vipData.cooldown)
			{
				TimeSpan freeCooldown = new TimeSpan(0, (int)vipData.cooldown, 0);

				derta = instInfo.lastFreeUseData + freeCooldown - DateTime.Now;
				if (LbFreeCooldown != null)
					LbFreeCooldown.text = Mansion.GetTimeString(derta, false);
			}
			else
			{
				if (LbFreeCooldown != null)
					LbFreeCooldown.text = String.Empty;
				// mHasRefreshVip is only ever set here, so the request goes out at most once per
				// component, even though Update keeps reaching this branch.
				if (!mHasRefreshVip)
				{
					mHasRefreshVip = true;
					CharacterMsg.Instance().SubmitUpdateVipInfo(InfoType);
				}
			}
		}

		if (LbBuyNum != null)
			LbBuyNum.text = instInfo.buyNum.ToString();
		if (LbRemainBuyNum != null)
			LbRemainBuyNum.text = (vipData.extraNum - instInfo.buyNum).ToString();
		if (LbMaxBuyNum != null)
			LbMaxBuyNum.text = vipData.extraNum.ToString();

		if (LbBuyNumGold != null)
			LbBuyNumGold.text = vipData.GetExtraValue(instInfo.buyNum).ToString();

		// The buy button shows when free uses are spent or the free interval has not yet elapsed;
		// otherwise the free button shows. The activeInHierarchy checks keep SetActive calls to
		// state changes.
		if (instInfo.useNum < vipData.freeNum)
		{
			if (vipData.freeDelta > 0)
			{
				TimeSpan derta = DateTime.Now - instInfo.lastFreeUseData;
				if (derta.TotalMinutes < (double)vipData.freeDelta)
				{
					if (BtnFree != null && BtnFree.activeInHierarchy)
						BtnFree.SetActive(false);
					if (BtnBuy != null && !BtnBuy.activeInHierarchy)
						BtnBuy.SetActive(true);
				}
				else
				{
					if (BtnFree != null && !BtnFree.activeInHierarchy)
						BtnFree.SetActive(true);
					if (BtnBuy != null && BtnBuy.activeInHierarchy)
						BtnBuy.SetActive(false);
				}
			}
			else
			{
				if (BtnFree != null && !BtnFree.activeInHierarchy)
					BtnFree.SetActive(true);
				if (BtnBuy != null && BtnBuy.activeInHierarchy)
					BtnBuy.SetActive(false);
			}
		}
		else
		{
			if (BtnFree != null && BtnFree.activeInHierarchy)
				BtnFree.SetActive(false);
			if (BtnBuy != null && !BtnBuy.activeInHierarchy)
				BtnBuy.SetActive(true);
		}

		// Free plus bought uses, times hostExp: 3 free and 2 bought at 10 each gives 50.
		if (LbGetExp != null)
			LbGetExp.text = ((instInfo.useNum + instInfo.buyNum) * vipData.hostExp).ToString();
	}

	/// <summary>
	/// Only these two counter types send a request; any other InfoType does nothing.
	/// </summary>
	void Buy()
	{
	    switch (InfoType)
	    {
		case VipContext.INFO_TYPE.精英次数重置:
			FightMsg.Instance().SubmitPVEHeroNumReset();
			break;
		case VipContext.INFO_TYPE.点券商店刷新:
			PurchasetMsg.Instance().SubmitStorePointRefresh(false);
			break;
		}
	}
}
