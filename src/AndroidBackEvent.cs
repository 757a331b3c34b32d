using UnityEngine;

public class AndroidBackEvent : MonoBehaviour
{
	public GameObject TargetObject;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (TargetObject != null && Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
		{
			UICamera.Notify(TargetObject, "OnClick", true);
		}
	}

}
