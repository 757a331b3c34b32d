/*
 * Shows or hides a tip with a soul count on a hero display. ShowRecruit10 and ShowRecruitFx call
 * Show for a non-zero count and Hide for zero, and Hide leaves the label's old text in place.
 */
using UnityEngine;

// 添加到UI英雄的预制件中，用于显示将魂数
[AddComponentMenu("MM/ShareUI/RecruitHeroToSoul")]
public class UIRecruitHeroToSoul : MonoBehaviour
{
    public GameObject TipObj;
    public UILabel LbCount;

	void Start () 
    {
	}

	void Update () 
    {
	}
    // 投石给的可将魂个数
    public void Show(ushort count)
    {
        if (TipObj != null)
        {
            TipObj.SetActive(true);
        }
        if (LbCount != null)
        {
            LbCount.text = count.ToString();
        }
    }

    public void Hide()
    {
        if (TipObj != null)
        {
            TipObj.SetActive(false);
        }
    }
}
