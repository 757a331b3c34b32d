// The start: does the engine's part that the unwritten scenes and prefabs would do. It makes
// the boot object with the real classes, and the objects of the login and character-creation
// scenes when the code loads them, setting only the fields that their code reads, and the
// message box that Resources.Load("MessageBox") gives. Other scenes load empty.
using UnityEngine;

public static class Scenes
{
    /// <summary>The scene that the code loads after result 9008, to create a character.</summary>
    public const string CreateCharacter = "Piantoudonghua01";

    /// <summary>Makes the persistent boot object of the first scene.</summary>
    public static GameObject Boot()
    {
        EngineLoop.LevelLoading -= Build;
        EngineLoop.LevelLoading += Build;
        GameObject boot = new GameObject("PrepareGame");
        boot.AddComponent<SDKPluginWrapper>();
        UILoading loading = boot.AddComponent<UILoading>();
        loading.NetMsgObject = Child(boot, "NetMsg");
        loading.ObjNetReconnect = Child(boot, "NetReconnect");
        Button(loading.ObjNetReconnect, "Reconnect", boot, "Reconnect");
        loading.ObjNetReconnect.SetActive(false);
        UIShowMsgError error = boot.AddComponent<UIShowMsgError>();
        error.MsgBox = MessageBox();
        error.MsgMansion = MansionUpdate();
        boot.AddComponent<UIPrepareGame>();
        boot.AddComponent<UIPrimerMgr>();
        UIStory story = Child(boot, "Story").AddComponent<UIStory>();
        story.LbTitle = Label(story.gameObject, "StoryTitle");
        story.LbDialog = Label(story.gameObject, "StoryDialog");
        Child(boot, "HandleTeacher").AddComponent<UIHandleTeacher>();
        return boot;
    }

    static void Build(string level)
    {
        if (level == "denglu")
        {
            Login();
        }
        else if (level == CreateCharacter)
        {
            Creation();
        }
    }

    static GameObject MessageBox()
    {
        GameObject box = EngineLoop.Prefab("MsgBox");
        box.AddComponent<SelfDestory>().liveTime = 3f;
        box.GetComponent<SelfDestory>().enabled = false;
        Msgbx msgbx = box.AddComponent<Msgbx>();
        msgbx.Msg = Label(box, "Msg");
        msgbx.Title = Label(box, "Title");
        msgbx.BtnCmLabel = Label(box, "Cost").gameObject;
        msgbx.BtnCmLabel.AddComponent<ShowValue>();
        msgbx.BtnCmSprite = Child(box, "CostIcon");
        msgbx.BtnCmSprite.AddComponent<UISprite>();
        msgbx.BtnComfirm = Child(box, "Confirm");
        msgbx.BtnComfirm.AddComponent<BtnMsgConfirm>();
        EngineLoop.Resource("MessageBox", box);
        return box;
    }

    /// <summary>The mansion's level-up popup: the level reached and the next level's data.</summary>
    static GameObject MansionUpdate()
    {
        GameObject popup = EngineLoop.Prefab("MsgMansion");
        foreach (bool reached in new[] { true, false })
        {
            UIMansionUpdate view = Child(popup, reached ? "Reached" : "Next").AddComponent<UIMansionUpdate>();
            view.ShowCurLvData = reached;
            view.LbLv = Label(view.gameObject, "LbLv");
            view.LbHeroCount = Label(view.gameObject, "LbHeroCount");
            view.LbMMCount = Label(view.gameObject, "LbMMCount");
        }
        return popup;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static UILabel Label(GameObject parent, string name)
    {
        return Child(parent, name).AddComponent<UILabel>();
    }

    /// <summary>A button that, clicked, sends its function to the target, as UIButtonMessage does.</summary>
    static void Button(GameObject parent, string name, GameObject target, string function)
    {
        UIButtonMessage msg = Child(parent, name).AddComponent<UIButtonMessage>();
        msg.target = target;
        msg.functionName = function;
    }

    static void Login()
    {
        GameObject root = new GameObject("denglu");
        GameObject update = Child(root, "LoadAsssets");
        update.transform.parent = null;
        LoadAsssets assets = update.AddComponent<LoadAsssets>();
        assets.Lb_state = Label(update, "State");
        assets.UpdateRoot = Child(update, "Update");

        GameObject item = EngineLoop.Prefab("Server");
        item.AddComponent<UIServerData>().LbName = Label(item, "Name");
        UIServerList list = root.AddComponent<UIServerList>();
        list.PreObject = item.GetComponent<UIServerData>();
        list.Grid = Child(root, "Grid").AddComponent<UIGrid>();
        list.LbTipMsg = Label(root, "TipMsg");

        GameObject join = Child(root, "JoinGM");
        BtnJoinGM btn = join.AddComponent<BtnJoinGM>();
        btn.LbUserName = Label(root, "UserName");
        btn.LbPassword = Label(root, "Password");
        Button(root, "Login", join, "Login");
    }

    static void Creation()
    {
        GameObject root = new GameObject(CreateCharacter);
        GameObject create = Child(root, "Create");
        BtnCreateCharacter btn = create.AddComponent<BtnCreateCharacter>();
        btn.LbName = Label(root, "Name");
        btn.CbMale = Child(root, "Male").AddComponent<UICheckbox>();
        btn.CbFemale = Child(root, "Female").AddComponent<UICheckbox>();
        btn.CbMale.isChecked = true;
        Button(root, "RandomName", create, "GetRandomName");
    }
}
