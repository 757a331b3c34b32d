/*
 * Shows level-up data for the player from static Mansion.UpdateData slots shared by every
 * instance, and keeps host skill item slots in step with the current selection. Start asks the
 * server for next-level data when this instance shows the next level and none is cached yet. Once
 * UpdateLvData is assigned, the per-frame UpdateUI notices the new reference and draws it once.
 * UpdateHostSkill mirrors UIItem.sCurHostSkill and Mansion.Main.curHostSkill into the item slots
 * each frame, while SetHostSkill and LvUpHostSkill act on the slot the player picked.
 */
using System;
using UnityEngine;

/// <summary>
/// 剑客升级新开功能展示
/// </summary>
[AddComponentMenu("MM/ShareUI/MansionUpdate")]
public class UIMansionUpdate : MonoBehaviour
{
    /// <summary>
    /// 剑客等级显示
    /// </summary>
    public UILabel LbLv;
    /// <summary>
    /// 开放英雄个数显示
    /// </summary>
    public UILabel LbHeroCount;
    /// <summary>
    /// 开放锻打位置显示
    /// </summary>
    public UILabel LbMMCount;

    public UILabel LbStoveLevel;

    public GameObject BtnShowUpdate;
    public GameObject BtnShowPurchase;
    public UIItem UIUseHostSkill;
    public UIItem UICurHostSkill;
    public UIItem UILvupHostSkill;

    /// <summary>
    /// Set by LvUpHostSkill; because it is static, the value is shared across all instances and
    /// outlives this component.
    /// </summary>
    public static InstItem CurLvUpHostSkill = null;
    /// <summary>
    /// 剑客上一级数据
    /// </summary>
    public static Mansion.UpdateData LastLvData { get; set; }
    /// <summary>
    /// 剑客本级数据
    /// </summary>
    public static Mansion.UpdateData CurLvData { get; set; }
    /// <summary>
    /// 剑客下一级数据
    /// </summary>
    public static Mansion.UpdateData UpdateLvData { get; set; }

    /// <summary>
    /// 铸剑炉所需砖石
    /// </summary>
    public static ushort sCompleteGold { get; set; }

    /// <summary>
    /// 显示升级信息 or 显示当前等级信息
    /// </summary>
    public bool ShowCurLvData = true;

    /// <summary>
    /// The UpdateData object last drawn. It is compared by reference, so the labels redraw only
    /// when a different object (or null) is assigned, not when fields of the same object change.
    /// </summary>
    Mansion.UpdateData mCurData;

    /// <summary>
    /// Clears all static level data, so the next instance with ShowCurLvData false requests fresh
    /// next-level data in Start.
    /// </summary>
    public static void Reset()
    {
        LastLvData = null;
        CurLvData = null;
        UpdateLvData = null;
        sCompleteGold = 0;
    }

	// Use this for initialization
	void Start () {
        if (!ShowCurLvData && UpdateLvData == null)
            CharacterMsg.Instance().SubmitGetMansionUpdateData();
	}
	
	// Update is called once per frame
	void Update () {
        UpdateUI();
        UpdateHostSkill();
	}

    void UpdateUI()
    {
        if (ShowCurLvData)
        {
            if (CurLvData == mCurData)
                return;
            mCurData = CurLvData;
            if (mCurData == null)
                return;
        }
        else
        {
            // When showing the next level, UpdateLvData is read instead of CurLvData; a null
            // value keeps the labels as they were.
            if (UpdateLvData == mCurData)
                return;
            mCurData = UpdateLvData;
            if (mCurData == null)
                return;
        }

        if (LbLv != null)
        {
            LbLv.text = mCurData.lv.ToString();
        }
        if (LbHeroCount != null)
        {
            LbHeroCount.text = mCurData.heroCount.ToString();
        }
        if (LbMMCount != null)
        {
            LbMMCount.text = mCurData.mmCount.ToString();
        }
    }

    void UpdateHostSkill()
    {
        if (UICurHostSkill != null)
        {
            // With no current skill selected, the displayed slot is emptied, but only while it
            // still holds an item.
            if (UIItem.sCurHostSkill == null)
            {
                if (UICurHostSkill.baseItem != null)
                {
                    UICurHostSkill.InstItem = null;
                    UICurHostSkill.baseItem = null;
                }
            }
            else if (UIItem.sCurHostSkill.baseItem != UICurHostSkill.baseItem)
            {
                UICurHostSkill.InstItem = UIItem.sCurHostSkill.InstItem;
                UICurHostSkill.baseItem = UIItem.sCurHostSkill.baseItem;
            }
        }

        if (UIUseHostSkill != null)
        {
            // Reloads the in-use slot when it shows a skill whose name differs from
            // Mansion.Main.curHostSkill, or when it is empty while curHostSkill is set.
            if (((UIUseHostSkill.baseItem != null) && !Mansion.Main.curHostSkill.Equals(UIUseHostSkill.baseItem.name)) ||
                (UIUseHostSkill.baseItem == null) && !string.IsNullOrEmpty(Mansion.Main.curHostSkill))
            {
                UIUseHostSkill.InstItem = Mansion.Main.GetHostSkill(Mansion.Main.curHostSkill);
                UIUseHostSkill.baseItem = UIUseHostSkill.InstItem.Item;
            }
        }
    }

    void SetHostSkill()
    {
        if (UICurHostSkill == null || UICurHostSkill.baseItem == null)
            return;

        // No request is sent when the picked skill is already the current one.
        if (UICurHostSkill.baseItem.name.Equals(Mansion.Main.curHostSkill))
            return;

        CharacterMsg.Instance().SubmitSelectMansionSkill(UICurHostSkill.baseItem.name);
    }

    void LvUpHostSkill()
    {
        if (UICurHostSkill == null || UICurHostSkill.baseItem == null)
            return;
        if (UILvupHostSkill == null)
            return;

        // Loads the picked skill's instance from Mansion.Main into the level-up slot and publishes
        // it through the static CurLvUpHostSkill.
        UILvupHostSkill.InstItem = Mansion.Main.GetHostSkill(UICurHostSkill.baseItem.name);
        UILvupHostSkill.baseItem = UILvupHostSkill.InstItem.Item;
        CurLvUpHostSkill = UILvupHostSkill.InstItem;
    }
}
