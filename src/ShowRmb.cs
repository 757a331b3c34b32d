using UnityEngine;

public class ShowRmb : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
        // Runs before the null check in Update, so Mansion.Main is checked here as well.
        if(Mansion.Main != null)
        {
            GetComponent<ShowValue>().SetValue((int)Mansion.Main.gold);
        }
	}
	
	// Update is called once per frame
	void Update () 
	{
	    if(Mansion.Main == null)
		{
			return ;
		}
		// A change in gold updates the number and restarts the parent's scale tween to draw
		// attention to it.
		if(GetComponent<ShowValue>().GetValue() != (int)Mansion.Main.gold)
		{
			GetComponent<ShowValue>().SetValue((int)Mansion.Main.gold);
			
			TweenScale tween = transform.parent.GetComponent<TweenScale>();
			tween.enabled = true;
			tween.Reset();
		}
	}
}
