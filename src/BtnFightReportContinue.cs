/*
 * Handles the continue button on a battle report. If Assign still holds level data, it hides the
 * floor report and loads the next battle. Otherwise it shows the final report. Either report
 * object may be left unset and is then skipped.
 */
using UnityEngine;

/// <summary>
/// 战斗汇报点击继续按钮
/// </summary>
public class BtnFightReportContinue : MonoBehaviour
{
    public GameObject FightReportEnd;       // 战斗报告（最后一次战斗）
    public GameObject FightReportFloor;     // 战斗报告（当前关卡战斗）

    /// <summary>
    /// 初始化函数
    /// </summary>
	void Start () {
	}
	
	/// <summary>
	/// 当帧更新函数
	/// </summary>
	void Update () {
	}
    
    /// <summary>
    /// 点击当前按钮后触发的函数
    /// </summary>
	void OnClick()
    {
        // Non-null levelDate is the sign that another battle remains to be loaded.
        if (Assign.Instance().levelDate!=null)
        {
            if (FightReportFloor != null)
            {
                FightReportFloor.SetActive(false);
            }
            Assign.Instance().LoadBattle();
        }
        else
        {
            if (FightReportEnd!=null)
            {
                FightReportEnd.SetActive(true);
            }
        }
	}
}
