using UnityEngine;

public class BtnBattleLg : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Saves level state, then loads the "Chuzheng" scene.
    /// </summary>
    void OnClick()
    {
        Assign.Instance().SaveLevel();
        UILoading.Instance.LoadScene( "Chuzheng" );
    }
}
