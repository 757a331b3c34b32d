/*
 * Renders one entry in a server list from its ServerData every frame. On Select it passes that
 * data to UIServerList.Instance as the chosen server.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/ServerData")]
public class UIServerData : MonoBehaviour
{
	public UILabel LbName;
	public UISprite SptNew;
	public UISprite SptHot;
	public GameObject StopObject;
	
	public ServerData InstData{set;get;}

	// Use this for initialization
	void Start ()
	{
		UpdateUI();
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateUI();
	}
	
	void UpdateUI()
	{
		// With no data assigned, the label and sprites are left as they were.
		if (InstData == null)
		{
			return;
		}
		
		if (LbName != null)
		{
			LbName.text = InstData.name;
		}
		
		// A stopped server shows StopObject and hides both badges. Otherwise at most one badge is
		// lit, and isNew takes precedence over isHot.
		if (InstData.isStop)
		{
			if (StopObject != null && !StopObject.activeInHierarchy)
			{
				StopObject.SetActive(true);
			}
			
			if (SptNew != null)
			{
				SptNew.enabled = false;
			}
			if (SptHot != null)
			{
				SptHot.enabled = false;
			}
		}
		else
		{
			if (StopObject != null && StopObject.activeInHierarchy)
			{
				StopObject.SetActive(false);
			}
			
			if (InstData.isNew)
			{
				if (SptNew != null)
				{
					SptNew.enabled = true;
				}
				if (SptHot != null)
				{
					SptHot.enabled = false;
				}
			}
			else if (InstData.isHot)
			{
				if (SptNew != null)
				{
					SptNew.enabled = false;
				}
				if (SptHot != null)
				{
					SptHot.enabled = true;
				}
			}
			else
			{
				if (SptNew != null)
				{
					SptNew.enabled = false;
				}
				if (SptHot != null)
				{
					SptHot.enabled = false;
				}
			}
		}
	}
	
	void Select()
	{
		if (InstData == null)
		{
			return;
		}
		
		if (UIServerList.Instance != null)
		{
			UIServerList.Instance.SetSelectServer(InstData);
		}
	}
	
	#region ServerData 类
	/// <summary>
	/// Plain data record for one server, with serverId defaulting to 1. This component reads only
	/// name and the three flags.
	/// </summary>
	public class ServerData
	{
		public uint serverId = 1;
        public string name = string.Empty;
        public string ip = string.Empty;
        public int port = 0;
        public bool isNew = false;
        public bool isHot = false;
        public bool isStop = false;
        public string stateMsg = string.Empty;
        public string serverVersion = string.Empty;
        public string lowVerTipMsg = string.Empty;
	}
	#endregion
}
