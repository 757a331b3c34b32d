using UnityEngine;

public class BtnEnterUndergroundRoom : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick()
    {
        // Without a key the underground assign scene loads; with one, battle.
        if ( !Date.hasKey )
        {
            UILoading.Instance.LoadScene( "level_assign_underground" );
        }
        else
        {
            UILoading.Instance.LoadScene( "Battle" );
        }
	}
}
