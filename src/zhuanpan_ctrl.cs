/*
 * Drives a prize wheel. Start requests turntable data if none is loaded, and Update lays out the
 * ten prizes once it arrives. A click sends a spin request; when TurntableData.ResultIndex comes
 * back, the wheel turns to that slot and slows over its last 100 degrees. It then snaps to the
 * slot and shows the matching prize.
 */
using UnityEngine;

public class zhuanpan_ctrl : MonoBehaviour {

	public GameObject zhuanpan;
	public UILabel cishu;
	public GameObject report;
	public UILabel tips;

	public GameObject JiangpingItem;
	public GameObject JiangpingRoot;
	private float speed;
	private int limTime = 1;
	private int res;
	private Quaternion q;
	private float a;

	private float stopAngle = 0;
	private float startSlowDown = 0;
	private bool isBg;
	private bool flagGetList;
	private bool IsBtnDown;
	private float nearStopAngle = 100.0f;

	// Use this for initialization
	void Start () {
		if(TurntableData.CurTurntable == null)
		{
			PurchasetMsg.Instance().SubmitMGameGetTurntable();
		}

		// A limTime of 0 shows a closed notice, and OnClick then never starts a spin.
		if(limTime == 0)
		{
			report.SetActive(true);
			tips.text = "现阶段暂不开放!";
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(TurntableData.CurTurntable != null && !flagGetList)
		{
			flagGetList = true;
			for(int i =0;i<10;i++)
			{
				TurntableData.RewardInfo rd = TurntableData.CurTurntable.RewardList[i];
				GameObject jiangping = (GameObject)GameObject.Instantiate(JiangpingItem);
				jiangping.transform.parent = JiangpingRoot.transform;
				jiangping.transform.localPosition = Vector3.zero;
				jiangping.transform.localScale = Vector3.one;
				// Slots are 36 degrees apart by reward index: index 1 sits at 0 and index 3 at
				// -72. RewardList needs at least ten entries.
				float ag = -36 *(rd.index - 1);
				Quaternion rt = Quaternion.AngleAxis(ag,new Vector3(0,0,1));
				jiangping.transform.localRotation = rt;
				jiangping.GetComponent<zhuanpan_jiangping>().Create(rd.rewardType.ToString(),rd.name);
			}
		}

		if(TurntableData.ResultIndex != -1 && IsBtnDown )
		{
			IsBtnDown = false;
			res = TurntableData.ResultIndex - 1;
			// Two full turns plus the slot: ResultIndex 4 gives res 3, a stopAngle of 828 and
			// slowdown from 728.
			stopAngle = 720 + res * (36);
			startSlowDown = stopAngle - nearStopAngle;
			isBg = true;
		}

		if(isBg)
		{
			a+= speed * Time.deltaTime;
			Quaternion d = Quaternion.AngleAxis(a,new Vector3(0,0,1));
			zhuanpan.transform.localRotation = d;
			if(a > startSlowDown)
			{
				// Speed shrinks with the remaining angle: 50 degrees left gives 125 per second;
				// within 4 degrees the wheel snaps to stopAngle.
				speed =  250.0f * (((stopAngle - a)/(nearStopAngle)));
				if(stopAngle - a < 4.0f || a > stopAngle)
				{
					isBg = false;
					IsBtnDown = false;
					Quaternion df = Quaternion.AngleAxis(stopAngle,new Vector3(0,0,1));
					zhuanpan.transform.localRotation = df;


					for(int i =0;i<10;i++)
					{
						TurntableData.RewardInfo rd = TurntableData.CurTurntable.RewardList[i];
						// Prizes are matched by index, not by list position.
						if(rd.index == res + 1)
						{
							TurntableData.RewardInfo rdOk  = rd;
							Debug.Log("OK res:" + res  + " Msg:" + rdOk.name);
							report.SetActive(true);
							tips.text = "恭喜您获得" + rdOk.name 
								+ "共计 " + rdOk.rewardCount.ToString() + "个" + rdOk.rewardType.ToString() +"!";
						}
					}
				}
			}
	
		}
		 
	}

	void OnClick() {
		// IsBtnDown blocks another spin until the server result arrives, and isBg while the wheel
		// turns to it.
		if(!IsBtnDown && !isBg && limTime > 0)
		{
			a = 0;
			speed = 250.0f;
			IsBtnDown = true;
			PurchasetMsg.Instance().SubmitMGameTurntable();
		}

	}
}
