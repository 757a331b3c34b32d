/*
 * Shows one corps entry: its name, level and rank, up to five member icons and characters, and the
 * race buttons. Update redraws only when InstCorpsRank is replaced by a different object.
 * RaceStart asks the server to start a race against another player's entry, but only once the
 * player's own corps has at least one member.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/CorpsRankGird")]
public class UICorpsRankGird : MonoBehaviour
{
	public UISprite[] SptIcon = new UISprite[5];
	public UICharacter[] CorpsMembers = new UICharacter[5];
	public UILabel LbName;
	public UILabel LbLv;
	public UILabel LbRank;
	public UILabel LbGold;
	public GameObject BtnRace;
	public GameObject BtnRaceGold;
	private CorpsRank mCurCorpsRank;

	public CorpsRank InstCorpsRank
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
		if (InstCorpsRank != mCurCorpsRank)
		{
			mCurCorpsRank = InstCorpsRank;
			UpdateUI();
		}
	}

	private void RaceStart()
	{
		if (InstCorpsRank == null)
			return;

		// No race against the player's own entry.
		if (InstCorpsRank.Name.Equals(Mansion.Main.name))
		{
			return;
		}

		bool isSetCorps = false;
		for (int i = 0; i < Mansion.Main.corpsData.MemberInfos.Length; i++)
		{
			if (Mansion.Main.corpsData.MemberInfos[i].Hero != null)
			{
				isSetCorps = true;
				break;
			}
		}
		if (!isSetCorps)
		{
			UIShowMsgError.Instance.ShowErrorInfo("请先布阵!");
			return;
		}

		FightMsg.Instance().SubmitPVPRaceStart(InstCorpsRank.Name);
	}

	private void UpdateUI()
	{
		if (InstCorpsRank == null)
			return;
		
		if (LbName != null)
		{
			LbName.text = InstCorpsRank.Name;
		}

		if (LbLv != null)
		{
			LbLv.text = InstCorpsRank.Lv.ToString();
		}

		if (LbRank != null)
		{
			if (InstCorpsRank.Name.Equals(Mansion.Main.name))
			{
				// A rank of 0 on the player's own corps is shown as having no ranking yet. Other
				// entries show the rank from the ranking record instead of from the corps.
				if (InstCorpsRank.Corps.Rank == 0)
				{
					LbRank.text = "暂无排名";
				}
				else
				{
					LbRank.text = InstCorpsRank.Corps.Rank.ToString();
				}
			}
			else
			{
				LbRank.text = InstCorpsRank.Rank.ToString();
			}
		}

		// j carries on across icons, so each icon takes the next member slot that has a hero name.
		// For example, names in slots 1 and 3 fill icons 0 and 1, and icons 2 to 4 are hidden.
		int j = 0;
		for (int i = 0; i < SptIcon.Length; i++)
		{
			//计算有效英雄的数量
			bool found = false;
			for (; j < InstCorpsRank.Corps.MemberInfos.Length; j++)
			{
				if (!string.IsNullOrEmpty(InstCorpsRank.Corps.MemberInfos[j].HeroName))
				{
					//需要知道是1号刺客,不能是0号.
					j++;
					found = true;
					break;
				}
			}

			// When the members run out, no member was found for this icon, and icons past that
			// are hidden.
			if (found && j > 0 && !string.IsNullOrEmpty(InstCorpsRank.Corps.MemberInfos[j - 1].HeroName))
			{
				if (SptIcon[i] != null)
				{
					if (SptIcon[i].enabled == false)
					{
						SptIcon[i].enabled = true;
					}

					if (SptIcon[i].spriteName.Equals(InstCorpsRank.Corps.MemberInfos[j - 1].HeroName) == false)
					{
						SptIcon[i].spriteName = InstCorpsRank.Corps.MemberInfos[j - 1].HeroName;
						SptIcon[i].MakePixelPerfect();
					}
				}

				if (CorpsMembers[i] != null)
				{
					CorpsMembers[i].InstChar = InstCorpsRank.Corps.MemberInfos[j - 1].Hero;

					if (CorpsMembers[i].InstChar != null && CorpsMembers[i].gameObject.activeInHierarchy == false)
					{
						CorpsMembers[i].gameObject.SetActive(true);
					}
				}
			}
			else
			{
				if (SptIcon[i] != null && SptIcon[i].enabled)
				{
					SptIcon[i].enabled = false;
				}

				if (CorpsMembers[i] != null)
				{
					CorpsMembers[i].InstChar = null;

					if (CorpsMembers[i].gameObject.activeInHierarchy)
					{
						CorpsMembers[i].gameObject.SetActive(false);
					}
				}
			}
		}

		// Once the free uses for this race type are spent, the free button is hidden; other
		// players' entries show the gold button and its cost. Otherwise others show the free
		// button and the gold button is hidden. The player's own entry shows neither button in
		// either case.
		if (Mansion.Main.CurVipInfo.instInfos[(uint)VipContext.INFO_TYPE.斗将].useNum >= Mansion.Main.CurVipInfo.vipContext.vipDatas[(uint)VipContext.INFO_TYPE.斗将].freeNum)
		{
			if (BtnRace != null && BtnRace.activeInHierarchy)
			{
				BtnRace.SetActive(false);
			}

			if (InstCorpsRank.Name.Equals(Mansion.Main.name))
			{
				if (BtnRaceGold != null && BtnRaceGold.activeInHierarchy)
				{
					BtnRaceGold.SetActive(false);
				}
			}
			else
			{
				if (BtnRaceGold != null && BtnRaceGold.activeInHierarchy == false)
				{
					BtnRaceGold.SetActive(true);
				}
			}

			if (LbGold != null)
			{
				LbGold.text = Mansion.Main.CurVipInfo.GetExtraValue(VipContext.INFO_TYPE.斗将).ToString();
			}
		}
		else
		{
			if (InstCorpsRank.Name.Equals(Mansion.Main.name))
			{
				if (BtnRace != null && BtnRace.activeInHierarchy)
				{
					BtnRace.SetActive(false);
				}
			}
			else
			{
				if (BtnRace != null && BtnRace.activeInHierarchy == false)
				{
					BtnRace.SetActive(true);
				}
			}

			if (BtnRaceGold != null && BtnRaceGold.activeInHierarchy)
			{
				BtnRaceGold.SetActive(false);
			}
		}
	}
}
