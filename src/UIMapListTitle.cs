/*
 * Represents one map title in the map list. It shows a locked, current or passed state by
 * comparing its 1-based TitleIndex with the furthest unlocked map. When a title is opened it
 * records itself as the current map, sets the last map and level, and requests that map's level
 * names if they are not cached. UIMapLevelList then sees the change in lastMap and rebuilds.
 */
using UnityEngine;


[AddComponentMenu("MM/ShareUI/MapListTitle")]
public class UIMapListTitle : MonoBehaviour
{
    public static UIMapListTitle CurMap = null;

    public UILabel LbName;
    public UIMapLevelList LevelList;

    public GameObject LockedObject;
    public GameObject UnockedObject;
    public GameObject PassedObject;

    public static string CurMapName;    // 就用名称匹配吧..哇咔咔..

    public int TitleIndex
    {
        get;
        set;
    }

    public string TitleName
    {
        get;
        set;
    }

    // Use this for initialization
    void Start () 
    {
        UpdateUI();
    }
	
	// Update is called once per frame
	void Update () 
    {

    }

    public void UpdateUI()
    {
        if (LbName != null)
        {
            LbName.text = TitleName;
        }

        // Titles above the unlocked map show as locked, the unlocked map itself as current, and
        // lower maps as passed.
        if(TitleIndex > Mansion.Main.pveStageInfo.map)
        {
            if (LockedObject != null)
                LockedObject.SetActive(true);

            if (UnockedObject != null)
                UnockedObject.SetActive(false);

            if (PassedObject != null)
                PassedObject.SetActive(false);
        }
        else if(TitleIndex == Mansion.Main.pveStageInfo.map)
        {
            if (LockedObject != null)
                LockedObject.SetActive(false);

            if (UnockedObject != null)
                UnockedObject.SetActive(true);

            if (PassedObject != null)
                PassedObject.SetActive(false);
        }
        else
        {
            if (LockedObject != null)
                LockedObject.SetActive(false);

            if (UnockedObject != null)
                UnockedObject.SetActive(false);

            if (PassedObject != null)
                PassedObject.SetActive(true);
        }
    }

    /// <summary>
    /// Locked maps cannot be opened. The current map resumes at the player's unlocked level; an
    /// earlier map starts at level 1. For example, with map 3 unlocked, opening title 2 sets
    /// lastMap 2 and lastLevel 1. MapLevelListInfos must already be allocated by
    /// UIMapList.UpdateMapList.
    /// </summary>
    public void GetLevel()
    {
        if (TitleIndex > Mansion.Main.pveStageInfo.map)
            return;

        CurMap = this;  
        CurMapName = TitleName;

        if (Mansion.Main.pveStageInfo.map == TitleIndex)
        {
            Mansion.Main.pveStageInfo.lastMap = (byte)TitleIndex;
            Mansion.Main.pveStageInfo.lastLevel = Mansion.Main.pveStageInfo.level;
        }
        else
        {
            Mansion.Main.pveStageInfo.lastMap = (byte)TitleIndex;
            Mansion.Main.pveStageInfo.lastLevel = 1;
        }

        // The request is only sent when no level names are cached for this map, so reopening a map
        // reuses the stored list.
        if (Mansion.Main.pveStageInfo.MapLevelListInfos[TitleIndex - 1] == null ||
            Mansion.Main.pveStageInfo.MapLevelListInfos[TitleIndex - 1].Count == 0)
        {
            FightMsg.Instance().SubmitPVEMap(TitleName, TitleIndex);
        }
    }
}
