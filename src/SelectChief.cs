/*
 * Shows the hero assigned to one slot (CharacterPostIndex) of Mansion.Main.Formation: its model
 * under Anima, its name, level and HP bar, and a placed mark on the matching grid entry. Update
 * keeps the model in step with the slot, creating or removing it without saving whenever the two
 * disagree. A click in the Chuzheng scene removes the hero and saves through fomation. A press
 * turns on NGUI's sticky press and disables the collider until release.
 */
using UnityEngine;
using System;

public class SelectChief : MonoBehaviour
{
	/// <summary>
	/// 用于动画播放
	/// </summary>
	public GameObject Anima;		
	/// <summary>
	/// 武将名字显示框
	/// </summary>
	public UILabel Name;					
	/// <summary>
	/// 子列表
	/// </summary>
	public UIGrid grid;						
	/// <summary>
	/// 武将数据
	/// </summary>
	public InstCharacter Chief;				
	/// <summary>
	/// 血条
	/// </summary>
	public UISlider HPprocessbar;
	/// <summary>
	/// 等级控件
	/// </summary>
	public UILabel Lv;
	private GameObject GridItem;

	/// <summary>
	/// 该武将所在的队伍框位置
	/// </summary>
	public int CharacterPostIndex;
	bool updateOnce = false;

	bool mSticky = false;
	private bool m_Draging;

	/// <summary>
	/// 阵型保存按钮
	/// </summary>
	public btnPrep_forward fomation;

	// Use this for initialization
	void Start ()
	{
		updateOnce = true;
		mSticky = true;
		m_Draging = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// An empty slot should mean Anima has no child; this fires only when the two disagree, for
		// example a name written into the slot while Anima is still empty.
		if(( Anima.transform.childCount == 0 ) != ( Mansion.Main.Formation[CharacterPostIndex] == string.Empty ))
		{
			if(Mansion.Main.Formation[CharacterPostIndex] == string.Empty )
			{
				Remove_Hero(false);
			}
			else
			{
				Create_Hero(Mansion.Main.GetHero( Mansion.Main.Formation[CharacterPostIndex] ),false);

			}


		}
		
		// This runs once after Start, on the first frame the grid has children, and marks the
		// first active item whose name contains the slot's hero name.
		if (grid != null && grid.transform.childCount > 0 && updateOnce) {
			// The flag is cleared before the search, so a slot with no match is not searched
			// again.
			updateOnce = false;
			for (int i = 0; i < grid.transform.childCount; ++i) {		
				if (grid.transform.GetChild (i).name.Contains ( Mansion.Main.Formation[CharacterPostIndex])
				    && Mansion.Main.Formation[CharacterPostIndex]!=string.Empty
				    && grid.transform.GetChild (i).gameObject.activeSelf) {
					GridItem = grid.transform.GetChild (i).gameObject;
					GridItem.GetComponent<HeroListScale_Black> ().IsUpFormation = true;
					GridItem.transform.FindChild("lb_up").gameObject.SetActive(true);

					grid.Reposition();
					// Returning here skips the HP bar and level refresh for this frame.
					return;
				}
			}
		}
		
		if ( HPprocessbar != null) {
			if (Chief == null) {
				HPprocessbar.gameObject.SetActive (false);
			}
			else
			{
				HPprocessbar.gameObject.SetActive (true);
			}
		}
		//显示武将等级
		if (Lv != null && Chief != null) {
			Lv.text = Chief.Lv.ToString ();
		}
	}
	

	/// <summary>
	/// 设置需要选择的武将,并可能撤换
	/// </summary>
	void OnClick ()
	{
		// Removal by click happens only in the scene named Chuzheng; elsewhere a click does
		// nothing.
		if (Application.loadedLevelName.Equals ("Chuzheng")) 
		{
			Remove_Hero (true);
		}
	}

	void OnDrag(Vector2 delta)
	{
	}

	void OnPress (bool isPressed)
	{
			if (isPressed)
			{
				// On release, stickyPress is turned off only while mSticky is set.
				if (!UICamera.current.stickyPress)
				{
					mSticky = true;
					UICamera.current.stickyPress = true;
				}
			}
			else if (mSticky)
			{
				mSticky = false;
				UICamera.current.stickyPress = false;
			}

		Collider col = collider;

		// The collider is off while the press lasts and is enabled again on release.
		if (col != null)
			col.enabled = !isPressed;


		if(!isPressed && m_Draging )
		{
			Anima.transform.GetChild(0).transform.localPosition = new Vector3(0,0,0);
			m_Draging = false;
		}
	}

	/// <summary>
	/// 移除该武将
	/// </summary>
	public void Remove_Hero (bool save)
	{
		// With no model under Anima nothing happens, so a second call neither clears the grid mark
		// nor saves again.
		if (Anima.transform.childCount != 0) {
			// DestroyImmediate removes the child at once, so childCount is already 0 when Update
			// next compares it with the slot.
			DestroyImmediate(Anima.transform.GetChild (0).gameObject);
			Name.text = string.Empty;
			if (GridItem != null) {
				HeroListScale_Black item = GridItem.GetComponent<HeroListScale_Black> ();
				item.IsUpFormation = false;
				GridItem.transform.FindChild("lb_up").gameObject.SetActive(false);
				grid.Reposition ();
			}
			Chief = null;
			if (save) {
				fomation.SaveFormation ();
			}
		}
	}

	public void Create_Hero(InstCharacter ch, bool save)
	{
		// Chief is set even to null; a null hero only clears the name and creates no model.
		Chief = ch;
		if (ch == null) {
			Name.text = string.Empty;
			return;
		}
		// The model comes from GameDate's character resources under the hero's name and is placed
		// at the anchor's origin at unit scale.
		GameObject children = GameDate.Instance ().InitGameObj (Chief.bsc.name, GameDate.ResType.角色, Anima.transform);	
		children.transform.parent = Anima.transform;
		children.transform.localScale = new Vector3 (1, 1, 1);
		children.transform.localPosition = new Vector3 (0, 0, 0);
		Name.text = Chief.bsc.name;
		// qualityGrade is one-based: grade 1 uses QualityColor[0].
		Name.color = UIPrepareGame.Instance.QualityColor[Chief.qualityGrade - 1];		

		// Update passes save as false, so only callers that ask for it persist the formation.
		if (fomation != null && save)
			fomation.SaveFormation ();
	}
}
