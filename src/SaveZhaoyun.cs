/*
 * Clicking this object spawns the revival effect under Panel1, places a character on the effect's
 * Anchor child, and hides the preview and glow objects. Update watches that effect, and once it
 * stops casting it plays a two-line story. When the story ends, ShowNamedBox shows the background
 * and naming dialog and deactivates this object.
 */
using UnityEngine;

public class SaveZhaoyun : MonoBehaviour {
	public GameObject showZhaoyun;
	public GameObject namedDLG;
	public GameObject fx_light;
	public GameObject fx_yuan;
	public GameObject bg;
	private GameObject fx;
	private bool isSaved;
	// Use this for initialization
	void Start () {
		isSaved=false;
	}
	
	// Update is called once per frame
	void Update () {
	if(fx!=null){
			// isSaved is cleared before starting the story, so the story starts only once even
			// though fx stays non-null.
			if(!fx.GetComponent<fx_state>().IsCasting && isSaved){
				isSaved=false;
				System.Collections.Generic.List<string> ls=new System.Collections.Generic.List<string>();
				ls.Add("L-关平:多谢大人救命之恩，请做平平的主公吧！");
				ls.Add("L-关平:请问主公怎么称呼？");
				UIStory.Instance.ShowStory(ls,20);
				// This handler is removed inside ShowNamedBox, so it runs only for this story's
				// end.
				UIStory.Instance.OnStoryEnd+=ShowNamedBox;
   			}
		}
	}
	void OnClick(){
		isSaved=true;
		fx=GameDate.Instance().InitGameObjWithZ("FX_XingShouFuHuo",GameDate.ResType.特效,GameObject.Find("Panel1").transform);
		Transform anc=fx.transform.FindChild("Anchor");
		GameObject zhaoyun=GameDate.Instance().InitGameObjWithZ("关平",GameDate.ResType.角色,anc);
		if(showZhaoyun!=null){
			showZhaoyun.SetActive(false);
		}
		if(fx_light!=null){
			fx_light.SetActive(false);
		}
		if(fx_yuan!=null){
			fx_yuan.SetActive(false);
		}
		// With the collider off, a second click cannot spawn another effect.
		this.collider.enabled=false;
	}
	private void ShowNamedBox(uint mask){
		if(bg!=null){
			bg.SetActive(true);
		}
		UIStory.Instance.OnStoryEnd-=ShowNamedBox;
		if(namedDLG!=null){
			namedDLG.SetActive(true);
		}
		this.gameObject.SetActive(false);
	}
}
