using UnityEngine;

public class huoqiu_fx : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// IsCasting stays true until the TweenPosition finishes and disables itself; Update needs
		// that component to be present.
		var tp = GetComponent<TweenPosition>();
		if (tp != null) {
			tp.enabled = true;
			tp.Reset();
		}
		GetComponent<fx_state>().IsCasting = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (!GetComponent<TweenPosition>().enabled) {
			GetComponent<fx_state>().IsCasting = false;
		}
	}
}
