/*
 * Sets up an add-guard button. Start finds the Room on the "assignLogic" object if none was given.
 * For a guard-type button it disables the attached UIButton when that character's guard has no
 * unused copies left. It then creates an AssignLiving that carries the button's NPC type. Update
 * and OnClick have empty bodies, so Start does all the work here. BtnRemoveGuarder later reads the
 * adder field to find which slot to clear.
 */
using UnityEngine;

/// <summary>
///  按钮触发添加卫兵
/// </summary>
public class BtnAddGuarder : MonoBehaviour {
    /// <summary>
    ///  要替换的角色界面
    /// </summary>
    public UICharacter jl;
    /// <summary>
    ///  替换角色与房间级别的桥梁
    /// </summary>
    public AssignLiving adder;
    /// <summary>
    ///  当前按钮代表的N人类型
    /// </summary>
    public BaseStage.NPC_TYPE type;
    /// <summary>
    ///  房间逻辑
    /// </summary>
    public Room room { get; set; }
    /// <summary>
    ///  初始化
    ///  建立角色与房间级别的桥梁
    /// </summary>
	void Start () {
        // room can be set through the property before Start runs, so the scene lookup happens only
        // when it is still null.
        if (room == null)
        {
            GameObject _g = GameObject.Find("assignLogic");
            if (_g != null)
            {
                room = _g.GetComponent<Room>();
            }
        }
        if (jl == null)
        {
            // With no character view the method returns before adder is created, so adder stays
            // null; BtnRemoveGuarder checks for that and then does nothing.
            return;
        }
        switch (type)
        {
            // General-type buttons are never disabled here.
            case BaseStage.NPC_TYPE.将领: break;
            case BaseStage.NPC_TYPE.护卫:
                 // For example, a guard whose unuseCount is 0 leaves the button greyed out, while
                 // a count of 1 or more keeps it clickable.
                 if (Mansion.Main.GetGuard(jl.InstChar.bsc.name).unuseCount == 0)
                 {
                     UIButton _btn = GetComponent<UIButton>();
                     if (_btn != null)
                     {
                         _btn.isEnabled = false;
                     }
                 }
                break;
        }
        // adder is built after the disable check, so a disabled guard button still gets one.
        adder = new AssignLiving();
        adder.type = type;
	}
	
	/// <summary>
	///  每帧更新
	/// </summary>
	void Update () {
	}
    /// <summary>
    ///  按钮点击
    /// </summary>
    void OnClick()
    {
    }
}
