/*
 * Fills the post-fight hero panels from the fight report and the main formation. If no report
 * exists yet, init sets delayInit so that Update calls init again every frame until the report
 * appears. Each formation slot is matched by index to one assigned panel. Empty slots are hidden.
 * Filled slots show gained experience, level, icon and experience bar, then a level-up marker for
 * heroes named in the report's level-up list.
 */
using System.Collections.Generic;
using UnityEngine;

public class FightReport_Floor : MonoBehaviour
{
	public GameObject zhujiang;
	public GameObject fujiang1;
	public GameObject fujiang2;
	public GameObject fujiang3;
	public GameObject fujiang4;
		
	private List<GameObject>	characters;
	private bool 				delayInit;
		
	void Start () 
	{
		delayInit = false;
		init();
	}

	void Update () 
	{
		if (delayInit)
			init();
	}

	public void init()
	{
		if (Date.Instance().FTreport == null)
		{
            delayInit = true;
            return;
        }

        // The list is rebuilt on every call. Unassigned panels are skipped, so a missing panel
        // moves every later panel down one index.
        characters = new List<GameObject>();

		if (zhujiang != null)
		    characters.Add(zhujiang);
		if (fujiang1 != null)
			characters.Add(fujiang1);
		if (fujiang2 != null)
			characters.Add(fujiang2);
		if (fujiang3 != null)
			characters.Add(fujiang3);
		if (fujiang4 != null)
			characters.Add(fujiang4);
		
		for (int i = 0; i < Mansion.Main.Formation.Length; i++)
		{
			if (Mansion.Main.Formation[i] == string.Empty)
				characters[i].SetActive(false);
			else
			{
				characters[i].SetActive(true);

				CharacterReportDate tmpPanel;
				tmpPanel = characters[i].GetComponent<CharacterReportDate>();
				if (tmpPanel != null)
				{
					InstCharacter charData = Mansion.Main.GetHero(Mansion.Main.Formation[i]);
					if(charData == null)
					{
						return;
					}

					// The first slot gets the full report experience and the others a fifth: a
					// report exp of 100 shows 100 for slot 0 and 20 elsewhere.
					float gainExp = Date.Instance().FTreport.exp;
					if (i != 0)
						gainExp *= 0.2f;

					tmpPanel.GainExp.text = ((uint) gainExp).ToString();
					tmpPanel.LvNow.text = charData.Lv.ToString();
					tmpPanel.HeroIcon.spriteName = Mansion.Main.Formation[i];
					tmpPanel.SetIsLvup(false, string.Empty);
					// The bar previews experience after the gain against the current maximum; for
					// example, 80 plus 20 of 100 fills it.
					tmpPanel.SetExpSlider(charData.Exp + (ulong)gainExp, charData.ExpMax);
				}

				// This runs after the default hidden marker is set, so a listed hero ends up
				// showing the arrow and its level.
				foreach (string LVup in Date.Instance().FTreport.lvUpNpces)
				{
					if (Mansion.Main.Formation[i] == LVup)
					{
						InstCharacter charData = Mansion.Main.GetHero(LVup);
						if (charData != null)
							tmpPanel.SetIsLvup(true, charData.Lv.ToString());
					}
				}
			}
		}
		
		delayInit = false;
	}
}
