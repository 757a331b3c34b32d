/*
 * Removes a guard when clicked. Start finds the Room on "assignLogic" if none was given. OnClick
 * acts only when the character is GUARDERING and both the paired add button and the room are
 * present. It takes the slot index from the add button's AssignLiving and asks the room to remove
 * the character there.
 */
using UnityEngine;

/// <summary>
///  点击按钮移除卫兵
/// </summary>
public class BtnRemoveGuarder : MonoBehaviour {
    public Room room;
    public UICharacter jl;
    public BtnAddGuarder ad;
    /// <summary>
    ///  初始化房间
    /// </summary>
	void Start () {
        if (room == null)
        {
            GameObject _g = GameObject.Find("assignLogic");
            if (_g != null)
            {
                room = _g.GetComponent<Room>();
            }
        }
	}

	/// <summary>
	///  每帧检查
	/// </summary>
	void Update () {
	}
    /// <summary>
    ///  点击移除卫兵
    /// </summary>
    void OnClick()
    {
        if (jl.InstChar.state == InstCharacter.STATE.GUARDERING && ad != null && room != null)
        {
            // adder is null when the paired add button's Start returned early, and the check below
            // then skips removal.
            AssignLiving _assign = ad.GetComponent<BtnAddGuarder>().adder;
            if (_assign != null)
            {
                // The state changes to FREE only when RemoveGuarder reports success; on failure
                // the character stays GUARDERING.
                if (room.RemoveGuarder(_assign.index, jl.InstChar))
                {
                    jl.InstChar.state = InstCharacter.STATE.FREE;
                }
            }
        }
    }
}
