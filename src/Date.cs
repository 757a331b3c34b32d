/*
 * Holds the game's shared state as static lists of characters and items, plus one instance that
 * shows a "communicating" box, queues unlock callbacks and routes fight reports. Creating a Date
 * resets every static field, and the static m_Instace initializer does that once when the type is
 * first used. CreateConnectMsgBox stores the box it makes in m_Msgbox, and DestoryConnectMsgBox
 * destroys that same object. SubmitUnlockGuarder queues a callback before sending the request, and
 * UnlockGuarder later runs it. ReceiveReport either ends the wait through Room or builds and loads
 * the next stage.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class Date
{
    public static int playProgress = 0;

    public static List<InstCharacter> Heroes;
    public static List<InstCharacter> Livings;
    public static List<InstCharacter> Livings_Idel;
    public static List<InstCharacter> Prisons;
    public static List<InstCharacter> Teachers;
    public static List<InstCharacter> Doctors;
    public static List<InstCharacter> GoldMaker;
    public static List<InstCharacter> CrystalMaker;
    public static List<InstCharacter> Magician;
    public static bool hasKey; 
    public static List<ItemDate.BaseItem> Items;
    public static InstCharacter Player;//玩家
    public static BaseStage CurStage = null; //当前在玩的关卡
    public static InstCharacter curHero = null;//当前选择的英雄
    public static InstCharacter[] curMagicians;//营中装备的学生
     
    public static bool SkipPlay;		//引导用

    /// <summary>
    /// Runs when m_Instace is initialized; any later new Date() would replace every shared list and
    /// flag again.
    /// </summary>
    public Date()
    {
        hasKey = false;
        Heroes = new List<InstCharacter>();
        Livings = new List<InstCharacter>();
        Livings_Idel = new List<InstCharacter>();
        Prisons = new List<InstCharacter>();
        Teachers = new List<InstCharacter>();
        Doctors = new List<InstCharacter>();
        GoldMaker = new List<InstCharacter>();
        CrystalMaker = new List<InstCharacter>();
        Magician = new List<InstCharacter>();
        Items = new List<ItemDate.BaseItem>();
        Player = new InstCharacter();
        // Six fixed slots, all null until filled.
        curMagicians = new InstCharacter[6];
        SkipPlay = true;
    }

    /// <summary>
    /// 方法
    /// </summary>
    private static Date m_Instace = new Date();
	public static Date Instance()
    {
        return m_Instace;
    }
    GameObject m_Msgbox;
    public void CreateConnectMsgBox()
    {
        // With no Panel_Mask in the scene no box is made, and m_Msgbox keeps whatever it held
        // before.
        if (GameObject.Find("Panel_Mask") == null)
        {
            return;
        }
        m_Msgbox = UnityEngine.Object.Instantiate(Resources.Load("MessageBox")) as GameObject;
        m_Msgbox.transform.parent = GameObject.Find("Panel_Mask").transform;
        m_Msgbox.transform.localScale = new Vector3(1,1,1);
        m_Msgbox.transform.localPosition = new Vector3(0,0,0);
        Msgbx msgbox = m_Msgbox.GetComponent<Msgbx>();
        msgbox.Title.text = string.Empty;
        msgbox.Msg.text = "通信中";
        // The confirm button is hidden, so the box is removed through DestoryConnectMsgBox, which
        // destroys the stored m_Msgbox.
        msgbox.BtnComfirm.SetActive(false);
    }
    public void DestoryConnectMsgBox()
    {
        UnityEngine.Object.Destroy(m_Msgbox);
        m_Msgbox = null;
    }
    //提交请求做数据同步后解锁英雄
    public delegate void SEND_INT(uint v);
    public delegate void SEND_VOID();
    public SEND_INT GetCrystal = null;
    public SEND_VOID Unlock = null;
    public void SubmitUnlockGuarder(string Name,SEND_VOID unlck)
    {
        // Uses += rather than =, so callbacks from several submissions pile up and all of them run
        // on the next UnlockGuarder.
        Unlock += unlck;
        PurchasetMsg.Instance().SubmitUnlockGuard(Name);

    }
    public void UnlockGuarder()
    {
        if(Unlock != null)
        {
            Unlock();
            // Cleared after invoking so each queued callback runs once.
            Unlock = null;
        }
    }
    public FightReport FTreport = null;
    public void ReceiveReport(FightReport report)
    {
        // Stored even when null, so FTreport always holds the latest report received.
        FTreport = report;
        // A null report or one without a next stage ends the wait through DelayOver; only a report
        // with nextStage builds a stage and loads battle.
        if (report == null)
        {
            Room.Instance().DelayOver();
            return;
        }
        if (report.nextStage == null)
        {
            Room.Instance().DelayOver();
            return;
        }
        Assign.Instance().CreateStage(report.nextStage);
        Assign.Instance().LoadBattle();
    }
   
    public int CriticalExpense = 3;
    public int BlockExpense = 6;
}
