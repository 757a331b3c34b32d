/*
 * Runs a ten-second fear minigame that starts once start_btn is hidden. Each tenth of a second,
 * Update reads a rank from the shenzi1 slider, turns it into a step added to fear1, and checks for
 * a win at 1, a loss at 0 or a timeout. StartFlash spawns sparkle effects around a random moment
 * in each half of the countdown. While that window is open, NeedAddSpeed adds extra steps for high
 * ranks. Begin reruns Start, which also resets huoxing_push on shenzi2.
 */
using UnityEngine;
using System.Timers; 
public class huoxing_fear : MonoBehaviour {

	public  float flashDurTime;//闪光持续时间

	public UISlider shenzi1;
	public GameObject shenzi2;
	public UISlider fear1;
	public UILabel second;
	public UILabel msecond;
	public GameObject start_btn;
	
	public GameObject flash;
	public GameObject report;
	
	public GameObject shibai;
	public GameObject chenggong;
	
	private float myTimer;

	private float speed;
	
	private int lastTime;	

	/// <summary>
	/// Remaining-time moments of the two flashes: flashtime1 lies between 6 and 11 seconds,
	/// flashtime2 between 1 and 6.
	/// </summary>
	private float flashtime1;
	private float flashtime2;
	private bool flashend;
	private GameObject go1;
	private GameObject go2;
	// Use this for initialization
	void Start () {
		myTimer = 10;
		lastTime = -1;
		fear1.sliderValue = (float)(0.18);
		flash.SetActive(false);
		
		flashtime1 = Random.value * 5.0f + 6.0f;
		flashtime2 = Random.value * 5.0f + 1.0f;
		flashend = true;
		shenzi2.GetComponent<huoxing_push>().Restart();
	}
	public void Begin()
	{
		Start();
	}

	// Update is called once per frame
	void Update () 
	{
		if (myTimer>0 && !start_btn.activeSelf)                 //倒计时
		{
			myTimer -= Time.deltaTime;
			int temp= (int)( myTimer * 10);
            int result = (int)myTimer;
            // Hundredths of the fraction, e.g. 7.456 gives 745 - 700 = 45.
            int result2 = (int)(myTimer * 100) - (int)myTimer * 100;
            second.text = result.ToString();
            msecond.text = result2.ToString();
			// Steps run at most once per frame, and only when the tenth-of-a-second count changes.
			if(temp!= lastTime)
			{
				lastTime = temp;
				
				// The slider is cut into 0.2 bands: 0.45 gives rank 2, and 1.0 gives rank 5.
				int stat = (int)(shenzi1.sliderValue/0.2);
				if(myTimer >6.0f)
				{
					StartFlash(myTimer, flashtime1);
				}
				if(myTimer < 6.0f)
				{
					StartFlash(myTimer, flashtime2);
				}
				switch(stat)
				{
				case 0:
					speed = -0.001f; 
					break;
				case 1:
					speed = 0.0f;
					break;
				case 2:
					speed =  0.003f;
					break;
				case 3:
					speed =  0.008f;
					break;
				case 4:
					speed =  0.017f;
					break;
				case 5:
					speed =  -0.04f;
					break;
				}

				if(!flashend && stat >= 3)//高频和刺激的时候差闪光
				{
					// NeedAddSpeed is scaled by rank: rank 4 inside the window adds -0.03 * 4 =
					// -0.12 to 0.017.
					speed =speed + NeedAddSpeed(myTimer, stat) * stat;
					Debug.Log("speed:"+ speed);
				}
				fear1.sliderValue = fear1.sliderValue + speed;
				Debug.Log("fear:"+fear1.sliderValue+ " speed:"+speed+ " rank:"+  stat);               // 计算当前恐惧值
				if(speed == -10000)
				{
					Debug.Log("GAME OVER,YOU LOSE!");
					UIPrison.Instance.TeachOver (false);
					myTimer = -1;
					report.SetActive(true);
					chenggong.SetActive(false);
					shibai.SetActive(true);
				}
				
				if(fear1.sliderValue == 1)  //胜利条件
				{	
					Debug.Log("YOU WIN!");
					UIPrison.Instance.TeachOver (true);
					myTimer = -1;
					report.SetActive(true);
					chenggong.SetActive(true);
					shibai.SetActive(false);
				}
				
				if(fear1.sliderValue == 0)  //失败条件   下限
				{	
					Debug.Log("YOU LOSE!");
					UIPrison.Instance.TeachOver (false);
					myTimer = -1;
					report.SetActive(true);
					chenggong.SetActive(false);
					shibai.SetActive(true);
				}
			}
			
			
		}
		// The timeout report fires once, because myTimer set to -2 stops it repeating; a slider
		// already at 0 or 1 was reported above.
		if(myTimer <= 0 && fear1.sliderValue <1 && myTimer != -2&& fear1.sliderValue != 0)  //没过
		{	
			UIPrison.Instance.TeachOver (false);
			Debug.Log("TIME IS OVER");
			myTimer = -2;
			report.SetActive(true);
			chenggong.SetActive(false);
			shibai.SetActive(true);
		}
	}

	void StartFlash(float timer,float start_time)
	{

		float keytime = Mathf.Abs(timer - start_time);

		float temp = flashDurTime/2.0f;
		// Effects start once per window, when remaining time comes within half of flashDurTime of
		// the flash moment; flashend resets only after leaving that window.
		if(keytime < temp && flashend)
		{
			flashend = false;
			go1 = (GameObject)(GameObject.Instantiate(Resources.Load ("Fx/UI-minigame_FireSparkles")));
			go2 = (GameObject)(GameObject.Instantiate(Resources.Load ("Fx/UI-minigame_Sparkles")));
			go1.transform.parent = this.transform.parent.transform;
			go2.transform.parent = this.transform.parent.transform;
			go1.transform.localPosition = new  Vector3(-85, -260, -1);
			go2.transform.localPosition = new  Vector3(-85, -260, -1);
		}
		if(keytime > temp && !flashend)
		{
			flashend = true;
			Debug.Log("flashend:" + timer);
		}
		
	}

	float NeedAddSpeed(float timer_ans, int rank)
	{
		float keytime;
		float temp = flashDurTime/2.0f;
		if(timer_ans > 5.0f)
		{
			// keytime is positive before the flash moment and negative after it, since the timer
			// counts down; rank 5 late, rank 3 early and rank 4 near the moment each return a
			// negative step, anything else 0.
			keytime = timer_ans - flashtime1;
			if(keytime < -0.15f &&  rank == 5)
			{
				return -0.01f;
			}

			if(keytime > 0.1f && rank == 3)
			{
				return -0.04f;
			}

			if(keytime < 0.1f && keytime > -0.15 && rank == 4)
			{
				return -0.03f;
			}
		
		}
		else
		{
			keytime = timer_ans - flashtime2;
			if(keytime < -0.15f &&  rank == 5)
			{
				return -0.01f;
			}
			
			if(keytime > 0.1f && rank == 3)
			{
				return -0.04f;
			}
			
			if(keytime < 0.1f && keytime > -0.15 && rank == 4)
			{
				return -0.03f;
			}
		
		}
		return 0;
	}
}
