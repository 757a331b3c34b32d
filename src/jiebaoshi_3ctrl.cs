/*
 * Moves a falling rock down each frame. While its local y is between -380 and -370 and its x is
 * within 50 of the catcher's x plus 221, it calls HitRock and destroys itself; below -900 it is
 * destroyed uncaught.
 */
using UnityEngine;

public class jiebaoshi_3ctrl : MonoBehaviour {
	private GameObject picker;

	// Use this for initialization
	void Start () {
		picker = GameObject.Find("mini game-jiebaoshi");
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.Translate(Vector3.down*Time.deltaTime);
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
