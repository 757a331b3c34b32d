/*
 * Runs a timed catching round. Start turns DropItem and DropCount into a weighted pool; while isBg
 * is true, Update counts myTimer down, copies the catcher's x for the falling items, and every
 * ShootDelay seconds spawns up to ShootCout items drawn from the pool without replacement. Falling
 * items report catches through the Hit methods, which add gems or gold or start a three-second
 * stun that disables dragging. When time runs out, EndGame shows the report, destroys leftover
 * spawns and submits the totals.
 */
using UnityEngine;
using System.Collections.Generic;

public class jiebaoshi_ctrl : MonoBehaviour {

	/// <summary>
	/// One pool entry: type indexes DropItem, and count is how many of it can still spawn.
	/// </summary>
	public class AvalibeDrop
	{
		public int type;
		public int count;
	}

	public UIDraggablePanel meizi_moving;
	public GameObject meizi_pos;
	public GameObject meizi_pos2;
	public List<GameObject> DropItem;
	public List<int> DropCount;
	public List<AvalibeDrop> DropLs;
	public GameObject panel1;
	/// <summary>
	/// Catcher's local x, refreshed each frame from meizi_pos; falling items compare against x +
	/// 221.
	/// </summary>
	public float x;
	public AudioClip hitrock;
	public AudioClip hitbaoshi;
	public UILabel sec;
	public UILabel mmsec;
	public UILabel XunyunCDLable;
	public GameObject report;
	public UILabel ReportNumber;
	public UILabel ReportGold;
	public float ShootDelay;
	public int ShootCout;
	public float myTimer = 40;
	private float timeNow;
	private List<GameObject> GoArr = new List<GameObject>();
	private List<GameObject> DropObj = new List<GameObject>();
	/// <summary>
	/// Spawns left across the whole pool; spawning stops at 0.
	/// </summary>
	private int dropCountInall;

	private int total_small = 10;
	private int total_big = 3;

	private int i;

	private int lastTime;

	private int tmp;
	private int tmp2;
	private int baoshihuode;
	/// <summary>
	/// Static, so it is shared by every instance; Start clears it, and Update does nothing until it
	/// is set true.
	/// </summary>
	public static bool isBg = false;

	private float xuanyun_cd;
	private int gold = 0;


	private int count_small, count_big;
 
	// Use this for initialization
	void Start () 
	{ 
        DropLs = new List<AvalibeDrop>();
		for(int i =0;i<DropItem.Count;i++)
		{
			AvalibeDrop rd = new AvalibeDrop();
			rd.type = i;
			rd.count = DropCount[i];
			dropCountInall+= rd.count;
			DropLs.Add(rd);
		}
		isBg = false;
		baoshihuode = 0;
		xuanyun_cd = 0;
		// GoArr now refers to the DropItem list itself, so each pool type matches the prefab at
		// the same index.
		GoArr = DropItem;
		XunyunCDLable.text = string.Empty;

		timeNow = Time.time;
	}

	// Update is called once per frame
	void Update () 
	{
		if(isBg)
        {
			if(myTimer >0)
			{
                myTimer -= Time.deltaTime;
                i = (int)(myTimer * 1);
                x = meizi_pos.transform.localPosition.x; 

                int result = (int)myTimer;
                int result2 = (int)(myTimer * 100) - (int)myTimer * 100;
                sec.text = result.ToString();
                mmsec.text = result2.ToString();
                if (Time.time - timeNow > ShootDelay)
                {
                    timeNow = Time.time;

                    int shootCount = ShootCout;
                    while (shootCount > 0 && dropCountInall > 0)
                    {
                        int pos_x = Random.Range(-245, 245);
                        // Weighted draw that walks the pool subtracting counts. With counts {2, 0,
                        // 3} and dropIndex 4: 4 > 2 leaves 2, 2 > 0 leaves 2, and 2 is not above
                        // 3, so entry 2 is picked. Empty entries are skipped; if nothing is
                        // picked, the loop draws again.
                        int dropIndex = Random.Range(0, dropCountInall);
                        bool isNotZero = false;
                        int op_in;
                        for (op_in = 0; op_in < DropLs.Count; op_in++)
                        {
                            if (dropIndex > DropLs[op_in].count)
                            {
                                dropIndex -= DropLs[op_in].count;
                            }
                            else
                            {
                                if (DropLs[op_in].count > 0)
                                {
                                    isNotZero = true;
                                    break;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }
                        if (isNotZero)
                        {
                            isNotZero = false;
                            drop_stone(op_in, pos_x);
                            // Decrementing the entry and the total keeps the draw without
                            // replacement; only real spawns count against shootCount.
                            DropLs[op_in].count--;
                            shootCount--;
                            dropCountInall--;
                        }

                    }

                    int temp = Random.Range(0, 3);

                }
                // During a stun, dragging is off and the label shows whole seconds left; another
                // rock hit resets the stun to 3 rather than adding to it.
                if (xuanyun_cd > 0)
                {
                    meizi_moving.enabled = false;
                    xuanyun_cd -= Time.deltaTime;
                    int temp = Mathf.FloorToInt(xuanyun_cd);
                    XunyunCDLable.text = temp.ToString();
                    if (xuanyun_cd <= 0)
                    {
                        meizi_moving.enabled = true;
                        XunyunCDLable.text = string.Empty;
                    }
                }
                // Clearing isBg makes EndGame run only once.
                if (myTimer < 0)
                {
                    Debug.Log("time out!  count_big: " + count_big + " count_small: " + count_small + " result: " + baoshihuode);
                    isBg = false;
                    EndGame();
                }
            }

		}
	}
    private void EndGame()
    {
        //宝石结算
        report.SetActive(true);

        ReportNumber.text = baoshihuode.ToString();
        if (ReportGold != null)
        {
            // Gold is reported times 100, so 4 gold shows and submits 400.
            ReportGold.text = (gold * 100).ToString();
        }
        int ActualBaoshi = baoshihuode;
        foreach (GameObject del in DropObj)
        {
            Destroy(del);
        }
        DropObj.Clear();
        PurchasetMsg.Instance().SubmitMGameGetGoldComplete(ActualBaoshi, gold * 100);
    }

	void drop_stone(int op_in,int pos_x)
	{
		Debug.Log("op_in: "+ op_in );
		// Local position is set again after parenting because Instantiate takes this position in
		// world space.
		Vector3 ppos = new Vector3(pos_x,390,0);
		GameObject go = (GameObject)GameObject.Instantiate(GoArr[op_in],ppos,Quaternion.identity);
		go.transform.parent = panel1.transform;
		go.transform.localPosition = ppos;
		if(op_in!= 0 && op_in != 4)
		{
			Vector3 scale = new Vector3(100,100,0);
		}
		DropObj.Add(go);

	}

	/// <summary>
	/// A small gem adds 1 and HitBaoShi_Big adds 3; every pickup effect is placed under meizi_pos2.
	/// </summary>
	public void HitBaoShi()
	{

		baoshihuode++;
		NGUITools.PlaySound(hitbaoshi);
		GameObject go = (GameObject)GameObject.Instantiate(Resources.Load ("Luoluo_res/FX_BaoShiPickUp02"));
        Vector3 po = new Vector3(-40, 20, -1);
		go.transform.parent = meizi_pos2.transform;
		go.transform.localPosition = po;
		Vector3 sc = new Vector3(1, 1, 1);
	}

	public void HitGold()
	{
		gold++;
		NGUITools.PlaySound(hitbaoshi);
		GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Luoluo_res/FX_BaoShiPickUp02"));
		Vector3 po = new Vector3(-40, 20, -1);
		go.transform.parent = meizi_pos2.transform;
		go.transform.localPosition = po;
		Vector3 sc = new Vector3(1, 1, 1);
	}

	public void HitBaoShi_Big()
	{

		baoshihuode+=3;
		NGUITools.PlaySound(hitbaoshi);
		GameObject go = (GameObject)GameObject.Instantiate(Resources.Load ("Luoluo_res/FX_BaoShiPickUp"));
		Vector3 po = new Vector3(-40,20,-1);
		go.transform.parent = meizi_pos2.transform;
		go.transform.localPosition = po;
		Vector3 sc = new Vector3(1,1,1);
	}
	public void HitRock()
	{
		xuanyun_cd = 3.0f;
		GameObject go = (GameObject)GameObject.Instantiate(Resources.Load ("Luoluo_res/FX_XuanYunDD1"));
		Vector3 po = new Vector3(0, 35, 0);
		go.transform.parent = meizi_pos2.transform;
		go.transform.localPosition = po;
		Vector3 sc = new Vector3(1,1,1);
		go.transform.localScale = sc;
		NGUITools.PlaySound(hitrock);
	}

	/// <summary>
	/// Only sends the start request; the round runs when isBg becomes true.
	/// </summary>
	public void Begin()
	{
		PurchasetMsg.Instance().SubmitMGameGetGold();
	}
}
