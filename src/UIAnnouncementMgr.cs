/*
 * Holds the system and activity announcements in static dictionaries whose keys are numeric
 * strings, and shows them in a popup. Start hides the popup and grids and requests the
 * announcements unless Show has already run. Show fills the labels and opens the popup only if an
 * entry is at least as new as ShowTime. The list builders create one UIAnnouncement item per
 * dictionary entry.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MM/ShareUI/AnnouncementMgr")]
public class UIAnnouncementMgr : MonoBehaviour
{
    public UIGrid Grid;
    public UIAchievement PrefabAchievement;

    public static UIAnnouncementMgr Instance;
    public UIGrid GridSystem;
    public UIAnnouncement PrefabSystem;
    public UIGrid GridActivites;
    public UIAnnouncement PrefabActivites;
    /// <summary>
    /// Static, so the text and keys stay available across instances of this component.
    /// </summary>
    public static Dictionary<string, string> sListActivites = new Dictionary<string,string>();
    public static Dictionary<string, string> sListSystem = new Dictionary<string, string>();

    public GameObject AnnouncementObj;
    public UILabel AnnouncementSystem;
    public UILabel AnnouncementActivites;

    public static long ShowTime {get;set;}

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    // Use this for initialization
    void Start()
    {
        if (AnnouncementObj != null)
        {
            AnnouncementObj.SetActive(false);
        }
        if (GridSystem != null)
        {
            GridSystem.gameObject.SetActive(false);
        }
        if (GridActivites != null)
        {
            GridActivites.gameObject.SetActive(false);
        }
        
        // hasShow is static, so once Show has run, later instances skip the request.
        if(!hasShow)
        {
             CommunicationMsg.Instance().SubmitGetAnnouncement();
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    void UpdateUI()
    {
        if (AnnouncementSystem != null)
        {
            if (sListSystem.Count > 0)
            { 
                // Only the entry the enumerator yields first is shown in each label.
                Dictionary<string, string>.Enumerator em = sListSystem.GetEnumerator();
                em.MoveNext();
                AnnouncementSystem.text = em.Current.Value; 
            }
            else
            {
                AnnouncementSystem.text = string.Empty; 
            }
        }
       
        if (AnnouncementActivites != null)
        {
              if (sListActivites.Count > 0)
            { 
                Dictionary<string, string>.Enumerator em =  sListActivites.GetEnumerator();
                em.MoveNext();
                AnnouncementActivites.text = em.Current.Value; 
            }
            else
            {
                AnnouncementActivites.text = string.Empty; 
            }
        }
    }

    /// <summary>
    /// Set by Show and never reset in this class.
    /// </summary>
    static bool hasShow = false;
    public void Show()
    {
        hasShow = true;
        
        // With both dictionaries empty, nothing is drawn and the popup stays closed.
        if(sListSystem.Count ==0 &&sListActivites.Count==0)
        {
            return;
        }
        
        UpdateUI();
        
        
        
        Dictionary<string, string>.Enumerator emSysytem = sListSystem.GetEnumerator();
        emSysytem.MoveNext();
        Dictionary<string, string>.Enumerator emActivities  = sListActivites.GetEnumerator();
        emActivities.MoveNext();
        
        // The Count checks short-circuit before Current is read, so an empty dictionary's key is
        // never parsed. Keys must parse as long. Example: ShowTime 100, first system key "90",
        // first activity key "120": 90 < 100, but 120 is not, so the popup opens.
        if (sListSystem.Count == 0 || long.Parse(emSysytem.Current.Key) < ShowTime)
        {
            if (sListActivites.Count == 0 || long.Parse(emActivities.Current.Key) <  ShowTime)
            {
                return;
            }
        }
        if (AnnouncementObj != null && !AnnouncementObj.activeInHierarchy)
        {
            AnnouncementObj.SetActive(true);
        }
        
    }

    void UpdateActivitesList()
    {
        if (GridActivites == null || sListActivites == null)
        {
            return;
        }
        // The build runs only when the child count differs from the entry count. It then adds one
        // item per entry, with the value as its text.
        if (GridActivites.transform.childCount == sListActivites.Count)
        {
            return;
        }
        foreach (KeyValuePair<string, string> KV in sListActivites)
        {
            GameObject obj = Instantiate(PrefabActivites.gameObject) as GameObject;
            obj.transform.parent = GridActivites.transform;
            obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            UIAnnouncement ach = obj.GetComponent<UIAnnouncement>();
            if (ach != null)
            {
                ach.InstData = KV.Value;
            }

        }
        GridActivites.Reposition();
    }

    void UpdateSystemList()
    {
        if (GridSystem == null || sListSystem == null)
        {
            return;
        }
        // Same count check and build as the activity list, applied to the system grid and prefab.
        if (GridSystem.transform.childCount == sListSystem.Count)
        {
            return;
        }
        foreach (KeyValuePair<string, string> KV in sListSystem)
        {
            GameObject obj = Instantiate(PrefabSystem.gameObject) as GameObject;
            obj.transform.parent = GridSystem.transform;
            obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            UIAnnouncement ach = obj.GetComponent<UIAnnouncement>();
            if (ach != null)
            {
                ach.InstData = KV.Value;
            }

        }
        GridSystem.Reposition();
    }
}
