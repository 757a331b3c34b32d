using UnityEngine;

public class npcinfoCallBack : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick(){
		// A character and an item may both be present, in which case the callback fires twice:
		// character first, then item.
		if (Room.ComfirmNewer != null) {
			// 征召目标id
			InstCharacter instchar = transform.parent.GetComponent<UICharacter>().InstChar;
			if (instchar != null)
				Room.ComfirmNewer(instchar.name);
			BaseItem item = transform.parent.GetComponent<UIItem>().baseItem;
			if (item != null)
				Room.ComfirmNewer(item.name);
		}
	}
}
