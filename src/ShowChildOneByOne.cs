using UnityEngine;

public class ShowChildOneByOne : MonoBehaviour 
{

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	   // Only the first child is activated; the rest are left as they are.
	   if(transform.childCount != 0)
	   {
		   transform.GetChild(0).gameObject.SetActive(true);
	   }
	}
}
