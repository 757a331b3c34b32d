using UnityEngine;

public class BtnTestGame2 : MonoBehaviour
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
		TestGame2.Begin();
	}

}
