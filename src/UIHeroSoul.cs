/*
 * Shows one hero-soul item and what it can currently do. It takes the hero name by stripping the
 * soul marker from the item name. If the player owns that hero, it shows the hero and a quality-up
 * cost that grows with quality. Otherwise it shows a level-1 preview and the cost to create the
 * hero. It picks the soul count needed for the next step from the hero's quality grade and
 * compares it with the owned soul count to toggle the upgrade, create and tip markers. Static
 * helpers spawn the creation and quality-up effects, and private handlers submit requests through
 * CharacterMsg.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/HeroSoul")]
public class UIHeroSoul : UIItem
{
	public GameObject SoulObject;
	public GameObject CharObject;
	public GameObject BtnCompose;
	public UISprite[]	SptStars	= new UISprite[5];

	public UILabel	LbQualityUpCount;
	public UILabel	LbQualityUpMoney;
	public UILabel	LbQualityUpPill;

	public UILabel	LbHostSkillExp;

	public UICharacter UIHero;
	public GameObject	QualityUpObj;
	public GameObject	QualityMaxObj;
	public GameObject	ShowMakeHero;
	public GameObject	ShowQualityLvUp;

	InstCharacter	mCurInstChar;
	BaseCharacter	bc;

	/// <summary>
	/// 购买后就获得tips.
	/// </summary>
	public GameObject	TipMakeHero;
	/// <summary>
	/// 缺少提升将领的tips?
	/// </summary>
	public GameObject	TipHeroQualityUp;

	void Start()
	{

	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void UpdateUI()
	{
		base.UpdateUI();

		// Items of any other type get only the base UIItem display.
		if (baseItem == null || baseItem.itemType != BaseItem.ITEM_TYPE.将魂)
		{
			return;
		}

		string strCharName = baseItem.name.Replace("将魂", string.Empty);

		// 判定是否有该角色 如果有则需要显示升级 如果没有则显示可以组建
		if ((mCurInstChar == null) || !mCurInstChar.name.Equals(strCharName) )
		{
			// The hero and its base data are re-fetched only when nothing is cached or the name
			// differs. While the hero is not owned, the lookup therefore runs every frame until it
			// appears.
			mCurInstChar = Mansion.Main.GetHero(strCharName);

			BaseCharacter.CharacterList.TryGetValue(strCharName, out bc);
		}

		if (mCurInstChar != null)
		{
			//有某个将领
			if (SoulObject != null && SoulObject.activeInHierarchy)	SoulObject.SetActive(false);
			if (CharObject != null && !CharObject.activeInHierarchy)	CharObject.SetActive(true);

			//这里 需要传一个instChar进去, 如果界面存在 则会 自动刷新属性
			if (UIHero != null && UIHero.InstChar != mCurInstChar)
			{
				UIHero.InstChar	= mCurInstChar;
			}

			if (LbQualityUpMoney != null)
			{
				// The cost scales with the next quality and the star count. A SoulMoney of 100,
				// grade 2 and 3 stars gives 100 × 3 × 3 = 900.
				uint money = PurchasetMsg.Instance().SoulMoney * (mCurInstChar.qualityGrade + 1u) * mCurInstChar.bsc.starNum;
				LbQualityUpMoney.text = money.ToString();
			}
			
			if (LbQualityUpPill != null)
			{
				uint pill = PurchasetMsg.Instance().SoulPill * (mCurInstChar.qualityGrade + 1u) * mCurInstChar.bsc.starNum;
				LbQualityUpPill.text = pill.ToString();
			}
		}
		else
		{
			if (SoulObject != null && !SoulObject.activeInHierarchy)	SoulObject.SetActive(true);
			if (CharObject != null && CharObject.activeInHierarchy)	CharObject.SetActive(false);

			if (bc != null)
			{
				// Level 1 preview is made once; an already set InstChar is kept while it shows this hero.
				if (UIHero != null && (UIHero.InstChar == null || !strCharName.Equals(UIHero.InstChar.name)))
				{
					InstCharacter inst = new InstCharacter();
					inst.Create(bc);
					inst.LvUp(1, bc);
					
					UIHero.InstChar = inst;
				}

				if (LbQualityUpMoney != null)
				{
					// Creating the hero costs the base price times stars, the same as quality 0.
					// 100 with 3 stars gives 300.
					uint money = (uint)(PurchasetMsg.Instance().SoulMoney * bc.starNum);
					LbQualityUpMoney.text = money.ToString();
				}
				
				if (LbQualityUpPill != null)
				{
					uint pill = (uint)(PurchasetMsg.Instance().SoulPill * bc.starNum);
					LbQualityUpPill.text = pill.ToString();
				}
			}
		}


		// This cast throws InvalidCastException if an item typed as a soul is not a HeroSoul
		// instance.
		HeroSoul hs = (HeroSoul)baseItem;
		if (LbHostSkillExp != null)
		{
			LbHostSkillExp.text = hs.absorbExp.ToString();
		}

		// totalCount1 applies when the hero is not owned. Owned grades 1 to 4 use totalCount2 to
		// totalCount5. Any other grade gives 0, which shows the "max" panel.
		int countQualityUp = hs.totalCount1;
		if (mCurInstChar != null)
		{
			if (mCurInstChar.qualityGrade == 1)
			{
				countQualityUp = hs.totalCount2;
			}
			else if (mCurInstChar.qualityGrade == 2)
			{
				countQualityUp = hs.totalCount3;
			}
			else if (mCurInstChar.qualityGrade == 3)
			{
				countQualityUp = hs.totalCount4;
			}
			else if (mCurInstChar.qualityGrade == 4)
			{
				countQualityUp = hs.totalCount5;
			}
			else
			{
				countQualityUp = 0;
			}
		}

		// A positive requirement shows the upgrade panel and its count. Zero shows the maxed panel
		// instead.
		if (countQualityUp > 0)
		{
			if (LbQualityUpCount != null)
			{
				LbQualityUpCount.text = countQualityUp.ToString();
			}
	
			if (QualityUpObj != null && !QualityUpObj.activeInHierarchy)	QualityUpObj.SetActive(true);
			if (QualityMaxObj != null && QualityMaxObj.activeInHierarchy)	QualityMaxObj.SetActive(false);
		}
		else
		{
			if (QualityUpObj != null && QualityUpObj.activeInHierarchy)	QualityUpObj.SetActive(false);
			if (QualityMaxObj != null && !QualityMaxObj.activeInHierarchy)	QualityMaxObj.SetActive(true);
		}

		Mansion.GuardInfo gi = null;
		// Owned soul counts are keyed by the soul item's name. With no entry the count reads 0 and
		// both tips are hidden.
		if (Mansion.Main.HeroSoulInfos.TryGetValue(hs.name, out gi))
		{
			if (LbCount != null)
			{
				LbCount.text = gi.count.ToString();
			}
			
	
			//处理显示控制
			if (mCurInstChar != null)
			{
				if (ShowQualityLvUp != null)
				{
					// The quality-up marker needs both a remaining step and enough souls for it.
					if (countQualityUp > 0 && gi.count >= countQualityUp)
					{
						if (!ShowQualityLvUp.activeInHierarchy)
						{
							ShowQualityLvUp.SetActive(true);
						}
					}
					else
					{
						if (ShowQualityLvUp.activeInHierarchy)
						{
							ShowQualityLvUp.SetActive(false);
						}
					}
				}
				
				if (ShowMakeHero != null)
				{
					if (ShowMakeHero.activeInHierarchy)
					{
						ShowMakeHero.SetActive(false);
					}
				}
			}
			else
			{
				if (ShowQualityLvUp != null)
				{
					if (ShowQualityLvUp.activeInHierarchy)
					{
						ShowQualityLvUp.SetActive(false);
					}

				}
				
				if (ShowMakeHero != null)
				{
					// For an unowned hero, the create marker appears once the count reaches
					// totalCount1.
					if (gi.count >= countQualityUp)
					{
						if (!ShowMakeHero.activeInHierarchy)
						{
							ShowMakeHero.SetActive(true);
						}
					}
					else if (gi.count < countQualityUp)
					{
						if (ShowMakeHero.activeInHierarchy)
						{
							ShowMakeHero.SetActive(false);
						}
					}
				}
			}

			//处理魂的背景色显示
			if (gi.count >= countQualityUp)
			{
				// With enough souls, an owned hero below quality 5 shows the quality-up tip. A
				// hero at 5 or more shows neither tip, and an unowned hero shows the create tip.
				if (mCurInstChar != null)
				{
					if (mCurInstChar.qualityGrade < 5)
					{
						if (TipMakeHero != null)
						{
							if (TipMakeHero.activeInHierarchy)
							{
								TipMakeHero.SetActive(false);
							}
						}
						
						if (TipHeroQualityUp != null)
						{
							if (!TipHeroQualityUp.activeInHierarchy)
							{
								TipHeroQualityUp.SetActive(true);
							}
						}
					}
					else
					{
						if (TipMakeHero != null)
						{
							if (TipMakeHero.activeInHierarchy)
							{
								TipMakeHero.SetActive(false);
							}
						}
						
						if (TipHeroQualityUp != null)
						{
							if (TipHeroQualityUp.activeInHierarchy)
							{
								TipHeroQualityUp.SetActive(false);
							}
						}
					}
				}
				else
				{
					if (TipMakeHero != null)
					{
						if (!TipMakeHero.activeInHierarchy)
						{
							TipMakeHero.SetActive(true);
						}
					}
					
					if (TipHeroQualityUp != null)
					{
						if (TipHeroQualityUp.activeInHierarchy)
						{
							TipHeroQualityUp.SetActive(false);
						}
					}
				}
			}
			else
			{
				if (TipMakeHero != null)
				{
					if (TipMakeHero.activeInHierarchy)
					{
						TipMakeHero.SetActive(false);
					}
				}
				
				if (TipHeroQualityUp != null)
				{
					if (TipHeroQualityUp.activeInHierarchy)
					{
						TipHeroQualityUp.SetActive(false);
					}
				}
			}
		}
		else
		{
			if (LbCount != null)
			{
				LbCount.text = "0";
			}

			if (TipMakeHero != null)
			{
				if (TipMakeHero.activeInHierarchy)
				{
					TipMakeHero.SetActive(false);
				}
			}
			
			if (TipHeroQualityUp != null)
			{
				if (TipHeroQualityUp.activeInHierarchy)
				{
					TipHeroQualityUp.SetActive(false);
				}
			}
		}

		if (bc != null)
		{
			// The first starNum sprites are enabled and the rest disabled. With 3 stars, sprites 0
			// to 2 are on and 3 and 4 are off.
			for (int i = 0; i < SptStars.Length; i++)
			{
				if (SptStars[i] != null)
				{
					if ( i < bc.starNum )
					{
						if (!SptStars[i].enabled)
						{
							SptStars[i].enabled = true;
						}
					}
					else
					{
						if (SptStars[i].enabled)
						{
							SptStars[i].enabled = false;
						}
					}
				}
			}
		}
	}

	private void GenericChar()
	{
		if (baseItem == null)
		{
			return;
		}

		// Creating the hero only needs the soul item's name.
		CharacterMsg.Instance().SubmitGenericHero(baseItem.name);
	}

	private void AddLife()
	{
		if (baseItem == null)
		{
			return;
		}
		
		// Submits one soul to be consumed.
		CharacterMsg.Instance().SubmitEatSoul(baseItem.name, 1);
	}
	/// <summary>
	/// 
	/// </summary>
	/// <param name="soulName">Soul name.</param>
	/// <param name="instChar">Inst char.</param>
	public static void PlayGenericChar( string soulName, InstCharacter instChar)
	{
		// The effect goes under the panel of an object named "Panel1" when one exists. Otherwise
		// it is created without a parent transform.
		GameObject panelObj = GameObject.Find("Panel1");
	    UIPanel panel = (panelObj != null) ? panelObj.GetComponent<UIPanel>() : null;
		GameObject soulCover = null;

		if ( panel == null )
	    {
			soulCover = GameDate.Instance().InitGameObjWithZ("UI-FX_JiangHunHeCheng", GameDate.ResType.特效);
	    }
	    else
	    {
			soulCover = GameDate.Instance().InitGameObjWithZ("UI-FX_JiangHunHeCheng", GameDate.ResType.特效, panel.transform);
	    }

		if (soulCover != null)
		{
			Transform child = soulCover.transform.FindChild ("Tou");
			if (child != null) 
			{
				UISprite tou = child.GetComponentInChildren<UISprite> ();
				if (tou != null) 
				{
					// The head sprite inside the effect is looked up by the hero's name.
					tou.spriteName = instChar.name;
				}
			}

			child = soulCover.transform.FindChild ("Anchor");
			if (child != null) 
			{
				GameObject hero = null;
				// Heroes of that character type share one model resource. Every other hero loads
				// the model named after itself.
				if (instChar.bsc.charType == BaseCharacter.CHAR_TYPE.妹子) 
				{
					hero = GameDate.Instance().InitGameObj("妹子", GameDate.ResType.角色, child);
				}
				else
				{
					hero = GameDate.Instance().InitGameObj( instChar.bsc.name, GameDate.ResType.角色, child );
				}

				if (hero != null)
				{
					hero.name = instChar.bsc.name;
					// The loaded model's "offset" child is reset to unit scale.
					hero.transform.FindChild("offset").transform.localScale = new Vector3(1f, 1f, 1f);
				}
			}
		}
	}
	/// <param name="soulName">Soul name.</param>
	/// <param name="instChar">Inst char.</param>
	public static void PlayQualityUp(string soulName, InstCharacter instChar)
	{
		UIPanel panel = null;
		// UIHeroSoulList renames each soul cell's collider object to the soul name. Finding that
		// object here lets the effect sit under the same panel as the cell.
		GameObject spt = GameObject.Find(soulName);
		if (spt != null)
		{
			panel = NGUITools.FindInParents<UIPanel>(spt);
		}
		GameObject soulCover = null;

		if ( panel == null )
		{
			soulCover = GameDate.Instance().InitGameObjWithZ("UI-FX_HeChengLvUp", GameDate.ResType.特效);
		}
		else
		{
			soulCover = GameDate.Instance().InitGameObjWithZ("UI-FX_HeChengLvUp", GameDate.ResType.特效, panel.transform);
		}
	}

	private void HostSkillEatSoul()
	{
		if (baseItem == null)
		{
			return;
		}

		// Feeding a soul to a host skill requires a skill to be chosen first. The request names
		// that skill, this soul and a count of 1.
		if (UIMansionUpdate.CurLvUpHostSkill == null)
		{
			return;
		}

		CharacterMsg.Instance().SubmitUpdateMansionSkill(UIMansionUpdate.CurLvUpHostSkill.Item.name, baseItem.name, 1);
	}
}
