using UnityEngine;
/// <summary>
/// 按钮进入PVP关卡
/// </summary>
public class BtnPvP : MonoBehaviour {
    /// <summary>
    /// Both fields are looked up at start; clicking only requests the PvP list.
    /// </summary>
    GameObject stagedate;
    GameObject characterdate;
    /// <summary>
    /// 属性初始化
    /// </summary>
    void Start () {
        stagedate = GameObject.Find("StageDate");
        characterdate = GameObject.Find("CharacterDate");
	}
	
	/// <summary>
	/// 每帧更新
	/// </summary>
	void Update () {
	
	}

    /// <summary>
    /// 进入PVP
    /// </summary>
    void OnClick()
    {
        // 请求PVP战斗列表
        FightMsg.Instance().SubmitPVPGetList();
    }
}
