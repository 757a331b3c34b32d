using UnityEngine;

public class  BtnEnterAssign : MonoBehaviour {
    
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick()
    {
        // Without a key the player goes to the main assign scene; with one, straight to battle.
        if( !Date.hasKey )
        {
            Assign.Instance().SaveLevel();
            UILoading.Instance.LoadScene( "level_assign_main" );
        }
        else
        {
            Assign.Instance().SaveLevel();
            UILoading.Instance.LoadScene( "Battle" );
        }
	}
}
