using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

/// <summary>The game server and update server stand-ins on loopback, once for the test run, and
/// the start's boot with the data paths in a new folder.</summary>
static class Servers
{
    public static readonly int GamePort = FreePort();
    public static readonly GameServer.Server Game = Start();
    public static GameServer.UpdateServer Update;

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    static GameServer.Server Start()
    {
        var game = new GameServer.Server();
        game.Start("127.0.0.1", GamePort);
        int updatePort = FreePort();
        Update = new GameServer.UpdateServer("127.0.0.1", GamePort);
        Update.Start(updatePort);
        LoadAsssets.UpdateServerAddress = "http://127.0.0.1:" + updatePort + "/";
        return game;
    }

    /// <summary>Boots the start in a new engine, with config.xml as it ships, and runs frames
    /// until the version check is done.</summary>
    public static void Boot()
    {
        Engine.Reset();
        GameServer.Server g = Game;
        string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName());
        Directory.CreateDirectory(dir + "/StreamingAssets");
        File.Copy(Path.Combine(System.AppContext.BaseDirectory, "Data/StreamingAssets/config.xml"), dir + "/StreamingAssets/config.xml");
        Application.dataPath = dir;
        Application.persistentDataPath = dir;
        Scenes.Boot();
        Engine.Until(() => LoadAsssets.Instance() != null && LoadAsssets.Instance().state == LoadAsssets.UPDATESTATE.更新完成, "the version check");
    }

    /// <summary>The message of the first box that the boot object shows, or null.</summary>
    public static string ShownError()
    {
        Msgbx box = UIShowMsgError.Instance.GetComponentInChildren<Msgbx>();
        return box != null ? box.Msg.text : null;
    }

    /// <summary>Types the account into the login scene and clicks Login, as the start does.</summary>
    public static void Login(string account)
    {
        GameObject.Find("JoinGM").GetComponent<BtnJoinGM>().Port = GamePort;
        Program.Touch("UserName=" + account);
        Program.Touch("Password=pw");
        Program.Touch("Login");
    }

    /// <summary>A player with a mansion on the server, logged in through the login scene, in the lobby.</summary>
    public static GameServer.Player LoggedIn(string account)
    {
        return LoggedIn(account, m => { });
    }

    /// <summary>The same, with the server's mansion set up first; booted runs between the boot and the login.</summary>
    public static GameServer.Player LoggedIn(string account, System.Action<Mansion> setup, System.Action<string> booted = null)
    {
        GameServer.Player player = Game.CreatePlayer(account, "pw", account);
        setup(player.Mansion);
        Boot();
        booted?.Invoke(account);
        Login(account);
        Engine.Until(() => Application.loadedLevelName == "Lobby", "the lobby");
        return player;
    }
}
