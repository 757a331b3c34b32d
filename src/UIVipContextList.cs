/*
 * Shows the player's VIP progress and a grid with one row per VIP level, both read from the static
 * VipContextList; while that list is empty, Start requests it. Each frame UpdateUI treats entry lv
 * + 1 as the next level and shows either the progress toward it or the max-level view. UpdateGrid
 * builds the rows once the list has data. ShowVipLivUp binds the current vipContext into a
 * level-up panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIVipContextList : MonoBehaviour {
		
	public UIGrid Grid;
	public UIVipContext PrefabVip;
	
	public UISlider SldVipExp;
	public UILabel LbSpendRmb;
	public UILabel LbRemainRmb;
	public UILabel LbNextLvRmb;
	public UILabel LbCurVipLv;
	public UILabel LbNextVipLv;
	
	public GameObject ObjNotMaxLv;
	public GameObject ObjMaxLv;
	
	public static List<VipContext> VipContextList = new List<VipContext>();
	
	// Use this for initialization
	void Start () {
		if (VipContextList.Count == 0) {
			CharacterMsg.Instance().SubmitGetVipContextList();
		}
	}
	
	// Update is called once per frame
	void Update () {
		UpdateUI();
		UpdateGrid();
	}
	
	private void UpdateUI() {
		if (LbCurVipLv != null) {
			LbCurVipLv.text = Mansion.Main.CurVipInfo.lv.ToString();
		}
		
		
		// With 11 entries and lv 3 the next level is entry 4, while lv 10 takes the max branch.
		// While the list is empty, Count - 1 is -1, so the max view shows.
		if (Mansion.Main.CurVipInfo.lv < VipContextList.Count - 1){
			VipContext vip = VipContextList[Mansion.Main.CurVipInfo.lv + 1];
			if (SldVipExp != null) {
				SldVipExp.sliderValue = (float)Mansion.Main.CurVipInfo.spendRmb/(float)vip.gradePrice;
				
			}
			
			if (LbSpendRmb != null) {
				LbSpendRmb.text = ((int)Mansion.Main.CurVipInfo.spendRmb).ToString();
			}
			
			if (LbRemainRmb != null) {
				// Spending 300.7 against a price of 1000 shows 300 spent and 700 remaining,
				// because the int cast drops the fraction.
				LbRemainRmb.text = (vip.gradePrice - (int)Mansion.Main.CurVipInfo.spendRmb).ToString();
			}
			
			if (LbNextLvRmb != null) {
				LbNextLvRmb.text = vip.gradePrice.ToString();
			}
			
			if (LbNextVipLv != null) {
				LbNextVipLv.text = (Mansion.Main.CurVipInfo.lv+1).ToString();
			}
			
			
			if (ObjNotMaxLv != null && !ObjNotMaxLv.activeInHierarchy) {
				ObjNotMaxLv.SetActive(true);
			}
			
			if (ObjMaxLv != null && ObjMaxLv.activeInHierarchy) {
				ObjMaxLv.SetActive(false);
			}
			
		}else{
			if (ObjNotMaxLv != null && ObjNotMaxLv.activeInHierarchy) {
				ObjNotMaxLv.SetActive(false);
			}
			
			if (ObjMaxLv != null && !ObjMaxLv.activeInHierarchy) {
				ObjMaxLv.SetActive(true);
			}
			
		}
		
		
	}
	
	private void UpdateGrid() {
		if (Grid == null || PrefabVip == null) return;
		
		// The grid is built only once. While the list is empty the loop adds nothing, so building
		// is retried every frame until the data arrives.
		if (Grid.gameObject.transform.childCount > 0) {
			return;
		}
		
		ClearGrid();
		
		// Entry 0 gets no row.
		for (int i=1; i<VipContextList.Count; ++i) {
			// 添加一个VIP信息
			GameObject testObj = Object.Instantiate(PrefabVip.gameObject) as GameObject;
			testObj.name = VipContextList[i].id;
			testObj.transform.parent = Grid.transform;
			testObj.transform.localPosition = new Vector3(0,0,0);
			testObj.transform.localScale = new Vector3(1,1,1);
			
			UIVipContext vip = testObj.GetComponent<UIVipContext>() ;
			vip.InstData = VipContextList[i];
		}
		// With sorted set, Reposition orders the rows by GameObject name, which is each entry's
		// id.
		Grid.sorted = true;
		Grid.Reposition();
	}
	
	private void ClearGrid() {
		for (int i=0; i<Grid.gameObject.transform.childCount; ++i) {
			Object.DestroyObject(Grid.transform.GetChild(i).gameObject);
		}
		Grid.gameObject.transform.DetachChildren();
	}
	
	public static void ShowVipLivUp() {
		GameObject obj = GameObject.Find("Vip Lvup");
		if (obj == null) return;
		
		// GameObject.Find only finds active objects, but FindChild also finds an inactive child,
		// which is then switched on.
		Transform tObj =  obj.transform.FindChild("VIPlvup");
		if (tObj == null) return;
		
		obj = tObj.gameObject;
		
		obj.SetActive(true);
		
		UIVipContext vip = obj.GetComponentInChildren<UIVipContext>();
		
		if (vip != null) {
			vip.InstData = Mansion.Main.CurVipInfo.vipContext;
		}
		
	}
}
