using UnityEngine;

/// <summary>
/// Click reloads the previous level.
/// </summary>
public class BtnBackLastLevel : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick()
	{
        Assign.Instance().LoadLastLevel();
	}
}
