using UnityEngine;

/// <summary>
/// Holds the character assigned to a magic slot.
/// </summary>
public class MagicSlotLg : MonoBehaviour
{
    public InstCharacter magician;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
