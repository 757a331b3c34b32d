/*
 * Fills an NGUI grid with one list entry per record in a Mansion.Main collection, and can empty it
 * again. Each Show method loads its prefab from Resources and parents it here with unit scale and
 * zero position. It binds the record where the prefab has a matching component and hooks dragging
 * to the scene camera named Camera_gd. It then repositions the grid once after the loop. Show
 * methods only append, so Clear is what removes earlier entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridHeroLg : MonoBehaviour
{

    void Start()
    {
    }

    void Update()
    {
    }

   public void Clear()
    {
        // DestroyImmediate lowers childCount at once; Destroy would defer removal to the end of
        // the frame and this loop would never end.
        while (transform.childCount > 0)
        {
            DestroyImmediate(transform.GetChild(0).gameObject);
        }
    }

    public void ShowJiangLing()
    {
        foreach (KeyValuePair<string, InstCharacter> var in Mansion.Main.HeroNpces)
        {
            GameObject res = Instantiate(Resources.Load("List_JiLing")) as GameObject;
            res.transform.parent = transform;
            res.transform.localScale = new Vector3(1, 1, 1);
            res.transform.localPosition = new Vector3(0f, 0f, 0f);

            res.GetComponent<List_JiangLing>().SetHero(var.Value);
            res.name = "List_JiLing";

            // Throws if the scene has no object named Camera_gd.
            res.GetComponent<UIDragCamera>().draggableCamera = GameObject.Find("Camera_gd").GetComponent<UIDraggableCamera>();
        }

        GetComponent<UIGrid>().Reposition();
    }


    public void ShowWeiBing()
    {

        foreach (KeyValuePair<string, Mansion.GuardInfo> var in Mansion.Main.GuardNpces)
        {
            GameObject res = Instantiate(Resources.Load("List_WeiBing")) as GameObject;
            res.transform.parent = transform;
            res.transform.localScale = new Vector3(1, 1, 1);
            res.transform.localPosition = new Vector3(0f, 0f, 0f);

            // Unlike the other Show methods, no record is handed to the entry; it keeps the
            // prefab's own setup.
            res.name = "List_WeiBing";

            res.GetComponent<UIDragCamera>().draggableCamera = GameObject.Find("Camera_gd").GetComponent<UIDraggableCamera>();
        }

        GetComponent<UIGrid>().Reposition();
    }

    public void ShowJiGuan()
    {

        foreach (KeyValuePair<string, InstCharacter> var in Mansion.Main.ServantNpces)
        {
            GameObject res = Instantiate(Resources.Load("List_JiGuan")) as GameObject;
            res.transform.parent = transform;
            res.transform.localScale = new Vector3(1, 1, 1);
            res.transform.localPosition = new Vector3(0f, 0f, 0f);

            res.GetComponent<HeroListScale_Black>().hero = var.Value;
            res.name = "List_JiGuan";

            res.GetComponent<UIDragCamera>().draggableCamera = GameObject.Find("Camera_gd").GetComponent<UIDraggableCamera>();
        }

        GetComponent<UIGrid>().Reposition();
    }


    public void ShowSzJianglin()
    {
        foreach (KeyValuePair<string, InstCharacter> var in Mansion.Main.HeroNpces)
        {
            GameObject res = Instantiate(Resources.Load("HeroItem")) as GameObject;
            res.transform.parent = transform;
            res.transform.localScale = new Vector3(1, 1, 1);
            res.transform.localPosition = new Vector3(0f, 0f, 0f);

            res.GetComponent<HeroListScale_Black>().hero = var.Value;

            // Loads a model prefab whose path is the hero's bsc.name under Anim/ and nests it
            // inside the entry at double width and height.
            GameObject model = Instantiate(Resources.Load("Anim/" + var.Value.bsc.name)) as GameObject;
            model.transform.parent = res.transform;
            model.transform.localScale = new Vector3(2, 2, 1);
            model.transform.localPosition = new Vector3(0f, 0f, 0f);

            res.GetComponent<UIDragCamera>().draggableCamera = GameObject.Find("Camera_gd").GetComponent<UIDraggableCamera>();
        }

        GetComponent<UIGrid>().Reposition();
    }
}
