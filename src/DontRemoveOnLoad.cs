using UnityEngine;

public class DontRemoveOnLoad : MonoBehaviour
{
	void Start () 
	{
		DontDestroyOnLoad(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
