/*
 * One hero's weapon cell in a scrollable list. Update selects this cell for level-up when
 * UIWeaponHouse.CurSelectWeapon is this hero's weapon. The static CurGrid holds the one
 * highlighted level-up cell, and SwapGrid1 and SwapGrid2 hold the cells in the house's left and
 * right swap slots.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/WeaponGrid")]
public class UIWeaponGrid : MonoBehaviour {

	public UICharacter UIHero;
	public GameObject BtnSelect;
    public static UIWeaponGrid CurGrid = null;
	public static UIWeaponGrid SwapGrid1;
	public static UIWeaponGrid SwapGrid2;

	UIDraggablePanel mDrag;

	// Use this for initialization
	void Start () {
		mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		if (UIHero != null && UIHero.InstChar != null && UIWeaponHouse.CurSelectWeapon != null && UIHero.InstChar.instWeapon == UIWeaponHouse.CurSelectWeapon)
		{
			// Clearing it first makes the match fire only once.
			UIWeaponHouse.CurSelectWeapon = null;
			SelectLvUp();
		}
	}

	void LateUpdate()
	{
		if (mDrag != null)
			mDrag.RestrictWithinBounds(true);
	}

	void SelectLvUp()
	{
		if (UIHero == null || UIHero.InstChar == null)
			return;
		UIWeaponHouse.Instance.SelectLvUp(UIHero.InstChar);
		
		if (CurGrid != null)
			CurGrid.ShowSelect(false);
		ShowSelect(true);
        CurGrid = this;

		// It is added disabled when absent, so it exists for the Recenter call without running on
		// its own.
		UICenterOnChild center = gameObject.GetComponent<UICenterOnChild>();
		if (center == null)
		{
			center = gameObject.AddComponent<UICenterOnChild>();
			center.enabled = false;
		}
		center.Recenter();
	}

	void SelectLvSwap()
	{
		if (UIHero == null || UIHero.InstChar == null)
			return;
		if (SwapGrid1 == this || SwapGrid2 == this)
			return;
		// Returns 1 or 2 for the left or right slot taken, or 0 when both are full.
		int Index = UIWeaponHouse.Instance.SelectSwap(UIHero.InstChar);
		if (Index == 0)
			return;

		ShowSelect(true);
		if (Index == 1)
		{
			SwapGrid1 = this;
			UIWeaponHouse.Instance.WeaponGirdL.UIHero = UIHero;
		}
		else
		{
			SwapGrid2 = this;
			UIWeaponHouse.Instance.WeaponGirdR.UIHero = UIHero;
		}
	}

	void CancelLvSwap()
	{
		// Frees whichever slot holds this cell's hero; a hero in neither slot changes nothing.
		int index = 0;
		if (SwapGrid1 != null && SwapGrid1.UIHero == UIHero)
		{
			index = 1;
			SwapGrid1.ShowSelect(false);
			SwapGrid1 = null;

			UIWeaponHouse.Instance.WeaponGirdL.UIHero = null;
		}
		else if (SwapGrid2 != null && SwapGrid2.UIHero == UIHero)
		{
			index = 2;
			SwapGrid2.ShowSelect(false);
			SwapGrid2 = null;

			UIWeaponHouse.Instance.WeaponGirdR.UIHero = null;
		}
		else
		{
			return;
		}
		UIWeaponHouse.Instance.CancelSwap(index);
	}

	public void ShowSelect(bool bEnable)
	{
		if (BtnSelect != null)
		    BtnSelect.SetActive(bEnable);
	}
}
