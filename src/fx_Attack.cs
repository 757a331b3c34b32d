using UnityEngine;
public class fx_Attack : MonoBehaviour {
	
	public TweenAlpha twAlpha;
	public TweenPosition twPos;
	// Use this for initialization
	void Start () {
		play();
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Only one animation driver is restarted: alpha tween first, then position tween, otherwise a
	/// SplineMove component, which must then exist.
	/// </summary>
	public void play() {
		gameObject.SetActive(true);
		if (twAlpha != null) {
			twAlpha.enabled = true;
			twAlpha.Reset();
		} else if (twPos != null) {
			twPos.enabled = true;
			twPos.Reset();
		} else {
			GetComponent<SplineMove>().Init();
		}
    }
}
