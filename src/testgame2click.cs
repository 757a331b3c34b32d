/*
 * Each click restarts the tween, toggles head1 and counts one tap for TestGame2.
 */
using UnityEngine;

public class testgame2click : MonoBehaviour
{
	public TweenPosition ase;
	public UISprite head1;

	void OnClick()
	{
		ase.enabled=true;
		ase.Reset();
		head1.gameObject.SetActive(!head1.gameObject.activeSelf);
		TestGame2.AddTimes();
	}
}
