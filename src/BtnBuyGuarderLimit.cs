using UnityEngine;

/// <summary>
///  点击按钮来购买卫兵上限
/// </summary>
public class BtnBuyGuarderLimit : MonoBehaviour {
	/// <summary>
	///  属性初始化
	/// </summary>
	void Start () {
	}
	
	/// <summary>
	///  每帧更新
	/// </summary>
	void Update () {
	}

    /// <summary>
    ///  点击按钮
    /// </summary>
    void OnClick()
    {
    }
}
