/*
 * Falls at three-quarter speed. When caught in the y band -380 to -370 within 50 of the catcher's
 * x plus 221, IsGod decides between HitGold and HitBaoShi before it destroys itself; below -900 it
 * is removed uncaught.
 */
using UnityEngine;

public class jiebaoshi_BaoShiCtrlSmall : MonoBehaviour {
	
	private GameObject picker;
	public bool IsGod;
	// Use this for initialization
	void Start () {
		picker = GameObject.Find("mini game-jiebaoshi");
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.Translate(Vector3.down * Time.deltaTime *3/4);
		if(transform.localPosition.y > -380 && transform.localPosition.y < -370)
		{
			float picker_x = picker.GetComponent<jiebaoshi_ctrl>().x+221;
			float bs_x  = transform.localPosition.x;
			if(bs_x - picker_x > -50 && bs_x - picker_x < 50)
			{
				if(IsGod)
				{
					picker.GetComponent<jiebaoshi_ctrl>().HitGold();

				}
				else
				{
					picker.GetComponent<jiebaoshi_ctrl>().HitBaoShi();
				}

				Destroy(this.gameObject);
			}
		}
		if(transform.localPosition.y < -900)
		{
			Destroy(this.gameObject);
		}
	}
	void OnCollisionEnter (Collision theCollision)
	{
		
	}
}
