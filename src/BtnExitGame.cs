using UnityEngine;

/// <summary>
/// 退出游戏按钮
/// </summary>
public class BtnExitGame : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    
	void OnClick()
    {
        // Tells the server the player is leaving the mansion before the application quits.
        CharacterMsg.Instance().SubmitLeaveMansion();
        Application.Quit();
	}
}
