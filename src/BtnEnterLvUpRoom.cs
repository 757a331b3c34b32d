using UnityEngine;

public class BtnEnterLvUpRoom : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick()
    {

        // A key sends the player straight to battle; otherwise the level-up room assign scene
        // loads.
        if ( Date.hasKey )
        {
            UILoading.Instance.LoadScene( "Battle" );
        }
        else
        {
            UILoading.Instance.LoadScene( "level_assign_lvup" );
        }
	}
}
