using UnityEngine;

public class TestAudio : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{
		DontDestroyOnLoad(gameObject);
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
