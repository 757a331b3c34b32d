/*
 * Singleton panel for weapon level-ups and level swaps. Grid cells call SelectLvUp to preview a
 * hero's weapon beside the same weapon one level higher, and SelectSwap and CancelSwap to fill or
 * clear the left and right slots. LvUp and LvSwap send requests through CharacterMsg, and the
 * Success methods spawn effects at their anchors.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/WeaponHouse")]
public class UIWeaponHouse : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null while no panel exists.
    /// </summary>
    public static UIWeaponHouse Instance;
	public UIAtlas[] AlsWeapons;

	/// <summary>
	/// UIWeaponGrid.Update clears this and selects the grid whose hero holds this weapon.
	/// </summary>
	public static InstItem CurSelectWeapon = null;

	public UIItem SelectItem;

	public UIItem ItemLvUp;
	public GameObject BtnLvUp;
	public Transform FxLvUpAnthor;
	public GameObject FxLvUp;

	public UIItem ItemLeft;
	public UIItem ItemRight;
	public UILabel LbSwapPill;
	public GameObject BtnLvSwap;
	public Transform FxLvSwapAnthorL;
	public Transform FxLvSwapAnthorR;
	public GameObject FxLvSwapL;
	public GameObject FxLvSwapR;
	public UIWeaponGrid WeaponGirdL;
	public UIWeaponGrid WeaponGirdR;

	private InstCharacter mHeroLvUp;
	private InstCharacter mHeroLeft;
	private InstCharacter mHeroRight;
	
	void Awake()
	{
		Instance = this;
	}
	
	void OnDestroy()
	{
		Instance = null;
	}

	// Use this for initialization
	void Start () {
		if (WeaponGirdL != null)
			WeaponGirdL.gameObject.SetActive(false);
		if (WeaponGirdR != null)
			WeaponGirdR.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		UpdateUI();
	}

	void UpdateUI()
	{
		if (BtnLvUp != null)
		{
			if (ItemLvUp != null && ItemLvUp.InstItem != null)
			{
				if (!BtnLvUp.activeInHierarchy)
					BtnLvUp.SetActive(true);
				// Re-derived every frame from the real weapon's level; a level of 255 wraps to 0
				// in the byte cast.
				ItemLvUp.InstItem.Lv = (byte)(SelectItem.InstItem.Lv + 1);
			}
			else
			{
				if (BtnLvUp.activeInHierarchy)
					BtnLvUp.SetActive(false);
			}
		}

		if (LbSwapPill != null && ItemLeft.InstItem != null && ItemRight.InstItem != null)
		{
			// WeaponSwapGold times 1.05 raised to the higher level, rounded up: 100 gold at level
			// 10 gives 162.89, shown as 163.
			int Lv = Mathf.Max(ItemLeft.InstItem.Lv, ItemRight.InstItem.Lv);
			float Base = (float)PurchasetMsg.Instance().WeaponSwapGold * Mathf.Pow(1.05f, (float)Lv);
			LbSwapPill.text = Mathf.CeilToInt(Base).ToString();
		}
	}

	/// <summary>
	/// If the current atlas lacks a sprite named after the base item, switches to the first other
	/// atlas in AlsWeapons that has one; if no atlas has it, nothing changes.
	/// </summary>
	void RefreshIcon(UIItem newItem)
	{
		if (newItem.SptIcon != null && AlsWeapons != null && newItem.SptIcon.atlas.GetSprite(newItem.baseItem.name) == null)
		{
			foreach (UIAtlas atlas in AlsWeapons)
			{
				if (atlas == newItem.SptIcon.atlas)
					continue;
				if (atlas.GetSprite(newItem.baseItem.name) != null)
				{
					newItem.SptIcon.atlas = atlas;
					break;
				}
			}
		}
	}

	public void SelectLvUp(InstCharacter hero)
	{
		// Nothing happens when the hero already sits in the left swap slot.
		if (mHeroLeft != hero)
		{
			mHeroLvUp = hero;

			if (SelectItem != null)
			{
				SelectItem.baseItem = hero.bsc.weapon;
				SelectItem.InstItem = hero.instWeapon;
				RefreshIcon(SelectItem);
			}

			if (ItemLvUp != null)
			{
				// A fresh InstItem holds the preview, so its raised level leaves the hero's real
				// weapon untouched.
				InstItem newInst = new InstItem();
				newInst.Item = hero.bsc.weapon;
				newInst.Lv = (byte)(hero.instWeapon.Lv + 1);
				ItemLvUp.baseItem = hero.bsc.weapon;
				ItemLvUp.InstItem = newInst;
				RefreshIcon(ItemLvUp);
			}
		}
	}

	public int SelectSwap(InstCharacter hero)
	{
		// The left slot fills first and the right only once the left is taken; when both are full,
		// 0 is returned.
		if (ItemLeft != null && ItemLeft.InstItem == null)
		{
			mHeroLeft = hero;
			ItemLeft.baseItem = hero.bsc.weapon;
			ItemLeft.InstItem = hero.instWeapon;
			RefreshIcon(ItemLeft);
			if (WeaponGirdL != null)
				WeaponGirdL.gameObject.SetActive(true);
			return 1;
		}
		else if (ItemRight != null && ItemRight.InstItem == null)
		{
			mHeroRight = hero;
			ItemRight.baseItem = hero.bsc.weapon;
			ItemRight.InstItem = hero.instWeapon;
			RefreshIcon(ItemRight);
			if (WeaponGirdR != null)
				WeaponGirdR.gameObject.SetActive(true);
			return 2;
		}
		return 0;
	}

	/// <summary>
	/// Any index other than 1 clears the right slot.
	/// </summary>
	public void CancelSwap(int index)
	{
		if (index == 1)
		{
			if (ItemLeft != null)
			{
				mHeroLeft = null;
				ItemLeft.baseItem = null;
				ItemLeft.InstItem = null;
			}
			if (WeaponGirdL != null)
				WeaponGirdL.gameObject.SetActive(false);
		}
		else
		{
			if (ItemRight != null)
			{
				mHeroRight = null;
				ItemRight.baseItem = null;
				ItemRight.InstItem = null;
			}
			if (WeaponGirdR != null)
				WeaponGirdR.gameObject.SetActive(false);
		}
	}

	void LvUp()
	{
		if (mHeroLvUp == null)
		    return;
		CharacterMsg.Instance().SubmitWeaponLvUp(mHeroLvUp.name);
	}

	void LvSwap()
	{
		if (mHeroLeft == null || mHeroRight == null)
		    return;
		CharacterMsg.Instance().SubmitWeaponLvSwap(mHeroLeft.name, mHeroRight.name);
	}

	public void LvUpSuccess()
	{
		if (FxLvUpAnthor == null || FxLvUp == null)
			return;

		// Each effect is a new copy parented to its anchor, with zero local position and unit
		// scale.
		GameObject Fx = Instantiate(FxLvUp) as GameObject;
		Fx.transform.parent = FxLvUpAnthor;
		Fx.transform.localPosition = new Vector3(0f, 0f, 0f);
		Fx.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	public void LvSwapSuccess()
	{
		if (FxLvSwapAnthorL != null && FxLvSwapL != null)
		{
			GameObject Fx = Instantiate(FxLvSwapL) as GameObject;
			Fx.transform.parent = FxLvSwapAnthorL;
			Fx.transform.localPosition = new Vector3(0f, 0f, 0f);
			Fx.transform.localScale = new Vector3(1f, 1f, 1f);
		}

		if (FxLvSwapAnthorR != null && FxLvSwapR != null)
		{
			GameObject Fx = Instantiate(FxLvSwapR) as GameObject;
			Fx.transform.parent = FxLvSwapAnthorR;
			Fx.transform.localPosition = new Vector3(0f, 0f, 0f);
			Fx.transform.localScale = new Vector3(1f, 1f, 1f);
		}
	}
}
