using UnityEngine;

public class testout : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnClick()
	{
		Application.Quit ();
	}
}
