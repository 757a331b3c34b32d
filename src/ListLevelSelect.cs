using UnityEngine;

public class ListLevelSelect : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Selection changes are received but not acted on.
    /// </summary>
    void OnSelectionChange(string item)
    {
    }
}
