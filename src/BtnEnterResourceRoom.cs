using UnityEngine;

public class BtnEnterResourceRoom : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick()
    {
        // A key sends the player straight to battle; otherwise the resource room assign scene
        // loads.
        if ( Date.hasKey )
        {
            UILoading.Instance.LoadScene( "Battle" );
        }
        else
        {
            UILoading.Instance.LoadScene( "level_assign_resource" );
        }
	}
}
