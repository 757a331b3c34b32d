/*
 * Loads a server catalogue as XML once the asset updater reports completion, builds one list item
 * per server under a grid, and tracks the chosen server in the static mCurSelectServer. The
 * selection is restored from a Login.xml file under the persistent data path by server ID, falls
 * back to the entry whose name matches the recommended server, and otherwise goes to the first
 * entry. Before connecting, CheckServerState checks the selection's maintenance flag and compares
 * the client version with the server's version, showing the server's own tip text on failure.
 * Enter copies the chosen address into the static connection fields and starts the connect. When
 * the dispatcher confirms a first connection, device details and the static login fields are
 * submitted.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MM/ShareUI/ServerList")]
public class UIServerList : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it refers to a live component only while one
    /// exists.
    /// </summary>
    public static UIServerList Instance;

    public static string sServerIP;

    /// <summary>
    /// ConnectServer overwrites this with the selected server's ID before it is sent on first
    /// connection, so the initial value applies only until then.
    /// </summary>
    public static uint sServerID = 10001;

    public static int sPort = 40001;

    /// <summary>
    /// Compared with each server's required version in CheckServerState; while this is null or
    /// empty, CheckVersion rejects every server.
    /// </summary>
    public static string sVersion;

    public static string sdkType = string.Empty;

    public static string userName;

    public static string password;

    public static string uid;

    public static string token;

    //item
    public UIServerData PreObject;

    //列表
    public UIGrid Grid;

    //推荐服务器
    public UILabel UIRecommend;

    /// <summary>
    /// Filled from the Recommend element's Name attribute. Init matches against it only when no
    /// last-server ID was read.
    /// </summary>
    public string recommendServer = string.Empty;

    //服务器列表
    public List<UIServerData.ServerData> ServerList = new List<UIServerData.ServerData>();

    //上一次选择的服务器
    static public UIServerData.ServerData mCurSelectServer { get; set; }

    /// <summary>
    /// Update sets this widget's InstData to the static selection each frame, so it follows
    /// selection changes made from anywhere.
    /// </summary>
    public UIServerData CurSelectServer;

    public GameObject ServerListObj;

    //错误提示
    public UILabel LbTipMsg;

    public GameObject ObjTipMsg;

    /// <summary>
    /// Stays null until the catalogue is read. Update treats null as "not yet loaded", so parsing
    /// and Init run once.
    /// </summary>
    private string serverXml;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Handlers are added here and removed in OnDestroy. The pair must stay matched, or a
        // destroyed component would keep receiving callbacks.
        NetworkDispatcher.Instance.OnConnectGameServerConfirm += OnConnectInfo;
        NetworkDispatcher.Instance.OnDisconnectGameServerConfirm += OnDisConnectInfo;
    }

    void OnDestroy()
    {
        NetworkDispatcher.Instance.OnConnectGameServerConfirm -= OnConnectInfo;
        NetworkDispatcher.Instance.OnDisconnectGameServerConfirm -= OnDisConnectInfo;
        Instance = null;
    }

    private bool refreshGrid = false;
    void Update()
    {
        // Checked every frame until the updater reaches its completed state and supplies a
        // non-empty list string. serverXml is assigned before parsing, so this block runs at most
        // once.
        if (serverXml == null && LoadAsssets.Instance().state == LoadAsssets.UPDATESTATE.更新完成)
        {
            if (!string.IsNullOrEmpty(LoadAsssets.Instance().ServerList))
            {
                serverXml = LoadAsssets.Instance().ServerList;
                ReadServerList(serverXml);

                Init();
            }
        }

        // Repositions the grid once, on the first frame it is active in the hierarchy; refreshGrid
        // stops repeat layouts.
        if (!refreshGrid && Grid != null && Grid.gameObject.activeInHierarchy)
        {
            Grid.Reposition();
            refreshGrid = true;
        }

        if (CurSelectServer != null)
        {
            if (CurSelectServer.InstData != mCurSelectServer)
            {
                CurSelectServer.InstData = mCurSelectServer;
            }
        }
    }

    /// <summary>
    /// Needs ServerList already filled by ReadServerList, and does nothing without both the prefab
    /// and the grid.
    /// </summary>
    private void Init()
    {
        if (PreObject == null || Grid == null)
        {
            return;
        }

        //上次选择的服务器信息
        string lastServerId = ReadLastServer();

        for (int n = 0; n < ServerList.Count; n++)
        {
            GameObject tmpObj = Instantiate(PreObject.gameObject) as GameObject;
            // The three-digit prefix counts down from 999, so entry 0 is named "999"+name and
            // entry 1 "998"+name. That prefix decides the order once the grid is sorted.
            tmpObj.name = (999 - n).ToString("D3") + ServerList[n].name;
            tmpObj.transform.parent = Grid.transform;
            tmpObj.transform.localPosition = new Vector3(0, 0, 0);
            tmpObj.transform.localScale = new Vector3(1, 1, 1);

            UIServerData sd = tmpObj.GetComponent<UIServerData>();
            sd.InstData = ServerList[n];

            // 有上次选择的服务器时,只按服务器ID匹配
            if (!string.IsNullOrEmpty(lastServerId))
            {
                // With a stored ID, the recommended name is ignored even when no server carries
                // that ID. The comparison uses serverId's decimal text, and if several entries
                // match, the last one wins.
                if (sd.InstData.serverId.ToString().Equals(lastServerId))
                {
                    mCurSelectServer = sd.InstData;
                }
            }
            else if (sd.InstData.name.Equals(recommendServer))
            {
                mCurSelectServer = sd.InstData;
            }
        }

        Grid.sorted = true;
        Grid.Reposition();

        // Falls back to the first server only when nothing is selected. SetSelectServer also
        // writes that ID to Login.xml, while matches found in the loop are not written.
        if (mCurSelectServer == null && ServerList.Count > 0)
        {
            SetSelectServer(ServerList[0]);
        }
    }

    /// <summary>
    /// Replaces ServerList with the Server elements under Root, and leaves the old list untouched
    /// on empty input or a missing Root. The list is cleared before parsing, so a missing or
    /// malformed ID, IsNew or IsHot value makes uint.Parse or bool.Parse throw with the list left
    /// partly filled.
    /// </summary>
    public void ReadServerList(string info)
    {
        if (string.IsNullOrEmpty(info))
        {
            return;
        }

        XmlDocument doc = new XmlDocument();
        doc.LoadXml(info);

        XmlElement root = (XmlElement)doc.SelectSingleNode("Root");
        if (root == null)
        {
            return;
        }

        // Only the first Recommend element is read, and one must exist.
        XmlElement recommend = (XmlElement)root.GetElementsByTagName("Recommend").Item(0);
        recommendServer = recommend.GetAttribute("Name");

        ServerList.Clear();
        XmlNodeList servers = root.GetElementsByTagName("Server");
        for (int i = 0; i < servers.Count; i++)
        {
            XmlElement item = (XmlElement)servers.Item(i);

            UIServerData.ServerData serverData = new UIServerData.ServerData();
            serverData.serverId = uint.Parse(item.GetAttribute("ID"));
            serverData.name = item.GetAttribute("Name");

            serverData.isNew = bool.Parse(item.GetAttribute("IsNew"));
            serverData.isHot = bool.Parse(item.GetAttribute("IsHot"));

            // Each child node is cast to XmlElement, so every child must be an element. Unknown
            // names are skipped, and a repeated Address, RunState or Version overwrites the
            // earlier values.
            for (int j = 0; j < item.ChildNodes.Count; j++)
            {
                XmlElement child = (XmlElement)item.ChildNodes.Item(j);
                if (child.Name.Equals("Address"))
                {
                    serverData.ip = child.GetAttribute("IP");
                    serverData.port = int.Parse(child.GetAttribute("Port"));
                }
                else if (child.Name.Equals("RunState"))
                {
                    serverData.isStop = bool.Parse(child.GetAttribute("IsStop"));
                    serverData.stateMsg = child.GetAttribute("Msg");
                }
                else if (child.Name.Equals("Version"))
                {
                    serverData.serverVersion = child.GetAttribute("Ver");
                    serverData.lowVerTipMsg = child.GetAttribute("TipMsg");
                }
            }

            ServerList.Add(serverData);
        }
    }

    /// <summary>
    /// Hides the list panel even when the same server is picked again, and persists only an actual
    /// change of selection.
    /// </summary>
    public void SetSelectServer(UIServerData.ServerData serverData)
    {
        if (ServerListObj != null && ServerListObj.activeInHierarchy)
        {
            ServerListObj.SetActive(false);
        }

        if (mCurSelectServer == serverData)
        {
            return;
        }

        mCurSelectServer = serverData;
        WriteLastServer(mCurSelectServer.serverId.ToString());
    }

    /// <summary>
    /// Compares dotted numbers part by part from the left. The client passes when its first
    /// differing part is larger, or when all parts are equal, and both strings must have the same
    /// number of parts. Example: client 1.2.10 against server 1.2.9 passes at the third part, while
    /// 1.3 against 1.2.9 fails on part count.
    /// </summary>
    public static bool CheckVersion(string clientVer, string serverVer)
    {
        if (string.IsNullOrEmpty(clientVer))
        {
            return false;
        }

        string[] lowCode = serverVer.Split('.');
        string[] curCode = clientVer.Split('.');
        if (lowCode.Length != curCode.Length)
        {
            return false;
        }

        for (int i = 0; i < lowCode.Length; i++)
        {
            // The server part goes through int.Parse and throws if it is not numeric, while a
            // non-numeric client part only fails the check.
            int low = int.Parse(lowCode[i]);
            int cur = -1;
            if (!int.TryParse(curCode[i], out cur))
            {
                return false;
            }

            if (cur > low)
            {
                return true;
            }
            else if (cur < low)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true only for a selection that is not in maintenance and passes the version check.
    /// Each failure shows that server's own message.
    /// </summary>
    public bool CheckServerState()
    {
        if (mCurSelectServer == null)
        {
            return false;
        }

        //服务器维护
        if (mCurSelectServer.isStop)
        {
            ShowTipMsg(mCurSelectServer.stateMsg);
            return false;
        }

        //检查客户端版本兼容
        if (!CheckVersion(sVersion, mCurSelectServer.serverVersion))
        {
            ShowTipMsg(mCurSelectServer.lowVerTipMsg);
            return false;
        }

        return true;
    }

    public void Enter()
    {
        // Does no state or version check itself; those are in CheckServerState. mCurSelectServer
        // must be non-null here.
        ConnectServer(mCurSelectServer.ip, mCurSelectServer.port);
    }

    public void ConnectServer(string ip, int port)
    {
        // The loading overlay shown here is hidden by OnConnectInfo when the dispatcher confirms
        // the connection.
        UILoading.Instance.Show(true);

        // The ID comes from the static selection, not the arguments, so a direct call with another
        // address still records the selected server's ID.
        sServerID = mCurSelectServer.serverId;

        sServerIP = ip;
        sPort = port;
        NetworkDispatcher.Instance.ConnectGameServer(ip, port);
    }

    /// <summary>
    /// ret_code is not examined. The profile request with device details is sent only when bFirst
    /// is true.
    /// </summary>
    void OnConnectInfo(int ret_code, bool bFirst)
    {
        UILoading.Instance.Show(false);

        //获取个人数据
        if (bFirst)
        {
            DeviceInfo device = new DeviceInfo();
            device.name = SystemInfo.deviceName;
            device.type = SystemInfo.deviceType.ToString();
            device.identifier = SystemInfo.deviceUniqueIdentifier;
            device.model = SystemInfo.deviceModel;
            device.os = SystemInfo.operatingSystem;
            device.gpuName = SystemInfo.graphicsDeviceName;
            device.gpuRam = SystemInfo.graphicsMemorySize;
            device.ram = SystemInfo.systemMemorySize;

            CharacterMsg.Instance().SubmitGetMansion(device, sServerID, sVersion, sdkType, userName, password);
        }
    }

    void OnDisConnectInfo()
    {
    }

    /// <summary>
    /// Returns the Select attribute of the first Server under Root, or null when the file or Root
    /// is absent. A missing attribute yields an empty string, which Init treats like no stored ID.
    /// </summary>
    public string ReadLastServer()
    {
        string loginFilename = Application.persistentDataPath + "/Login.xml";

        FileInfo finfo = new FileInfo(loginFilename);
        if (!finfo.Exists)
        {
            return null;
        }

        XmlDocument doc = new XmlDocument();
        doc.Load(loginFilename);

        XmlElement root = (XmlElement)doc.SelectSingleNode("Root");
        if (root == null)
        {
            return null;
        }

        XmlElement server = (XmlElement)root.GetElementsByTagName("Server").Item(0);
        return server.GetAttribute("Select");
    }

    /// <summary>
    /// Creates or updates Login.xml so that Root/Server carries Select=serverId. An existing file
    /// without a Root element is left as is and not saved.
    /// </summary>
    public void WriteLastServer(string serverId)
    {
        string loginFilename = Application.persistentDataPath + "/Login.xml";
        XmlDocument doc = new XmlDocument();

        FileInfo finfo = new FileInfo(loginFilename);
        if (finfo.Exists)
        {
            doc.Load(loginFilename);
            XmlElement root = (XmlElement)doc.SelectSingleNode("Root");
            if (root == null)
            {
                return;
            }
            XmlElement server = (XmlElement)root.GetElementsByTagName("Server").Item(0);

            if (server != null)
            {
                XmlAttribute usr = server.GetAttributeNode("Select");
                usr.Value = serverId;
            }
            else
            {
                // Added when the file has a Root but no Server element yet.
                server = doc.CreateElement("Server");
                root.AppendChild(server);

                XmlAttribute usr = doc.CreateAttribute("Select");
                usr.Value = serverId;
                server.Attributes.Append(usr);
            }
        }
        else
        {
            // A new file gets a declaration, a Root and one Server element holding the ID.
            XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
            doc.AppendChild(dec);

            XmlElement root = doc.CreateElement("Root");
            doc.AppendChild(root);

            XmlElement server = doc.CreateElement("Server");
            root.AppendChild(server);

            XmlAttribute usr = doc.CreateAttribute("Select");
            usr.Value = serverId;
            server.Attributes.Append(usr);
        }

        doc.Save(loginFilename);
    }

    /// <summary>
    /// Sets the label text and shows the tip panel if it is hidden; either object may be
    /// unassigned.
    /// </summary>
    private void ShowTipMsg(string msg)
    {
        if (LbTipMsg != null)
        {
            LbTipMsg.text = msg;
        }

        if (ObjTipMsg != null && !ObjTipMsg.activeInHierarchy)
        {
            ObjTipMsg.SetActive(true);
        }
    }
}
