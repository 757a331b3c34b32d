/*
 * Sets up a root object that survives scene loads. It initialises the message handlers, opens the
 * "denglu" scene, pumps the network dispatcher every frame and shows the top bar only in a fixed
 * list of scenes. When the app is paused, it schedules local notifications for when stamina and
 * the stove's stock will be full. Battle results go to the report window, and OnDestroy
 * unsubscribes, destroys the handlers and disconnects.
 */
using UnityEngine;
using System;

public class UIPrepareGame : MonoBehaviour
{
    public static UIPrepareGame Instance;

    public Color[] QualityColor = new Color[5];
    GameObject mTopData;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Keeps this object, and so its per-frame network pump, alive across scene loads.
        DontDestroyOnLoad(gameObject);

        NetMsgError.Instance().Init();
        FightMsg.Instance().Init();
        CharacterMsg.Instance().Init();
        PurchasetMsg.Instance().Init();
        CommunicationMsg.Instance().Init();

        Input.multiTouchEnabled = false;

        mTopData = GameObject.Find("TopDate");

        ShowTopData(false);

		UILoading.Instance.LoadScene ("denglu");
        
        Room.BattleOverEvent += BattleOver;
    }

    void OnDestroy()
    {
        Room.BattleOverEvent -= BattleOver;

        FightMsg.Instance().Destroy();
        CharacterMsg.Instance().Destroy();
        PurchasetMsg.Instance().Destroy();
        CommunicationMsg.Instance().Destroy();

        NetworkDispatcher.Instance.DisconnectGameServer();

        Instance = null;
    }
	/// <summary>
	/// /监听应用退出
	/// </summary>
	void OnApplicationQuit ()
	{
	}
	void OnApplicationPause (bool paused)
	{
		if (paused) {
			PushAction ();
			PushStove ();
		} else {
		}
	}

    // Update is called once per frame
    void Update()
    {
        // Network messages are processed from this Update once per frame.
        NetworkDispatcher.Instance.Update();

        if (Application.loadedLevelName.Equals("Lobby")
            || Application.loadedLevelName.Equals("Bufang")
            || Application.loadedLevelName.Equals("Huodong-meizixiulian")
            || Application.loadedLevelName.Equals("Youjian")
            || Application.loadedLevelName.Equals("PVP")
            || Application.loadedLevelName.Equals("Jiangling")
            || Application.loadedLevelName.Equals("Huodong")
            || Application.loadedLevelName.Equals("Danfang")
            || Application.loadedLevelName.Equals("Jiangling-zhaomu")
            || Application.loadedLevelName.Equals("Huodong-duojin")
            || Application.loadedLevelName.Equals("Dilao")
            || Application.loadedLevelName.Equals("Qiandao"))
        {
            ShowTopData(true);
        }
        else
        {
            ShowTopData(false);
        }
    }

    public void ShowTopData(bool enable)
    {
        // SetActive is called only when the state changes, since Update calls this every frame.
        if (mTopData != null && mTopData.activeInHierarchy != enable)
        {
            mTopData.SetActive(enable);
        }
    }

    void BattleOver(BaseStage.BATTLE_TYPE type, FightReport report)
    {
        UIFightReport.Show(type, report);
    }

	/// <summary>
	/// 推送Action信息
	/// </summary>
	public void PushAction(){
		if(Mansion.Main != null){
			// 行体力
			ActionData data = Mansion.Main.actionData;
			TimeSpan tSpan = DateTime.Now - data.lastUseTime;
			float needTime = data.raiseTime;
			// Estimates current stamina without a server call. Example: curNum 50, 1 point per 6
			// minutes and 30 minutes since lastUseTime give 55. With maxNum 100, the notice is set
			// 45/1*6 = 270 minutes ahead and passed as 16200.
			float cutNum = data.curNum+(float)tSpan.TotalMinutes/needTime*data.raiseNum;
			if(cutNum<data.maxNum){
				float time = (data.maxNum-cutNum)/data.raiseNum*data.raiseTime;
				SDKPluginWrapper.Instance.pushNotification("体力恢复","体力已经恢复满,快来继续战斗了!",time*60,100);
			}
		}
	}

	public void PushStove(){
		if (Mansion.Main != null && Mansion.Main.PillDevice != null) {
			HouseDevice device = Mansion.Main.PillDevice;
			// Hours elapsed times productivity plus the stored count, truncated. For example, 2.5
			// hours at 10 per hour over 5 gives 30; with countMax 100 the notice is 7 hours ahead
			// and passed as 25200.
			uint curCount = (uint)((DateTime.Now-device.lastTime).TotalHours*device.productivity
				+device.curCount);
			if(curCount<device.countMax){
                float time = (float)(device.countMax-curCount)/(float)device.productivity;
				SDKPluginWrapper.Instance.pushNotification("仙炉已满","仙石已经存满了,快来收取!",time*60*60,200);
			}
		}
	}
}
