/*
 * A selectable cell holding a hero, an equipment item or a soul. In single-select mode the static
 * CurGrid tracks the one highlighted cell across all instances; in multi-select mode each cell
 * toggles HasSelected. A selection can also come from outside: when UICharacter.sCurHero points at
 * this cell's hero, Update consumes it and selects the cell. After selecting, the cell can
 * recentre its scroll panel and sends "OnSelectGrid" to the object named by SelectMsgTarget.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/CorpsGrid")]
public class UICorpsGrid : MonoBehaviour 
{
    /// <summary>
    /// Shared by every instance; singleSelect unhighlights the previous holder before replacing it.
    /// </summary>
    public static UICorpsGrid CurGrid = null;

    public UICharacter UIHero;

    public UIItem UIEquip;
    public UIHeroSoul UISoul;
    public GameObject SelectObject;
    public GameObject UnSelectObject;
    public bool OnCenter = false;

    public bool MultiSelect = false;
    public bool HasSelected { get; set; }
    
    public string SelectMsgTarget = string.Empty;
    GameObject mSelectMsgObject;

    UIDraggablePanel mDrag;  

    void Start()
    {
        HasSelected = false;
        ShowSelect(HasSelected);
        mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
    }

    void Update()
    {
        if (UIHero != null && UIHero.InstChar != null && UICharacter.sCurHero != null)
        {
            // Clearing sCurHero means one cell handles the request and it does not fire again on
            // the next frame.
            if (UIHero.InstChar == UICharacter.sCurHero)
            {
                UICharacter.sCurHero = null;
                Select();
            }
        }
    }

    void LateUpdate()
    {
        OnCenterFinish();
    }

    void Select()
    {
        if (UIHero == null && UIEquip == null && UISoul == null)
        {
            return;
        }
        // Each assigned slot must hold content; an empty hero, equipment or soul slot blocks
        // selection.
        if (UIHero != null && UIHero.InstChar == null)
        {
            return;
        }
        if (UIEquip != null && UIEquip.baseItem == null)
        {
            return;
        }
        if (UISoul != null && UISoul.baseItem == null)
        {
            return;
        }
        
        if (MultiSelect)
        {
            multiSelect();
        }
        else
        {
            singleSelect();
        }

        if (!string.IsNullOrEmpty(SelectMsgTarget))
        {
            if (mSelectMsgObject == null)
            {
                // Looked up by name once and then cached; if no object has that name, the search
                // is repeated on each selection.
                mSelectMsgObject = GameObject.Find(SelectMsgTarget);
            }
            if (mSelectMsgObject != null)
            {
                UICamera.Notify(mSelectMsgObject, "OnSelectGrid", this);
            }
        }
    }

    void singleSelect()
    {
        if (CurGrid != null)
        {
            CurGrid.ShowSelect(false);
        }

        ShowSelect(true);

        CurGrid = this;
        if (OnCenter)
        {
            // The centring component is added disabled and is driven only through the Recenter
            // call here; the panel's onDragFinished is then cleared.
            UICenterOnChild co = gameObject.GetComponent<UICenterOnChild>();
            if (co == null)
            {
                co = gameObject.AddComponent<UICenterOnChild>();
                co.enabled = false;
            }
            co.Recenter();
            if (mDrag != null)
            {
                mDrag.onDragFinished = null;
            }
        }
    }

    void multiSelect()
    {
        HasSelected = !HasSelected;
        ShowSelect(HasSelected);
    }

    public void ShowSelect(bool bEnable)
    {
        if (SelectObject != null)
        {
            SelectObject.SetActive(bEnable);
        }
        if (UnSelectObject != null)
        {
            UnSelectObject.SetActive(!bEnable);
        }
    }

    void OnCenterFinish()
    {
        if (OnCenter)
        {
            if (mDrag != null)
            {
                // Runs every LateUpdate while OnCenter is set, pulling the panel back inside its
                // bounds.
                mDrag.RestrictWithinBounds(true);
            }
        }
    }
}
