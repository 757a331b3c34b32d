/*
 * Runs timed services every frame. It calls actionData.AutoRecover each frame and, only in the
 * Lobby scene, requests the email list every 120 seconds of Lobby time.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/UpdateEvent")]
public class UIUpdateEvent : MonoBehaviour {
	
	private float curBroadcastSystemTime = 0;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		UpdateServices();
	}
	
	private void UpdateServices() {
		if (Mansion.Main == null || Mansion.Main.actionData == null) return;
		
		Mansion.Main.actionData.AutoRecover();

		// 玩新手的时候不更新邮件，免得出现乱出邮件的情况
		if (Application.loadedLevelName.Equals("Lobby")) {
			curUpdateEmailTime+= Time.deltaTime;
			if (curUpdateEmailTime > 120) {
				curUpdateEmailTime = 0;
				if (Mansion.Main.EmailList.Count==0) {
					// With no mails the request passes default(DateTime), which is
					// DateTime.MinValue. Otherwise it passes the sendDate of the first stored
					// mail.
					CommunicationMsg.Instance().SubmitGetEmailList(default(System.DateTime));
				}else{
					CommunicationMsg.Instance().SubmitGetEmailList(Mansion.Main.EmailList[0].sendDate);
				}
			}
		}
	}
	
	/// <summary>
	/// Starts at 100, so the first request comes about 20 seconds into the Lobby; the timer only
	/// advances while in that scene.
	/// </summary>
	private float curUpdateEmailTime = 100;
}
