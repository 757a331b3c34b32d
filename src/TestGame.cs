using UnityEngine;

public class TestGame : MonoBehaviour
{
	public float speed=10;
	
	public GameObject Hero;
	public UILabel x;
	public UILabel y;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		Vector3 dir = Vector3.zero;

		dir.y = -Input.acceleration.y;
		dir.x = Input.acceleration.x;
		x.text="x:"+dir.x.ToString();
		y.text="y:"+dir.y.ToString();
		Hero.transform.localPosition=new Vector3(dir.x*100,dir.y*100,0);
	}
}
