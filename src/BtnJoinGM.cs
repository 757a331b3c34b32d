/*
 * Runs the login screen. Start shows the version, hides the server selector and passes the version
 * to UIServerList. Update refreshes the label and polls the static bShowServerList flag, so code
 * anywhere can ask for the selector on the next frame. Login copies the typed name and password
 * into UIServerList statics. In the Windows editor it connects straight to ServerIP:Port after a
 * name check. On other platforms it also needs the asset update finished and a good server state,
 * then logs in through the SDK or enters with the typed name.
 */
using UnityEngine;
using System;

public class BtnJoinGM : MonoBehaviour
{
    public bool IsSDK;

    /// <summary>
    /// These defaults apply unless the inspector overrides them; ServerIP and Port are used only on
    /// the editor path.
    /// </summary>
    public string ServerIP ="127.0.0.1";
    public int Port = 40001;
    public string Version = "0.0.0";

    public GameObject SelectServer;
    public UILabel LbVersion;
    public UILabel LbUserName;
    public UILabel LbPassword;

    /// <summary>
    ///  是否显示服务器列表
    /// </summary>
    public static bool bShowServerList = false;

    /// <summary>
    /// 初始化版本号显示
    /// </summary>
    void Start()
    {
        if (LbVersion != null)
        {
            LbVersion.text = Version;
        }
        if( null != SelectServer )
        {
            SelectServer.SetActive( false );
        }
        UIServerList.sVersion = this.Version;
    }

    void OnDestroy() {}

    /// <summary>
    /// 每帧更新版本号并检查是否显示服务器列表
    /// </summary>
    void Update()
    {
        if( null != LbVersion )
        {
            LbVersion.text = Version;
        }

        ShowServerList(); 
    }

    /// <summary>
    /// 登录请求服务区列表
    /// </summary>
    void Login()
    {
        // Both labels must be assigned, and their text is stored before any check, so a rejected
        // name still stays in UIServerList.
        UIServerList.userName = LbUserName.text;
        UIServerList.password = LbPassword.text;

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            // The prompt text "请输入账号" is treated the same as an empty name.
            if (string.IsNullOrEmpty(UIServerList.userName) || UIServerList.userName.Equals("请输入账号"))
            {
                UIShowMsgError.Instance.ShowErrorInfo("账号名不能为空哦~~~亲!");
                return;
            }
            else
            {
                UIServerList.Instance.ConnectServer(ServerIP, Port);
            }
        }
        else
        {
            // Unless the update state is complete, only an error is shown and no connection is
            // tried.
            if (LoadAsssets.Instance().state != LoadAsssets.UPDATESTATE.更新完成)
            {
                UIShowMsgError.Instance.ShowErrorInfo("更新出错,请重启客户端再次尝试~");
            }
            else
            {
                // If the server state check fails, nothing further happens here.
                if (UIServerList.Instance.CheckServerState())
                {
                    // In SDK mode the username label is not checked before login.
                    if (IsSDK)
                    {
                        SDKPluginWrapper.Instance.login();
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(UIServerList.userName) || UIServerList.userName.Equals("请输入账号"))
                        {
                            UIShowMsgError.Instance.ShowErrorInfo("账号名不能为空哦~~~亲!");
                            return;
                        }
                        UIServerList.Instance.Enter();
                    }
                }
            }
        }
    }

    /// <summary>
    ///  加载开场动画
    /// </summary>
    public static void JoinGame()
    {
        Assign.Instance().SaveLevel();
        UILoading.Instance.LoadScene( "Piantoudonghua01" );
    }
    /// <summary>
    /// 显示服务器列表选择界面
    /// </summary>
    private void ShowServerList()
    {
        // The flag is one-shot: it resets only when SelectServer exists, so with no selector
        // assigned it stays true and is checked every frame.
        if (false == bShowServerList)
        {
            return;
        }

        if (null != SelectServer)
        {
            if (false == SelectServer.activeInHierarchy)
            {
                SelectServer.SetActive(true);
            }
            bShowServerList = false;
        }
    }

}
