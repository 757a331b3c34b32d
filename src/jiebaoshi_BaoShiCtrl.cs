/*
 * Falls at base speed. When caught inside the y band -380 to -370 within 50 of the catcher's x
 * plus 221, it calls HitBaoShi_Big, worth three gems, then destroys itself; below -900 it is
 * removed.
 */
using UnityEngine;

public class jiebaoshi_BaoShiCtrl : MonoBehaviour {

	private GameObject picker;
	// Use this for initialization
	void Start () {
		picker = GameObject.Find("mini game-jiebaoshi");
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.Translate(Vector3.down * Time.deltaTime );
		if(transform.localPosition.y > -380 && transform.localPosition.y < -370)
		{
			float picker_x = picker.GetComponent<jiebaoshi_ctrl>().x+221;
			float bs_x  = transform.localPosition.x;
			if(bs_x - picker_x > -50 && bs_x - picker_x < 50)
			{
				picker.GetComponent<jiebaoshi_ctrl>().HitBaoShi_Big();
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
