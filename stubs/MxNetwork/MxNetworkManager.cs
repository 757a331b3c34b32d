// Stand-in replacement for the MxNetwork packet library: the manager that owns connecters, listeners and channels.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MxNetwork
{
    /// <summary>
    /// Process-wide network manager. Channels are identified by int handles (starting at 1).
    /// Observer callbacks run on the channel's own reader thread, never on the caller's thread.
    /// </summary>
    public class MxNetworkManager
    {
        private static readonly MxNetworkManager s_instance = new MxNetworkManager();

        private readonly ConcurrentDictionary<int, MxNwkChannel> m_channels = new ConcurrentDictionary<int, MxNwkChannel>();
        private readonly ConcurrentDictionary<uint, MxToken> m_requests = new ConcurrentDictionary<uint, MxToken>();
        private int m_lastChannel;
        private int m_lastToken;

        public static MxNetworkManager GetInstance()
        {
            return s_instance;
        }

        /// <summary>
        /// Starts connecting to desc's address. On success a channel is opened and reported through
        /// obsChannel.OnConnected; if desc's attempts run out, obsConnecter.OnConnectFailed is called.
        /// With synchronous = true the attempts run on the calling thread before this returns;
        /// otherwise they run on a background thread.
        /// </summary>
        public MxNwkConnecter CreateConnecter(MxNwkConnecterDesc desc, MxNwkObsConnecter obsConnecter, MxNwkObsChannel obsChannel, bool synchronous)
        {
            MxNwkConnecter connecter = new MxNwkConnecter(desc, obsConnecter, obsChannel);
            if (synchronous)
            {
                connecter.Run();
            }
            else
            {
                Thread thread = new Thread(connecter.Run);
                thread.IsBackground = true;
                thread.Name = "MxNwkConnecter " + desc.IP + ":" + desc.Port;
                thread.Start();
            }
            return connecter;
        }

        /// <summary>
        /// Binds and listens on desc's address (throws SocketException if that fails), then accepts
        /// connections on a background thread; each one becomes a channel reported to obsChannel.
        /// </summary>
        public void CreateListener(MxNwkListenerDesc desc, MxNwkObsListener obsListener, MxNwkObsChannel obsChannel)
        {
            IPAddress address = string.IsNullOrEmpty(desc.IP) ? IPAddress.Any : IPAddress.Parse(desc.IP);
            Socket listener = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                listener.Bind(new IPEndPoint(address, desc.Port));
                listener.Listen();
            }
            catch
            {
                listener.Dispose();
                throw;
            }

            Thread thread = new Thread(() =>
            {
                while (true)
                {
                    Socket socket;
                    try
                    {
                        socket = listener.Accept();
                    }
                    catch (SocketException e)
                    {
                        // A client that gave up before being accepted is skipped; other errors end the listener.
                        if (e.SocketErrorCode == SocketError.ConnectionReset || e.SocketErrorCode == SocketError.ConnectionAborted)
                        {
                            continue;
                        }
                        listener.Dispose();
                        return;
                    }
                    socket.NoDelay = desc.NoDelay;
                    OpenChannel(socket, obsChannel, desc.LocalType, desc.LocalID);
                }
            });
            thread.IsBackground = true;
            thread.Name = "MxNwkListener " + desc.IP + ":" + desc.Port;
            thread.Start();
        }

        /// <summary>
        /// Gives the request a fresh token, keeps it until RemoveSendRequest takes it out, and sends it.
        /// Returns false (and keeps nothing) if the channel is unknown or the send fails.
        /// </summary>
        public bool SendRequest(int hChannel, MxNwkPacket request)
        {
            MxNwkChannel channel;
            if (!m_channels.TryGetValue(hChannel, out channel))
            {
                return false;
            }
            uint token;
            do
            {
                token = (uint)Interlocked.Increment(ref m_lastToken);
            }
            while (token == 0u);
            request.SetPacketToken(token);
            m_requests[token] = new MxToken(request);
            if (!channel.Send(request))
            {
                m_requests.TryRemove(token, out _);
                return false;
            }
            return true;
        }

        public bool SendMsg(int hChannel, MxNwkPacket msg)
        {
            MxNwkChannel channel;
            return m_channels.TryGetValue(hChannel, out channel) && channel.Send(msg);
        }

        /// <summary>
        /// Answers a received request on the channel it came in on: the ack becomes type 3 and
        /// carries the request's id and token (its result is left as set by the caller).
        /// </summary>
        public bool SendAck(MxNwkPacket request, MxNwkPacket ack)
        {
            ack.SetPacketType(MxNwkPacket.MxNwkPacketType.NPT_ACK);
            ack.SetPacketID(request.GetPacketID());
            ack.SetPacketToken(request.GetPacketToken());
            return SendMsg(request.Channel, ack);
        }

        /// <summary>Closes the channel; its OnDisConnected (error code 0) follows on its reader thread.</summary>
        public void CloseChannel(int hChannel)
        {
            MxNwkChannel channel;
            if (m_channels.TryGetValue(hChannel, out channel))
            {
                channel.Close();
            }
        }

        /// <summary>Takes a pending request out by its token; false (and nulls) if there is none.</summary>
        public bool RemoveSendRequest(uint token, out MxNwkPacket request, out MxToken mxToken)
        {
            if (m_requests.TryRemove(token, out mxToken))
            {
                request = mxToken.Request;
                return true;
            }
            request = null;
            return false;
        }

        internal void OpenChannel(Socket socket, MxNwkObsChannel obsChannel, uint localType, uint localID)
        {
            int handle = Interlocked.Increment(ref m_lastChannel);
            MxNwkChannel channel = new MxNwkChannel(handle, socket, obsChannel, localType, localID);
            m_channels[handle] = channel;
            channel.Start();
        }

        internal void ForgetChannel(int hChannel)
        {
            m_channels.TryRemove(hChannel, out _);
        }
    }
}
