/*
 * Drives the hero "develop" screen, which spends selected equipment and develop items to fill a
 * hero's develop gauge and then submits the request. Each equipment cell reaches the screen
 * through the static Instance and calls AddSelectEquip or RemoveSelectEquip. AddDevRes and
 * RemoveDevRes do the same for develop items. Both paths change addonDevelopExp, the preview
 * amount added to the hero's stored develop exp. Update rebuilds the labels, sliders and a preview
 * of the next develop level every frame from UICharacter.sCurHero. Develop sends the selection,
 * and DevelopSuccess later deducts the spent equipment, resets both counters and plays the effect.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 将领领悟
/// </summary>
[AddComponentMenu("MM/ShareUI/HeroDevelop")]
public class UIHeroDevelop : MonoBehaviour
{
	/// <summary>
	/// 消耗的道具对象
	/// </summary>
	public GameObject		ObjDevRes;
	/// <summary>
	/// 拥有数量
	/// </summary>
	public UILabel			LbDevResCount;
	/// <summary>
	/// 选中的数量
	/// </summary>
	public UILabel			LbDevResSelectCount;
	/// <summary>
	/// 道具显示对象
	/// </summary>
	public GameObject		ObjDevResShow;
	/// <summary>
	/// 选中的格子
	/// </summary>
	public UIGrid			GridEquip;
	/// <summary>
	/// 选中的格子预设
	/// </summary>
	public UIHeroDevelopGrid	EquipPrefab;
	/// <summary>
	/// 选中的将领
	/// </summary>
	public UICharacter		SelectHero;
	/// <summary>
	/// 下一级将领
	/// </summary>
	public UICharacter		NextShow;
	/// <summary>
	/// 当前的领悟程度
	/// </summary>
	public UISlider			SldDevelop;
	/// <summary>
	/// 新的领悟程度
	/// </summary>
	public UISlider			SldNewDevelop;
	/// <summary>
	/// 当前的领悟程度的数值
	/// </summary>
	public UILabel			LbCurDevelopPoint;
	/// <summary>
	/// 最大的领悟程度
	/// </summary>
	public UILabel			LbMaxDevelopPoint;
	/// <summary>
	/// 领悟的特效物体
	/// </summary>
	public Transform FxAnchorDevelop;
	/// <summary>
	/// 领悟的特效预设
	/// </summary>
	public GameObject FxPrefabDevelop;
	/// <summary>
	/// 进化的特效物体
	/// </summary>
	public Transform FxAnchorDevelopUp;
	/// <summary>
	/// 进化的特效预设
	/// </summary>
	public GameObject FxPrefabDevelopUp;
	/// <summary>
	/// 额外领悟的点
	/// </summary>
	int addonDevelopExp	= 0;
	/// <summary>
	/// 下一级别的将领
	/// </summary>
	InstCharacter nextChar = null;
	/// <summary>
	/// 当前选择的道具数量
	/// </summary>
	int mCurSelectRes	= 0;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it points at the most recently awakened screen.
	/// Every UIHeroDevelopGrid reads it in its own Update, so the grids need this component to be
	/// alive.
	/// </summary>
	public static UIHeroDevelop Instance = null;
	private void Awake()
	{
		Instance = this;
	}


	private void OnDestroy()
	{
		Instance = null;
	}
	/// <summary>
	/// 判断是否有选中得装备
	/// </summary>
	public bool IsSelectNone
	{
		// This becomes true right after DevelopSuccess clears the set. Each grid then resets its
		// own CurSelectCount to 0 in its Update.
		get{ return mSelectItems.Count == 0; }
	}
	/// <summary>
	/// 选中的道具列表
	/// </summary>
	HashSet<UIHeroDevelopGrid>	mSelectItems = new HashSet<UIHeroDevelopGrid>();

	void Start()
	{
		InitEquipList();
	}

	void Update()
	{
		UpdateUI();
	}

	void UpdateUI()
	{
		//改变道具的显示状况
		if (ObjDevRes != null)
		{
			// The develop-item block only appears while the player owns at least one. Showing or
			// hiding it sets repositionNow so the equipment grid lays itself out again around the
			// changed space.
			if (Mansion.Main.developRes > 0)
			{
				if (!ObjDevRes.activeInHierarchy)
				{
					ObjDevRes.SetActive(true);
				}

				if (ObjDevResShow != null)
				{
					// The selected-count display is only visible once at least one develop item
					// has been picked.
					if (mCurSelectRes > 0)
					{
						if (!ObjDevResShow.activeInHierarchy)
						{
							ObjDevResShow.SetActive(true);
						}
					}
					else
					{
						if (ObjDevResShow.activeInHierarchy)
						{
							ObjDevResShow.SetActive(false);

							if (GridEquip != null)
							{
								GridEquip.repositionNow = true;
							}
						}
					}
				}

				if (LbDevResCount != null)
				{
					LbDevResCount.text = Mansion.Main.developRes.ToString();
				}

				if (LbDevResSelectCount != null)
				{
					LbDevResSelectCount.text = mCurSelectRes.ToString();
				}
			}
			else
			{
				if (ObjDevRes.activeInHierarchy)
				{
					ObjDevRes.SetActive(false);

					if (GridEquip != null)
					{
						GridEquip.repositionNow = true;
					}
				}
			}
		}

		if (SelectHero != null)
		{
			SelectHero.InstChar = UICharacter.sCurHero;

			if (SelectHero.InstChar != null)
			{
				if (SldDevelop != null)
				{
					// The stored progress alone is divided as floats, so 30 exp of a 120 maximum
					// gives 0.25.
					SldDevelop.sliderValue = (float)SelectHero.InstChar.depExp / (float)SelectHero.InstChar.depExpMax;
				}

				if (SldNewDevelop != null)
				{
					// The preview slider adds the pending addon before dividing. With 30 stored,
					// 60 pending and a 120 maximum it shows 0.75.
					SldNewDevelop.sliderValue = (SelectHero.InstChar.depExp + addonDevelopExp) / (float)SelectHero.InstChar.depExpMax;
				}

				if (LbCurDevelopPoint != null)
				{
					LbCurDevelopPoint.text = (SelectHero.InstChar.depExp+addonDevelopExp).ToString();
				}

				if (LbMaxDevelopPoint != null)
				{
					LbMaxDevelopPoint.text = SelectHero.InstChar.depExpMax.ToString();
				}
			
				// The preview hero is rebuilt only when none exists or the selected hero's name
				// changed. DevelopSuccess nulls it so the next frame rebuilds it from the new
				// depLv.
				if ((nextChar == null) || !nextChar.bsc.name.Equals(SelectHero.InstChar.bsc.name))
				{
					// 处理和当前位置相关的 数据
					BaseCharacter bcTemp = BaseCharacter.CharacterList[SelectHero.InstChar.bsc.name];

					nextChar = new InstCharacter();
					nextChar.Create( bcTemp );
					// The preview is one develop level above the real hero but keeps its quality.
					// LvUp at the hero's current level recomputes its attributes with that develop
					// level.
					nextChar.depLv				= (byte)(SelectHero.InstChar.depLv+1);
					nextChar.qualityGrade		= SelectHero.InstChar.qualityGrade;
					nextChar.LvUp(SelectHero.InstChar.Lv, bcTemp); // 触发属性计算
					// The weapon and equipment are taken from the real hero, so the preview's
					// stats include the same gear.
					nextChar.instWeapon			= SelectHero.InstChar.instWeapon;
					nextChar.instEquips			= SelectHero.InstChar.instEquips;
				}
			}
		}
		if (NextShow != null)
		{
			// This is assigned even when SelectHero is missing, so NextShow shows whatever preview
			// was last built, or null.
			NextShow.InstChar = nextChar;
		}
	}
	/// <summary>
	/// 初始化道具信息
	/// </summary>
	void InitEquipList()
	{
		if (GridEquip == null || EquipPrefab == null)
		{
			return;
		}

		// EquipList maps an item name to an owned count held as a string. Entries equal to "0" are
		// skipped, so one cell is made per equipment type the player still owns.
		foreach (KeyValuePair<string, string> equip in Mansion.Main.EquipList)
		{
			if (equip.Value.Equals("0"))
			{
				continue;
			}

			GameObject item = Object.Instantiate(EquipPrefab.gameObject) as GameObject;
			item.transform.parent			= GridEquip.transform;
			item.transform.localPosition	= new Vector3(0f, 0f, 0f);
			item.transform.localScale		= new Vector3(1f, 1f, 1f);

			UIItem uiItem = item.GetComponentInChildren<UIItem>();
			if (uiItem != null)
			{
				// The cell's item comes from the equipment table keyed by that name.
				// UIHeroDevelopGrid.Select later reads the count back from EquipList using this
				// item's name.
				uiItem.baseItem = BaseItem.ItemList[ equip.Key ];				
			}
		}
		GridEquip.Reposition();
	}
	/// <summary>
	/// 选择了得装备
	/// </summary>
	/// <returns><c>true</c>, if select equip was added, <c>false</c> otherwise.</returns>
	/// <param name="item">Item.</param>
	public bool AddSelectEquip( UIHeroDevelopGrid item )
	{
		// The cap is checked before the item is added, so an item is refused only once the gauge
		// is already full. The last accepted item may push the total past depExpMax.
		if ((SelectHero.InstChar.depExp+addonDevelopExp) >= SelectHero.InstChar.depExpMax)
		{
			return false;
		}
		// The set holds each grid once, however many copies are picked. The copy count lives in
		// the grid's CurSelectCount.
		mSelectItems.Add(item);

		// Each copy adds baseDepExp × quality × use level. For example, with baseDepExp 10,
		// quality 3 and level 20 it adds 600.
		addonDevelopExp += InstCharacter.baseDepExp * item.EquipData.baseItem.qualityGrade * item.EquipData.baseItem.useLv;

		return true;
	}
	/// <summary>
	/// 移除某个装备
	/// </summary>
	/// <returns><c>true</c>, if select equip was removed, <c>false</c> otherwise.</returns>
	/// <param name="item">Item.</param>
	public bool RemoveSelectEquip( UIHeroDevelopGrid item )
	{
		// This subtracts the same per-copy amount that AddSelectEquip added.
		// UIHeroDevelopGrid.Cancel decrements its count before calling here, so the grid leaves
		// the set exactly when its last copy is removed.
		addonDevelopExp -= InstCharacter.baseDepExp * item.EquipData.baseItem.qualityGrade * item.EquipData.baseItem.useLv;

		if (item.CurSelectCount <= 0)
		{
			mSelectItems.Remove(item);
		}
		return true;
	}
	/// <summary>
	/// 增加道具
	/// </summary>
	/// <returns><c>true</c>, if dev res was added, <c>false</c> otherwise.</returns>
	public bool AddDevRes()
	{
		if ((SelectHero.InstChar.depExp+addonDevelopExp) >= SelectHero.InstChar.depExpMax)
		{
			return false;
		}

		// At most as many develop items as the player owns can be picked.
		if (mCurSelectRes >= Mansion.Main.developRes)
		{
			return false;
		}
		mCurSelectRes ++;
		addonDevelopExp += InstItem.DevResExp;

		return true;
	}
	/// <summary>
	/// 移除道具
	/// </summary>
	public void RemoveDevRes()
	{
		// This does nothing at zero, so the pending exp never loses more DevResExp than was added.
		if (mCurSelectRes <= 0)
		{
			return;
		}
		addonDevelopExp -= InstItem.DevResExp;
		mCurSelectRes --;
	}
	/// <summary>
	/// 进化
	/// </summary>
	private void Develop()
	{
		if (SelectHero == null || SelectHero.InstChar == null)
		{
			return;
		}

		// The develop level is capped at the hero level divided by 5 with integer division. At
		// level 14 the cap is 2, so a hero already at depLv 2 is refused.
		if (SelectHero.InstChar.depLv >= SelectHero.InstChar.Lv / 5)
		{
			UIShowMsgError.Instance.ShowErrorInfo("提升将领等级后才能继续进化!");

			return;
		}

		// An empty selection passes only when the stored exp alone already reaches the maximum.
		if (((SelectHero.InstChar.depExp+addonDevelopExp) < SelectHero.InstChar.depExpMax) && (mSelectItems.Count == 0) && (mCurSelectRes == 0))
		{
			UIShowMsgError.Instance.ShowErrorInfo("请先选择进化用的装备!");
			return;
		}

		// Names and counts go out as parallel arrays in the set's iteration order. Index i of each
		// array describes the same grid.
		string[]	strEquips	= new string[mSelectItems.Count];
		int[]		intCounts	= new int[mSelectItems.Count];
		int i = 0;
		foreach(UIHeroDevelopGrid grid in mSelectItems)
		{
			strEquips[i]	= grid.EquipData.baseItem.name;
			intCounts[i]	= grid.CurSelectCount;
			i++;
		}
		// 发送消息 进化
		CharacterMsg.Instance().SubmitHeroDevelop(SelectHero.InstChar.bsc.name, mCurSelectRes, strEquips, intCounts);
	}
	/// <summary>
	/// 进化成功
	/// </summary>
	public void DevelopSuccess()
	{
		// Without the grid, nothing is deducted and the pending counters keep their values.
		if (GridEquip == null)
		{
			return;
		}

		// 扣除道具
		foreach(UIHeroDevelopGrid grid in mSelectItems)
		{
			if (grid.EquipData.baseItem == null)
			{
				continue;
			}

			// AddEquip is given a negative count to remove the spent copies and returns what
			// remains. A cell with none left is hidden rather than destroyed.
			int iCount = Mansion.Main.AddEquip(grid.EquipData.baseItem.name, -grid.CurSelectCount);

			if (iCount <= 0)
			{
				grid.gameObject.SetActive(false);
			}
		}
		// Clearing the set makes IsSelectNone true, which resets every grid's count on its next
		// Update.
		mSelectItems.Clear();
		GridEquip.Reposition();

		// 进化成功
		addonDevelopExp = 0;
		mCurSelectRes	= 0;

		nextChar = null;
		// 播放提升特效
		ShowFxDevelop();
	}
	/// <summary>
	/// 播放领悟的特效
	/// </summary>
	public void ShowFxDevelop()
	{
		if (FxPrefabDevelop == null || FxAnchorDevelop == null)
		{
			return;
		}
		
		// The effect is parented to its anchor with zero local position and unit scale so it plays
		// at the anchor. Nothing here removes it afterwards.
		GameObject fx = Object.Instantiate( FxPrefabDevelop ) as GameObject;
		fx.transform.parent			= FxAnchorDevelop;
		fx.transform.localPosition	= new Vector3(0f, 0f, 0f);	
		fx.transform.localScale		= new Vector3(1f, 1f, 1f);
	}
	/// <summary>
	/// 播放提升的特效
	/// </summary>
	public void ShowFxDevelopUp()
	{
		if (FxPrefabDevelopUp == null || FxAnchorDevelopUp == null)
		{
			return;
		}
		
		// Instantiated under its own anchor with the same placement as the develop effect.
		GameObject fx = Object.Instantiate( FxPrefabDevelopUp ) as GameObject;
		fx.transform.parent			= FxAnchorDevelopUp;
		fx.transform.localPosition	= new Vector3(0f, 0f, 0f);	
		fx.transform.localScale		= new Vector3(1f, 1f, 1f);
	}
}
