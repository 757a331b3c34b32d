/*
 * Checks the update server for a newer resource version, downloads the listed asset bundles and
 * records the new version in a local config.xml. Start picks the server and storage paths for each
 * platform, begins two bundle downloads (a server list and a resource config) and loads the local
 * config. Update then steps through UPDATESTATE: it reads the server data, reads the local
 * version, compares the two, downloads the bundles one by one, saves the version and hides the
 * update UI. Failures lead to 网络异常, which restarts the downloads and retries. LoadFx then serves
 * assets from the downloaded bundles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System;

public class LoadAsssets : MonoBehaviour 
{
	private static LoadAsssets m_LoadAss;
	/// <summary>
	/// Returns the instance stored in Awake; this is null before any instance has woken.
	/// </summary>
	public static LoadAsssets Instance()
	{
		return m_LoadAss;
	}

	/// <summary>
	/// One bundle listed in the server config. IsStart and IsDone let Update download the bundles
	/// strictly one after another.
	/// </summary>
	public class GameResouce
	{
		public string Name;
		public string RoleName;
		public int Version;
		public int Size;
		public string URL = string.Empty;
		public WWW ResObj;
		public GameDate.ResType Type;
		public bool IsDone;
		public bool IsStart;
	}

	public static string PathURL;
	public UILabel Lb_state;
	WWW XmlFile;
	WWW XmlXSJC;
	WWW ResFx;
	WWW ResCharacter;
	WWW ResItem;
	WWW ResUI;
	WWW CurrentDownLoadRes;
	
	WWW MyXmlFile;
	WWW ResScence;
	XmlDocument MyXml;
	XmlDocument ServerXml;
	public string ServerList;
	public int myVersion = -1;
	public int ServerVersion = -1;
	private string configXml;
	string XmlURL;

	public GameObject UpdateRoot;
	public UISlider UpdateProgress;
	public UILabel FileCount;
	public UILabel PacketSize;
	public UILabel ResourceNo;
	bool needUpdate;
	int FxSize;
	int RoleSize;
	int UiSize;
	int ItemSize;
	int ScenceSize;
	int CurrentSz;
	string XsjcURL;
	List<GameResouce> GameRes_ls;
	/// <summary>
	/// Counts passes through 检查更新 that find the server data missing; on the third pass the state
	/// moves to 网络异常.
	/// </summary>
	ushort FailCount;
	System.IO.FileInfo fileinfo;
	float delayTime = 0.0f;
	bool testMode = false;
	string UpdateServerURL;
	/// <summary>The update server's address: a setting, which the start points at its own machine.</summary>
	public static string UpdateServerAddress = "http://203.0.113.10/";
	public UPDATESTATE state;
	void Awake ()
	{
		m_LoadAss = this;
		ServerVersion = -1;
		myVersion = -1;
		state = UPDATESTATE.获取服务器版本;
	}
	// Use this for initialization
	void Start () 
	{		
		FailCount = 0;
		MyXml = new XmlDocument();
		XmlURL = string.Empty;
		XsjcURL = string.Empty;
		if(testMode)
		{
			UpdateServerURL = "http://203.0.113.10:8001/";
		}
		else
		{
			UpdateServerURL = UpdateServerAddress;
		}
		
		// Each listed platform gets its own folder on the server; any other platform only sets
		// PathURL and keeps both bundle URLs empty.
		if(Application.platform == RuntimePlatform.Android)
		{
			UpdateServerURL += "Android/";
			PathURL = Application.persistentDataPath;
			XmlURL = UpdateServerURL + "config.assetbundle";
			XsjcURL = UpdateServerURL + "server.assetbundle";
		}		
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			UpdateServerURL += "IPhone/";
			XmlURL = UpdateServerURL + "config.assetbundle";
			XsjcURL = UpdateServerURL + "server.assetbundle";
			PathURL = Application.dataPath + "/Raw/";	
		}		
		else if(Application.platform == RuntimePlatform.WindowsEditor)
		{
			
			UpdateServerURL += "Win/";
			XmlURL = UpdateServerURL + "config.assetbundle";
			XsjcURL = UpdateServerURL + "server.assetbundle";
			PathURL = Application.dataPath + "/StreamingAssets/";	
		}		
		else if(Application.platform == RuntimePlatform.OSXEditor)
		{
			UpdateServerURL += "OSX/";
			XmlURL = UpdateServerURL + "config.assetbundle";
			XsjcURL = UpdateServerURL + "server.assetbundle";
			PathURL = Application.dataPath + "/StreamingAssets/";	
		}
		else
		{
			PathURL = Application.dataPath + "/StreamingAssets/";	
		}

		// Each coroutine assigns its WWW field before its first yield, so the fields are set
		// before Update first polls them.
		StartCoroutine(DownLoadXSJC(XsjcURL));
		StartCoroutine(DownLoadXML(XmlURL));		
		DontDestroyOnLoad(this);

		LoadXMLLocal(PathURL + "/config.xml");
	}	
	
	// Update is called once per frame
	void Update () 
	{
		switch(state)
		{
		case UPDATESTATE.网络异常:
		{
			if(Lb_state != null)
			{
				// A delayTime of 0 marks the first frame in this state: show the message, restart
				// both downloads and store the time. After 2 seconds the machine goes back to
				// fetching the server data.
				if(delayTime == 0)
				{
					Lb_state.gameObject.SetActive(true);
					Lb_state.text =  "网络不给力,请检查网络环境";
					delayTime = Time.time;
					StartCoroutine(DownLoadXSJC(XsjcURL));
					StartCoroutine(DownLoadXML(XmlURL));
				}
				else if(Time.time- delayTime > 2.0f)
				{
					state = UPDATESTATE.获取服务器版本;
					delayTime = 0.0f;
				}
			}
			break;
		}
		case UPDATESTATE.获取服务器版本:
		{
			if(Lb_state != null)
			{
				Lb_state.gameObject.SetActive(true);
				Lb_state.text =  "检测版本中...";
			}
			
			// These reads repeat every frame once the bundles are loaded, and each pass rebuilds
			// GameRes_ls from scratch.
			if(XmlXSJC != null && XmlXSJC.isDone && XmlXSJC.assetBundle != null)
			{
				UnityEngine.Object t =  XmlXSJC.assetBundle.Load("server");
				ServerList = t.ToString();
				
			}
			
			if(XmlFile != null && XmlFile.isDone && XmlFile.assetBundle != null)
			{
				UnityEngine.Object t =  XmlFile.assetBundle.Load("config");
				ServerXml = new XmlDocument();
				ServerXml.XmlResolver = null;
				configXml =  t.ToString();
				ServerXml.LoadXml(configXml);
				XmlElement root = (XmlElement)ServerXml.SelectSingleNode("Root");
				if(root != null)
				{
					// The first child under Root holds the server version and every later child is
					// one resource, which is why the loop starts at 1. For example, four children
					// give a version and three resources.
					XmlElement temp = (XmlElement)root.FirstChild;
					XmlAttribute a = temp.GetAttributeNode("Version");
					
					ServerVersion = int.Parse(a.Value);		
					GameRes_ls = new List<GameResouce>();

					for(int i = 1; i< root.ChildNodes.Count;i++)
					{
						GameResouce gameRes = new GameResouce();
						XmlAttribute aName = ((XmlElement)root.ChildNodes[i]).GetAttributeNode("Name");
						gameRes.Name = aName.Value;				
						gameRes.Type = GameDate.Instance().StringToResType(((XmlElement)root.ChildNodes[i]).GetAttributeNode("Type").Value);
						// Only 角色 resources read EnglishName, which CheckUpdate uses in place of
						// Name to build their URL.
						if(gameRes.Type == GameDate.ResType.角色)
						{
							gameRes.RoleName = ((XmlElement)root.ChildNodes[i]).GetAttributeNode("EnglishName").Value;
						}
						gameRes.Size = int.Parse(((XmlElement)root.ChildNodes[i]).GetAttributeNode("Size").Value);
						gameRes.Version = int.Parse(((XmlElement)root.ChildNodes[i]).GetAttributeNode("Version").Value);
						GameRes_ls.Add(gameRes);
					}	
				}
			}
		
			if(XmlXSJC.isDone && XmlFile.isDone)
			{
				if(string.IsNullOrEmpty(ServerList))
				{
					Lb_state.text =  "服务器列表获取失败";
					state = UPDATESTATE.网络异常;
				}
				else if(string.IsNullOrEmpty(configXml))
				{
					Lb_state.text =  "服务器版本获取失败";
					state = UPDATESTATE.网络异常;
				}
				else
				{
					state  = UPDATESTATE.获取本地版本;
				}				
			}
			break;
		}
		case UPDATESTATE.获取本地版本:
		{
			// An empty local document counts as version 0; a file made by CreateXML reads as
			// version 1.
			if(MyXml.InnerXml != string.Empty)
			{
				XmlElement root = (XmlElement)MyXml.SelectSingleNode("Root");
				if(root != null)
				{
					XmlElement temp = (XmlElement)root.FirstChild;
					XmlAttribute a = temp.GetAttributeNode("Version");
					myVersion = int.Parse(a.Value);
				}
			}
			else
			{
				myVersion = 0;
			}

			state = UPDATESTATE.检查更新;
			break;
		}
		case UPDATESTATE.检查更新:
		{
			// Missing server data sends the machine back to fetching it. FailCount rises each
			// time, and the third miss goes to 网络异常.
			if(string.IsNullOrEmpty(ServerList) || string.IsNullOrEmpty(configXml))
			{
				state = UPDATESTATE.获取服务器版本;
				FailCount++;
				
				if(FailCount > 2)
				{
					state = UPDATESTATE.网络异常;
				}
				return;
			}
			else
			{
				CheckUpdate();
			}
			break;
		}		
		case UPDATESTATE.更新中:
		{
			// Completion starts true only when there are resources to wait for.
			bool IsWiatComplete = GameRes_ls.Count > 0;
			if(Lb_state != null)
			{
				Lb_state.gameObject.SetActive(true);
				Lb_state.text =  "版本更新中...";
			}
			if(CurrentDownLoadRes != null)
			{
				if(UpdateProgress != null){
					UpdateProgress.sliderValue = CurrentDownLoadRes.progress;
				}
				
				// Shows the kilobytes downloaded against the bundle size, e.g. a slider value of
				// 0.5 and a size of 800 give "400kb/800kb".
				if(PacketSize != null)
					PacketSize.text = ((int)(UpdateProgress.sliderValue * CurrentSz)).ToString() + "kb/" + CurrentSz.ToString() + "kb";
			}
			// Each frame looks only at the first unfinished resource. If it is still downloading,
			// the frame waits; if it has not started, its download is started. So the bundles
			// download one at a time, in list order.
			foreach(GameResouce item in GameRes_ls)
			{
				if(item.IsStart && !item.IsDone)
				{
					IsWiatComplete = false;
					return;
				}
				else if(!item.IsStart)
				{
					StartCoroutine(LoadMainCacheGameObject(item));
					return;
				}
			}
			if(IsWiatComplete)
			{
				// Once every bundle is done, only resources whose version equals the server
				// version are checked. Any of them without a loaded bundle leads to 网络异常;
				// otherwise the version is saved.
				foreach(GameResouce item in GameRes_ls)
				{
					if(item.Version == ServerVersion)
					{
						if(item.ResObj != null)
						{
							if(item.ResObj.assetBundle == null)
							{
								state = UPDATESTATE.网络异常;
								return;
							}
							else
							{
								state = UPDATESTATE.保存更新数据;
							}
							
						}
						else
						{
							state = UPDATESTATE.网络异常;
							return;
						}
					}
				}
			}
			break;
		}
		case UPDATESTATE.保存更新数据:
		{
			// Writes the server version into the first child under Root, or builds Root with a
			// Version element when the document has none.
			XmlElement root = (XmlElement)MyXml.SelectSingleNode("Root");
			if(root != null)
			{
				XmlElement temp = (XmlElement)root.FirstChild;
				XmlAttribute a = temp.GetAttributeNode("Version");
				temp.SetAttribute("Version", ServerVersion.ToString());
			}
			else
			{
				root = MyXml.CreateElement("Root");
				MyXml.AppendChild(root);
				XmlElement temp = MyXml.CreateElement("Version");
				temp.SetAttribute("Version", ServerVersion.ToString());
				root.AppendChild(temp);
			}
			if(Lb_state != null)
			{
				Lb_state.gameObject.SetActive(true);
				Lb_state.text =  "更新完成";
			}
			if(ResourceNo != null)
			{
				ResourceNo.text = "." + ServerVersion.ToString();
			}
			
			// The state advances only if config.xml exists after saving; otherwise the message is
			// shown and the save repeats next frame.
			MyXml.Save(PathURL + "/config.xml");
			if(File.Exists(PathURL + "/config.xml"))
			{
				state = UPDATESTATE.更新完成;
			}
			else
			{
				Lb_state.text = "数据保存失败";
			}
			break;
		}
		case UPDATESTATE.更新完成:
		{
			UpdateRoot.SetActive(false);
			break;
		}
		}
	}
	
	private void AddToDownLoadList(GameResouce obj)
	{
		GameRes_ls.Add(obj);
	}
	
	IEnumerator LoadMainGameObject(string path)
	{
		WWW bundle = new WWW(path);
		
		yield return bundle;
		bundle.assetBundle.Unload(false);
	}
	
	IEnumerator LoadALLGameObject(string path)
	{
		WWW bundle = new WWW(path);
		
		yield return bundle;
		UnityEngine.Object obj0 = bundle.assetBundle.Load("Prefab0");
		UnityEngine.Object obj1 = bundle.assetBundle.Load("Prefab1");
		yield return Instantiate(obj0);
		yield return Instantiate(obj1);
		bundle.assetBundle.Unload(false);
	}
	
	IEnumerator LoadMainCacheGameObject(GameResouce gameres)
	{
		// The resource's version is used as the cache version, so a bundle already cached at that
		// version is not fetched again. Only bundles newer than the local version drive the
		// progress display.
		WWW res = WWW.LoadFromCacheOrDownload (gameres.URL, gameres.Version);
		gameres.IsStart = true;
		if(gameres.Version > myVersion)
		{
			CurrentDownLoadRes = res;
			CurrentSz = gameres.Size;
		}
		yield return res;
		// On error, IsDone stays false and the state becomes 网络异常, whose retry rebuilds the
		// resource list.
		if (res.error != null)
		{
			Debug.Log(res.error);
			state = UPDATESTATE.网络异常;
		} 
		else
		{
			gameres.ResObj = res;
			gameres.IsDone = res.isDone;
		}
		
		AssetBundle bundle = res.assetBundle;
	}
	
	IEnumerator LoadScene()
	{
		WWW download = WWW.LoadFromCacheOrDownload ("file://" + Application.dataPath  + "/MyScene.unity3d", 1);	
		yield return download;
		
		AssetBundle bundle = download.assetBundle;
		
		Application.LoadLevel("Level");
	}

	IEnumerator DownLoadXML(string path)
	{
		// The current tick count, cast to int, serves as the cache version, so each call almost
		// surely asks for a version not cached before and fetches the file anew.
		XmlFile = WWW.LoadFromCacheOrDownload(path, (int)System.DateTime.Now.Ticks);
		yield return XmlFile;
	}
	
	IEnumerator DownLoadXSJC(string path)
	{
		XmlXSJC = WWW.LoadFromCacheOrDownload(path, (int)System.DateTime.Now.Ticks);
		yield return XmlXSJC;
	}
	
	
	void LoadXMLLocal(string path)
	{
		// A missing local config is created first, so the Load below always has a file to read.
		if(!File.Exists(path))
		{
			CreateXML();
		}
		MyXmlFile = new WWW(path);
		MyXml = new XmlDocument();
		MyXml.Load(path);
	}

	public string LoadLocalFile(string path)
	{
		WWW aa = new WWW(path);
		while(!aa.isDone) {}
		return aa.text;
	}
	
	/// <summary>
	/// Writes config.xml with a Root holding one Version element whose Version attribute is "1".
	/// </summary>
	void CreateXML()
	{
		XmlDocument xDoc = new XmlDocument();
		XmlElement rootNode = xDoc.CreateElement("Root");
		xDoc.AppendChild(rootNode);
		
		XmlElement versionNode = xDoc.CreateElement("Version");
		XmlAttribute attribute = xDoc.CreateAttribute("Version");
		attribute.Value = "1";
		versionNode.Attributes.Append(attribute);		
		rootNode.AppendChild(versionNode);		
		
		xDoc.Save(PathURL + "/config.xml");
	}
	
	/// <summary>
	/// Finds the resource whose Name equals path and loads the asset with that same name from its
	/// bundle, or returns null when no resource matches. It needs the list built by Update.
	/// </summary>
	public UnityEngine.Object LoadFx(string path)
	{
		foreach(GameResouce item in GameRes_ls)
		{
			if(item.Name.Equals(path))
			{
				return item.ResObj.assetBundle.Load(path);
			}
		}
		return null;
	}
	
	public UnityEngine.Object LoadCharacter(string path)
	{
		return LoadFx(path);
	}
	
	public UnityEngine.Object LoadItem(string path)
	{
		return LoadFx(path);
	}
	
	public UnityEngine.Object LoadUI(string path)
	{
		return LoadFx(path);
	}
	/// <summary>
	/// Does nothing until both versions are known (not -1) and UpdateRoot is set, so 检查更新 calls it
	/// again each frame. A local version below the server's, e.g. 3 against 5, shows the update UI
	/// and starts downloading; otherwise it goes straight to saving. Each URL is built under the
	/// platform folder: 场景 uses Name plus ".unity3d", 角色 uses RoleName plus ".assetbundle", and all
	/// others use Name plus ".assetbundle".
	/// </summary>
	void CheckUpdate()
	{
		if(myVersion == -1 || ServerVersion == -1)
		{
			return;
		}
		if(UpdateRoot != null)
		{
			needUpdate = myVersion < ServerVersion;
			UpdateRoot.SetActive(needUpdate);
			if(needUpdate)
			{
				state = UPDATESTATE.更新中;
			}
			else
			{
				state = UPDATESTATE.保存更新数据;
			}
			foreach(GameResouce item in GameRes_ls)
			{
				if(item.Type == GameDate.ResType.场景)
				{
					item.URL = UpdateServerURL +  item.Name + ".unity3d";
				}
				else if(item.Type == GameDate.ResType.角色)
				{
					item.URL = UpdateServerURL +  item.RoleName + ".assetbundle";
				}
				else
				{
					item.URL = UpdateServerURL +  item.Name + ".assetbundle";
				}
			}
		}
	}
	
	void OnDestory()
	{
		XmlFile.assetBundle.Unload(true);
		ResFx.assetBundle.Unload(true);
		ResCharacter.assetBundle.Unload(true);
		ResItem.assetBundle.Unload(true);
		ResUI.assetBundle.Unload(true);
	}
	
	/// <summary>
	/// The usual path runs 获取服务器版本, 获取本地版本, 检查更新, then 更新中 or 保存更新数据, and ends at 更新完成; 网络异常 is the
	/// retry state.
	/// </summary>
	public enum UPDATESTATE
	{
		网络异常,
		获取服务器版本,
		获取本地版本,
		检查更新,
		更新中,
		保存更新数据,
		更新完成,
	}

}
