/*
 * Same falling-rock logic at 1.3 times the speed. Inside the y band -380 to -370 and within 50 of
 * the catcher's x plus 221 it calls HitRock and destroys itself; below -900 it is removed.
 */
using UnityEngine;

public class jiebaoshi_3ctrl1 : MonoBehaviour {
	private GameObject picker;

	// Use this for initialization
	void Start () {
		picker = GameObject.Find("mini game-jiebaoshi");
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.Translate(Vector3.down*Time.deltaTime * 1.3f);
		if(transform.localPosition.y > -380 && transform.localPosition.y < -370)
		{
			float picker_x = picker.GetComponent<jiebaoshi_ctrl>().x+221;
			float bs_x  = transform.localPosition.x;
			if(bs_x - picker_x > -50 && bs_x - picker_x < 50)
			{
				picker.GetComponent<jiebaoshi_ctrl>().HitRock();
				Destroy(this.gameObject);
			}
		}
		if(transform.localPosition.y < -900)
		{
			Destroy(this.gameObject);
		}
	}
	void OnCollision (Collision theCollision)
	{

	}
}
