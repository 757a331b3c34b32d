// Stand-in for the update server: serves, under any platform folder, the version config
// (config.assetbundle, from Data/config.xml), the server list (server.assetbundle, from
// Data/server.xml, naming the game server stand-in), and a blank placeholder bundle for each
// resource that the config lists.
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    public class UpdateServer
    {
        readonly string m_gameIp;
        readonly int m_gamePort;
        readonly HttpListener m_listener = new HttpListener();

        public UpdateServer(string gameIp, int gamePort)
        {
            m_gameIp = gameIp;
            m_gamePort = gamePort;
        }

        /// <summary>The server list's file, read at each request: a name in GameServerData/ or a full path.</summary>
        public string ServerListFile = "server.xml";

        public string Config
        {
            get
            {
                return DataFiles.Text("config.xml");
            }
        }

        /// <summary>The server list, with the game server's address for {IP} and {PORT}.</summary>
        public string ServerList
        {
            get
            {
                return DataFiles.Text(ServerListFile).Replace("{IP}", m_gameIp).Replace("{PORT}", m_gamePort.ToString());
            }
        }

        public void Start(int port)
        {
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_listener.Start();
            Console.WriteLine("update server stand-in on http://127.0.0.1:" + port + "/");
            Task.Run(Serve);
        }

        public void Stop()
        {
            m_listener.Close();
        }

        void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string file = ctx.Request.Url.Segments[ctx.Request.Url.Segments.Length - 1];
                string body = file == "config.assetbundle" ? Config : file == "server.assetbundle" ? ServerList : string.Empty;
                byte[] data = Encoding.UTF8.GetBytes(body);
                ctx.Response.ContentLength64 = data.Length;
                ctx.Response.OutputStream.Write(data, 0, data.Length);
                ctx.Response.Close();
            }
        }
    }
}
