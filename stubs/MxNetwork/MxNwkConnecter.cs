// Stand-in replacement for the MxNetwork packet library: outgoing connections and their settings.
using System;
using System.Net.Sockets;
using System.Threading;

namespace MxNetwork
{
    public class MxNwkConnecterDesc
    {
        internal readonly string IP;
        internal readonly int Port;
        internal readonly bool NoDelay;
        internal readonly uint RetryIntervalMs;
        internal readonly uint MaxAttempts;
        internal readonly uint ConnectTimeoutMs;
        internal readonly uint SendTimeoutMs;

        /// <param name="ip">Host name or IP address to connect to.</param>
        /// <param name="port">TCP port.</param>
        /// <param name="noDelay">Disables Nagle's algorithm on the channel.</param>
        /// <param name="retryIntervalMs">Wait between a failed attempt and the next one.</param>
        /// <param name="maxAttempts">Attempts before giving up; 0 keeps trying until connected.</param>
        /// <param name="connectTimeoutMs">Time one attempt may take; 0 waits for the OS to decide.</param>
        /// <param name="sendTimeoutMs">Time one send may block; 0 blocks without limit.</param>
        public MxNwkConnecterDesc(string ip, int port, bool noDelay, uint retryIntervalMs, uint maxAttempts, uint connectTimeoutMs, uint sendTimeoutMs)
        {
            IP = ip;
            Port = port;
            NoDelay = noDelay;
            RetryIntervalMs = retryIntervalMs;
            MaxAttempts = maxAttempts;
            ConnectTimeoutMs = connectTimeoutMs;
            SendTimeoutMs = sendTimeoutMs;
        }
    }

    /// <summary>One connect job made by MxNetworkManager.CreateConnecter; it ends once connected or given up.</summary>
    public class MxNwkConnecter
    {
        private readonly MxNwkConnecterDesc m_desc;
        private readonly MxNwkObsConnecter m_obsConnecter;
        private readonly MxNwkObsChannel m_obsChannel;

        internal MxNwkConnecter(MxNwkConnecterDesc desc, MxNwkObsConnecter obsConnecter, MxNwkObsChannel obsChannel)
        {
            m_desc = desc;
            m_obsConnecter = obsConnecter;
            m_obsChannel = obsChannel;
        }

        internal void Run()
        {
            int error = 0;
            for (uint attempt = 1u; m_desc.MaxAttempts == 0u || attempt <= m_desc.MaxAttempts; attempt++)
            {
                if (attempt > 1u)
                {
                    Thread.Sleep(TimeSpan.FromMilliseconds(m_desc.RetryIntervalMs));
                }
                Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
                error = TryConnect(socket);
                if (error == 0)
                {
                    socket.NoDelay = m_desc.NoDelay;
                    socket.SendTimeout = (int)Math.Min(m_desc.SendTimeoutMs, (uint)int.MaxValue);
                    MxNetworkManager.GetInstance().OpenChannel(socket, m_obsChannel, 0u, 0u);
                    return;
                }
                socket.Dispose();
            }
            m_obsConnecter.OnConnectFailed(error);
        }

        /// <summary>Returns 0 on success, otherwise the SocketError code (TimedOut on timeout).</summary>
        private int TryConnect(Socket socket)
        {
            try
            {
                int timeout = m_desc.ConnectTimeoutMs == 0u ? Timeout.Infinite : (int)Math.Min(m_desc.ConnectTimeoutMs, (uint)int.MaxValue);
                if (socket.ConnectAsync(m_desc.IP, m_desc.Port).Wait(timeout))
                {
                    return 0;
                }
                return (int)SocketError.TimedOut;
            }
            catch (AggregateException e) when (e.InnerException is SocketException)
            {
                return (int)((SocketException)e.InnerException).SocketErrorCode;
            }
            catch (SocketException e)
            {
                return (int)e.SocketErrorCode;
            }
        }
    }
}
