/*
 * Manages a grid of character checkboxes that act as one radio group and keeps Date.Livings_Idel
 * in step. Add creates an entry and adds its character to that list. GetCurrentSelect reads the
 * checked entry. RemoveCurrent deletes checked entries from both the grid and the list.
 */
using UnityEngine;

public class GridLg : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Add(InstCharacter attribute)
    {

        GameObject res = Instantiate(Resources.Load("ObjGuarderCheckBox")) as GameObject;
        res.transform.parent = transform;
        res.transform.localScale = new Vector3(1, 1, 1);
        res.transform.localPosition = new Vector3(0f, 0f, 0f);

        // Making this grid the radio root means checking one entry unchecks the others.
        res.transform.FindChild("Checkbox").GetComponentInChildren<UICheckbox>().radioButtonRoot = transform;

        GuarderLogic lg = res.GetComponent<GuarderLogic>();
        lg.attribute.attribute = attribute;

        res.GetComponentInChildren<UICheckbox>().GetComponentInChildren<UISprite>().spriteName = attribute.bsc.name;

        res.GetComponentInChildren<UIDragCamera>().draggableCamera = GameObject.Find("Camera_gd").GetComponent<UIDraggableCamera>();


        transform.GetComponent<UIGrid>().Reposition();

        Date.Livings_Idel.Add(attribute);
     
    }

    public InstCharacter GetCurrentSelect()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).GetComponentInChildren<UICheckbox>().isChecked)
            {
                // Returns the first checked entry's character, or null below when nothing is
                // checked.
                return transform.GetChild(i).GetComponent<GuarderLogic>().attribute.attribute;
            }
        }

        return null;
    }

    public void RemoveCurrent()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).GetComponentInChildren<UICheckbox>().isChecked)
            {
                GameObject res = transform.GetChild(i).gameObject;

                Date.Livings_Idel.Remove(res.GetComponent<GuarderLogic>().attribute.attribute);

                DestroyImmediate(res);
            }
        }

        // Layout is deferred to the grid's next update instead of running immediately.
        GetComponent<UIGrid>().repositionNow = true;
    }
}
