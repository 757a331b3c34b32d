/*
 * Shows the details of one hero (level, name, max HP and attack, skill icons, state and a preview
 * model) for the entry of a grid of HeroListScale_Black items that is flagged current. Start and
 * Update scan the grid's children for the IsCurrent flag and pass the matching hero to SetHero.
 * SetHero fills the labels and buttons and hands the hero to the UICharacter component on the same
 * object. Update repeats the scan every frame, so the panel follows changes to the flag. When no
 * active child is current, SetHero(null) clears the hero, and the detail tables hide on the next
 * frame.
 */
using UnityEngine;

/// <summary>
/// 将领信息界面
/// </summary>
public class List_JiangLing : MonoBehaviour
{
	/// <summary>
	/// 将领类
	/// </summary>
	public InstCharacter jiangling;
	/// <summary>
	/// 等级
	/// </summary>
	public UILabel Lv;				
	/// <summary>
	/// 姓名
	/// </summary>
	public UILabel Name;			
	/// <summary>
	/// 生命值
	/// </summary>
	public UILabel HP;				
	/// <summary>
	/// 攻击力
	/// </summary>
	public UILabel ATK;				
	/// <summary>
	/// 状态
	/// </summary>
	public UILabel state;			
	/// <summary>
	/// 驻守按钮
	/// </summary>
	public GameObject BtnUse;		
	/// <summary>
	/// 消除按钮
	/// </summary>
	public GameObject BtnBuy;		
	/// <summary>
	/// 剩余时间显示
	/// </summary>
	public UILabel Days;			
	/// <summary>
	/// 剩余小时
	/// </summary>
	public UILabel Hours;			
	/// <summary>
	/// 剩余分钟
	/// </summary>
	public UILabel Minutes;			
	/// <summary>
	/// 初始技能
	/// </summary>
	public UISprite initSkillIcon;		
	/// <summary>
	/// 被动技能
	/// </summary>
	public UISprite passiveSkillIcon;	
	/// <summary>
	/// 初始技能描述
	/// </summary>
	public UILabel initSkillLabel;			
	/// <summary>
	/// 被动技能描述
	/// </summary>
	public UILabel passiveSkillLabel;		
	/// <summary>
	/// 将领计数
	/// </summary>
	public UILabel TotalCount;				
	/// <summary>
	/// 将领列表
	/// </summary>
	public UIGrid grid;						
	/// <summary>
	/// 技能名
	/// </summary>
	public UILabel SkillName;
	/// <summary>
	/// 动画播放锚点
	/// </summary>
	public GameObject AnimationAnchor;
	/// <summary>
	/// 技能table
	/// </summary>
	public GameObject TableSkill;			
	/// <summary>
	/// 人物table
	/// </summary>
	public GameObject TableCharacter;		
	/// <summary>
	/// 状态table
	/// </summary>
	public GameObject TableState;			
	
	/// <summary>
	/// 当前显示的动画模型及其将领
	/// </summary>
	private GameObject shownModel;
	private InstCharacter shownHero;

	// Use this for initialization
	void Start ()
	{
		//设置初始化的图标信息
		if (grid != null) {
			// Every grid child needs a HeroListScale_Black component, because its IsCurrent flag
			// is read directly.
			for (int i = 0; i < grid.transform.childCount; ++i) 
			{
				HeroListScale_Black tl = grid.transform .GetChild(i).GetComponent<HeroListScale_Black>();
				
				// The loop does not stop at a match, so when several children are current the last
				// one wins here.
				if (tl.IsCurrent) {
					jiangling = tl.hero;
					if(TotalCount != null)
					{
						// This count is zero-based (the first item shows 0/N), while Update writes
						// i + 1 and replaces it once it finds an active current item.
						TotalCount.text = i.ToString () + "/" + grid.transform .childCount .ToString ();
					}
				}
			}
			// This runs even when no child is current; jiangling then keeps whatever value it
			// already had, possibly null.
			SetHero (jiangling);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The tables follow jiangling as left by the previous frame's SetHero, so they show or
		// hide one frame after the hero changes.
		if (jiangling == null) {
			if(TableSkill != null)
			{
				TableSkill.SetActive (false);
			}
			if(TableCharacter != null)
			{
				TableCharacter.SetActive (false);
			}
			if(TableState != null)
			{
				TableState.SetActive (false);
			}
		} else {
			if(TableSkill != null)
			{
				TableSkill.SetActive (true);
			}
			if(TableCharacter != null)
			{
				TableCharacter.SetActive (true);
			}
			if(TableState != null)
			{
				TableState.SetActive (true);
			}
		}
		if (grid != null) {
			for (int i = 0; i < grid.transform.childCount; ++i) 
			{
					HeroListScale_Black tl = grid.transform .GetChild(i).GetComponent<HeroListScale_Black>();
				
					if (tl.IsCurrent) {
						// A current item that has been deactivated loses its flag and clears the
						// panel, and the scan goes on looking for another current child.
						if(!grid.transform .GetChild(i).gameObject .activeInHierarchy)
						{
							tl.IsCurrent = false;
							SetHero (null);
						}
						else
						{
							jiangling = tl.hero;
							if(TotalCount != null)
							{
								// The position is one-based: the third of five children shows 3/5.
								TotalCount.text = (i + 1).ToString () + "/" + grid.transform .childCount .ToString ();
							}
							SetHero (jiangling);
							// Returning skips the SetHero(null) below, so the first active current
							// child decides the panel.
							return;	
						}
					
					}
			}
			// This is reached only when no active current child exists, which includes an empty
			// grid.
			SetHero (null);
		}
	}
	
	/// <summary>
	/// 设置将领信息
	/// </summary>
	/// <param name="c">将领类</param>
	public void SetHero (InstCharacter c)
	{	
		// Each widget is optional; a null reference just skips that field.
		if (c != null) {
			if(Lv != null)
				Lv.text = "Lv" + c.Lv;
			
			if(Name != null)
				Name.text = c.bsc.name;
			if(HP != null)
				HP.text = c.GetMaxValue (BaseCharacter.ATTI_TYPE.生命).ToString ();			
			if(ATK != null)
				ATK.text = c.GetMaxValue (BaseCharacter.ATTI_TYPE.物理攻击).ToString ();
			
			// skillNames needs at least two entries: index 0 feeds the initial skill icon and
			// SkillName, and index 1 feeds the passive icon.
			if(initSkillIcon != null)
				initSkillIcon.spriteName  = c.bsc .skillNames [0];
			
			if(passiveSkillIcon != null)
				passiveSkillIcon.spriteName  = c.bsc .skillNames [1];

			if(SkillName != null)
				SkillName.text = c.bsc.skillNames[0];

			// Update calls SetHero every frame, so the model is rebuilt only when none exists yet
			// or the hero differs from shownHero; otherwise the same instance keeps playing.
			if(AnimationAnchor != null && (shownModel == null || c != shownHero))
			{
				if(shownModel != null)
					Destroy(shownModel);
				shownHero = c;
				// The prefab is loaded from Resources at Anim/ followed by the hero's name, so
				// each hero needs a prefab under exactly that name.
				GameObject showEffect = Instantiate(Resources.Load("Anim/" + c.bsc.name)) as GameObject;
				shownModel = showEffect;
				showEffect.transform .parent = AnimationAnchor .transform ;
				showEffect.transform.localScale = new Vector3(1,1,1);
				showEffect.transform.localPosition = new Vector3(0, 0, -1);

				// The prefab needs a direct child named offset, whose Animation (on it or below
				// it) plays the idel clip.
				GameObject offset = showEffect.transform.FindChild("offset").gameObject;
				if(offset != null)
				{
					Animation idle = offset.GetComponentInChildren<Animation>();
					if(idle != null)
					{
						idle.Play("idel");
					}
				}
			}

			// This if guards only the assignment below, which points the button's BtnAddGuarder at
			// the Room on the scene object named Place.
			if(BtnUse != null)
			
				//驻守按钮事件

				BtnUse .GetComponent<BtnAddGuarder>().room = GameObject.Find ("Place").GetComponent<Room>();


			// The state picks the button: free heroes get BtnUse, while heroes levelling up or
			// healing get BtnBuy instead.
			switch (c.state)
			{
			case InstCharacter.STATE.FREE:
				//空闲中
				if(state != null)
					state.text = "空闲中";
				if(BtnUse != null)
					BtnUse.SetActive (true);
				if(BtnBuy != null)
					BtnBuy.SetActive (false);
				break;
			case InstCharacter.STATE.LVUP:
				//升级过程中
				if(state != null)
					state.text = "升级中";
				if(BtnUse != null)
					BtnUse.SetActive (false);
				if(BtnBuy != null)
					BtnBuy.SetActive (true);
				break;
			case InstCharacter.STATE.CURE:
				//治疗过程中
				if(state != null)
					state.text = "治疗中";
				if(BtnUse != null)
					BtnUse.SetActive (false);
				if(BtnBuy != null)
					BtnBuy.SetActive (true);
				break;
			// Guarding changes only the label and leaves both buttons as they were.
			case InstCharacter.STATE.GUARDERING:
				//正在驻守
				if(state != null)
					state.text = "驻守中";
				break;
			}	
			jiangling = c;	
			// UICharacter must sit on the same GameObject; it receives the same hero, or null in
			// the else branch.
			GetComponent<UICharacter>().InstChar = c;
		}
		else {
			jiangling = null;
			GetComponent<UICharacter>().InstChar = null;
		}
		
	}

}
