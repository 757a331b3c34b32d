/*
 * Bridges the game to a native Android activity, and most calls return false when no Java object
 * is held. Awake publishes the component as Instance. On Android, Start fetches the current
 * activity through init. Native callbacks only parse results and set fields; Update then acts on
 * them on the next frame. It enters the server list after login and resubmits a completed payment
 * every ten seconds while paymentSuccessful stays true. The Android back key is routed to onBack
 * through an NGUI notification.
 */
using UnityEngine;

[AddComponentMenu("MM/SDKPluginWrapper")]
public class SDKPluginWrapper : MonoBehaviour
{	
	/// <summary>
	/// This is the current Unity activity. It is released by dispose and is null off Android.
	/// </summary>
	private AndroidJavaObject wrapperObj;
	public delegate void queryCBFunc(bool ret, object data);
	protected queryCBFunc tmpCBFunc = null;

	/// <summary>
	/// This holds the most recently awakened instance and is cleared when that instance is
	/// destroyed.
	/// </summary>
	public static SDKPluginWrapper Instance = null;
	/// <summary>
	/// loginCBFunc sets this flag, and Update consumes it, so the server list is entered from the
	/// game loop.
	/// </summary>
	bool loginCb = false;
    public bool paymentSuccessful { set; get; }
    /// <summary>
    /// This counts down in Update. The first resubmit comes two seconds after buyGoodsCBFunc, and
    /// later ones come every ten seconds.
    /// </summary>
    float updatePaymentRetTime = 0;
	string paymentSerial = string.Empty;
	
	static string sdkType;
	static string memberId;
	static string token;
	
	// member methods
	void Awake() 
	{	
		Instance = this;
	}
	void Start()
	{
        if (Application.platform == RuntimePlatform.Android)
        {
            init("com.conf.name", "appid");
        }
        paymentSuccessful = false;
    }
	void OnDestroy()
	{
		// Disposing first asks the native side to clean up, then drops the Java reference.
		dispose();
		Instance = null;
	}
	void Update()
	{
		if (loginCb)
		{
			loginCb = false;
			UIServerList.Instance.Enter();
		}
        if (paymentSuccessful)
        {
            updatePaymentRetTime -= Time.deltaTime;
            if (updatePaymentRetTime <= 0)
            {
                updatePaymentRetTime = 10;
                // For example, a callback of "S1,true" submits S1 about 2 seconds later, then
                // again every 10 seconds until something clears the flag.
                PurchasetMsg.Instance().SubmitPaymentComplete(paymentSerial);
            }
        }

        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            //当用户按下手机上的返回键时需要响应的处理
            UICamera.Notify(gameObject, "onBack", null);
        }
	}
	
	// exported methods
	public bool init(string unity_bundle_id, string app_id)
	{		
		// Any previously held Java object is released before a new one is fetched, so repeated
		// init calls do not leak references.
		dispose();

		// init the native java wrapper
		if (Application.platform == RuntimePlatform.Android)
		using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{			
			wrapperObj = player.GetStatic<AndroidJavaObject>("currentActivity");
		}

		return true;
	}
		
	public void dispose()
	{
		if (wrapperObj != null)
		{
			wrapperObj.Call("dispose");	
			wrapperObj.Dispose();
			wrapperObj = null;
		}
	}
	
	// listening to the java wrapper class
	void msgReceiver(string msg)
	{
	}

	public bool isSessionAvailable()
	{
		if (wrapperObj == null) return false;
		
		return wrapperObj.Call<bool>("isSessionOpened");
	}
	
	public string getHashKey()
	{		
		string hashKey = wrapperObj != null ? wrapperObj.Call<string>("getHash") : null;
		
		// A null or empty native answer is replaced by a fixed text, so callers never get null.
		if (string.IsNullOrEmpty(hashKey))
			hashKey = "package name not found";

		return hashKey;
	}

	public bool invokeQuery(string fql, queryCBFunc pcbfunc)
	{	
		// The callback is stored even when the call cannot be sent.
		tmpCBFunc = pcbfunc;
		
		if (wrapperObj != null )
		{
			wrapperObj.Call("invokeQuery", fql);
			return true;
		}
		else return false;
	}
	
	public bool sendRequest(string msg)
	{	
		if (wrapperObj != null )
		{
			wrapperObj.Call("sendRequest", msg);
			return true;
		}
		else return false;	
	}
	
	public void onBack()
	{
		if (wrapperObj != null)
		{
			wrapperObj.Call("onBackPressed");
		}
	}
	
	//  ========================================
	// interface with SDK
	//  ========================================
	public bool login()
	{
		if (wrapperObj != null)
		{
			wrapperObj.Call("login");
			return true;
		}
		return false;	
	}
	public void loginCBFunc(string ret)
	{
		// Expects at least three comma-separated fields: SDK type, member id, token. Shorter input
		// is ignored and leaves the earlier values.
		string[] strs = ret.Split(',');
		if (strs.Length < 3) return;
		sdkType = strs[0];
		memberId = strs[1];
		token = strs[2];
		// These values are copied into UIServerList's static login fields before loginCb triggers
		// Enter.
		UIServerList.sdkType = sdkType;
		UIServerList.userName = memberId;
		UIServerList.password = token;
		loginCb = true;
	}

	public bool logout()
	{
		if (wrapperObj != null)
		{
			wrapperObj.Call("logout");
			return true;
		}
		return false;
	}
	
	public bool switchAccount()
	{
		if (wrapperObj != null)
		{
			wrapperObj.Call("switchAccount");
			return true;
		}
		return false;	
	}

	public bool payment()
	{
		if (wrapperObj != null)
		{
			wrapperObj.Call("payment");
			return true;
		}
		return false;	
	}
		
	//buyGoods
	public bool buyGoods (string userName, string charName, string charId, string serial, string goodsName, int count, double price)
	{
		if (wrapperObj != null)
		{
			wrapperObj.Call("buyGoods", userName, charName, charId, serial, goodsName, count, price);
			return true;
		}
		return false;
	}
    public void buyGoodsCBFunc(string ret)
    {
        // Expects "serial,flag". bool.Parse accepts True or False in any letter case and throws
        // FormatException on anything else.
        string[] strs = ret.Split(',');
        if (strs.Length < 2) return;
        paymentSerial = strs[0];
        paymentSuccessful = bool.Parse(strs[1]);
        // The timer is restarted so the first completion report is sent two seconds after this
        // callback.
        updatePaymentRetTime = 2;
    }

	public bool userCenter()
	{
		if (wrapperObj != null)
		{
			wrapperObj.Call("userCenter");
			return true;
		}
		return false;	
	}
	
	public bool userInfo()
	{
		if (wrapperObj != null)
		{
			wrapperObj.Call("userInfo");
			return true;
		}
		return false;	
	}
	
	public bool antiAddiction()
	{
		if (wrapperObj != null)
		{
			// This sends the uid and token currently stored on UIServerList, not any passed
			// arguments.
			wrapperObj.Call("antiAddiction", UIServerList.uid, UIServerList.token);
			return true;
		}
		return false;	
	}
	public bool setUserInfo(string uid, string accessToken)
	{
		if (wrapperObj != null)
		{
			wrapperObj.Call("setUserInfo", uid, accessToken);
			return true;
		}
		return false;	
	}
	
	public bool setCharacterInfo(string charName, string charId, string serverName, int lv, int vipLv, long gold, string partyName)
	{
		if (wrapperObj != null)
		{
			wrapperObj.Call("setCharacterInfo", charName, charId, serverName, lv, vipLv, gold, partyName);
			return true;
		}
		return false;	
	}

    public bool pushNotification(string title, string context, double delaySeconds, long id)
    {
        if (wrapperObj != null)
        {
            wrapperObj.Call("push", title, context, delaySeconds, id);
            return true;
        }
        return false;
    }
    public void queryPush(string context)
    {
        // When the prepare-game screen exists, a push query refreshes its action and stove state.
        if (UIPrepareGame.Instance != null)
        {
            UIPrepareGame.Instance.PushAction();
            UIPrepareGame.Instance.PushStove();
        }
    }
}
