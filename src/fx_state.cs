/*
 * Tracks whether an effect is still casting and whether its cast result is still shown, so other
 * code can poll IsCasting and IsCasted.
 */
using UnityEngine;

public class fx_state : MonoBehaviour {
	public bool IsCasting {
		get ;
		set ;
	}
	
	public bool IsCasted {
		get ;
		set ;
	}
	
	public TweenPosition CastingTarget_twps;
	public GameObject CastingTarget_obj;
	public GameObject CastedTarget_obj;
	private bool has_casting;
	private bool has_casted;
	
	public float CastingDuration;
	public float CastedDuration;
	// Use this for initialization
	void Awake () {
		// Assigning a casting tween starts it and sets IsCasting; Update clears the flag once the
		// tween has disabled itself.
		if (CastingTarget_twps != null) {
			CastingTarget_twps.enabled = true;
			CastingTarget_twps.Reset();
			IsCasting = has_casting = true;
		} else {
			has_casting = false;
		}
		
		if (CastingTarget_obj != null) {
			IsCasting = has_casting = true;
		} else {
			has_casted = false;
		}
		
		if (CastedTarget_obj != null) {
			IsCasted = has_casted = true;
		} else {
			has_casted = false;
		}
	}

	void Start () {
		CastingDuration = CastedDuration = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if (has_casting) {
			if (CastingTarget_twps != null) {
				if (!CastingTarget_twps.enabled) {
					IsCasting = false;
					has_casting = false;
				}
			} else if (CastingTarget_obj==null&&CastingTarget_twps == null) {
				IsCasting = false;
				has_casting = false;
			}
		}
		if (has_casted) {
			// A destroyed target compares equal to null in Unity, so destroying CastedTarget_obj
			// ends the casted phase.
			if (CastedTarget_obj == null) {
				IsCasted = false;
				has_casted = false;
			}
		}
	}
}
