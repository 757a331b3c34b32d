/*
 * Builds the campaign map title list and selects a starting map. Start uses the map names cached
 * in pveStageInfo, or asks the server for them when none are cached. UpdateMapList stores a newly
 * received list, allocates one empty level-name slot per map, and then calls updateMapList.
 * updateMapList fills the titles in order and calls GetLevel on the title to open.
 */
using System.Collections.Generic;
using UnityEngine;


[AddComponentMenu("MM/ShareUI/MapList")]
public class UIMapList : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it refers only to a live list.
    /// </summary>
    public static UIMapList Instance;
    public GameObject MapInfo;
    public UIMapListTitle[] MapTitles;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    // Use this for initialization
    void Start () 
    {
        GetPvEMapList();
    }
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    private void GetPvEMapList()
    {
        if (Mansion.Main.pveStageInfo.MapListInfo == null)
        {
            FightMsg.Instance().SubmitPVEMapList();
        }
        else
        {
            updateMapList(Mansion.Main.pveStageInfo.MapListInfo);
        }
    }

    /// <summary>
    /// Allocating MapLevelListInfos here is what lets UIMapListTitle.GetLevel and UIMapLevelList
    /// index it by map number.
    /// </summary>
    public void UpdateMapList(List<string> list)
    {
        Mansion.Main.pveStageInfo.MapListInfo = list;
        Mansion.Main.pveStageInfo.MapLevelListInfos = new List<string>[list.Count];
        updateMapList(list);
    }

    public void updateMapList(List<string> list)
    {
        if (MapTitles == null || MapTitles.Length == 0)
            return;

        UIMapListTitle curMap = null;
        // Names beyond the number of title slots are ignored.
        for (int i = 0; i < list.Count; ++i )
        {
            if (i >= MapTitles.Length)
                break;

            UIMapListTitle title = MapTitles[i];
            if (title != null)
            {
                title.TitleIndex = i + 1;
                title.TitleName = list[i];
                title.UpdateUI();

                // With no remembered map name, the title whose number equals the furthest unlocked
                // map is opened; otherwise the title whose name matches is opened. If several
                // match, the last one wins.
                if (string.IsNullOrEmpty(UIMapListTitle.CurMapName))
                {
                    if (Mansion.Main.pveStageInfo.map == title.TitleIndex)
                    {
                        curMap = title;
                    }
                }
                else
                {
                    if(UIMapListTitle.CurMapName.Equals(title.TitleName))
                        curMap = title;
                }
            }
        }

        if (curMap != null)
            curMap.GetLevel();
    }
}
