/*
 * Opens a confirmation box when clicked. It builds a MessageBox under Panel_mask and copies the
 * title and message from this button's "titel" and "msg" child labels. It sets the confirm button
 * to show 7 with the "Rmb" sprite. IsComfirm is registered as the callback that BtnMsgConfirm runs
 * on confirm.
 */
using UnityEngine;

public class BtnSpeedUp : MonoBehaviour {

    public GameObject Danlu;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


    void OnClick()
    {
        GameObject tmp_msg = (GameObject)Instantiate(Resources.Load("MessageBox"));
        // After parenting, local position is reset to zero and scale to one, so the box sits at
        // the panel's origin at unit size whatever the prefab's own transform was.
        tmp_msg.transform.parent = GameObject.Find("Panel_mask").transform;
        tmp_msg.transform.localPosition = new Vector3(0, 0, 0);
        tmp_msg.transform.localScale = new Vector3(1, 1, 1);

        tmp_msg.GetComponent<Msgbx>().Msg.GetComponent<UILabel>().text = transform.FindChild( "msg" ).GetComponent<UILabel>().text;
        tmp_msg.GetComponent<Msgbx>().Title.GetComponent<UILabel>().text = transform.FindChild( "titel" ).GetComponent<UILabel>().text;
        tmp_msg.GetComponent<Msgbx>().BtnCmLabel.GetComponent<ShowValue>().SetValue( 7 );
        tmp_msg.GetComponent<Msgbx>().BtnCmSprite.SetActive( true );
        tmp_msg.GetComponent<Msgbx>().BtnCmSprite.GetComponent<UISprite>().spriteName = "Rmb";
        // BtnMsgConfirm adds Reg to its own delegate when clicked and invokes it, so IsComfirm
        // runs on confirm.
        tmp_msg.GetComponent<Msgbx>().BtnComfirm.GetComponent<BtnMsgConfirm>().Reg = IsComfirm;
    }

    public void IsComfirm()
    {

    }
}
