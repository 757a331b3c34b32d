// Stand-in for the game server and the update server: starts both on this machine.
// Settings: GAME_SERVER_PORT (40001) and UPDATE_SERVER_PORT (40080).
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out int p) ? p : 40001;
            int updatePort = int.TryParse(Environment.GetEnvironmentVariable("UPDATE_SERVER_PORT"), out int u) ? u : 40080;
            new Server().Start("127.0.0.1", port);
            new UpdateServer("127.0.0.1", port).Start(updatePort);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
