/*
 * Works as a mute toggle button. A static AudioListener is shared by every instance and looked up
 * once if not yet found. Each click flips the listener's enabled flag, and UpdateUI shows
 * CloseSound while audio is on and OpenSound while it is off.
 */
using UnityEngine;


/// <summary>
/// 静音
/// </summary>
[AddComponentMenu("MM/ShareUI/SoundMute")]
public class UISoundMute : MonoBehaviour
{
	static AudioListener mListener;

	public GameObject OpenSound;
	public GameObject CloseSound;
	void Start()
	{
		if (mListener == null) mListener = FindObjectOfType(typeof(AudioListener)) as AudioListener;
		UpdateUI();
	}

	// Update is called once per frame
	void Update()
	{

	}
	void OnClick()
	{
		// If no listener exists, clicks change nothing.
		if (mListener != null) mListener.enabled = !mListener.enabled;
		UpdateUI();
	}
	void UpdateUI()
	{
		if (mListener != null)
		{
			if (mListener.enabled)
			{
				if(OpenSound!=null) OpenSound.SetActive(false);
				if (CloseSound != null) CloseSound.SetActive(true);
			}
			else
			{
				if (OpenSound != null) OpenSound.SetActive(true);
				if (CloseSound != null) CloseSound.SetActive(false);
			}
		}
	}
}
