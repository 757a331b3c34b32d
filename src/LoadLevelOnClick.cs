/*
 * On click, loads the scene named by levelName through UILoading, unless that name is empty.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Load Level On Click")]
public class LoadLevelOnClick : MonoBehaviour
{
	public string levelName;

	void OnClick ()
	{
		if (!string.IsNullOrEmpty(levelName))
		{
			UILoading.Instance.LoadScene(levelName);
		}
	}
}
