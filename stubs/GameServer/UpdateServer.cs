// Stand-in for the update server: serves, under any platform folder, the version config
// (config.assetbundle), the server list (server.assetbundle) naming the game server stand-in,
// and a blank placeholder bundle for each resource that the config lists.
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    public class UpdateServer
    {
        /// <summary>The version of the resources on this server.</summary>
        public const int Version = 2;

        readonly string m_gameIp;
        readonly int m_gamePort;
        readonly HttpListener m_listener = new HttpListener();

        public UpdateServer(string gameIp, int gamePort)
        {
            m_gameIp = gameIp;
            m_gamePort = gamePort;
        }

        public string Config
        {
            get
            {
                return "<Root><Version Version=\"" + Version + "\"/>"
                    + "<Resource Name=\"ui\" Type=\"UI\" Size=\"1\" Version=\"" + Version + "\"/></Root>";
            }
        }

        public string ServerList
        {
            get
            {
                return "<Root><Recommend Name=\"local\"/>"
                    + "<Server ID=\"10001\" Name=\"local\" IsNew=\"true\" IsHot=\"false\">"
                    + "<Address IP=\"" + m_gameIp + "\" Port=\"" + m_gamePort + "\"/>"
                    + "<RunState IsStop=\"false\" Msg=\"\"/>"
                    + "<Version Ver=\"0.0.0\" TipMsg=\"\"/></Server></Root>";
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
