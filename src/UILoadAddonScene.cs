/*
 * Loads SceneName additively on the first click only; later clicks, or an empty name, do nothing.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/LoadAddonScene")]
public class UILoadAddonScene : MonoBehaviour
{
	public string SceneName = string.Empty;

	private bool mHasLoad = false;
	void OnClick()
	{
		if (string.IsNullOrEmpty(SceneName)
			|| mHasLoad)
		{
			return;
		}
		Application.LoadLevelAdditive(SceneName);
		mHasLoad = true;
	}
}
