/*
 * Start loads the "Date/CharacterDate" prefab, names it and keeps it alive across scene loads.
 * OnClick reads the name typed into the sibling "Input" label. An empty name or "_" pops up a
 * message box and the panel stays open; any other name hides the parent panel.
 */
using UnityEngine;

public class BtnC1P2_Ok : MonoBehaviour {

    GameObject characterDate;
	// Use this for initialization
	void Start () {
        characterDate = (GameObject)Instantiate( Resources.Load( "Date/CharacterDate" ) );
        characterDate.name = "CharacterDate";
        // DontDestroyOnLoad keeps the object alive when the scene changes, so later scenes can
        // find it by the name set just above.
        DontDestroyOnLoad( characterDate );
	}

	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick()
    {
        string _name = this.transform.parent.FindChild( "Input" ).GetComponentInChildren<UILabel>().text;
        // "_" is rejected just like an empty string, so either one counts as no name entered.
        if ( ( _name == string.Empty )||(_name == "_") )
        {
            GameObject _msg = (GameObject)Instantiate( Resources.Load( "MessageBox" ) );
            _msg.GetComponentInChildren<UILabel>().text = "Please Enter Character Name";
            return;
        }
        this.transform.parent.gameObject.SetActive( false );
    }
}
