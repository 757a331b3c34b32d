/*
 * Tints a character built from up to eight limb, body and weapon sprites to show status effects,
 * and toggles two eye overlays. Each effect either writes a flat color onto every assigned sprite
 * through toColor, or reconfigures the TweenColor on each sprite through enableTweenColor.
 * Unassigned sprites, and sprites without a TweenColor, are skipped. SetBurned, SetFrezon and
 * SetXuWuHua stamp eftTime, and Update undoes that timed tint after duration seconds. If InPosion
 * is set, Update then restarts the green loop.
 */
using UnityEngine;


public class BodyControl : MonoBehaviour {

	public UISprite rightleg;
	public UISprite head;
	public UISprite body;
	public UISprite lefthand;
	public UISprite righthand;
	public UISprite leftleg;
	public UISprite weapon1;
	public UISprite weapon2;
	/// <summary>
	/// Overlay shown by SetBurned and hidden by Update when the timed effect expires; toColor and
	/// the tweens leave it alone.
	/// </summary>
	public UISprite eye;
    public UISprite StunEye;

    /// <summary>
    /// Time.time when the last timed effect began; 0 means none is pending, which is why Update
    /// tests it and resets it to 0.
    /// </summary>
    float eftTime;
    /// <summary>
    /// Seconds a timed effect lasts; Start sets 1, and 0 or less keeps Update from ever clearing an
    /// effect.
    /// </summary>
    public int duration;
    /// <summary>
    /// True between StartPoison and PosionOver; SetBurned pauses and Update resumes the green loop
    /// while it is set.
    /// </summary>
    bool InPosion;

	// Use this for initialization
	void Start () {
        duration = 1;
        eftTime = 0;
        InPosion = false;
	}
	
	// Update is called once per frame
	void Update () {
        // Example: SetBurned at Time.time 10 with duration 1 keeps the tint until the first frame
        // after 11, when this branch restores it once and clears eftTime so it doesn't repeat.
        if (Time.time - eftTime > duration && eftTime != 0 && duration > 0)
        {
            eftTime = 0;

            if (eye != null)
            {
                eye.gameObject.SetActive(false);
            }

            toColor(new Color(255f, 255f, 255f, 255f));

            if (InPosion)
            {
                enableTweenColor(Color.green, UITweener.Style.Loop, 1, true);
            }
            
        }

    }

	/// <summary>
	/// Writes one color onto each assigned limb, body and weapon sprite; eye and StunEye are not
	/// touched.
	/// </summary>
	public void toColor(Color cl){
		if (rightleg != null) {
			rightleg.color = cl;
		}
		if (head != null) {
			head.color = cl;
		}
		if (body != null) {
			body.color = cl;
		}
		if (lefthand != null) {
			lefthand.color = cl;
		}
		if (righthand != null) {
			righthand.color = cl;
		}
		if (leftleg != null) {
			leftleg.color = cl;
		}
		if (weapon1 != null) {
			weapon1.color = cl;
		}
		if (weapon2 != null) {
			weapon2.color = cl;
		}
	}

    /// <summary>
    /// Gives the TweenColor on each sprite's own transform the same target, style and duration,
    /// switches it on or off, then calls Reset.
    /// </summary>
    void enableTweenColor(Color cl, UITweener.Style style, float dur, bool enable)
    {
        if (rightleg != null)
        {
            TweenColor tw = rightleg.transform.GetComponent<TweenColor>();
            if (tw != null)
            {
                tw.enabled = enable;
                tw.to = cl;
                tw.style = style;
                tw.duration = dur;
                tw.Reset();
            }
        }
        if (head != null)
        {
            TweenColor tw = head.transform.GetComponent<TweenColor>();
            if (tw != null)
            {
                tw.enabled = enable;
                tw.to = cl;
                tw.style = style;
                tw.duration = dur;
                tw.Reset();
            }
        }
        if (body != null)
        {
            TweenColor tw = body.transform.GetComponent<TweenColor>();
            if (tw != null)
            {
                tw.enabled = enable;
                tw.to = cl;
                tw.style = style;
                tw.duration = dur;
                tw.Reset();
            }
        }
        if (lefthand != null)
        {
            TweenColor tw = lefthand.transform.GetComponent<TweenColor>();
            if (tw != null)
            {
                tw.enabled = enable;
                tw.to = cl;
                tw.style = style;
                tw.duration = dur;
                tw.Reset();
            }
        }
        if (righthand != null)
        {
            TweenColor tw = righthand.transform.GetComponent<TweenColor>();
            if (tw != null)
            {
                tw.enabled = enable;
                tw.to = cl;
                tw.style = style;
                tw.duration = dur;
                tw.Reset();
            }
        }
        if (leftleg != null)
        {
            TweenColor tw = leftleg.transform.GetComponent<TweenColor>();
            if (tw != null)
            {
                tw.enabled = enable;
                tw.to = cl;
                tw.style = style;
                tw.duration = dur;
                tw.Reset();
            }
        }
        if (weapon1 != null)
        {
            TweenColor tw = weapon1.transform.GetComponent<TweenColor>();
            if (tw != null)
            {
                tw.enabled = enable;
                tw.to = cl;
                tw.style = style;
                tw.duration = dur;
                tw.Reset();
            }
        }
        if (weapon2 != null)
        {
            TweenColor tw = weapon2.transform.GetComponent<TweenColor>();
            if (tw != null)
            {
                tw.enabled = enable;
                tw.to = cl;
                tw.style = style;
                tw.duration = dur;
                tw.Reset();
            }
        }
    }

	public void SetBurned(){

        if (InPosion)
        {
            // Stops the green loop so it doesn't keep changing the burned tint; Update restarts it
            // afterwards.
            enableTweenColor(Color.green, UITweener.Style.Loop, 1, false);
        }

        if (eye != null)
        {
            eye.gameObject.SetActive(true);
        }

        toColor(new Color(0f, 0f, 0f, 170f));

        eftTime = Time.time;
		
	}

    public void SetStun(bool isStun)
    {

        if (StunEye != null)
        {
            StunEye.gameObject.SetActive(isStun);
        }

    }


    public void SetFrezon(bool iswork)
    {
        if (iswork)
        {
            // After duration Update restores the flat tint, but the blue loop keeps running until
            // SetFrezon(false) or, while poisoned, until Update swaps it for the green loop.
            enableTweenColor(new Color(0.176f, 0.517f, 1f, 1f), UITweener.Style.Loop, 2f, true);

            toColor(new Color(0f, 0f, 0f, 170f));

            eftTime = Time.time;
        }
        else
        {
            enableTweenColor(new Color(1f, 1f, 1f, 1f), UITweener.Style.Once, 0.1f, false);
        }
    }

    public void SetXuWuHua(bool iswork)
    {
        if (iswork)
        {
            enableTweenColor(new Color(1f, 0.7f, 0.7f, 0.5f), UITweener.Style.Loop, 2f, true);

            toColor(new Color(1f, 0.7f, 0.7f, 0.5f));

            eftTime = Time.time;
        }
        else
        {
            enableTweenColor(new Color(1f, 1f, 1f, 1f), UITweener.Style.Once, 0.1f, false);
        }
    }

    

	public void SetHurt(){

        enableTweenColor(Color.red, UITweener.Style.Once, 0.5f, true);

        // Needs a TweenScale on the object two levels up; without one this throws. The scale tween
        // restarts on every hit.
        TweenScale tw = transform.parent.parent.GetComponent<TweenScale>();


        tw.enabled = true;

        tw.Reset();
	}

    public void SetExplor(bool enable)
    {
        // Unlike SetHurt, the red loop starts even when enable is false; only the scale tween
        // follows the flag.
        enableTweenColor(Color.red, UITweener.Style.Loop, 1.5f, true);

        TweenScale tw = transform.parent.parent.GetComponent<TweenScale>();


        tw.enabled = enable;

        tw.Reset();
    }

    public void StartPoison(int dur)
    {

       
        InPosion = true;
        enableTweenColor(Color.green, UITweener.Style.Loop, 1, true);

    }

    public void PosionOver()
    {

        
        InPosion = false;

        enableTweenColor(Color.green, UITweener.Style.Loop, 1, false);

    }


}
