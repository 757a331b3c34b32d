/*
 * Runs a 5 s tilt game. While the timer runs, Update turns the accelerometer's x value into an
 * amount added to la_jilei once per tenth of a second. At 350 a drop plays through la_drop,
 * dila_count rises and tou2 shows for 0.3 s. No new amount builds up until DropOver sets
 * isDropOver again. Passing RedNum loses at once; at time-out the round is won only if dila_count
 * equals RedNum.
 */
using UnityEngine;

public class dila_ctrl : MonoBehaviour {
	public GameObject start_btn;
	
	public TweenPosition la_drop;
	
	public GameObject tmp;
	
	public GameObject tou2;
    
    public GameObject report;
    public GameObject shibai;
    public GameObject chenggong;

	//统计数据
	public UILabel cishi;
		
	
	public GameObject lazhu;
	public GameObject huoyan;
    public UILabel shibai_msg;

    public UILabel cishu;
	int shoot_la=0;
	
	float la_jilei=0f;
	bool changeHead = false;
	float myTimer = 0;
	public UILabel dropCount;
	
	public UILabel mins;
	public UILabel second;
	
	//检测用时
	float beginTime;
	bool isBg = false;
	float limTime;
	
	//重力检测
	Vector3 dir;
	float dropTime;
	
	float timer_ChangeHead = 0.3f;
	
	bool isDropOver = true;
	/// <summary>
	/// Starts at -1 so the first tick always differs from it.
	/// </summary>
	int lastTime = -1;    

    private int RedNum=-1;
    
	int dila_count;
	// Use this for initialization
	void Start () {
        shoot_la = 0;
		la_jilei=0f;
        //统计重设定
        ReSetNum();
	}
	
	// Update is called once per frame
	void Update () {
		//重力检测玩法
		if(isBg&&myTimer>0){
			
			myTimer -= Time.deltaTime;
			// For myTimer 3.456, temp is 34 tenths (the tick), min is 3 and sec is 345 - 300 = 45
			// hundredths.
			int temp = (int)(myTimer*10);
			int min = (int)(myTimer);
			int sec = (int)(myTimer*100) - (int)(myTimer)*100 ;
			
			mins.text = min.ToString();
			second.text = sec.ToString();
	
			
			
			dir = Vector3.zero;
			
			dir.x = Input.acceleration.x*10 ;
			dir.y = -Input.acceleration.y*10 ;
			dir.z = Input.acceleration.z*10 ;
			
			if(dir.x > 0f){
				dir.x = -0.1f;
			}
			if(dir.x < 0f){
			
			//1tick记一次
			if(temp != lastTime){	
				lastTime = temp;
            
                // Tilts smaller than about 0.31 g count as zero, and beyond that the gain is
                // quadratic: acceleration.x -0.4 gives dir.x -4 and new_y 4 * 4 * 20 = 320 per
                // tick.
                if (dir.x > -3.1f)
                {
                    dir.x = 0f;
                }
				float new_y = dir.x*dir.x*20;

				Debug.Log ("new_y:"+new_y);
				
				if(isDropOver){
					//还没掉下去，滑槽上的运输还没有结束
					if(la_jilei<350f){
					tmp.SetActive(false);
					la_jilei += new_y;
					}
					
				}
				
			

			}
			if(isDropOver){
				
				
				//掉落时
				if(la_jilei >= 350f){
					Debug.Log ("la_drop.Reset");
				tmp.SetActive(true);
				la_drop.Reset();
				shoot_la = 1;
				isDropOver = false;
				}
			}
				print (Input.acceleration.x);
			if(Input.acceleration.x < 0f){
				lazhu.transform.localEulerAngles = new Vector3(0,0,-Input.acceleration.x*90);
			huoyan.transform.localEulerAngles = new Vector3(0,0,Input.acceleration.x*90);
			}
			// la_jilei is zeroed right after the drop starts, so this runs once per drop; EndGame
			// gets the remaining time, which ends the round here only if dila_count has passed
			// RedNum.
			if(la_jilei >= 350f){
					la_drop.to = new Vector3(26f, -200f , 0f);
				if(dir.x < -0.4f){
						la_drop.duration = 0.12f;
						la_drop.delay = 0f;
					}
					shoot_la = 0;
					la_jilei = 0f;
					la_drop.enabled = true;
					dropTime = Time.time;
					
					dila_count++;
					cishi.text = (dila_count).ToString();//统计.
					
					EndGame(myTimer);
					changeHead = true;
				}
				
				if(changeHead){
					if(timer_ChangeHead > 0f){
						tou2.SetActive(true);
						Debug.Log ("changeHead=true ");
						timer_ChangeHead -= Time.deltaTime;
					
					}else {
						Debug.Log ("changeHead=false ");
						changeHead = false;
						tou2.SetActive(false);
						timer_ChangeHead = 0.3f;
					}
				}
			}
			
		}
		// This check sits outside the tilt block, so expiry is caught on any frame; passing 0
		// selects the time-up branch, and clearing isBg makes it run once.
		if(myTimer <= 0 && isBg){
			EndGame(0);
			isBg = false;
		}
	}
	
	void EndGame(float remainTime){
		// Overshooting the target before time is up is an immediate loss.
		if(remainTime > 0 && dila_count > RedNum){
			isBg = false;
			UIPrison.Instance.TeachOver(false);
			report.SetActive(true);
            shibai.SetActive(true);
            chenggong.SetActive(false);
            shibai_msg.text = "失败,妹子被烫晕!";
		}
		if(remainTime == 0){
			
			if(dila_count == RedNum){
				UIPrison.Instance.TeachOver(true);
				
            
                report.SetActive(true);
                shibai.SetActive(false);
                chenggong.SetActive(true);

		}else {
			UIPrison.Instance.TeachOver(false);
            report.SetActive(true);
            shibai.SetActive(true);
            chenggong.SetActive(false);
            shibai_msg.text = "失败,时间到!";

		}
		
	}
    }

    public void ReSetNum()
    {
        
        //统计测试
       
        RedNum = Random.Range(8, 13);
        cishu.text = RedNum.ToString();
        
    }


    
    public void Begin(){
		//开始计时
		beginTime = Time.time;
		isBg = true;
		
		myTimer = 5f;
		
		dila_count = 0;
		
		//记录描述改为0
		cishi.text = dila_count.ToString();
	}
	
	public void DropOver(){
		Debug.Log ("DropOver");
		isDropOver = true;
	}
}
