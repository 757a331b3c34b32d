using UnityEngine;

/// <summary>
/// Auto button; press and click do nothing.
/// </summary>
public class BtnAuto : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnPress(bool pressed)
	{
		if (pressed == true) 
		{
		}
	}

    void OnClick()
    {
    }
}
