using UnityEngine;

public class showgold : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Start reads Mansion.Main with the null guard that Update uses.
		if (Mansion.Main != null) {
			GetComponent<ShowValue>().SetValue((int)Mansion.Main.money);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (Mansion.Main == null) {
			return;
		}
		// A pulse plays only when the shown value changes, not on every frame.
		if (GetComponent<ShowValue>().GetValue() != (int)Mansion.Main.money) {
			GetComponent<ShowValue>().SetValue((int)Mansion.Main.money);
			TweenScale ts = transform.parent.GetComponent<TweenScale>();
			ts.enabled = true;
			ts.Reset();
		}
	}
}
