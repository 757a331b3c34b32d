/*
 * Holds one wall cell. SetShadow lowers WallEnable while its part below 5 is positive, and values
 * of 5 or more mean locked, shown by the Unable_Lebel child. Clicking a wall whose WallEnable is 0
 * or less breaks it once: its visuals are hidden and Room destroys the wall at the SetCoordinate
 * cell. A smoke effect then plays, and Update waits for it to stop casting before enabling the
 * parent's SelfDestory and clearing Room.WallOperate.
 */
using UnityEngine;

public class wallLogic : MonoBehaviour {
	int nCol, nRaw;
	bool mIsBroken = false;
	int mEnable;
	GameObject fx;
	public bool isBroken{ 
		get{
			return mIsBroken;
		}
		set {
			mIsBroken = value;
		}
	}
	public bool IsEnable{ 
		get{
			return mEnable <= 0;
		}
	}
	public int WallEnable{ 
		get{
			return mEnable;
		}
		set{
			mEnable = value;
			// 当前墙壁可通过
			if (mEnable == 0) {
				return;
			}
		}
	}

	public GameObject frame, back, cross, Shadow;

	// Use this for initialization
	void Awake () {
		WallEnable = 1;
	}
	
	void Start () {
		isBroken = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (fx != null && !fx.GetComponent<fx_state>().IsCasting) {
			if (!transform.parent.GetComponent<SelfDestory>().enabled) {
				transform.parent.GetComponent<SelfDestory>().enabled = true;
				Room.Instance().WallOperate = false;
			}
		}
	}

	void OnClick(){
		// 可点击状态
		if (WallEnable <= 0) {
			// 取消光圈
			Room.Instance().IdelTime = Time.time;
			Destroy(Room.Instance().Finger);
			// 如果未破坏
			if (!isBroken) {
				Room.Instance().WallOperate = true;
				// 步数自增
				Room.Instance().TurnAdd();
				Room.Instance().StepAdd(0);
				SetBroken(true);
			}
		}
	}

	public bool SetBroken(bool Islock){
		if (!isBroken) {
			if (back != null) {
				back.SetActive(false);
			}
			if (frame != null) {
				frame.SetActive(false);
			}
			if (cross != null) {
				cross.SetActive(false);
			}
			if (Shadow != null) {
				Shadow.SetActive(false);
			}
			if (Islock) {
				Room.Instance().DestoryWall(nCol, nRaw);
			}
			isBroken = true;
			fx = transform.parent.FindChild("FX_Smoken").gameObject;
			fx.SetActive(true);
			return true;
		}
		return false;
	}

	public void SetShadow(bool enable){
		if (Shadow == null) {
			return;
		}
		// 显示阴影
		if (enable) {
			// Only the part below 5 is spent: from 1 the wall reaches 0 and becomes clickable,
			// while from 6 it drops to 5 and stays locked until SeIsLocked removes the 5.
			if (WallEnable % 5 > 0) {
				Shadow.GetComponent<TweenAlpha>().enabled = true;
				transform.GetChild(0).gameObject.SetActive(true);
				back.SetActive(true);
				frame.SetActive(true);
				WallEnable--;
			}
		}
	}

	public void SeIsLocked(bool enable, bool isForce){
		if (enable) {
			if (WallEnable >= 5) {
				if (isForce) {
					// A forced unlock keeps only the remainder and a normal one subtracts 5: 7
					// becomes 2 either way, but 12 becomes 2 when forced and 7 otherwise.
					WallEnable = Mathf.Abs(WallEnable) % 5;
				} else {
					WallEnable -= 5;
				}
			}
		} else {
			if (isForce) {
				WallEnable = Mathf.Abs(WallEnable);
			} else {
				WallEnable += 5;
			}
		}
		bool b = WallEnable < 5;
		transform.parent.FindChild("Unable_Lebel").gameObject.SetActive(!b);
	}

	public void SetCoordinate(int x, int y){
		nCol = x;
		nRaw = y;
	}
}
