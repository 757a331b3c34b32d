using UnityEngine;

/// <summary>
/// Completion button with a character reference; clicking does nothing.
/// </summary>
public class BtnCompleteLg : MonoBehaviour {
    public InstCharacter attribute;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnClick()
    {

    }
}
