/*
 * Unity component for a formation screen. Start copies the first three names in
 * Mansion.Main.Formation into the Hero, Assistant1 and Assistant2 slots through GetHero, and links
 * all five SelectChief slots back to this component through fomation. Update sums the recovery
 * cost from PurchasetMsg for each non-empty formation name every frame and shows the total.
 * SaveFormation, which also runs from OnDestroy, requires a hero in the first slot, reads the slot
 * names and switches the visibility of BtnPv, UI and Grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class btnPrep_forward : MonoBehaviour
{
    public GameObject BtnPv;
    public GameObject UI;
    public SelectChief Hero;
    public SelectChief Assistant1;
    public SelectChief Assistant2;
    public SelectChief Assistant3;
    public SelectChief Assistant4;
    public GameObject Grid;
    public GameObject warning;

    public UILabel GoldRecoverCost;

    /// <summary>
    /// This stays false until Start has run, so a SaveFormation call before Start, including one
    /// from OnDestroy, does nothing.
    /// </summary>
    private bool bInit = false;

	// Use this for initialization
	void Start ()
    {
        bInit = true;
        
        // Index 0 fills Hero and indexes 1 and 2 fill the first two assistants. Later indexes are
        // skipped, and an empty name clears the slot to null.
        for (int i = 0; i < Mansion.Main.Formation.Length; ++i)
        { 
            string hero = Mansion.Main.Formation[i];
            
            if (i == 0)
            {
                if (Hero != null)
                {
                    if (!hero.Equals(string.Empty))
                        Hero.Chief = Mansion.Main.GetHero(hero);
                    else
                        Hero.Chief = null;
                }
            }

            else if (i == 1)
            {
                if (Assistant1 != null)
                {
                    if (!hero.Equals(string.Empty))
                        Assistant1.Chief = Mansion.Main.GetHero(hero);
                    else
                        Assistant1.Chief = null;
                }
            }

            else if (i == 2)
            {
                if (Assistant2 != null)
                {
                    if (!hero.Equals(string.Empty))
                        Assistant2.Chief = Mansion.Main.GetHero(hero);
                    else
                        Assistant2.Chief = null;
                }
            }  
        }
        
        // SaveFormation returns early for any present slot whose fomation link is still null.
        if (Hero != null)
            Hero.fomation = this;

        if (Assistant1 != null)
            Assistant1.fomation = this;

        if (Assistant2 != null)
            Assistant2.fomation = this;

        if (Assistant3 != null)
            Assistant3.fomation = this;

        if (Assistant4 != null)
            Assistant4.fomation = this;
	}

    void Update()
    {
        if(GoldRecoverCost != null)
        {
            // For example, two non-empty names costing 30 and 50 display "80". Comparing with
            // string.Empty uses string value equality.
            uint gc = 0;
            for(int i= 0; i<Mansion.Main.Formation.Length; ++i)
            {
                if (Mansion.Main.Formation[i] != string.Empty)
                    gc += PurchasetMsg.Instance().GetHeroRecover(Mansion.Main.GetHero(Mansion.Main.Formation[i]));
            }

            GoldRecoverCost.text = gc.ToString();
        }
    }

    void OnClick()
    {
    }

    public void SaveFormation()
    {
        if (!bInit)
            return;

        // Without a hero the warning is shown and nothing else changes. If warning is unassigned,
        // this check is skipped and the method continues.
        if ((Hero == null || Hero.Chief == null) && warning != null)
        {
            warning.SetActive(true);        
            return;
        }

        // There are five entries, one per slot, but only the first three are filled below.
        string[] strings = new string[5];

        if (Hero != null)
        {
            if (Hero.fomation == null)
                return;

            if (Hero.Chief != null)
                strings[0] = Hero.Chief.bsc.name;
            else
                strings[0] = string.Empty;
        }


        // The visibility switch happens before the assistant checks, so a return at an assistant
        // slot still leaves the screen toggled.
        if (BtnPv != null)
            BtnPv.SetActive(true);

        if (UI != null)
            UI.SetActive(false);

        if (Grid != null)
        {
            Grid.SetActive(false);
        }
        
        if (Assistant1 != null)
        {
            if (Assistant1.fomation == null)
                return;

            if (Assistant1.Chief != null)
                strings[1] = Assistant1.Chief.bsc.name;
            else
                strings[1] = string.Empty;
        }

        if (Assistant2 != null)
        {
            if (Assistant2.fomation == null)
                return;

            if (Assistant2.Chief != null)
                strings[2] = Assistant2.Chief.bsc.name;
            else
                strings[2] = string.Empty;
        }
    }

    void GoldRecover()
    {
        List<string> fomation = new List<string>();

        for (int i = 0; i < Mansion.Main.Formation.Length; ++i)
        {
            if (Mansion.Main.Formation[i] != string.Empty)
                fomation.Add(Mansion.Main.Formation[i]);
        }
    }

    void OnDestroy()
    {
        // Leaving the screen runs the same save path, including the warning when no hero is set.
        SaveFormation();
    }
}
