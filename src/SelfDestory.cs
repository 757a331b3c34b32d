/*
 * Destroys its GameObject immediately once liveTime seconds have passed since Start; the private
 * Active sets that limit to one second.
 */
using System;
using UnityEngine;

public class SelfDestory : MonoBehaviour
{
	public float liveTime;
	private float createTime;
	
	void Start()
	{
		this.createTime=Time.time;
	}
	
	void Update()
	{
		float time=Time.time;
	
		if((time - this.createTime) >= this.liveTime)
			UnityEngine.Object.DestroyImmediate(this.gameObject);
	}
	
	private void Active()
	{
		this.liveTime=1;
	}
}
