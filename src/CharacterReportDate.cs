/*
 * Shows one hero's post-fight result: gained experience, current level, an experience bar, and an
 * optional level-up marker with the new level.
 */
using UnityEngine;


public class CharacterReportDate : MonoBehaviour
{
	public UILabel  GainExp;
	public UILabel  LvNow;
	public UILabel  LvUp;
	public UISprite	arrow;
	public UISprite	HeroIcon;
	public UILabel  up;
	public UISlider ExpSlider;
	
	void Start()
	{
	}
	
	void Update()
	{
	}

	// if isup is false upValue is not used
	public void SetIsLvup(bool isup, string upValue)
	{
		// Does nothing unless all three level-up widgets are assigned.
		if (LvUp == null || arrow == null || up == null)
			return;
		if (isup)
			LvUp.text = upValue;
		LvUp.gameObject.SetActive(isup);
		arrow.gameObject.SetActive(isup);
		up.gameObject.SetActive(isup);
	}

	public void SetExpSlider(ulong cur, ulong max)
	{
        if (ExpSlider != null)
        {
            // The bar fraction is cur divided by max; for example, 30 of 120 gives 0.25.
            ExpSlider.GetComponent<UISlider>().sliderValue = (float)cur / max;
        }
	}
}
