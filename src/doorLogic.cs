/*
 * Drives a two-part door made of its left and right children. Close and Open start the
 * TweenPosition tweens of group 0 and group 1, and once an opening tween has finished both halves
 * are hidden. Clicking an open door leaves the room only when Room.mRoomClear is 2. NPCs marked
 * for auto-collect are collected first, and Room.SendClearMsg follows 2 s later.
 */
using UnityEngine;
using System.Collections.Generic;

public class doorLogic : MonoBehaviour {
	private Transform left;
	private Transform right;
	List<TweenPosition> tws;
	bool close = false;
	bool open = false;
	bool CanLeave = false;
	float LeaveDelay = 0;

	void Awake(){
		left = transform.FindChild("left");
		right = transform.FindChild("right");
		tws = new List<TweenPosition>();
		close = false;
		open = false;
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// A LeaveDelay of 0 makes the 2 s test pass at once, once the game has run 2 s, so the
		// message goes out on the next frame when no NPC was collected.
		if (CanLeave && Time.time - LeaveDelay > 2f) {
			CanLeave = false;
			LeaveDelay = 0f;
			Room.Instance().SendClearMsg(0f);
			open = false;
		}
		// 关闭门
		if (close) {
			close = false;
			_close();
		}
		// 打开门
		if (open) {
			List<TweenPosition> twsleft = new List<TweenPosition>();
			twsleft.AddRange(left.GetComponents<TweenPosition>());
			twsleft.AddRange(right.GetComponents<TweenPosition>());
			// 清除tween左移
			foreach (TweenPosition tw in twsleft) {
				// Any finished, disabled group-1 tween hides both halves; open stays true, so this
				// check repeats every frame until a click or the leave step clears it.
				if (tw.tweenGroup == 1 && !tw.enabled) {
					left.gameObject.SetActive(false);
					right.gameObject.SetActive(false);
				}
			}
		}
	}

	public void Close(){
		close = true;
	}

	/// <summary>
	/// Runs once on the frame after Close is called; appends the tweens to tws and resets the
	/// group-0 tweens.
	/// </summary>
	private void _close(){
		GetComponent<BoxCollider>().enabled = false;
		tws.AddRange(left.GetComponents<TweenPosition>());
		tws.AddRange(right.GetComponents<TweenPosition>());
		foreach (TweenPosition tw in tws) {
			if (tw.tweenGroup == 0) {
				tw.enabled = true;
				tw.Reset();
			}
		}
	}

	public void Open(){
		open = true;
		// The collider is turned back on so the door can be clicked; _close turns it off.
		GetComponent<BoxCollider>().enabled = true;
		//换门tween
		tws.AddRange(left.GetComponents<TweenPosition>());
		tws.AddRange(right.GetComponents<TweenPosition>());
		foreach (TweenPosition tw in tws) {
			if (tw.tweenGroup == 1) {
				tw.enabled = true;
				tw.Reset();
			}
		}
	}

	void OnClick() {
		if (open) {
			// 判断敌人是否清除
			if (Room.Instance().mRoomClear == 2) {
				bool CanCollect = false;
				foreach (GameObject npc in Room.Instance().mNpc) {
					if (npc == null) {
						continue;
					}
					NpcLogic Npc = npc.GetComponentInChildren<NpcLogic>();
					if (Npc != null && Npc.AutoCollectAtLeave && !Npc.Islock && npc.activeInHierarchy) {
						Npc.Collect();
						CanCollect = true;
					}
				}
				CanLeave = true;
				if (CanCollect) {
					LeaveDelay = Time.time;
				} else {
					LeaveDelay = 0f;
				}
			} else {
				UIShowMsgError.Instance.OnShowErrorInfo(9088);
			}
			open = false;
		}
	}
}
