/*
 * Drives one recruit slot in the UI. Every frame it reads InstData and shows either a hero
 * portrait or a hero-soul item, plus a count and a token cost, and switches the ShowRecruit,
 * ShowChar and ShowSoul containers to match. The hero and soul widgets are filled first. Container
 * visibility is then worked out from whether those widgets ended up holding data. Recruit1,
 * Recruit2 and Recruit3 each send a recruit request carrying their own number to CharacterMsg.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/RecruitHero_Btn")]
public class UIRecruitHero_Btn : MonoBehaviour
{
	public UICharacter UIHero;
	public UIHeroSoul HeroSoul;
	public UILabel LbCount;
	public UILabel LbToken;
	
	public int RecruitToken{set; get;}
	public RecruitData InstData{set; get;}
	public byte RecruitLevel{set; get;}
	public GameObject ShowRecruit;
	public GameObject ShowChar;
	public GameObject ShowSoul;
	
	void Start ()
	{	
	}
	void Update ()
	{
		UpdateUI();
	}
	
	void UpdateUI()
	{
		if (InstData == null)
		{
			if (ShowRecruit != null && ShowRecruit.activeInHierarchy)
			{
				ShowRecruit.SetActive(false);
			}
			
			if (ShowChar != null && ShowChar.activeInHierarchy)
			{
				ShowChar.SetActive(false);
			}
			
			if (ShowSoul != null && ShowSoul.activeInHierarchy)
			{
				ShowSoul.SetActive(false);
			}
			
			return;
		}

		if (ShowRecruit != null && !ShowRecruit.activeInHierarchy)
		{
			ShowRecruit.SetActive(true);
		}
		
		if (UIHero != null)
		{
			// Entries that are not souls look the name up in CharacterList first, then in
			// GuardList. If the name is in neither, UIHero keeps whatever character it showed
			// last.
			if(InstData.type != BaseStage.NPC_TYPE.将魂)
			{
			if (BaseCharacter.CharacterList.ContainsKey(InstData.name))
			{
				InstCharacter tmpChar = new InstCharacter();
				tmpChar.Create(BaseCharacter.CharacterList[InstData.name]);
				// The entry's count is reused as the portrait's quality grade; guard portraits get
				// no grade.
				tmpChar.qualityGrade = InstData.count;

				UIHero.InstChar = tmpChar;
			}
			else if (BaseCharacter.GuardList.ContainsKey(InstData.name))
			{
				InstCharacter tmpChar = new InstCharacter();
				tmpChar.Create(BaseCharacter.GuardList[InstData.name]);
				
				UIHero.InstChar = tmpChar;
			}
			}
			else {
				UIHero.InstChar = null;
			}
		}
		
		if (HeroSoul != null)
		{
			// The soul widget is chosen by whether the name contains 将魂, not by the type checked
			// above. A matching name that is missing from SoulItemList leaves the previous item in
			// place.
			if (InstData.name.Contains("将魂"))
			{
				if (BaseItem.SoulItemList.ContainsKey(InstData.name))
				{
					HeroSoul.baseItem = BaseItem.SoulItemList[InstData.name];
				}
			}
			else
			{
				HeroSoul.baseItem = null;
			}
		}
		
		if (LbCount != null)
		{
			// A count of 1 or less, or a 将领 entry, shows no number.
			if (InstData.count > 1 && InstData.type != BaseStage.NPC_TYPE.将领)
			{
				LbCount.text = InstData.count.ToString();
			}
			else
			{
				LbCount.text = string.Empty;
			}
		}
		
		if (LbToken != null)
		{
			// ushort.MaxValue marks an entry that is already recruited, so 已招募 is shown instead of
			// a token cost.
			if (InstData.token == ushort.MaxValue)
			{
				LbToken.text = "已招募";
			}
			else
			{
				LbToken.text = InstData.token.ToString();
			}
		}
		
		// These checks run after the widgets are filled, so ShowChar and ShowSoul follow the data
		// just assigned in this frame.
		if (UIHero != null)
		{
			if (UIHero.InstChar == null)
			{
				if (ShowChar != null && ShowChar.activeInHierarchy)
				{
					ShowChar.SetActive(false);
				}
			}
			else
			{
				if (ShowChar != null && !ShowChar.activeInHierarchy)
				{
					ShowChar.SetActive(true);
				}
			}
		}
		
		if (HeroSoul != null)
		{
			if (HeroSoul.baseItem == null)
			{
				if (ShowSoul != null && ShowSoul.activeInHierarchy)
				{
					ShowSoul.SetActive(false);
				}
			}
			else
			{
				if (ShowSoul != null && !ShowSoul.activeInHierarchy)
				{
					ShowSoul.SetActive(true);
				}
			}
		}
	}
	
	void OnClick()
	{	
	}
	
	void Recruit1()
	{
		CharacterMsg.Instance().SubmitGetRecruit(1);
	}
	
	void Recruit2()
	{
		CharacterMsg.Instance().SubmitGetRecruit(2);
	}
	
	void Recruit3()
	{		
		CharacterMsg.Instance().SubmitGetRecruit(3);
	}
}
