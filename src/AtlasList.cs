using UnityEngine;
using System.Collections.Generic;

public class AtlasList : MonoBehaviour
{
    /// <summary>
    /// Filled in the Inspector; this class only holds the list.
    /// </summary>
    public List<UIAtlas> atlaslist = new List<UIAtlas>();
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
