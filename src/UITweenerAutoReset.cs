/*
 * Whenever this object is enabled, it resets and plays forward the UITweeners on this object
 * alone, or on active children too when IncludeChildren is set.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/TweenerAutoReset")]
public class UITweenerAutoReset : MonoBehaviour
{
	public bool IncludeChildren = true;
	// Use this for initialization
	void Start () 
	{
	}

	// Update is called once per frame
	void Update () 
	{
		
	}
	
	void OnEnable() 
	{
		if (IncludeChildren)
		{
			UITweener[] trArr = GetComponentsInChildren<UITweener>();
			foreach (var tween in trArr)
			{
				tween.Reset();
				tween.Play(true);
			}
		}
		else
		{
			UITweener[] trArr = GetComponents<UITweener>();
			foreach (var tween in trArr)
			{
				tween.Reset();
				tween.Play(true);
			}
		}
	}
}
