using UnityEngine;

public class burned_fx : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Marks the effect as casted while the child particle system plays and clears the flag
		// once it stops.
		GetComponent<fx_state>().IsCasted = true;
		GetComponentInChildren<ParticleSystem>().Play();
	}
	
	// Update is called once per frame
	void Update () {
		if (!GetComponentInChildren<ParticleSystem>().isPlaying) {
			GetComponent<fx_state>().IsCasted = false;
		}
	}
}
