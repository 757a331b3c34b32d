using UnityEngine;

public class BtnEnterBattle : MonoBehaviour {

    public BtnEnterBattle() {}
    
    void Start () {}

	// Update is called once per frame
	void Update () {
	
	}
	/// <summary>
	/// Fires on both press and release; saves and loads the battle only on release.
	/// </summary>
	void OnPress(bool pressed)
    {
        if (pressed) return;
        Assign.Instance().SaveLevel();
        UILoading.Instance.LoadScene( "Battle" );
	}
}
