/*
 * Drives the equipment panel for the item held in the static CurItem, which is set from outside
 * this class. Every frame, UpdateUI shows the selection panel for the item's type (饰品, 护符 or 靴子)
 * and hides the other two. It also hides all level-up previews once the item reaches its level
 * cap. The Show...LvUp methods build a preview of the next level, SaleEquip and EquipLvUp send
 * requests through CharacterMsg, and the ShowFx methods spawn effects at fixed anchors. The static
 * Instance points at the live panel between Awake and OnDestroy.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/EquipHouse")]
public class UIEquipHouse : MonoBehaviour
{
    public static UIEquipHouse Instance;

    /// <summary>
    /// Each of the three item types has its own set of widgets: a level-up preview, a selection
    /// view, the panel that holds that view, and an anchor and prefab for its effect.
    /// </summary>
    public UIItem LvUpJewelry;
    public UIItem SelectJewelry;
    public GameObject SelectJewelryObject;
    public Transform FxAnchorJewelry;
    public GameObject FxPrefabJewelry;

    public UIItem LvUpAmulet;
    public UIItem SelectAmulet;
    public GameObject SelectAmuletObject;
    public Transform FxAnchorAmulet;
    public GameObject FxPrefabAmulet;

    public UIItem LvUpBoots;
    public UIItem SelectBoots;
    public GameObject SelectBootsObject;
    public Transform FxAnchorBoots;
    public GameObject FxPrefabBoots;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// This is static, so it does not depend on a live panel and can be set before one exists.
    /// UpdateUI does nothing while it is null.
    /// </summary>
    public static InstItem CurItem { get; set; }

	// Use this for initialization
	private void Start ()
    {
	}
	
	// Update is called once per frame
	private void Update ()
    {
        UpdateUI();
	}

    private void UpdateUI()
    {
        if (CurItem == null)
        {
            return;
        }

        // Only one selection panel is active at a time, and SetActive is called only when the
        // state differs. The selected widget is given CurItem on every frame, so any change to
        // CurItem appears without another call. A type outside these three leaves all panels as
        // they were.
        if (CurItem.Item.itemType == BaseItem.ITEM_TYPE.饰品)
        {
            if (SelectJewelryObject != null && !SelectJewelryObject.activeInHierarchy)
            {
                SelectJewelryObject.SetActive(true);
            }
            if (SelectAmuletObject != null && SelectAmuletObject.activeInHierarchy)
            {
                SelectAmuletObject.SetActive(false);
            }
            if (SelectBootsObject != null && SelectBootsObject.activeInHierarchy)
            {
                SelectBootsObject.SetActive(false);
            }
            if (SelectJewelry != null)
            {
                SelectJewelry.InstItem = CurItem;
            }
        }
        else if (CurItem.Item.itemType == BaseItem.ITEM_TYPE.护符)
        {
            if (SelectJewelryObject != null && SelectJewelryObject.activeInHierarchy)
            {
                SelectJewelryObject.SetActive(false);
            }
            if (SelectAmuletObject != null && !SelectAmuletObject.activeInHierarchy)
            {
                SelectAmuletObject.SetActive(true);
            }
            if (SelectBootsObject != null && SelectBootsObject.activeInHierarchy)
            {
                SelectBootsObject.SetActive(false);
            }
            if (SelectAmulet != null)
            {
                SelectAmulet.InstItem = CurItem;
            }
        }
        else if (CurItem.Item.itemType == BaseItem.ITEM_TYPE.靴子)
        {
            if (SelectJewelryObject != null && SelectJewelryObject.activeInHierarchy)
            {
                SelectJewelryObject.SetActive(false);
            }
            if (SelectAmuletObject != null && SelectAmuletObject.activeInHierarchy)
            {
                SelectAmuletObject.SetActive(false);
            }
            if (SelectBootsObject != null && !SelectBootsObject.activeInHierarchy)
            {
                SelectBootsObject.SetActive(true);
            }
            if (SelectBoots != null)
            {
                SelectBoots.InstItem = CurItem;
            }
        }

        // At or over the cap there is no next level, so any open preview is hidden, including one
        // opened earlier at a lower level.
        if (CurItem.Lv >= CurItem.GetMaxLvLimit())
        {
            if (LvUpJewelry != null && LvUpJewelry.gameObject.activeInHierarchy)
            {
                LvUpJewelry.gameObject.SetActive(false);
            }
            if (LvUpAmulet != null && LvUpAmulet.gameObject.activeInHierarchy)
            {
                LvUpAmulet.gameObject.SetActive(false);
            }
            if (LvUpBoots != null && LvUpBoots.gameObject.activeInHierarchy)
            {
                LvUpBoots.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// If the item is already at its cap, this shows error 9069 and stops. Otherwise it builds a
    /// separate InstItem one level higher with the same base item, leaving CurItem unchanged; for
    /// Lv 4 the preview shows Lv 5. The preview widget is then activated if it was hidden.
    /// </summary>
    private void ShowJewelryLvUp()
    {
        if (CurItem.Lv >= CurItem.GetMaxLvLimit())
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9069);
            return;
        }
        if (LvUpJewelry == null)
        {return;}
        if (LvUpJewelry != null)
        {
            InstItem completeItem = new InstItem();
            completeItem.Lv = (byte)(CurItem.Lv + 1);
            completeItem.Item = CurItem.Item;
            LvUpJewelry.InstItem = completeItem;
            if (!LvUpJewelry.gameObject.activeInHierarchy)
            {
                LvUpJewelry.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Follows the same steps as ShowJewelryLvUp, using the 护符 preview.
    /// </summary>
    private void ShowAmuletLvUp()
    {
        if (CurItem.Lv >= CurItem.GetMaxLvLimit())
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9069);
            return;
        }

        if (LvUpAmulet == null)
        { return; }

        if (LvUpAmulet != null)
        {
            InstItem completeItem = new InstItem();
            completeItem.Lv = (byte)(CurItem.Lv + 1);
            completeItem.Item = CurItem.Item;
            LvUpAmulet.InstItem = completeItem;
            if (!LvUpAmulet.gameObject.activeInHierarchy)
            {
                LvUpAmulet.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Follows the same steps as ShowJewelryLvUp, using the 靴子 preview.
    /// </summary>
    private void ShowBootsLvUp()
    {
        if (CurItem.Lv >= CurItem.GetMaxLvLimit())
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9069);
            return;
        }

        if (LvUpBoots == null)
        { return; }

        if (LvUpBoots != null)
        {
            InstItem completeItem = new InstItem();
            completeItem.Lv = (byte)(CurItem.Lv + 1);
            completeItem.Item = CurItem.Item;
            LvUpBoots.InstItem = completeItem;
            if (!LvUpBoots.gameObject.activeInHierarchy)
            {
                LvUpBoots.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Sends the sale request by the base item's key; no local state is changed here.
    /// </summary>
    private void SaleEquip()
    {
        if (CurItem == null)
        {
            return;
        }
        // An item that has an owner shows an error, and no sale request is sent.
        if (!string.IsNullOrEmpty(CurItem.ownerName))
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9039);
            return;
        }
        CharacterMsg.Instance().SubmitSaleEquip(CurItem.Item.key);
    }

    /// <summary>
    /// Sends the item type, owner name and base key in one level-up request, and the owner name may
    /// be empty. The level cap is checked only in the preview methods, not here.
    /// </summary>
    private void EquipLvUp()
    {
        if (CurItem == null)
        {
            return;
        }
        CharacterMsg.Instance().SubmitEquipLvUp(CurItem.Item.itemType, CurItem.ownerName, CurItem.Item.key);
    }

    /// <summary>
    /// Spawns one effect instance under the 护符 anchor at local origin with unit scale, or does
    /// nothing if the prefab or anchor is unset. Each call adds another instance, and nothing in
    /// this class removes them.
    /// </summary>
    public void ShowFxAmulet()
    {
        if (FxPrefabAmulet == null || FxAnchorAmulet == null)
        { return; }

        GameObject instObject = Instantiate(FxPrefabAmulet) as GameObject;
        instObject.transform.parent = FxAnchorAmulet;
        instObject.transform.localPosition = new Vector3(0, 0, 0);
        instObject.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Works the same as ShowFxAmulet, using the 饰品 anchor and prefab.
    /// </summary>
    public void ShowFxJewelry()
    {
        if (FxPrefabJewelry == null || FxAnchorJewelry == null)
        { return; }

        GameObject instObject = Instantiate(FxPrefabJewelry) as GameObject;
        instObject.transform.parent = FxAnchorJewelry;
        instObject.transform.localPosition = new Vector3(0, 0, 0);
        instObject.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Works the same as ShowFxAmulet, using the 靴子 anchor and prefab.
    /// </summary>
    public void ShowFxBoots()
    {
        if (FxPrefabBoots == null || FxAnchorBoots == null)
        { return; }

        GameObject instObject = Instantiate(FxPrefabBoots) as GameObject;
        instObject.transform.parent = FxAnchorBoots;
        instObject.transform.localPosition = new Vector3(0, 0, 0);
        instObject.transform.localScale = new Vector3(1, 1, 1);
    }
}
