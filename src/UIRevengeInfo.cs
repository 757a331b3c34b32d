using UnityEngine;

[AddComponentMenu("MM/ShareUI/RevengeInfo")]
public class UIRevengeInfo : MonoBehaviour
{
	public UILabel LbName;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// Sends a PVP revenge request against the player named in LbName.
	/// </summary>
	void Revenge()
	{
		if (LbName == null)
		{
			return;
		}
		
		FightMsg.Instance().SubmitPVPRevenge(LbName.text);
	}
}
