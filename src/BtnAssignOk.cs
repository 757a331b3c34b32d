using UnityEngine;

/// <summary>
/// Confirm button for assignment; clicking does nothing.
/// </summary>
public class BtnAssignOk : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick()
	{
	
	}
}
