/*
 * Drives the client through boot, server-list loading, login, character creation, dropped links
 * and reconnection against the in-process servers that Servers runs. Each test starts with
 * Servers.Boot or Servers.LoggedIn, then advances the engine with Engine.Until. Replies that
 * arrive over the network are therefore waited for frame by frame instead of being expected at
 * once. Checks look at loaded scene names, UI labels and the server-side player record. Tests that
 * change globals such as Application.platform or the server-list file set them back in a finally
 * block, because the engine world is shared by the tests.
 */
using System.IO;
using MxNetwork;
using UnityEngine;
using Xunit;

/// <summary>Start, login, character creation, leave and reconnect.</summary>
public class LoginTests
{
    [Fact]
    public void BootLoadsTheLoginSceneAndSavesTheServerVersion()
    {
        Servers.Boot();
        Assert.Equal("denglu", Application.loadedLevelName);
        // After boot, the loader's state label holds its finished text.
        Assert.Equal("更新完成", LoadAsssets.Instance().Lb_state.text);
        Assert.Contains("Version=\"2\"", File.ReadAllText(Application.dataPath + "/StreamingAssets/config.xml"));
    }

    [Fact]
    public void FirstBootOnAndroidCreatesTheLocalConfigAndReadsTheServerList()
    {
        RuntimePlatform was = Application.platform;
        // The Android branch is checked by where the config lands: the persistent data path
        // instead of StreamingAssets.
        Application.platform = RuntimePlatform.Android;
        try
        {
            Servers.Boot();
            Assert.Equal("更新完成", LoadAsssets.Instance().Lb_state.text);
            Assert.Contains("Version=\"2\"", File.ReadAllText(Application.persistentDataPath + "/config.xml"));
            // The server list arrives asynchronously, so frames run until its single row exists.
            Engine.Until(() => UIServerList.Instance.Grid.transform.childCount == 1, "the server list");
        }
        finally
        {
            // Set back even when an assertion fails, because later tests read this global.
            Application.platform = was;
        }
    }

    [Fact]
    public void KnownAccountLogsInAndLoadsTheLobby()
    {
        // The player exists on the game server before boot, so the login goes straight to the
        // lobby without character creation.
        Servers.Game.CreatePlayer("known", "pw", "主公");
        Servers.Boot();
        Engine.Until(() => UIServerList.Instance.Grid.transform.childCount == 1, "the server list");
        Assert.Equal("local", UIServerList.Instance.Grid.GetComponentInChildren<UIServerData>().InstData.name);

        Servers.Login("known");
        Engine.Until(() => Application.loadedLevelName == "Lobby", "the lobby");
        // Mansion.Main is filled from the server's reply, so its name shows that the server record
        // was loaded.
        Assert.Equal("主公", Mansion.Main.name);
    }

    [Fact]
    public void StoppedServerShowsItsMessageAndIsNotJoined()
    {
        string list = Path.GetTempFileName();
        // The list file is a copy of the served list with the stop flag set and a message added.
        // The Replace changes something only if the served text holds exactly that attribute pair.
        File.WriteAllText(list, Servers.Update.ServerList.Replace("IsStop=\"false\" Msg=\"\"", "IsStop=\"true\" Msg=\"维护中\""));
        Servers.Update.ServerListFile = list;
        Application.platform = RuntimePlatform.OSXEditor;
        try
        {
            Servers.Boot();
            Engine.Until(() => UIServerList.Instance.Grid.transform.childCount == 1, "the server list");
            // Cleared first, so the null check after the login shows that choosing the stopped
            // server never set an address.
            UIServerList.sServerIP = null;
            Servers.Login("stopped");
            Assert.Equal("维护中", GameObject.Find("TipMsg").GetComponent<UILabel>().text);
            Assert.Null(UIServerList.sServerIP);
        }
        finally
        {
            // The list file and platform are set back so that later boots read the normal list.
            Servers.Update.ServerListFile = "server.xml";
            Application.platform = RuntimePlatform.WindowsEditor;
        }
    }

    [Fact]
    public void NewAccountCreatesACharacter()
    {
        Servers.Boot();
        // A new GUID-based account has no character on the server, so the login answers with
        // result 9008 and the create-character scene loads.
        Servers.Login("new" + System.Guid.NewGuid().ToString("N"));
        Engine.Until(() => Application.loadedLevelName == Scenes.CreateCharacter, "result 9008");

        Program.Touch("RandomName");
        UILabel name = GameObject.Find("Name").GetComponent<UILabel>();
        // The random name comes back from the server, so the label is polled instead of read at
        // once.
        Engine.Until(() => name.text != "", "a random name");

        // An empty name is submitted first. The error text for 9011 is asserted without waiting,
        // so it is shown within the touch itself.
        Program.Touch("Name=");
        Program.Touch("Create");
        Msgbx box = UIShowMsgError.Instance.GetComponentInChildren<Msgbx>();
        Assert.Equal(NetMsgError.Instance().GetError(9011), box.Msg.text);

        string chosen = "n" + System.Guid.NewGuid().ToString("N").Substring(0, 6);
        Program.Touch("Name=" + chosen);
        Program.Touch("Create");
        Engine.Until(() => Application.loadedLevelName == "Lobby", "the lobby");
        Assert.Equal(chosen, Mansion.Main.name);
    }

    [Fact]
    public void DroppedLinkReconnectsAndTheReturnButtonLeavesAndLogsInAgain()
    {
        GameServer.Player player = Servers.LoggedIn("leaver");

        // The closed channel's disconnect event comes from the network thread: the request goes after it.
        bool dropped = false;
        NetworkDispatcher.Instance.OnDisconnectGameServerConfirm += () => dropped = true;
        NetworkDispatcher.Instance.DisconnectGameServer();
        Engine.Until(() => dropped, "the dropped link");
        // Emptied so that the wait below only passes on a name from a reply sent after the drop,
        // which needs the client to have reconnected.
        BtnCreateCharacter.RandomName = string.Empty;
        CharacterMsg.Instance().SubmitGetRandomName(true);
        Engine.Until(() => BtnCreateCharacter.RandomName != string.Empty, "the answer after the reconnect");

        GameObject exit = new GameObject("Exit");
        exit.AddComponent<UIReturnLogin>();
        // Together these make a return button. The wait after the touch expects the server player
        // to go offline, the link to close and the login scene to load.
        exit.AddComponent<LoadLevelOnClick>().levelName = "denglu";
        // Reset so that the wait needs a new disconnect event from the leave.
        dropped = false;
        Program.Touch("Exit");
        Engine.Until(() => !player.Online && dropped, "the leave message and the closed link");
        Assert.Equal("denglu", Application.loadedLevelName);

        Servers.Login("leaver");
        Engine.Until(() => Application.loadedLevelName == "Lobby", "the lobby again");
        // The same server player object is online again, so the second login reuses the account.
        Assert.True(player.Online);
    }

    [Fact]
    public void UnansweredRequestShowsTheReconnectPanelWhoseButtonReconnects()
    {
        GameServer.Player player = Servers.LoggedIn("stalled");
        // A ConnectTime of 0.5 keeps the wait for the unanswered request short.
        UILoading.Instance.ConnectTime = 0.5f;
        // The server holds the next request without answering. That stalled request is what brings
        // up the reconnect panel.
        Servers.Game.HoldNext = true;
        CharacterMsg.Instance().SubmitGetRandomName(true);
        // The panel appearing and the server dropping the player are waited for in one condition,
        // because they need not happen in the same frame.
        Engine.Until(() => GameObject.Find("Reconnect") != null && !player.Online, "the reconnect panel");

        Program.Touch("Reconnect");
        Engine.Until(() => player.Online, "the reconnect");
    }
}
