/*
 * Provides a persistent overlay that shows a wait indicator from each server request until a reply
 * or a reconnect finishes. If the indicator stays up for ConnectTime seconds, it disconnects and
 * offers a reconnect. It also shows a progress bar while a scene loads asynchronously. Handlers
 * are attached to NetworkDispatcher in Start and detached in OnDestroy, and the object survives
 * scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
[AddComponentMenu("MM/ShareUI/Loading")]
public class UILoading : MonoBehaviour {

	public static UILoading Instance;

	void Awake()
	{
		Instance = this;
	}
	void OnDestroy()
	{
		Instance = null;
		// These removals mirror the additions in Start, so the dispatcher stops calling into this
		// destroyed component.
		NetworkDispatcher.Instance.OnSendRequestToServer -= new NetworkDispatcher.DgtSendRequestToServer(ShowLoading);
		NetworkDispatcher.Instance.OnRecieveRequestFromServer -= HideLoading;
		NetworkDispatcher.Instance.OnReconnectToServer -= ShowLoading;
		NetworkDispatcher.Instance.OnReconnectToServerFinish -= OnReconnectToServerFinish;
	}
	// Use this for initialization
	void Start () {
		// The object must survive the scene change that LoadScene triggers, or its progress bar
		// would vanish.
		DontDestroyOnLoad(gameObject);

		NetworkDispatcher.Instance.OnSendRequestToServer += new NetworkDispatcher.DgtSendRequestToServer(ShowLoading);
		NetworkDispatcher.Instance.OnRecieveRequestFromServer += HideLoading;
		NetworkDispatcher.Instance.OnReconnectToServer += ShowLoading;
		NetworkDispatcher.Instance.OnReconnectToServerFinish += new NetworkDispatcher.DgtSendRequestToServer(OnReconnectToServerFinish);

		Show(false);
		if (LoadObject != null)
		{
			LoadObject.SetActive(false);
		}
	}
	// Update is called once per frame
	void Update () {
		if (NetMsgObject != null)
		{
			// The countdown runs only while the indicator is visible. Each Show(true) restarts it,
			// so with ConnectTime 20 a timeout needs 20 seconds without a new request or a reply.
			if (NetMsgObject.activeInHierarchy && mRemainTime > 0.0f)
			{
				mRemainTime -= Time.deltaTime;

				if (mRemainTime <= 0.0f)
				{
					NetworkDispatcher.Instance.DisconnectGameServer();
					if (ObjNetReconnect != null)
					{
						ObjNetReconnect.SetActive(true);
					}
					else
					{
						// Without a reconnect prompt, an error is shown through UIShowMsgError
						// instead.
						UIShowMsgError.Instance.OnShowErrorInfo(9006);
					}
					Show(false);
				}
			}
		}
		
		if (mAsyncLoading != null)
		{
			if (!mAsyncLoading.isDone)
			{
				if (LoadObject != null && !LoadObject.activeInHierarchy)
				{
					LoadObject.SetActive(true);
				}
				if (SldLoading != null)
				{
					SldLoading.sliderValue = mAsyncLoading.progress;
				}
				if (ObjLoadBackground != null)
				{
					// The background is shown only while loading one of these three scene names.
					if (loadingScene.Equals("Chapter01")
						|| loadingScene.Equals("Jiangling")
						|| loadingScene.Equals("Battle"))
					{
						if (!ObjLoadBackground.activeInHierarchy)
						{
							ObjLoadBackground.SetActive(true);
						}
					}
					else
					{
						if (ObjLoadBackground.activeInHierarchy)
						{
							ObjLoadBackground.SetActive(false);
						}
					}
				}
			}
			else
			{
				// mAsyncLoading stays set after completion, so this branch keeps the bar hidden on
				// later frames.
				if (LoadObject != null && LoadObject.activeInHierarchy)
				{
					LoadObject.SetActive(false);
				}
			}
		}
	}

	private float mRemainTime;
	public float ConnectTime = 20.0f;
	public bool IsShow()
	{
		if (NetMsgObject != null)
		{
			return NetMsgObject.activeInHierarchy;
		}
		return false;
	}
	/// <summary>
	/// Showing arms the timeout with ConnectTime, and hiding disarms it.
	/// </summary>
	public void Show(bool enable)
	{
		if (NetMsgObject != null)
		{
			NetMsgObject.SetActive(enable);
		}
		if (enable)
		{
			mRemainTime = ConnectTime;
		}
		else
		{
			mRemainTime = 0.0f;
		}
	}

	public AsyncOperation mAsyncLoading;
	public UISlider SldLoading;

	public GameObject LoadObject;
	public GameObject ObjLoadBackground;
	public GameObject NetMsgObject;
	public GameObject ObjNetReconnect;
	
	public void ShowLoading()
	{
		Instance.Show(true);
	}
	public void HideLoading()
	{
		// Every reply received hides the overlay.
		Instance.Show(false);
	}
	/// <summary>
	/// After a reconnect, the stored login values from UIServerList are resubmitted for a reconnect
	/// check.
	/// </summary>
	private void OnReconnectToServerFinish()
	{
		Instance.Show(false);
		CharacterMsg.Instance().SubmitCheckReconnect(UIServerList.sServerID, UIServerList.sVersion
		                                             , UIServerList.sdkType, UIServerList.userName, UIServerList.password);
	}

	public IEnumerator Load(string name)
	{
		mAsyncLoading = Application.LoadLevelAsync(name);
		
		yield return mAsyncLoading;
	}

	string loadingScene = string.Empty;
	/// <summary>
	/// The level is saved first. Reloading the current scene, or loading "denglu", is synchronous
	/// with no progress bar. Any other scene loads through the coroutine, and loadingScene records
	/// its name for the background choice.
	/// </summary>
	public void LoadScene(string name)
	{
		Assign.Instance().SaveLevel();

		loadingScene = string.Empty;
		if(Application.loadedLevelName.Equals(name) || name.Equals("denglu"))
		{
			Application.LoadLevel(name);
		}
		else
		{
			StartCoroutine(Load(name));
			loadingScene = name;
		}
	}
	/// <summary>
	/// Returns true when no async load has started or the last one is done.
	/// </summary>
	public bool IsLoadingComplete()
	{
		if (mAsyncLoading != null)
		{
			if(!mAsyncLoading.isDone)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Hides the reconnect prompt once a reconnect has been requested.
	/// </summary>
	void Reconnect()
	{
		NetworkDispatcher.Instance.ReconnectGameServer();
		if (ObjNetReconnect != null)
		{
			ObjNetReconnect.SetActive(false);
		}
	}
}
