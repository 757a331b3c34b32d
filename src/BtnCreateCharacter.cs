/*
 * Runs character creation. Update copies a pending name from the static RandomName into the name
 * label once and then clears it. OnClick stores the label text as the player name and submits a
 * create-mansion request. An empty name or the placeholder shows error 9011 instead. The static
 * helpers open the tutorial level or load the lobby.
 */
using UnityEngine;

public class BtnCreateCharacter : MonoBehaviour {
    public UICheckbox CbMale;
    public UICheckbox CbFemale;
    public UILabel LbName;

    /// <summary>
    /// Works as a one-shot slot: any non-empty value is written to the label on the next Update and
    /// then cleared.
    /// </summary>
    public static string RandomName = string.Empty;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        if( false == string.IsNullOrEmpty( RandomName ) )
        {
            if( null != LbName )
            {
                LbName.text = RandomName;
            }
            // Clearing right after the copy applies each name only once, so later edits in the
            // label are not overwritten on the next frame.
            RandomName = string.Empty;
        }
	}

    void OnClick()
    {
        string _name = LbName.text;
        // The placeholder must match exactly, including the two spaces, to be rejected.
        if( ( _name != string.Empty ) && ( _name != "Input  Name ...." ) )
        {
            Date.Player.name = LbName.text;
            CharacterMsg.Instance().SubmitCreateMansion( Date.Player.name );
        }
        else
        {
            UIShowMsgError.Instance.OnShowErrorInfo( 9011 );
        }
    }

    /// <summary>
    ///  进入新手关卡   
    /// </summary>
    public static void EnterXinshou()
    {
        // GameObject.Find only finds active objects, but Transform.FindChild also finds inactive
        // children, so "guanqia" can start hidden and be switched on here.
        GameObject target = GameObject.Find("xinshouguanqia").transform.FindChild("guanqia").gameObject;
        if( target != null )
        {
            target.SetActive( true );
        }
    }

    /// <summary>
    ///  进入游戏大厅
    /// </summary>
    public static void EnterLobby()
    {
        // The player name is copied from the mansion and the level is saved before the scene load
        // starts.
        Date.Player.name = Mansion.Main.name;
        Assign.Instance().SaveLevel();
        UILoading.Instance.LoadScene( "Lobby" );
        UIPrepareGame.Instance.ShowTopData( true );
        UIPrimerMgr.Instance().Init();
    }
    /// <summary>
    /// 随机得到一个名子
    /// </summary>
    private void GetRandomName()
    {
        if( ( CbMale == null ) || ( CbFemale == null ) )
        {
            return;
        }
        // If both boxes are checked the male request wins; if neither is checked no request is
        // sent.
        if( CbMale.isChecked )
        {
            CharacterMsg.Instance().SubmitGetRandomName( true );
        }
        else if( CbFemale.isChecked )
        {
            CharacterMsg.Instance().SubmitGetRandomName( false );
        }
    }
}
