using UnityEngine;

/// <summary>
/// Deactivates its GameObject after liveTime seconds. IsActive restarts the timer on the first
/// Update after the object is enabled again.
/// </summary>
public class SelfDisable : MonoBehaviour
{
	public float liveTime;
	private float createTime;
	private bool IsActive;
	
	void Start()
	{
		this.createTime = Time.time;
		IsActive = false;
	}
	
	void Update()
	{
		if(IsActive)
		{
			createTime = Time.time;
			IsActive = false;
		}

		var time=Time.time;
		
		if((time - this.createTime) >= this.liveTime)
		{
			this.gameObject.SetActive(false);
			IsActive = true;
		}
	}
}
