/*
 * Builds one list entry per Date.CrystalMaker record when the component starts, wiring each to the
 * Camera_gd drag camera and laying out the grid once; Clear removes every entry.
 */
using UnityEngine;

public class GridXianDan : MonoBehaviour 
{

    public GameObject Dlg_DanluLvUp;

	// Use this for initialization
	void Start () {

        foreach (InstCharacter var in Date.CrystalMaker)
        {
            GameObject res = Instantiate(Resources.Load("item_xiandan")) as GameObject;
            res.transform.parent = transform;
            res.transform.localScale = new Vector3(1, 1, 1);
            res.transform.localPosition = new Vector3(0f, 0f, 0f);
            res.name = "item_xiandan";
            
            res.GetComponent<UIDragCamera>().draggableCamera = GameObject.Find("Camera_gd").GetComponent<UIDraggableCamera>();
        }

        GetComponent<UIGrid>().Reposition();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Clear()
    {
        // DestroyImmediate is needed so childCount shrinks inside the loop.
        while (transform.childCount > 0)
        {
            DestroyImmediate(transform.GetChild(0).gameObject);
        }
    }
}
