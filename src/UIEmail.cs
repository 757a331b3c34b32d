/*
 * Shows one mail and its attached gifts, refreshing the labels every frame from InstData. The gift
 * grid is rebuilt whenever its child count differs from giftList's count, with each gift marked as
 * not received and linked back to this mail. DeleteGift removes a gift from both the list and the
 * grid, so the counts stay equal and no rebuild follows. The mail actions send requests keyed by
 * the mail's send date.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MM/ShareUI/Email")]
public class UIEmail : MonoBehaviour
{
	public UILabel LbEmailType;
	public UILabel LbSenderName;
	public UILabel LbDate;
	public UILabel LbTitle;
	public UILabel LbContext;
	public UIGrid GridGift;
	public UIGiftData PrefabGift;
	public GameObject GiftListObj;
	public GameObject FlagHasRead;

	public EmailData InstData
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
		UpdateUI();
	}

	private void UpdateUI()
	{
		if (InstData == null)
			return;
		
		if (LbEmailType != null)
		{
			LbEmailType.text = InstData.emailType.ToString();
		}
		
		if (LbSenderName != null)
		{
			LbSenderName.text = InstData.senderName;
		}

		if (LbDate != null)
		{
			LbDate.text = InstData.sendDate.ToString("yyyy-MM-dd");
		}

		if (LbTitle != null)
		{
			LbTitle.text = InstData.title;
		}

		if (LbContext != null)
		{
			LbContext.text = InstData.context;
		}

		// The read flag is only hidden here, never shown again.
		if (InstData.hasRead && FlagHasRead != null && FlagHasRead.activeInHierarchy)
		{
			FlagHasRead.SetActive(false);
		}

		if (GridGift != null && 
		    PrefabGift != null)
		{
			//如果格子中的数据与真实数据不符合
			if (GridGift.transform.childCount != InstData.giftList.Count)
			{
				ClearGridGift();

				foreach(GiftData info in InstData.giftList)
				{
					GameObject item = Instantiate(PrefabGift.gameObject) as GameObject;
					item.name = info.name;
					item.transform.parent = GridGift.transform;
					item.transform.localPosition = new Vector3(0, 0, 0);
					item.transform.localScale = new Vector3(1, 1, 1);
					GiftPlan.GiftDataCheck instGift = new GiftPlan.GiftDataCheck();
					instGift.gift = info;
					instGift.hasRecieve = false;
					
					UIGiftData gift = item.GetComponent<UIGiftData>();
					gift.InstData = instGift;
					gift.OwnerEmail = InstData;
				}
			}
		}

		if (GiftListObj != null)
		{
			if (InstData.giftList.Count == 0 && GiftListObj.activeInHierarchy)
			{
				GiftListObj.SetActive(false);
			}

			if (InstData.giftList.Count > 0 && GiftListObj.activeInHierarchy == false)
			{
				GiftListObj.SetActive(true);
			}
		}
	}

	private void ClearGridGift()
	{
		if (GridGift == null)
			return;

		// Unity defers destruction to the end of the frame, so DetachChildren also unparents the
		// children at once and childCount is zero before the rebuild.
		for (int i = 0; i < GridGift.transform.childCount; i++)
		{
			GameObject.DestroyObject(GridGift.transform.GetChild(i).gameObject);
		}
		
		GridGift.transform.DetachChildren();
	}

	private void ShowContext()
	{
		if (InstData == null)
			return;

		// A body that is already loaded is shown directly; otherwise it is requested by send date.
		if (!string.IsNullOrEmpty(InstData.context))
		{
			UIEmailList.Instance.ShowEmailContext(InstData);
		}
		else
		{
			CommunicationMsg.Instance().SubmitGetEmailContext(InstData.sendDate);
		}
	}

	private void Delete()
	{
		if (InstData == null)
			return;

		CommunicationMsg.Instance().SubmitDeleteEmail(InstData.sendDate);
	}

	private void Send()
	{
		if (LbSenderName == null || 
		    LbContext == null)
			return;

		// The recipient and body come from the label fields, not from InstData.
		CommunicationMsg.Instance().SubmitSendEmail(LbSenderName.text, LbContext.text);
	}

	private void ReplayEmail()
	{
		if (InstData == null)
			return;

		UIEmailList.Instance.ReplayEmail(InstData);
	}

	public void DeleteGift(string giftId)
	{
		if (GridGift == null)
			return;

		for (int i = 0; i < GridGift.transform.childCount; i++)
		{
			Transform child = GridGift.transform.GetChild(i);

			// Gifts are matched by key and only the first match is removed; it is unparented first
			// so Reposition no longer lays it out.
			if (child.GetComponent<UIGiftData>().InstData.gift.key.Equals(giftId))
			{
				InstData.giftList.Remove(child.GetComponent<UIGiftData>().InstData.gift);
				child.gameObject.SetActive(false);
				child.parent = null;
				GameObject.DestroyObject(child.gameObject);
				break;
			}
		}

		GridGift.Reposition();
	}
}
