// Stand-in for the NGUI widget kit: the helper functions (NGUITools) and BetterList, the list
// that the widgets fill their geometry into.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUITools
{
    static readonly Regex s_symbols = new Regex(@"\[(?:[0-9A-Fa-f]{6}|-)\]");

    /// <summary>Plays nothing: there is no sound here.</summary>
    public static AudioSource PlaySound(AudioClip clip)
    {
        return null;
    }

    /// <summary>A random whole number from min to max, both included.</summary>
    public static int RandomRange(int min, int max)
    {
        if (min == max)
        {
            return min;
        }
        return Random.Range(min, max + 1);
    }

    /// <summary>The text without its colour markup: [RRGGBB] and [-] are removed.</summary>
    public static string StripSymbols(string text)
    {
        return text == null ? null : s_symbols.Replace(text, "");
    }

    /// <summary>The colour with its red, green and blue multiplied by its alpha.</summary>
    public static Color ApplyPMA(Color c)
    {
        if (c.a != 1f)
        {
            c.r *= c.a;
            c.g *= c.a;
            c.b *= c.a;
        }
        return c;
    }

    /// <summary>The object or its nearest parent that has a T, or null.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null)
        {
            return null;
        }
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }

    /// <summary>The topmost parent of the object (the object itself if it has none).</summary>
    public static GameObject GetRoot(GameObject go)
    {
        return go.transform.root.gameObject;
    }

    /// <summary>The active camera that draws the layer: one on that layer, else the first active
    /// camera, else null.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        Camera[] cameras = Object.FindObjectsOfType<Camera>();
        foreach (Camera cam in cameras)
        {
            if (cam.enabled && cam.gameObject.layer == layer)
            {
                return cam;
            }
        }
        foreach (Camera cam in cameras)
        {
            if (cam.enabled)
            {
                return cam;
            }
        }
        return null;
    }
}

/// <summary>A list over an array: buffer holds the items, the first size of them are in use.</summary>
public class BetterList<T>
{
    public T[] buffer;
    public int size;

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public void Add(T item)
    {
        if (buffer == null || size == buffer.Length)
        {
            T[] grown = new T[buffer == null ? 32 : buffer.Length * 2];
            if (buffer != null)
            {
                System.Array.Copy(buffer, grown, size);
            }
            buffer = grown;
        }
        buffer[size++] = item;
    }

    /// <summary>Removes the first item equal to item; true if one was there.</summary>
    public bool Remove(T item)
    {
        if (buffer == null)
        {
            return false;
        }
        EqualityComparer<T> comp = EqualityComparer<T>.Default;
        for (int i = 0; i < size; ++i)
        {
            if (comp.Equals(buffer[i], item))
            {
                --size;
                System.Array.Copy(buffer, i + 1, buffer, i, size - i);
                buffer[size] = default(T);
                return true;
            }
        }
        return false;
    }

    public void Clear()
    {
        size = 0;
    }
}
