using UnityEngine;

/// <summary>
/// Shows one sweep's FightReport: host and hero experience, money, level-ups and up to five
/// pickups. The display is refreshed every frame from InstData.
/// </summary>
[AddComponentMenu("MM/ShareUI/SweepResult")]
public class UISweepResult : MonoBehaviour 
{
    public FightReport InstData{get;set;}

    public UILabel LbHostExp;
    public UILabel LbMoney;
    public UICharacter[] Heros = new UICharacter[3];
    public UILabel[] HeroExps = new UILabel[3];
    public GameObject[] HeroLvUps = new GameObject[3];
    public GameObject[] PickupItems = new GameObject[5];

    UIHeroSoul[] souls = new UIHeroSoul[5];
    UIItem[] items = new UIItem[5];

    void Start()
    {
        for(int i = 0; i < PickupItems.Length; i++)
        {
            if(PickupItems[i] == null)
            {
                continue;
            }

            // Each pickup slot needs "Soul" and "Item" children, or this throws.
            souls[i] = PickupItems[i].transform.FindChild("Soul").GetComponentInChildren<UIHeroSoul>();
            items[i] = PickupItems[i].transform.FindChild("Item").GetComponentInChildren<UIItem>();
        }
    }
	// Update is called once per frame
	void Update () {
        UpdateUI();
	}

    void UpdateUI()
    {
        if(InstData == null)
        {
            return;
        }

        if(LbHostExp != null)
        {
            LbHostExp.text = InstData.expHost.ToString();
        }

        if(LbMoney != null)
        {
            LbMoney.text = InstData.money.ToString();
        }

        for(int i = 0; i < Heros.Length; i++)
        {
            // Reads slot i of Formation for i from 0 to 2, so Formation must have at least as many
            // entries as Heros.
            string heroName = Mansion.Main.Formation[i];
            if(string.IsNullOrEmpty(heroName))
            {
                if(Heros[i] != null)
                {
                    Heros[i].gameObject.SetActive(false);
                }

                continue;
            }
            InstCharacter inst = Mansion.Main.GetHero(heroName);
            if (Heros[i] != null)
			{
                Heros[i].InstChar = inst;
                Heros[i].gameObject.SetActive(true);
            }

            if(HeroExps[i] != null)
            {
                // Every hero in the formation shows the same exp value from the report.
                HeroExps[i].text = "+" + InstData.exp.ToString();
            }

            if(HeroLvUps[i] != null)
            {
                if(InstData.lvUpNpces.Contains(heroName))
                {
					if(!HeroLvUps[i].activeInHierarchy)
					{
                    	HeroLvUps[i].SetActive(true);
					}
                }else if(HeroLvUps[i].activeInHierarchy)
                {
						HeroLvUps[i].SetActive(false);
                }
            }
        }

        for(int i = 0; i < PickupItems.Length; i++)
        {
            if(PickupItems[i] == null)
            {
                continue;
            }

            if(i >= InstData.pickupItems.Count)
            {
                if(PickupItems[i].activeInHierarchy)
                {
                    PickupItems[i].SetActive(false);
                }

                continue;
            }

            if(!PickupItems[i].activeInHierarchy)
            {
                PickupItems[i].SetActive(true);
            }

            

            BaseItem itemData = null;

            // A pickup missing from ItemList leaves its slot shown with stale content.
            if(!BaseItem.ItemList.TryGetValue(InstData.pickupItems[i].name, out itemData))
            {
                continue;
            }

            // A name ending in 将魂 shows in the soul view and anything else in the item view; the
            // count goes to that view's "NUMBER" label.
            if(InstData.pickupItems[i].name.EndsWith("将魂"))
            {
                if(souls[i] != null)
                {
                    souls[i].gameObject.SetActive(true);
                    souls[i].baseItem = itemData;
                }

                if(items[i] != null)
                {
                    items[i].gameObject.SetActive(false);
                }

                Transform numberTF = souls[i] != null ? souls[i].transform.Find("NUMBER") : null;
                if(numberTF != null)
                {
                    UILabel number = numberTF.gameObject.GetComponent<UILabel>();
                    number.text = InstData.pickupItems[i].count.ToString();
                }
            }
            else
            {
                if(items[i] != null)
                {
                    items[i].gameObject.SetActive(true);
                    items[i].baseItem = itemData;
                }
                
                if(souls[i] != null)
                {
                    souls[i].gameObject.SetActive(false);
                }

                Transform numberTF = items[i] != null ? items[i].transform.Find("NUMBER") : null;
                if(numberTF != null)
                {
                    UILabel number = numberTF.gameObject.GetComponent<UILabel>();
                    number.text = InstData.pickupItems[i].count.ToString();
                }

                UICharacter ch = PickupItems[i].GetComponent<UICharacter>();

                if(ch != null)
                {
                    ch.enabled = false;
                }
            }
        }
    }
}
