using UnityEngine;

public class ShowCrytical : MonoBehaviour {

 	// Use this for initialization
	void Start () 
	{
        // Runs before the null check in Update, so Mansion.Main is checked here as well.
        if(Mansion.Main != null)
        {
            GetComponent<ShowValue>().SetValue((int)Mansion.Main.expPill);
        }

	}
	
	// Update is called once per frame
	void Update () 
	{
	    if(Mansion.Main == null)
		{
			return ;
		}
		// Refreshes and plays the scale tween only when the shown value differs from expPill, so
		// an unchanged value does not restart the pulse.
		if(GetComponent<ShowValue>().GetValue() != (int)Mansion.Main.expPill)
		{
			GetComponent<ShowValue>().SetValue((int)Mansion.Main.expPill);
			
			TweenScale tween = transform.parent.GetComponent<TweenScale>();
			tween.enabled = true;
			tween.Reset();
		}
	}
}
