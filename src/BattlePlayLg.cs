/*
 * Advances a scripted sequence one step per click, driven by Date.playProgress: each click runs
 * the action for the current value and then increments it. Start makes sure one persistent
 * ItemDate object exists, loading it from Resources when no object of that name is found. Steps
 * that hide a panel rely on play having been assigned by an earlier step on this same component.
 */
using UnityEngine;

public class BattlePlayLg : MonoBehaviour {

	private GameObject play;
	private GameObject itemdate;
	// Use this for initialization
	void Start () {
		itemdate = GameObject.Find("ItemDate");
		if(itemdate == null) {
			itemdate = (GameObject) Instantiate(Resources.Load("Date/ItemDate"));
			itemdate.name = "ItemDate";
			DontDestroyOnLoad(itemdate);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick(){
		if(Date.playProgress == 10){
			play = GameObject.Find("Panel_Play").transform.FindChild("play01").gameObject;
			GameObject dialog = play.transform.FindChild("Dialog").gameObject;
			dialog.transform.FindChild("head1").gameObject.SetActive(false);
			dialog.transform.FindChild("head2").gameObject.SetActive(true);
		}
		if(Date.playProgress == 11){
			this.play.SetActive(false);
		}

		if(Date.playProgress == 28){
			this.play = GameObject.Find("Panel_Play").transform.FindChild("play").gameObject;
		}
		else if(Date.playProgress == 29){
			this.play.SetActive(false);
		}
		else if(Date.playProgress == 30){
			this.play = GameObject.Find("Panel_Play").transform.FindChild("play").gameObject;
		}
		else if(Date.playProgress == 31){
			this.play.SetActive(false);
		}
		else if(Date.playProgress == 32){
			this.play = GameObject.Find("Panel_Play").transform.FindChild("play02").gameObject;
		}
		else if((Date.playProgress >= 33)&&(Date.playProgress < 39)){
		}
		else if(Date.playProgress == 39){
			// Hides the dialog of the panel chosen earlier, then gives the looked-up item a count
			// of 1 and shows it as a new cell in play02's ItemBlock.
			this.play.transform.FindChild("Dialog").gameObject.SetActive(false);
			ItemDate.BaseItem item = itemdate.GetComponent<ItemDate>().FindByName("xueping");
			this.play = GameObject.Find("Panel_Play").transform.FindChild("play02").gameObject;
			this.play.transform.FindChild("ItemBlock").FindChild("mask1").gameObject.SetActive(true);
			item.Count = 1;
			this.play.GetComponentInChildren<BagItemLg>().item = item;
			//实例化 视图
			GameObject cell = (GameObject) Instantiate(Resources.Load("ObjGuarderAssign"));
			cell.transform.parent = this.play.transform.FindChild("ItemBlock").transform;
			cell.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
			cell.transform.FindChild("sprite").GetComponent<UISprite>().spriteName = item.iconName;
			cell.transform.localPosition = new Vector3(0,0,-10);
			//添加到列表
			Date.Items.Add(item);
			// The item's index is its position in Date.Items; with two items already listed it
			// gets 2 and the cell is named item2.
			item.idx = Date.Items.Count-1;
			cell.name = "item" + (Date.Items.Count-1);
		}
		else if(Date.playProgress == 40){
			this.play.SetActive(false);
		}
		else if((Date.playProgress >= 41)&&(Date.playProgress < 48)){
		}
		else if(Date.playProgress == 49){
			this.play.transform.FindChild("NamedDialog").gameObject.SetActive(true);
		}
		else if((Date.playProgress >= 50)&&(Date.playProgress < 53)){
		}


		// Runs for every value, including those with no action, so each click moves the sequence
		// one step on.
		Date.playProgress++;

	}

}
