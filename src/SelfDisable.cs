using UnityEngine;

/// <summary>
/// Deactivates its GameObject after liveTime seconds. restartTimer restarts the timer on the first
/// Update after the object is enabled again.
/// </summary>
public class SelfDisable : MonoBehaviour
{
	public float liveTime;
	private float createTime;
	private bool restartTimer;
	
	void Start()
	{
		this.createTime = Time.time;
		restartTimer = false;
	}
	
	void Update()
	{
		if(restartTimer)
		{
			createTime = Time.time;
			restartTimer = false;
		}

		var time=Time.time;
		
		if((time - this.createTime) >= this.liveTime)
		{
			this.gameObject.SetActive(false);
			restartTimer = true;
		}
	}
}
