/*
 * Runs a timed hit-count game. Begin stores the start time and sets isBg. Update then counts
 * timeLim down, shows seconds and hundredths, fades the hit counter, and ends the round once
 * through ShowMark. AddTimes sets gamewin when the hits equal targetHits and overhit when they
 * pass it. A win ends the round 0.5 s after the winning hit, so an extra hit in that window
 * becomes an overhit, which ends it on the next frame. ZaiLai resets everything for another round.
 */
using UnityEngine;

public class dapigu_ctl : MonoBehaviour {

	public static dapigu_ctl Instance;

	public UILabel Second;					//秒部分
	public UILabel Millisecond;				//毫秒部分
	public UILabel textHitNum;				//击打次数
	
	public float TimeLimit;				//时间限制，选项暂定
	private float timeLim;
	private float deltaTm;
	private float hitTimeLog = 0;				//归0判定
	private float beginTime;
	private bool isBg = false;
    private int HitTimes = 0;               // 击打计次
    private bool gamewin = false;
    private bool overhit = false;

    public GameObject start_btn;
    public GameObject report;
    public GameObject shibai;
    public GameObject chenggong;
    //主界面次数
    public GameObject cishuLable;
    //结论界面次数
    public UILabel jieshao_cishu;
    public UILabel shibai_cishu;

    //2012-11-23 增加2种奖励
    public int GoldGain;                             //金币数
    public int RmbGain;                              //钻石数

    private int targetHits;
    public Vector2 CountRange;


    // Use this for initialization
    void Start () {
        Instance = this;
		isBg = false;			//判定不显示
		timeLim = TimeLimit;	//该变量会在代码中改变，用来保存原值
        // Integer Random.Range excludes the upper bound, so a CountRange of (8, 13) gives a target
        // of 8 to 12; both floats are truncated first.
        targetHits = Random.Range((int)CountRange.x, (int)CountRange.y);
        jieshao_cishu.text = targetHits.ToString();
	}
	
	// Update is called once per frame
	void Update () {
		if(isBg){
			deltaTm = Time.time - beginTime;
			float showTime = timeLim - deltaTm;
			Debug.Log ("showTime:" + showTime);
			// hitTimeLog stays 0 until a win, so the remaining time at the winning frame is
			// captured once; ZaiLai sets it back to 0.
			if(gamewin && hitTimeLog == 0f)  hitTimeLog = showTime;
			// With 3.2 s left at the win, the round ends once showTime reaches 2.7 or less; a win
			// recorded at 0.5 s or less just runs until the timer expires.
			if(hitTimeLog > 0.5f ){
                Debug.Log("hitTimeLog:" + hitTimeLog);
                if(hitTimeLog - showTime >= 0.5f) showTime = -1f;               
                              
			}
            if (overhit)
            {
                showTime = -1f;
            }
          
            // Zeroing timeLim and clearing isBg makes ShowMark run once per round; showTime is
            // clamped so the labels read 0.
            if (showTime < 0f)
            {
				timeLim = 0f;
				isBg = false;
                ShowMark(gamewin);
				showTime = 0f;      
			}
            Second.text = Mathf.Floor (showTime).ToString();
			// Hundredths of a second: for showTime 3.25, the floor is 3 and 0.25 * 100 floors to
			// 25.
			Millisecond.text = Mathf.Floor ((showTime - Mathf.Floor(showTime))*100f).ToString();
			textHitNum.text = HitTimes.ToString();            		//击打次数

            if (HitTimes <= 10)
            {
                textHitNum.color = new Color32(255, 165, 0, 255);
          
            }
            if (HitTimes > 10 && HitTimes <18)
            {       
                
                // The alpha falls linearly from 240 as hits go from 10 toward 18: 14 hits gives (4
                // / 8) * 240 = 120.
                byte c=(byte)Mathf.Floor((18-HitTimes)/8f * 240);

                textHitNum.color = new Color32(255, 165, 0, c);
            }
            if (HitTimes > 18)
            {
                cishuLable.SetActive(false);

                textHitNum.color = new Color32(255, 165, 0, 0);                              
            } 
		}

	}
    private void ShowMark(bool isWin)
    {
        if (isWin)
        {
            report.SetActive(true);
            chenggong.SetActive(true);
            shibai.SetActive(false);
            shibai_cishu.text = HitTimes.ToString() + " 次 ";
           
        }
        else 
        {
            report.SetActive(true);
            chenggong.SetActive(false);
            shibai.SetActive(true);
           
            shibai_cishu.text = HitTimes.ToString() + " 次 ";
           
        }
        PurchasetMsg.Instance().SubmitMGameSpanking(isWin);
    }
	//计时开始
	public void Begin(){
		beginTime = Time.time;
		isBg = true;
	}
	//击打反馈
	public void AddTimes(){
		HitTimes++;
		Debug.Log ("hit");
        // Every hit increments HitTimes, but only hits during a running round can set gamewin or
        // overhit.
        if (HitTimes == targetHits && isBg)
        {
            gamewin = true;
            Debug.Log("gamewin");
        }
      
        if (HitTimes > targetHits && isBg)
        {

        
            overhit = true;
            gamewin = false;

            Debug.Log("overhit");
        }
	}
	//再来一次
	public void ZaiLai(){
		isBg = false;
		timeLim = TimeLimit;
        targetHits = Random.Range((int)CountRange.x, (int)CountRange.y);
        jieshao_cishu.text = targetHits.ToString();
		HitTimes = 0;
        hitTimeLog = 0f;
        overhit = false;
       
        gamewin = false;
		
		cishuLable.SetActive(true);
    }
}
