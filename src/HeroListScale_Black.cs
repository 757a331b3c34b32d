/*
 * Highlights the hero card nearest the horizontal centre of a scrolling list and lets the player
 * drag that card down out of the list. Each frame, Update tints the card's model white when its
 * world x is within 0.12 of zero. On the first such frame it also hands its hero to the
 * List_JiangLing and UICharacter components on "ChuzhengUILogic" and enables centring. Cards
 * elsewhere that sit on the row are darkened and stop being current. OnDrag and OnPress share
 * m_Draging: a downward drag starts following the pointer, and release re-lays out the grid.
 */
using UnityEngine;

public class HeroListScale_Black : MonoBehaviour {

    private delegate void CallBack(InstCharacter c);
    public InstCharacter hero;
    public bool IsCurrent;

    private BodyControl m_ColorControl;
    private CallBack SetHero;
    private bool m_Draging = false;

    void Start()
    {
        hero = GetComponent<UICharacter>().InstChar;
        m_Draging = false;
    }

	// Update is called once per frame
	void Update () {
        // The model may not be spawned yet, so the BodyControl lookup is retried every frame until
        // mPrefab exists.
        if (m_ColorControl == null && GetComponent<UICharacter>().mPrefab != null)
        {
            m_ColorControl = GetComponent<UICharacter>().mPrefab.GetComponentInChildren<BodyControl>();
        }
        float dis = Mathf.Abs (transform.position.x);
		if (dis < 0.12f) 
        {
            if (GetComponent<UICharacter>().mPrefab != null)
                GetComponent<UICharacter>().mPrefab.transform.FindChild("offset").transform.localScale = new Vector3(1.0f,1.0f,1.0f);

            if (m_ColorControl != null)
                m_ColorControl.toColor(new Color(1f, 1f, 1f, 1f));
            if (!IsCurrent) {
                 
                IsCurrent = true;
                GameObject logic = GameObject.Find("ChuzhengUILogic");
                logic.GetComponent<List_JiangLing>().SetHero(hero);
                logic.GetComponent<UICharacter>().InstChar = hero;
                GetComponent<UICenterOnChild>().enabled = true;
            }
		} 
        else 
        {
            // The y check keeps a card that has been pulled down below the row from being darkened
            // or deselected.
            if (Mathf.Abs(transform.localPosition.y) <= 5f)
            {
                if (GetComponent<UICharacter>().mPrefab != null)
                    GetComponent<UICharacter>().mPrefab.transform.FindChild("offset").transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                if (m_ColorControl != null)
                    m_ColorControl.toColor(new Color(0f, 0f, 0f, 0.7f));
                IsCurrent = false;
                GetComponent<UICenterOnChild>().enabled = false;
            }
		}
	}

    public bool IsUpFormation = false;
    private bool mSticky = false;
    void OnDrag(Vector2 delta)
    {
        if (IsUpFormation == false)
        {
            // Only a fast downward stroke counts, for example delta.y of -20 starts the drag but
            // -10 does not; once set, the flag stays set until release.
            if (delta.y < -13f)
            {
                m_Draging = true;
            }

            if (IsCurrent && m_Draging)
            {
                // A zero horizontal scale stops the panel scrolling while the card follows the
                // pointer; OnPress restores it to 1 on release.
                GameObject.Find("Panel_drag").GetComponent<UIDraggablePanel>().scale.x = 0;
                transform.position = new Vector3(MyInput.Getpositon().x, MyInput.Getpositon().y, transform.position.z);
                
            }
        }
    }
    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            // Keep the collider disabled while dragging so it doesn't mess things up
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

        Collider coll = collider;

        if (coll != null)
            coll.enabled = !isPressed;

        if (!isPressed && m_Draging)
        {
            // Repositioning the parent grid snaps a dropped card back into its slot in the row.
            transform.parent.GetComponent<UIGrid>().Reposition();
            GameObject.Find("Panel_drag").GetComponent<UIDraggablePanel>().scale.x = 1;
            m_Draging = false;
        }
    }
}
