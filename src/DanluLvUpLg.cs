/*
 * Holds inspector references for a level-up dialog showing current and next level values,
 * requirements and a confirm button, plus two callback slots; Start calls InitDlg once.
 */
using UnityEngine;

public class DanluLvUpLg : MonoBehaviour {


    /// <summary>
    /// Parameterless callback type used by the Init and Reg slots.
    /// </summary>
    public delegate void CallBack();

    CallBack Init;

    public CallBack Reg;

    public GameObject CurLv;
    public GameObject CurPreduce;
    public GameObject CurVolume;
    public GameObject CurIcon;

    public GameObject NextLv;
    public GameObject NextPreduce;
    public GameObject NextVolume;
    public GameObject NextIcon;

    public GameObject NeedName;
    public GameObject NeedLv;
    public GameObject NeedGold;

    public GameObject BtnLvup;

    public ItemDate.BaseItem CurDanlu;

    public InstCharacter Maker;

	// Use this for initialization
	void Start () {
        InitDlg();
	}
	
	// Update is called once per frame
	void Update () {

    }

    void IsComfirm()
    {
        
    }

    void InitDlg()
    {
        
    }
}
