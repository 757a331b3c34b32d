using UnityEngine;

public class jiebaoshi_MeiZiCtrl : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnCollisionEnter(Collision collision) 
	{
		Debug.Log("OnCollision");
	}
	/// <summary>
	/// Logging only; catches are detected by position checks in the falling items.
	/// </summary>
	void OnTriggerEnter(Collider theCollision) 
	{
		Debug.Log("OnTriggerEnter:" + theCollision.gameObject.name);
	}
}
