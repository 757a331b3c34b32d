using UnityEngine;

/// <summary>
/// 大厅主界面xiandan按钮
/// </summary>
public class Lobby_xiandan :MonoBehaviour {
    
    /// <summary>
    /// 初始化xiandan模块
    /// </summary>
	void Start () {
	}
	
    /// <summary>
    /// 每一帧更新
    /// </summary>
	void Update () {
	
	}
    
    /// <summary>
    /// 点击xiandan时
    /// </summary>
    void OnClick()
    {
    }
}
