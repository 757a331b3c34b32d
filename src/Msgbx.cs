using UnityEngine;

public class Msgbx : MonoBehaviour
{
	public UILabel Msg;
	public UILabel Title;
	public GameObject BtnCmLabel;
	public GameObject BtnCmSprite;
	public GameObject BtnComfirm;
	public UILabel BtnComfirmLB;
	public GameObject BtnComfirmIcon;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
