/*
 * Ends a battle from a button. Start hides the parent when the mansion level is below 3. OnClick
 * calls Treat only while TreatOnClick is true. Treat saves the room result and then acts on the
 * battle type: PVP sends a PVP-over message listing each formation hero at full life, and the
 * other listed types reload the last level. Treat always clears levelDate at the end. OnStroyEnd
 * reports a PVE result when story mark 1000 ends.
 */
using UnityEngine;

/// <summary>
///  治疗城墙逻辑类
/// </summary>
public class BtnTreatLogic : MonoBehaviour 
{
    private FightResultPVP result;    

    /// <summary>
    /// 单例对象
    /// </summary>
    private static BtnTreatLogic m_Instance = new BtnTreatLogic();

    /// <summary>
    /// 得到单例对象
    /// </summary>
    /// <returns></returns>
    public static BtnTreatLogic Instance()
    {
        return m_Instance;
    }
	// Use this for initialization
	void Awake () 
	{
        result = new FightResultPVP();
    }
	
	void Start () 
    {
        // For example, at level 2 the whole parent object, this button included, is deactivated.
        if(Mansion.Main.lv < 3)
            this.transform.parent.gameObject.SetActive( false );
    }
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    private static float delaytime = 0;
    /// <summary>
    /// 可以点击，触发Treat
    /// </summary>
    public bool TreatOnClick = false;

    void OnClick()
    {
        // 如果可以点击
        if (TreatOnClick)
        {
            // TreatOnClick starts false, so clicks do nothing until other code sets it.
            Treat();
        }        
    }

    /// <summary>
    /// 执行治疗
    /// </summary>
    public void Treat()
    {
        // A fresh result on each call keeps heroes from earlier calls out of formations.
        result = new FightResultPVP();

        // The result is saved before the type switch, so every battle type saves it.
        Room.Instance().SaveResult( true );

        switch ( Assign.Instance().Battletype )
        {
            case BaseStage.BATTLE_TYPE.PVP:
                   foreach (string heroname in Mansion.Main.Formation)
                   {
                       // Empty names mark unused formation slots and are left out.
                       if (heroname == string.Empty)
                       {
                           continue;
                       }

                       FightResult.HeroInfo f;
                       f = new FightResult.HeroInfo();
                       f.name = Mansion.Main.GetHero( heroname ).bsc.name;
                       // The cast to ushort keeps only the low 16 bits, so a maximum life of 70000
                       // would be sent as 4464.
                       f.HP = (ushort)Mansion.Main.GetHero( heroname ).GetMaxValue( BaseCharacter.ATTI_TYPE.生命 );
                       result.formations.Add( f );
                   }
                   // The PVP result also carries the room's OldFace list, set just before
                   // submitting.
                   result.FirstFaceNpces = Room.Instance().OldFace;
                   FightMsg.Instance().SubmitPVPOver( false, result );
                break;
            case BaseStage.BATTLE_TYPE.排行榜:
               Assign.Instance().LoadLastLevel();
               break;
            case BaseStage.BATTLE_TYPE.PVE:
                Assign.Instance().LoadLastLevel();
                break;
            case BaseStage.BATTLE_TYPE.智勇夺金:
                Assign.Instance().LoadLastLevel();
                break;
            case BaseStage.BATTLE_TYPE.征募卫兵:
                Assign.Instance().LoadLastLevel();
                break;
            case BaseStage.BATTLE_TYPE.测试布防:
                Assign.Instance().LoadLastLevel();
                break;
        }

        // levelDate is cleared for every type, including any type the switch does not list.
        Assign.Instance().levelDate.Clear();
    }

    /// <summary>
    /// 剧情章节结束之后执行，用于货袋结算显示
    /// </summary>
    /// <param name="mark">剧情章节的ID</param>
    private void OnStroyEnd(uint mark)
    {
        // Only mark 1000 triggers the submit, and the handler then unsubscribes itself; other
        // marks leave it subscribed.
        if (mark == 1000)
        {
            // The stage key is parsed with byte.Parse, which throws unless it is a whole number
            // from 0 to 255.
            FightMsg.Instance().SubmitPVEOver(UIMapListTitle.CurMap.TitleIndex, byte.Parse(Assign.Instance().CurStagte.stage.key),Assign.Instance().CurStagte.stage.floor, false, Room.Instance().FightResult );

            UIStory.Instance.OnStoryEnd -= OnStroyEnd;
        }

    }
}
