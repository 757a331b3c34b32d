// Stand-in for the NGUI widget kit: layout and scrolling (the grid, the draggable panel and
// camera, centring on a child).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lays its active children out in cells of cellWidth by cellHeight: along x then down when
/// Horizontal, down then along x when Vertical, starting a new line after maxPerLine children
/// (0: one line). With sorted the children go in name order. Reposition happens on Start, and
/// on the next update after repositionNow is set.
/// </summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow;
    public bool sorted;

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void Reposition()
    {
        var children = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (t.gameObject.activeSelf)
            {
                children.Add(t);
            }
        }
        if (sorted)
        {
            // OrderBy is stable: children of the same name keep their order.
            children = children.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
        }
        int x = 0;
        int y = 0;
        foreach (Transform t in children)
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, 0f - cellHeight * y, z)
                : new Vector3(cellWidth * y, 0f - cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}

/// <summary>
/// A panel whose contents are dragged; scale says along which axes (1 moves, 0 does not).
/// Nothing is dragged here and there are no bounds to keep to.
/// </summary>
public class UIDraggablePanel : MonoBehaviour
{
    public delegate void OnDragFinished();

    public Vector3 scale = Vector3.one;

    /// <summary>Called when a drag ends.</summary>
    public OnDragFinished onDragFinished;

    /// <summary>Brings the contents back within the panel's bounds; true if they moved. With no
    /// bounds here, nothing moves.</summary>
    public bool RestrictWithinBounds(bool instant)
    {
        return false;
    }
}

/// <summary>A camera whose view is dragged.</summary>
public class UIDraggableCamera : MonoBehaviour
{
}

/// <summary>Drags the draggableCamera when this object is dragged.</summary>
public class UIDragCamera : MonoBehaviour
{
    public UIDraggableCamera draggableCamera;
}

/// <summary>
/// Centres its draggable panel on the nearest child. Nothing is scrolled or clipped here, so
/// there is no view to centre and Recenter changes nothing.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
    public void Recenter()
    {
    }
}
