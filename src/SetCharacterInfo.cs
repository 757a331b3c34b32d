using UnityEngine;

/// <summary>
/// 该类用于3D武将，通过给别的UI控件传递3D武将数据而改变相关的UI数据 
/// </summary>
public class SetCharacterInfo : MonoBehaviour
{
	public string Sublist_String;
	public GameObject MyCharacter;
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// 将该驿站的武将信息设置给 ShowCharacterList
	/// </summary>
	void OnClick ()
	{
		//选择角色2
		Transform _child = GameObject.Find ("Panel1").transform.FindChild (Sublist_String);
		GameObject _obj = _child != null ? _child.gameObject : null;
		// FindChild returns null when the child is missing, so .gameObject is read only when
		// the child is found. A scene object named "Panel1" is also required.
		if (_obj != null && MyCharacter  != null)
		{
			UICharacter o = _obj.GetComponent<UICharacter> ();
			// Copies the hero reference from MyCharacter's UICharacter to the panel's.
			if (o != null)			
					o.InstChar = MyCharacter .GetComponent<UICharacter> ().InstChar;
		}


	}
	

}
