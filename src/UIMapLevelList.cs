/*
 * Fills a fixed set of stage entries with the level names of the selected map. Each frame Update
 * compares its map number with pveStageInfo.lastMap and rebuilds when they differ. Map numbers are
 * 1-based, so index lastMap - 1 is used in the per-map level name array. A null list returns
 * before CurMapIndex is updated, so Update retries every frame until the server's level names
 * arrive.
 */
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("MM/ShareUI/MapLevelList")]
public class UIMapLevelList : MonoBehaviour
{
    public UIMapLevel[] MapLevels;
    public UIGrid Grid;
    public UIMapLevel PrefabMapLevel;

    /// <summary>
    /// Copied into each entry's IsHero, so one list shows either normal or elite stages.
    /// </summary>
    public bool IsHeroLevel;

    public byte CurMapIndex
    {
        get;
        set;
    }
    
    void Start()
    {
        
    }

    void Update()
    {
        if (CurMapIndex != Mansion.Main.pveStageInfo.lastMap && Mansion.Main.pveStageInfo.MapLevelListInfos != null)
        {
            UpdateLevelList(Mansion.Main.pveStageInfo.MapLevelListInfos[Mansion.Main.pveStageInfo.lastMap - 1]);
        }
    }

    private UICenterOnChild center;

    /// <summary>
    /// Entry i gets stage Index i + 1 and the i-th name; entries past the list are hidden. The mark
    /// is reset to NONE here and recomputed in the entry's next UpdateUI.
    /// </summary>
    public void UpdateLevelList(List<string> list)
    {
        if (list == null)
            return;

        CurMapIndex = Mansion.Main.pveStageInfo.lastMap;

        for (int i = 0; i < MapLevels.Length; i++ )
        {
            UIMapLevel level = MapLevels[i];
            if (level == null)
                continue;

            if (i < list.Count)
            {
                if (!level.gameObject.activeInHierarchy)
                    level.gameObject.SetActive(true);

                level.MapIndex = CurMapIndex;
                level.Index = (byte)(i + 1);
                level.Name = list[i];
                level.MapName = Mansion.Main.pveStageInfo.MapListInfo[CurMapIndex - 1];
                level.Mark = FightReport.FIGHT_MARK.NONE;
                level.IsHero = IsHeroLevel;
            }
            else
            {
                if (level.gameObject.activeInHierarchy)
                    level.gameObject.SetActive(false);
            }
        }

        if (!IsHeroLevel)
        {
            int curLevel = Mansion.Main.pveStageInfo.lastLevel;
            // Only normal lists recenter, and only for last levels 4 to 12. For example, lastLevel
            // 5 adds a disabled UICenterOnChild to MapLevels[4] if needed and recenters on it.
            if (curLevel > 3 && curLevel < 13)
            {
                center = MapLevels[curLevel - 1].gameObject.GetComponent<UICenterOnChild>();
                if (center == null)
                {
                    center = MapLevels[curLevel - 1].gameObject.AddComponent<UICenterOnChild>();
                    center.enabled = false;
                }
                center.Recenter();
            }
            
        }
    }

    private void ClearGrid()
    {
        // Unity destroys objects at the end of the frame, so the child count stays stable during
        // this loop; DetachChildren then empties the grid at once.
        for (int i = 0; i < Grid.transform.childCount; ++i )
        {
            Object.DestroyObject(Grid.transform.GetChild(i).gameObject);
        }

        Grid.transform.DetachChildren();
    }
}
