// Stand-in for the game server: it keeps each player in memory, by account name, and answers
// each request of the client with the fields that the client's OnParse handler reads, written
// with the project's own serializers. It applies no game rules beyond what a reply needs.
using System;
using System.Collections.Generic;
using MxNetwork;

namespace GameServer
{
    /// <summary>A request that the server refuses: the reply carries the code as its result.</summary>
    public class Refusal : Exception
    {
        public readonly uint Code;

        public Refusal(uint code) : base("refused with " + code)
        {
            Code = code;
        }
    }

    /// <summary>One client link, and the player that it speaks for once it has logged in.</summary>
    public class Session
    {
        public int Channel;
        public Player Player;
    }

    public partial class Server : MxNwkObsChannel
    {
        public delegate void Handler(Session session, MxNwkPacket request, MxNwkPacket reply);

        readonly Dictionary<uint, Handler> m_handlers = new Dictionary<uint, Handler>();
        readonly Dictionary<int, Session> m_sessions = new Dictionary<int, Session>();
        readonly object m_lock = new object();

        /// <summary>The players, by account name.</summary>
        public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();

        /// <summary>Set, the next request is held unanswered, as by a server that stops answering
        /// (for a test).</summary>
        public bool HoldNext;

        public Server()
        {
            RegisterCharacter();
            RegisterFight();
            RegisterPurchase();
            RegisterCommunication();
        }

        partial void RegisterFight();
        partial void RegisterPurchase();
        partial void RegisterCommunication();

        void On(PACKET_DEFINE id, Handler handler)
        {
            m_handlers[(uint)id] = handler;
        }

        public void Start(string ip, int port)
        {
            MxNetworkManager.GetInstance().CreateListener(new MxNwkListenerDesc(ip, port, false, 1u, 1u), new MxNwkObsListener(), this);
            Console.WriteLine("game server stand-in on " + ip + ":" + port);
        }

        public override bool OnConnected(int hChannel, uint LocalType, uint LocalID, uint RemoteType, uint RemoteID, string IP)
        {
            lock (m_lock)
            {
                m_sessions[hChannel] = new Session { Channel = hChannel };
            }
            return true;
        }

        public override bool OnDisConnected(int hChannel, int ErrorCode, uint LocalType, uint LocalID, uint RemoteType, uint RemoteID, string IP)
        {
            lock (m_lock)
            {
                if (m_sessions.TryGetValue(hChannel, out Session session) && session.Player != null)
                {
                    session.Player.Online = false;
                }
                m_sessions.Remove(hChannel);
            }
            return true;
        }

        public override bool OnRecvPacket(int hChl, MxNwkPacket pPkt)
        {
            lock (m_lock)
            {
                if (!m_sessions.TryGetValue(hChl, out Session session))
                {
                    session = m_sessions[hChl] = new Session { Channel = hChl };
                }
                bool isRequest = pPkt.GetPacketType() == (uint)MxNwkPacket.MxNwkPacketType.NPT_REQUEST;
                if (isRequest && HoldNext)
                {
                    HoldNext = false;
                    return true;
                }
                MxNwkPacket reply = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_ACK);
                try
                {
                    if (!m_handlers.TryGetValue(pPkt.GetPacketID(), out Handler handler))
                    {
                        Console.WriteLine("game server stand-in: no handler for packet " + pPkt.GetPacketID());
                        throw new Refusal(9002);
                    }
                    if (handler != Login && handler != Reconnect && session.Player == null)
                    {
                        throw new Refusal(9014);
                    }
                    handler(session, pPkt, reply);
                }
                catch (Exception e)
                {
                    // A refused reply holds its message string, empty so that the client shows
                    // its own text for the code.
                    if (!(e is Refusal))
                    {
                        Console.WriteLine("game server stand-in: packet " + pPkt.GetPacketID() + ": " + e);
                    }
                    reply = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_ACK);
                    reply.SetPacketResult(e is Refusal r ? r.Code : 9002u);
                    reply.Write(string.Empty);
                }
                if (isRequest)
                {
                    MxNetworkManager.GetInstance().SendAck(pPkt, reply);
                }
            }
            return true;
        }

        /// <summary>Sends a message that the server starts, such as the user info or task list.</summary>
        public void Push(Session session, PACKET_DEFINE id, Action<MxNwkPacket> write)
        {
            MxNwkPacket msg = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_MESSAGE);
            msg.SetPacketID((uint)id);
            write(msg);
            MxNetworkManager.GetInstance().SendMsg(session.Channel, msg);
        }
    }
}
