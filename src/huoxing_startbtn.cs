using UnityEngine;

public class huoxing_startbtn : MonoBehaviour {
	
	public GameObject btn;
	public GameObject pingbi;

	// Use this for initialization
	void Start () {
	
	}
	/// <summary>
	/// Hides the start button and the blocker; the fear countdown waits until the button is
	/// inactive.
	/// </summary>
	void OnClick()
	{
		btn.SetActive(false);
		pingbi.SetActive(false);
	}
	// Update is called once per frame
	void Update () {
		
	}
}
