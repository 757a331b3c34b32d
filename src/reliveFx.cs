/*
 * Plays a revive effect: once the child sprite animation stops, one alpha fade starts, and when
 * that tween disables itself the parent object is destroyed.
 */
using UnityEngine;

public class reliveFx : MonoBehaviour {
	private TweenAlpha twAlpha;

	// Use this for initialization
	private UISpriteAnimation midelAnim;
	private bool alpha;
	void Start () {
		midelAnim = GetComponentInChildren<UISpriteAnimation>();
		twAlpha = GetComponent<TweenAlpha>();
		alpha = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (!midelAnim.isPlaying && !alpha) {
			twAlpha.enabled = true;
			twAlpha.Reset();
			alpha = true;
		}
		
		if (alpha && !twAlpha.enabled) {
			Destroy(transform.parent.gameObject);
		}
	}
}
