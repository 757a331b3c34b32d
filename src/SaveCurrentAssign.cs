using UnityEngine;

/// <summary>
/// 指派保存界面
/// </summary>
public class SaveCurrentAssign : MonoBehaviour
{	
	// Use this for initialization
	void Start ()
	{	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// 保存当前指派
	/// </summary>
	void OnClick ()
	{
		// Saving here consists only of clearing the Room singleton.
		Room.Instance().Clear();	
	}

}
