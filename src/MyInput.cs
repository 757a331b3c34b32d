/*
 * Turns the current pointer position (the first touch, or else the mouse) into a world point
 * through the camera stored at Start; while no camera is stored, it returns raw screen pixels
 * instead.
 */
using UnityEngine;

public class MyInput : MonoBehaviour
{
	public GameObject MainCamera;
	public static GameObject Instance;

	// Use this for initialization
	void Start () 
	{
		Instance = MainCamera;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	static public Vector3 Getpositon()
	{
		if (Instance != null) 
		{
			Camera cam =  (Camera)Instance.GetComponent("Camera");

			if ( Input.touchCount > 0 )
			{
				return cam.ScreenToWorldPoint(Input.GetTouch(0).position);
			} 
			else
			{
				return cam.ScreenToWorldPoint(Input.mousePosition);
			}
		}
		else
		{
			if ( Input.touchCount > 0 )
			{
				return Input.GetTouch(0).position;
			} 
			else
			{
				return Input.mousePosition;
			}
		}
	}
}
