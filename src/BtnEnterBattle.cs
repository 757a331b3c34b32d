using UnityEngine;

public class BtnEnterBattle : MonoBehaviour {

    public BtnEnterBattle() {}
    
    void Start () {}

	// Update is called once per frame
	void Update () {
	
	}
	/// <summary>
	/// Fires on both press and release, so it saves and loads the battle twice per tap.
	/// </summary>
	void OnPress(bool pressed)
    {
        Assign.Instance().SaveLevel();
        UILoading.Instance.LoadScene( "Battle" );
	}
}
