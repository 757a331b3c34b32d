/*
 * Keeps one task row in step with its TaskData every frame. While Mansion.Main.lv is below
 * unlockLv, the row hides itself. Otherwise it shows ObjUncomplete for completeFlag 0 and
 * ObjComplete for 1, and hides itself for any other flag. It then fills the icon and labels, and
 * shows a current/target pair except for 普通据点 and 精英据点 tasks. Finally it passes the reward on to
 * RewardInfo. Until UITaskList assigns InstData after cloning the row, nothing is refreshed.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/TaskData")]
public class UITaskData : MonoBehaviour {

	public UISprite SptIcon;
	public UILabel LbName;
	public UILabel LbDesc;
	public UILabel LbNum;
	public UILabel LbDataValue;
	public UILabel LbCurValue;
	public UIRewardInfo RewardInfo;

    // Ui상의 value를 보여주느냐 안보여주느냐
    public GameObject ObjValue;
	public GameObject ObjComplete;
	public GameObject ObjUncomplete;
	
	public TaskData InstData { get; set; }
	
	// Use this for initialization
	void Start () {
		UpdateUI();
	}
	
	// Update is called once per frame
	void Update () {	
		UpdateUI();
	}
	
	
	private void UpdateUI() {
		if (InstData == null) return;

        // Lv에 따라 Task를 보여줄것인가?
        if (Mansion.Main.lv < InstData.unlockLv)
        {
            if (gameObject.activeInHierarchy)
            {
                gameObject.SetActive(false);
            }
            return;
        }
        else
        {
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }
        }

        if (InstData.completeFlag == 0)
        {
			if (ObjComplete != null && ObjComplete.activeInHierarchy) {
				ObjComplete.SetActive(false);
			}
			
			if (ObjUncomplete != null && !ObjUncomplete.activeInHierarchy) {
				ObjUncomplete.SetActive(true);
			}
        }
        else if (InstData.completeFlag == 1)
        {
			if (ObjComplete != null) {
				if (!ObjComplete.activeInHierarchy) {
					ObjComplete.SetActive(true);
				}
				UIButtonMessage btnMsg = GetComponentInChildren<UIButtonMessage>();
				if (btnMsg != null)
                {
					btnMsg.gameObject.name = InstData.name;
				}
			}
			
			if (ObjUncomplete != null && ObjUncomplete.activeInHierarchy) {
				ObjUncomplete.SetActive(false);
			}
		}
        else
        {
			// A completeFlag outside 0 and 1, such as the 2 that UITaskList sets once a task has
			// no successor, hides the row and skips every label update below.
			gameObject.SetActive(false);
			return;
		}
		
		// Checked first so the sprite name is only reassigned when the task changes, not on every
		// frame.
		if (SptIcon != null && !SptIcon.spriteName.Equals(InstData.name)) {
			SptIcon.spriteName = InstData.name;
		}
		
		if (LbName != null) {
			LbName.text = InstData.name;
		}
		
		if (LbDesc != null) {
			LbDesc.text = InstData.desc;
		}
		
		if (LbNum != null) {
			LbNum.text = InstData.num.ToString();
		}

        if (InstData.type != StatisticsData.INFO_TYPE.普通据点 && InstData.type != StatisticsData.INFO_TYPE.精英据点)
        {
			int maxValue = 0; 
			if (InstData.type == StatisticsData.INFO_TYPE.武将进化) {
				// For 武将进化 the target is the first comma-separated field of dataValue, so "5,3"
				// gives 5. For other types the whole string must be an integer, because int.Parse
				// throws otherwise.
				maxValue = int.Parse(InstData.dataValue.Split(',')[0]);
			}else{
				maxValue = int.Parse(InstData.dataValue);
			}
			int curValue = InstData.curValue;
			// Progress is capped at the target for display: a curValue of 7 with a target of 5
			// shows 5 and 5.
			if (curValue > maxValue) {
				curValue = maxValue;
			}
			
			if (LbDataValue != null) {
				LbDataValue.text = maxValue.ToString();
			}
			
			if (LbCurValue != null) {
				LbCurValue.text = curValue.ToString();
			}
			
			// 显示当前值
            if (ObjValue != null && !ObjValue.activeInHierarchy)
            {
                ObjValue.SetActive(true);
            }

		}
        else
        {
			// 据点任务，不需要显示当前值
			if (ObjValue != null && ObjValue.activeInHierarchy) {
				ObjValue.SetActive(false);
			}
		}
		
		if (RewardInfo != null) {
			RewardInfo.InstRewardInfo = InstData.reward;
		}
	}
	
	/// <summary>
	/// Does nothing unless a task is loaded and its completeFlag is 1. The claim is submitted by
	/// the task's type, not by its name.
	/// </summary>
	private void GetReward() {
		if (InstData == null) return;
		
		if (InstData.completeFlag != 1) return;

		// 领取奖励
		CharacterMsg.Instance().SubmitGetTaskReward(this.InstData.type);
	}
}
