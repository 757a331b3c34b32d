/*
 * One cell of a formation board five columns wide, with Index as its flat position (row * 5 +
 * column). Each frame it shows the battle state of curNpc: its name in its quality colour and its
 * HP and energy bars. These are hidden when no hero is set, and updateSkill clears curNpc once the
 * hero dies. Clicks on the three middle columns ask UICorpsOption to place a hero, Cancel asks it
 * to remove one, and the Show* methods switch the highlight, action and skill-name sprites.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/CorpsBlock")]
public class UICorpsBlock : MonoBehaviour
{
    public UICharacter UIHero;
    public UISprite[] UISkills;
    public UILabel[] LbCooldowns;
    public UILabel LbHeroName;
    public UISprite SptHeroName;
    public UISlider SldHp;
    public UISlider SldEnergy;
    public GameObject Info;
    public UISprite SptIcon;
    public UISprite SptAction;
    public UILabel LbSkillName;
    public UISprite SptSkillName;
	public GameObject BtnCancel;
    public Transform Anchor;
    public GameObject NumObject;

    float mShowSkillDelay;

    /// <summary>
    /// Flat board position; the row is Index / 5 and the column Index % 5, as in GetRowCol.
    /// </summary>
    public byte Index { get; set; }
    public CorpsRaceInfo.HeroInfo curNpc { get; set; }

    /// <summary>
    /// Read by UpdateUI: the cancel button appears only while this is true and the cell holds a
    /// hero.
    /// </summary>
    public bool IsShowCancel { get; set; }

    public static int GetIndex(int r, int c)
    {
        // Row-major with five columns: row 2, column 3 gives 13.
        return r * 5 + c;
    }

    public static void GetRowCol(int index, ref int r, ref int c)
    {
        // Inverse of GetIndex: 13 gives row 2, column 3.
        r = index / 5;
        c = index % 5;
    }

    void Start()
    {
        if (LbHeroName != null)
        {
            LbHeroName.text = string.Empty;
        }

        if (SptHeroName != null)
        {
            SptHeroName.enabled = false;
        }

        if (Info != null)
        {
            Info.SetActive(false);
        }

        ShowLightIcon(false, true);
        ShowActionIcon(false, true);
        hideSkill();
        UpdateUI();
    }

    void Update()
    {
        UpdateUI();
        updateSkill();
    }

    void UpdateUI()
    {	
        // Hides the number object once the cell has no hero; nothing here turns it back on.
        if ((UIHero == null || UIHero.InstChar == null) && NumObject != null && NumObject.activeInHierarchy)
        {
            NumObject.SetActive(false);
        }

		if(BtnCancel != null)
		{
			if(UIHero != null && UIHero.InstChar != null && IsShowCancel)
			{
				if(!BtnCancel.activeInHierarchy)
				{
					BtnCancel.SetActive(true);
				}
			}
			else if(BtnCancel.activeInHierarchy)
			{
				BtnCancel.SetActive(false);
			}
		}

        if (curNpc != null)
        {
            if (Info != null && !Info.activeInHierarchy)
            {
                Info.SetActive(true);
            }

            if (LbHeroName != null)
            {
                LbHeroName.text = curNpc.Hero.name;
                // qualityGrade starts at 1, so grade 1 maps to the first QualityColor entry.
                LbHeroName.color = UIPrepareGame.Instance.QualityColor[curNpc.Hero.attribute.attribute.qualityGrade - 1];
            }

            if (SptHeroName != null)
            {
                SptHeroName.enabled = true;
            }

            if (SldHp != null)
            {
                if (!SldHp.gameObject.activeInHierarchy)
                {
                    SldHp.gameObject.SetActive(true);
                }

                // HP as a fraction of maximum life plus ADDTIONHP: 150 HP with a maximum of 200
                // and 50 extra gives 0.6.
                SldHp.sliderValue = curNpc.Hero.HP / (float)(curNpc.Hero.attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) + curNpc.Hero.ADDTIONHP);
            }

            // The energy bar is used only when the hero has more than one skill, and it fills
            // against the first skill's Cooldown.
            if (SldEnergy != null && curNpc.Hero.attribute.attribute.bsc.skills.Length > 1)
            {
                if (!SldEnergy.gameObject.activeInHierarchy)
                {
                    SldEnergy.gameObject.SetActive(true);
                }
                SldEnergy.sliderValue = curNpc.Hero.Energy / (float)curNpc.Hero.attribute.attribute.bsc.skills[0].Cooldown;
            }
        }
        else
        {
            if (Info != null && Info.activeInHierarchy)
            {
                Info.SetActive(false);
            }

            if (LbHeroName != null)
            {
                LbHeroName.text = string.Empty;
            }

            if (SptHeroName != null)
            {
                SptHeroName.enabled = false;
            }


            if (SldHp != null && SldHp.gameObject.activeInHierarchy)
            {
                SldHp.gameObject.SetActive(false);
            }

            if (SldEnergy != null && SldEnergy.gameObject.activeInHierarchy)
            {
                SldEnergy.gameObject.SetActive(false);
            }
        }
    }

    void hideSkill()
    {
        for (int i = 0; i < UISkills.Length; i++)
        {
            if (UISkills[i] != null)
            {
                UISkills[i].enabled = false;
            }
        }

        for (int i = 0; i < LbCooldowns.Length; i++)
        {
            if (LbCooldowns[i] != null)
            {
                LbCooldowns[i].enabled = false;
            }
        }
    }

    void updateSkill()
    {
        if (curNpc != null && UISkills != null)
        {
            // A dead hero's visuals are cleared and curNpc is dropped, so from the next frame
            // UpdateUI takes its empty branch and hides the bars.
            if (!curNpc.Hero.isLive)
            {
                if (LbHeroName != null)
                {
                    LbHeroName.text = string.Empty;
                }

                if (SptHeroName != null)
                {
                    SptHeroName.enabled = false;
                }

                if (Info != null)
                {
                    Info.SetActive(false);
                }

                ShowSkill(false);

                hideSkill();
                curNpc = null;
                return;
            }
        }
    }

    void OnClick()
    {
        int _col = Index % 5;
        // Columns 0 and 4 never take a hero, and an occupied cell ignores the click too.
        if (_col == 0 || _col == 4)
        {
            return;
        }

        if (UIHero.InstChar == null && UICorpsOption.Instance != null)
        {
            UICorpsOption.Instance.AddBlockHero(Index);
        }
    }

	void Cancel()
	{		
		if (UIHero.InstChar != null && UICorpsOption.Instance != null)
		{
			UICorpsOption.Instance.RemoveBlockHero(Index);
		}
	}

    public void ShowLightIcon(bool bShow, bool Down = true)
    {
        if (SptIcon == null)
        {
            return;
        }
        if (SptIcon.enabled == false)
        {
            SptIcon.enabled = true;
        }

        // Index bands choose the sprite set: 0–4 is the first row, 5–9 the second, and 10 and up
        // the rest. Showing uses one highlight frame for all of them; hiding disables the sprite
        // but still sets that row's sprite, with Down choosing between its two variants.
        if (Index < 5)
        {
            if (bShow == true)
            {
                SptIcon.spriteName  = "上框亮";
            }
            else
            {
                SptIcon.enabled = false;
                if (Down == true)
                {
                    SptIcon.spriteName = "下心";
                }
                else
                {
                    SptIcon.spriteName = "上心";
                }
            }
        }
        else if (Index < 10)
        {
            if (bShow == true)
            {
                SptIcon.spriteName = "上框亮";
            }
            else
            {
                SptIcon.enabled = false;
                if (Down == true)
                {
                    SptIcon.spriteName = "下刀";
                }
                else
                {
                    SptIcon.spriteName = "上刀";
                }
            }
        }
        else
        {
            if (bShow == true)
            {
                SptIcon.spriteName = "上框亮";
            }
            else
            {
                SptIcon.enabled = false;
                if (Down == true)
                {
                    SptIcon.spriteName = "下鞋";
                }
                else
                {
                    SptIcon.spriteName = "上鞋";
                }
            }
        }
        SptIcon.MakePixelPerfect();
    }
    public void ShowActionIcon(bool bShow, bool Down = true)
    {
        if (SptAction == null)
        {
            return;
        }
        // The action sprite is hidden when bShow is false, and its sprite name is left as it was.
        SptAction.enabled = bShow;
        if (bShow == true)
        {
            if (Down == true)
            {
                SptAction.spriteName = "下框亮";
            }
            else
            {
                SptAction.spriteName = "上框亮";
            }
        }
    }
    public void ShowSkill(bool bShow)
    {
        if (LbSkillName == null)
        {
            return;
        }
        if (LbSkillName.gameObject.activeInHierarchy != bShow)
        {
            LbSkillName.gameObject.SetActive(bShow);
        }
        if (SptSkillName != null)
        {
            if (SptSkillName.gameObject.activeInHierarchy != bShow)
            {
                SptSkillName.gameObject.SetActive(bShow);
            }
        }
        if (bShow == true)
        {

            // Tweens on the label, and then on the sprite, are reset and replayed so that the name
            // animates each time a skill is shown.
            UITweener[] tweenObject = LbSkillName.gameObject.GetComponents<UITweener>();
            foreach (UITweener tw in tweenObject)
            {
                tw.Reset();
                tw.Play(true);
            }
            // Needs curNpc to be set whenever bShow is true; the label shows the skill at
            // CurCastSkillIndex.
            LbSkillName.text = curNpc.Hero.attribute.attribute.bsc.skills[curNpc.CurCastSkillIndex].name;
            if (SptSkillName != null)
            {
                tweenObject = SptSkillName.gameObject.GetComponents<UITweener>();
                foreach (UITweener tw in tweenObject)
                {
                    tw.Reset();
                    tw.Play(true);
                }
            }
        }
    }
}
