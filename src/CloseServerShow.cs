/*
 * When ServerDisable is set, a click hides the parent object of ChildNode; otherwise clicks do
 * nothing.
 */
using UnityEngine;

public class CloseServerShow : MonoBehaviour
{
	public bool ServerDisable;
	public GameObject ChildNode;
	
	public CloseServerShow()
	{
	}

	void Start()
	{
	}
	
	void Update()
	{
	}
	
	void OnClick()
	{
		if(ServerDisable && ChildNode != null)
		{
			ChildNode.transform.parent.gameObject.SetActive(false);
		}
    }
}
