using UnityEngine;

/// <summary>
/// Button that asks the server to leave the mansion.
/// </summary>
public class UIReturnLogin : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick()
	{
		CharacterMsg.Instance().SubmitLeaveMansion();
	}
}
