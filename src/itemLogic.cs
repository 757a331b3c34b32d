/*
 * Serves as an inventory slot and, through info, as that slot's detail panel: clicking a slot
 * copies its item into the panel's itemLogic and points the panel's Source back at the slot.
 * UseItem builds an ObjSkill under SkillManger, makes it SkillManager's ReadySkill and initializes
 * its Skill from the item. The next Update calls Prepare and hooks SelfDisable to CastedNull.
 * SelfDisable then hides the prompt, lets the panel disable itself and removes one unit.
 * CheckItemUseable does the same setup as a discarded trial.
 */
using UnityEngine;

public class itemLogic : MonoBehaviour {
	GameObject Item;							//别人的物件
	public GameObject info;						//item道具信息
	public UISprite Icon;						//图标
	public UILabel desc;						//描述
	public UILabel Name;						//技能、道具名字
	public UILabel Count;						//道具数量
	bool IsConfirm = false;
	public AssignLiving item{get;set;}			//道具
	/// <summary>
	/// Set by a slot's OnClick on the panel's instance, pointing back at that slot.
	/// </summary>
	public itemLogic Source{get;set;}			//如果该gameobject是info的话
	public GameObject ItemUseConfirm = null;	//确认使用道具
	public int slot{get;set;}					//如果该gameobject是info的话 同时也是slot号
	public byte count{get;set;}					//数量如果大于1表示可以叠加的物品
	public Skill skill{get;set;}				//道具的技能
	GameObject objskill;						//技能对象
	bool IsInit = false;
	void Awake(){

	}

	// Use this for initialization
	void Start () {
		count = 0;
		UpdateInfo();
	}

	public void init(){
		if (item == null) {
			return;
		}
		// 一次性道具，在场景中显示
		if (count == 1) {
			// 征募三人组，召集人要求是团队物品，即使是1也需要显示具体是谁的，特殊形象
			if (Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.征募卫兵) {
				Item = GameDate.Instance().InitGameObjWithZ("ObjQuestItem", GameDate.ResType.道具, this.gameObject.transform.parent);
				Item.GetComponentInChildren<UISprite>().spriteName = item.StructionName.Split('#')[0];
				Item.GetComponentInChildren<UILabel>().text = item.StructionName.Split('#')[1];
			} else {
				Item = GameDate.Instance().InitGameObjWithZ("ObjPickable", GameDate.ResType.道具, this.gameObject.transform.parent);
				UISprite sprite = Item.GetComponentInChildren<UISprite>();
				sprite.spriteName = item.StructionName;
				sprite.MakePixelPerfect();
			}
			Item.transform.localScale = new Vector3(0.7f, 0.7f, 0f);
			Item.GetComponentInChildren<Collider>().enabled = false;
			Count.gameObject.SetActive(true);
		}
		Count.text = count.ToString();
	}
	// 更新info信息
	public void UpdateInfo(){
		if (Icon != null) {
			Icon.spriteName = item.StructionName;
		}
		if (desc != null) {
			desc.text = item.be.GetFormateDescription();
		}
		if (Name != null) {
			Name.text = item.StructionName;
		}
	}
	// 移除道具
	public void RemoveItem(){
		// At a count of 0 the scene object is destroyed and item cleared, so later OnClick and
		// UseItem calls do nothing for this slot.
		count--;
		Count.text = count.ToString();
		if (count <= 0) {
			Destroy(Item);
			item = null;
			Count.gameObject.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update () {
		//正式释放技能
		if (IsInit && skill != null) {
			// Clearing IsInit first makes this run at most once per UseItem; an immediate-trigger
			// skill stops here unless IsConfirm is already set.
			IsInit = false;
			if (skill.mSkill.condition == BaseEquip.EFFECTCONDITION.立即触发 && !IsConfirm) {
				return;
			}
			IsConfirm = false;
			// On a failed Prepare the skill is finished and its object destroyed; Unity's equality
			// reports a destroyed component as null, which the this check tests.
			if (!skill.Prepare(false)) {
				skill.Finish();
				Destroy(objskill);
				if (this != null) {
					UIShowMsgError.Instance.OnShowErrorInfo(9083);
				}
				return;
			}
			// SelfDisable runs when the skill raises CastedNull and unsubscribes itself there.
			skill.CastedNull += this.SelfDisable;
		}
	}
	
	void OnClick(){
		// 如果是征兵战斗，禁止道具功能
		if (Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.征募卫兵 || Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.智勇夺金) {
			return;
		}
		if (item != null && info != null) {
			info.SetActive(true);
			info.GetComponent<itemLogic>().item = item;
			info.GetComponent<itemLogic>().UpdateInfo();
			info.GetComponent<itemLogic>().Source = this;
		}
	}

	public bool UseItem(GameObject sponor){
		if (item != null) {
			objskill = (GameObject)Instantiate(Resources.Load("UI/ObjSkill"));
			objskill.transform.parent = GameObject.Find("SkillManger").transform;
			objskill.name = "道具" + item.StructionName;
			SkillManager.Instance().ReadySkill = objskill;
			skill = objskill.GetComponent<Skill>();
			skill.IsItem = true;
			// A null sponor falls back to the scene object named ObjHero, which is how
			// UseSourceItem calls it.
			skill.Initial(item.be, sponor == null?GameObject.Find("ObjHero"):sponor);
			if (ItemUseConfirm != null && skill.mSkill.condition == BaseEquip.EFFECTCONDITION.立即触发) {
				ItemUseConfirm.SetActive(true);
			}
			IsInit = true;
			return true;
		}
		return false;
	}
	// 试探道具是否可用，调用target
	public bool CheckItemUseable(){
		if (item != null) {
			GameObject TmpSkillObj = (GameObject)Instantiate(Resources.Load("ObjSkill"));
			TmpSkillObj.transform.parent = GameObject.Find("SkillManger").transform;
			TmpSkillObj.name = "道具" + item.StructionName;
			SkillManager.Instance().ReadySkill = TmpSkillObj;
			skill = TmpSkillObj.GetComponent<Skill>();
			skill.Initial(item.be, GameObject.Find("ObjHero"));
			bool b = false;
			// The Prepare(true) result is returned; the trial skill is finished, cleared from
			// skill and destroyed either way.
			if (!skill.Prepare(true)) {
				// 失败
				b = false;
			} else {
				// 成功
				b = true;
			}
			skill.Finish();
			skill = null;
			Destroy(TmpSkillObj);
			return b;
		}
		return false;
	}

	public void UseSourceItem(){
		if (Source != null) {
			Source.UseItem(null);
		}
	}

	public void RemoveSourceItem(){
		if (Source != null) {
			Source.RemoveItem();
		}
	}
	// 技能发射完毕，自动销毁该信息
	void SelfDisable(){
		ItemUseConfirm.SetActive(false);
		skill.CastedNull -= this.SelfDisable;
		if (info != null) {
			SelfDisable sd = info.AddComponent<SelfDisable>();
			sd.liveTime = 1f;
		}
		// A nonzero slot loses one unit here and in Room; slot 0 is left unchanged.
		if (slot != 0) {
			RemoveItem();
			Room.Instance().RemoveItem(slot);
		}
	}
	// 取消道具使用
	void ItemCancel(){
		// Runs on the panel: it acts on Source's prompt and skill, then hides the panel.
		IsInit = false;
		Source.ItemUseConfirm.SetActive(false);
		Source.skill.RecoverSelectSymbol();
		Source.skill.Interapted();
		Source.info.SetActive(false);
	}
	// 确认道具使用
	void ConfirmItem(){
		if (Source != null) {
			Source.IsConfirm = true;
		}
	}
}
