using UnityEngine;

public class BtnBackHome : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Saves level state before leaving for the lobby scene.
	/// </summary>
	void OnClick()
	{
        Assign.Instance().SaveLevel();
		UILoading.Instance.LoadScene("game_lobby");
	}
}
