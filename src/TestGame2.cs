/*
 * Runs a five-second tap challenge. Begin records the start time and arms the timer, AddTimes
 * counts taps, and Update shows the seconds and hundredths left. When time runs out, a "lose"
 * message box appears; from the 42nd counted tap onward while armed, a "win" box appears.
 */
using UnityEngine;

public class TestGame2 : MonoBehaviour
{
	public UILabel Second;
	public UILabel Millisecond;
	private float timeLim;
	private float deltaTm;
	static float beginTime=0;
	static bool isBg=false;
	static int HitTimes=0;
	
	// Use this for initialization
	void Start () 
	{
		isBg=false;
		timeLim=5;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isBg)
		{
			deltaTm = Time.time - beginTime;
			float time=timeLim-deltaTm;
			if (time<0) 
			{
				time =0;
				timeLim=0;
				isBg=false;
				ShowMark(false);
			}
			Second.text=Mathf.Floor(time).ToString();
			// The fractional part is scaled by 100 and floored, so 3.276 s left shows as 3 and 27.
			Millisecond.text=Mathf.Floor((time-Mathf.Floor(time))*100).ToString();
		}
	}

	private static void ShowMark(bool isWin)
	{
		GameObject p=(GameObject)Instantiate (Resources.Load ("MessageBox"));
		p.transform.parent=GameObject.Find("PanelMask").transform;
		p.transform.localPosition=new Vector3(0, 0, 0);
		p.transform.localScale=new Vector3(1, 1, 1);

		if (isWin) 
		{
			p.GetComponent<Msgbx>().Title.text="win";
		}
		else
		{
			p.GetComponent<Msgbx>().Title.text="lose";
		}

		p.GetComponent<Msgbx>().Msg.text=".....";
	}

	public static void Begin()
	{
		beginTime = Time.time;
		isBg=true;
	}

	public static void AddTimes()
	{
		HitTimes++;
		if (HitTimes>41 && isBg) 
		{
			ShowMark(true);
		}
	}
}
