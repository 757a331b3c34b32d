using UnityEngine;

public class meipai : MonoBehaviour {

	// Use this for initialization
	void Start () {
		string temp = GetComponent<UILabel>().text;
		// The label's authored text becomes a suffix after the player name; running Start twice
		// would not repeat it because Start runs once.
		GetComponent<UILabel>().text = Date.Player.name + temp;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
