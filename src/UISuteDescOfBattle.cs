/*
 * Each frame rewrites the desc label with a warning about quitting mid-battle, chosen by Assign's
 * current battle type. In PVP it also hides the cancel button once PvPTime.PvPLevelTime is -1 and
 * shows it again otherwise. The gold amount and the floor number are read live on every refresh.
 */
using UnityEngine;

public class UISuteDescOfBattle : MonoBehaviour {
    public UILabel desc;
    public GameObject BtnCancel;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // Rewriting every frame keeps the gold count, floor and PVP timeout state up to date.
        updateText();
	}

    void updateText()
    {
        if( null != desc )
        {
            switch( Assign.Instance().Battletype )
            {
                case BaseStage.BATTLE_TYPE.征募卫兵:
                    // The [ff3b3b]...[-] markers are NGUI colour tags, so the enclosed text is
                    // shown in that colour.
                    desc.text = "注意：中途退出会导致本次战斗内收集的[ff3b3b]卫兵会消失[-]！";
                    break;
                case BaseStage.BATTLE_TYPE.智勇夺金:
                    desc.text = "注意：中途退出算失败，已获得黄金" + Room.Instance().FightResult.money.ToString() + "会消失！";
                    break;
                case BaseStage.BATTLE_TYPE.PVE:
                    desc.text = "注意：中途退出算失败，将领没有经验，捡到的东西会消失！";
                    break;
                case BaseStage.BATTLE_TYPE.PVP:
                    // -1 is the value that switches the text to the time-out message and hides
                    // cancel; any other value shows cancel again.
                    if( -1 == PvPTime.PvPLevelTime )
                    {
                        desc.text = "掠夺时间已到[ff3b3b]掠夺失败[-]！";
                        if( null != BtnCancel )
                        {
                            BtnCancel.SetActive( false );
                        }
                    }
                    else
                    {
                        desc.text = "注意：中途退出会导致[ff3b3b]掠夺失败[-]！";
                        if( null != BtnCancel )
                        {
                            BtnCancel.SetActive( true );
                        }
                    }
                    break;
                case BaseStage.BATTLE_TYPE.排行榜:
                    desc.text = "注意：中途退出算失败，当前冲到[ff3b3b]" + Assign.Instance().CurStagte.stage.floor.ToString() + "[-]层！";
                    break;
                // Battle types with no case of their own, such as 测试布防, get this general warning.
                default:
                    desc.text = "注意：中途退出会导致本次战斗内收集的[ff3b3b]金钱及将魂会消失[-]！";
                    break;
            }
        }
    }
}
