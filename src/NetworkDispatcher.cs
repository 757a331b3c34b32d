/*
 * Collects network-library callbacks in a locked queue and replays them on the thread that calls
 * Update. It manages one game-server connection and routes received packets to handlers registered
 * per packet ID. ChannelObs instances, attached to the listener and connecters, turn connect,
 * disconnect and receive callbacks into NetworkEvent objects through PushEvent. DispatchEvent
 * drains the queue, maps Connect and Disconnect onto the game-server state, and sends packets to
 * the parser table built by AddParser. The game-server state is a pair: a pending connecter and
 * the connected channel info. When both are empty, a send starts a reconnect and can park one
 * request to resend once connected.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net.Sockets;

using UnityEngine;
using MxNetwork;

public class NetworkDispatcher
{
    //-------------------------------------------------
    // interface
    //-------------------------------------------------
    public static readonly NetworkDispatcher Instance = new NetworkDispatcher();
    /// <summary>
    /// Queued events wait until this is called, and every delegate raised while handling them runs
    /// on the calling thread.
    /// </summary>
    public void Update()
    {
        DispatchEvent();
    }

    private void Start()
    {
    }

    /// <summary>
    /// Handlers for one ID are combined into one multicast delegate, so adding the same handler
    /// twice makes it run twice per packet.
    /// </summary>
    public void AddParser(uint id, DgtParsePacket pkt)
    {
        // The key is seeded with null first because the += below reads the entry, and reading a
        // missing key throws KeyNotFoundException.
        if (m_dct_parsers.ContainsKey(id) == false)
        {
            m_dct_parsers.Add(id, null);
        }

        m_dct_parsers[id] += pkt;
    }

    public void RemoveParser(uint id, DgtParsePacket pkt)
    {
        if (m_dct_parsers.ContainsKey(id) == true)
        {
            // Removing the last handler removes the key, so it no longer passes the ContainsKey
            // check in DispatchEvent.
            m_dct_parsers[id] -= pkt;
            if (m_dct_parsers[id] == null)
            {
                m_dct_parsers.Remove(id);
            }
        }
    }


    /// <summary>
    /// OnConnectInfo and OnDisconnectInfo are raised inside the ChannelObs callback itself, not
    /// from Update like the confirm delegates.
    /// </summary>
    public delegate void DgtConnectInfo(int hChannel);
    public DgtConnectInfo OnConnectInfo;
    public delegate void DgtDisconnectInfo(int hChannel);
    public DgtDisconnectInfo OnDisconnectInfo;

    /// <summary>
    /// Raised from DispatchEvent for a received packet with a nonzero result, with a message string
    /// read from that packet.
    /// </summary>
    public delegate void DgtErrorInfo(uint ret_code, string msg);
    public DgtErrorInfo OnShowErrorInfo;

    public delegate void DgtReceiveInfo(uint ret_code, string ip);
    public DgtReceiveInfo OnShowReceiveInfo;

    public delegate void DgtConnectLoginConfirm(int ret_code);
    public DgtConnectLoginConfirm OnConnectLoginConfirm;
    public delegate void DgtDisconnectLoginConfirm();
    public DgtDisconnectLoginConfirm OnDisconnectLoginConfirm;
    public delegate void DgtConnectUpdateConfirm(int ret_code);
    public DgtConnectLoginConfirm OnConnectUpdateConfirm;
    public delegate void DgtConnectGameServerConfirm(int ret_code, bool bFirstConnect);
    public DgtConnectGameServerConfirm OnConnectGameServerConfirm;
    public delegate void DgtDisconnectGameServerConfirm();
    public DgtDisconnectLoginConfirm OnDisconnectGameServerConfirm;
    MxNwkConnecter m_connecter_login = null;
    ConnectEventInfo m_connect_login_info = null;

    /// <summary>
    /// A non-null connecter means a connect attempt is pending, and non-null info means a channel
    /// is open; the connect methods refuse to start while either is set.
    /// </summary>
    MxNwkConnecter m_connecter_game_server = null;
    ConnectEventInfo m_connect_game_server_info = null;

    public delegate void DgtSendRequestToServer();
    public DgtSendRequestToServer OnSendRequestToServer;
    public DgtSendRequestToServer OnRecieveRequestFromServer;
    public DgtSendRequestToServer OnReconnectToServer;
    public DgtSendRequestToServer OnReconnectToServerFinish;

    /// <summary>
    /// Holds at most one request parked during a reconnect. While it is set, SendRequestToServer
    /// drops new requests; OnEventConnectGameServer sends it after a reconnect and clears it.
    /// </summary>
    MxNwkPacket reconnectRequest = null;
    int gameServerPort;

    List<NetworkEvent> m_list_events = new List<NetworkEvent>();
    Dictionary<uint, DgtParsePacket> m_dct_parsers = new Dictionary<uint, DgtParsePacket>();
    /// <summary>
    /// Guards m_list_events between PushEvent, called from observer callbacks, and DispatchEvent;
    /// only write locks are taken.
    /// </summary>
    ReaderWriterLockSlim m_lock_list_events = new ReaderWriterLockSlim();
    string gameServerIp = string.Empty;

    /// <summary>
    /// Decides whether a handled Connect event reports through OnConnectGameServerConfirm or
    /// through the reconnect callbacks.
    /// </summary>
    bool firstConnect = true;

    // NetworkDispatcher Channel Observer
    public class ChannelObs : MxNwkObsChannel
    {
        public override bool OnConnected(int hChannel, uint LocalType, uint LocalID, uint RemoteType, uint RemoteID, string IP)
        {
            base.OnConnected(hChannel, LocalType, LocalID, RemoteType, RemoteID, IP);
            // Result is always 0 here, so OnConnectGameServerConfirm receives 0 for every
            // connection this observer reports.
            NetworkDispatcher.Instance.PushEvent(new NetworkEvent(NetworkEventType.Connect, null, new ConnectEventInfo(0, hChannel, LocalType, LocalID, RemoteType, RemoteID, IP)));

            Console.WriteLine(DateTime.Now.ToString() + ": Connect Client: " + IP.ToString());
            
            if (NetworkDispatcher.Instance.OnConnectInfo != null)
            {
                NetworkDispatcher.Instance.OnConnectInfo(hChannel);
            }

            return true;
        }

        public override bool OnDisConnected(int hChannel, int ErrorCode, uint LocalType, uint LocalID, uint RemoteType, uint RemoteID, string IP)
        {
            base.OnDisConnected(hChannel, ErrorCode, LocalType, LocalID, RemoteType, RemoteID, IP);
            // DispatchEvent treats every queued Disconnect as losing the game server, whichever
            // channel it came from.
            NetworkDispatcher.Instance.PushEvent(new NetworkEvent(NetworkEventType.Disconnect, null, new ConnectEventInfo(0, hChannel, LocalType, LocalID, RemoteType, RemoteID, IP)));

            Console.WriteLine(DateTime.Now.ToString() + ": Disconnect Client: " + IP.ToString());

            if (NetworkDispatcher.Instance.OnDisconnectInfo != null)
            {
                NetworkDispatcher.Instance.OnDisconnectInfo(hChannel);
            }

            return true;
        }

        public override bool OnRecvPacket(int hChl, MxNwkPacket pPkt)
        {
            // Only the packet is queued; its result, ID and type are read when DispatchEvent
            // handles it.
            NetworkDispatcher.Instance.PushEvent(new NetworkEvent(NetworkEventType.PacketRecieve, pPkt, null));
            return true;
        }
    };


    // NetworkDispatcher Events
    class ConnectEventInfo
    {
        /// <summary>
        /// HandleChannel is the value the send and close methods pass to MxNetworkManager.
        /// </summary>
        public int Result;
        public int HandleChannel;
        public uint LocalType;
        public uint LocalID;
        public uint RemoteType;
        public uint RemoteID;
        public string IP;

        public ConnectEventInfo(int ret, int chl, uint lt, uint lid, uint rt, uint rid, string ip)
        {
            Result = ret;
            HandleChannel = chl;
            LocalType = lt;
            LocalID = lid;
            RemoteType = rt;
            RemoteID = rid;
            IP = ip;
        }
    }
    enum NetworkEventType
    {
        Connect,
        Disconnect,
        PacketRecieve,
    }
    /// <summary>
    /// ChannelObs sets Packet only for PacketRecieve and Info only for Connect and Disconnect, so
    /// each branch of DispatchEvent reads just its own field.
    /// </summary>
    class NetworkEvent
    {
        public NetworkEventType Type;
        public MxNwkPacket Packet;

        public ConnectEventInfo Info;

        public NetworkEvent(NetworkEventType event_type, MxNwkPacket pkt, ConnectEventInfo info)
        {
            Type = event_type;
            Packet = pkt;
            Info = info;
        }
    }


    /// <summary>
    /// The second argument is the original request for ACK packets and null for any other packet
    /// type.
    /// </summary>
    public delegate void DgtParsePacket(MxNwkPacket pkt, MxNwkPacket pkt_rq);
    
    // 서버를 생성한다.
    public void CreateServer(string ip, int port)
    {
        // listner desc 생성
        MxNwkListenerDesc desc = new MxNwkListenerDesc(ip, port, false, 1u, 1u);
        // Channels accepted here report through ChannelObs, so their connects and disconnects
        // reach the same game-server handlers as the outgoing connection.
        MxNetworkManager.GetInstance().CreateListener(desc, new MxNwkObsListener(), new ChannelObs());
    }

    public void SendRequestToServer(MxNwkPacket Req)
    {
        // While a request waits for a reconnect, this Req is dropped, not queued.
        if (reconnectRequest != null)
        {
            return;
        }
        // When not connected and no attempt is pending, Req is parked and a reconnect starts; when
        // an attempt is already pending, Req is dropped.
        if (m_connect_game_server_info == null)
        {
            if (m_connecter_game_server == null)
            {
                reconnectRequest = Req;
                ReconnectGameServer();
            }
            return;
        }
        MxNetworkManager.GetInstance().SendRequest(m_connect_game_server_info.HandleChannel, Req);
        if (OnSendRequestToServer != null)
        {
            OnSendRequestToServer();
        }
    }
    public void SendMsgToServer(MxNwkPacket Req)
    {
        // Uses the same connection check as SendRequestToServer but parks nothing, so a message
        // sent while disconnected is lost even though it triggers a reconnect.
        if (m_connect_game_server_info == null)
        {
            if (m_connecter_game_server == null)
            {
                ReconnectGameServer();
            }
            return;
        }
        MxNetworkManager.GetInstance().SendMsg(m_connect_game_server_info.HandleChannel, Req);
    }
    /// <summary>
    /// Sends straight to the given channel without checking the game-server state.
    /// </summary>
    public void SendMsg(int channel, MxNwkPacket msg)
    {
        MxNetworkManager.GetInstance().SendMsg(channel, msg);
    }
    public void SendArk(MxNwkPacket req, MxNwkPacket ack)
    {
        MxNetworkManager.GetInstance().SendAck(req, ack);
    }

    public void ConnectLoginServer()
    {
    }
    void OnEventConnectLoginServer(ConnectEventInfo info)
    {
        // Clears the pending login connecter and keeps the channel so DisconnectLoginServer can
        // close it.
        m_connecter_login = null;
        m_connect_login_info = info;

        if (OnConnectLoginConfirm != null)
        {
            OnConnectLoginConfirm(info.Result);
        }
    }
    public void DisconnectLoginServer()
    {
        if (m_connect_login_info == null)
        {
            return;
        }

        // Only closes the channel; m_connect_login_info stays set until
        // OnEventDisconnectLoginServer clears it.
        MxNetworkManager.GetInstance().CloseChannel(m_connect_login_info.HandleChannel);
    }
    void OnEventDisconnectLoginServer()
    {
        m_connect_login_info = null;

        if (OnDisconnectLoginConfirm != null)
        {
            OnDisconnectLoginConfirm();
        }
    }

    public bool IsConnectGameServer()
    {
        return m_connect_game_server_info != null;
    }
    public void ReconnectGameServer()
    {

        // Does nothing while an attempt is pending or a channel is open, so repeated sends open at
        // most one connecter. Otherwise it reuses the IP and port saved by the last
        // ConnectGameServer.
        if (m_connecter_game_server != null || m_connect_game_server_info != null)
        {
            return;
        }

        MxNwkConnecterDesc oDesc = new MxNwkConnecterDesc(gameServerIp, gameServerPort, false, 1000u, 0u, 2000u, 0u);
        m_connecter_game_server = MxNetworkManager.GetInstance().CreateConnecter(oDesc, new MxNwkObsConnecter(), new ChannelObs(), false);
        // OnReconnectToServer fires when the attempt starts; OnReconnectToServerFinish fires later
        // from OnEventConnectGameServer.
        if (OnReconnectToServer != null)
        {
            OnReconnectToServer();
        }

    }

    // 게임 서버에 접속한다.
    public void ConnectGameServer(string ip, int port)
    {
        if (m_connecter_game_server != null || m_connect_game_server_info != null)
        {
            return;
        }
        // Marks the next connect as the first so it reports through OnConnectGameServerConfirm
        // rather than the reconnect callbacks; a parked request, which only a reconnect resends,
        // is dropped.
        firstConnect = true;
        reconnectRequest = null;
        gameServerIp = ip;
        gameServerPort = port;

        MxNwkConnecterDesc oDesc = new MxNwkConnecterDesc(ip, port, false, 1000u, 0u, 2000u, 0u);
        m_connecter_game_server = MxNetworkManager.GetInstance().CreateConnecter(oDesc, new MxNwkObsConnecter(), new ChannelObs(), false);
    }
    
    void OnEventConnectGameServer(ConnectEventInfo info)
    {
        // Clearing the connecter and storing the info together moves the state from pending to
        // connected, which lets the send methods go through.
        m_connecter_game_server = null;
        m_connect_game_server_info = info;
        // On the reconnect path, a request sent while disconnected after the first connection was
        // parked by SendRequestToServer. It is sent here on the new channel, then cleared so new
        // requests are accepted again.
        if (!firstConnect)
        {
            if (OnReconnectToServerFinish != null)
            {
                OnReconnectToServerFinish();
            }
            if (reconnectRequest != null)
            {
                MxNetworkManager.GetInstance().SendRequest(m_connect_game_server_info.HandleChannel, reconnectRequest);
                reconnectRequest = null;
                if (OnSendRequestToServer != null)
                {
                    OnSendRequestToServer();
                }
            }
        }
        // firstConnect is true inside this branch, so the second argument is always true, and
        // reconnects never raise OnConnectGameServerConfirm.
        if (firstConnect && OnConnectGameServerConfirm != null)
        {
            OnConnectGameServerConfirm(info.Result, firstConnect);
        }
        // Every later Connect event is handled as a reconnect until ConnectGameServer sets the
        // flag again.
        firstConnect = false;
    }
    public void DisconnectGameServer()
    {
        // Dropping the connecter reference lets a new connect or reconnect start even if an
        // attempt was pending. Clearing the info right away makes IsConnectGameServer false before
        // the Disconnect event arrives.
        m_connecter_game_server = null;
        if (m_connect_game_server_info == null)
        {
            return;
        }

        MxNetworkManager.GetInstance().CloseChannel(m_connect_game_server_info.HandleChannel);
        m_connect_game_server_info = null;
    }
    void OnEventDisconnectGameServer()
    {
        // This may already be null after DisconnectGameServer; the confirm delegate still fires
        // when the queued Disconnect is handled.
        m_connect_game_server_info = null;

        if (OnDisconnectGameServerConfirm != null)
        {
            OnDisconnectGameServerConfirm();
        }
    }

    // 내부 유틸 함수

    void PushEvent(NetworkEvent evt)
    {
        m_lock_list_events.EnterWriteLock();
        m_list_events.Add(evt);
        m_lock_list_events.ExitWriteLock();
    }
    void DispatchEvent()
    {
        List<NetworkEvent> lstEvent = new List<NetworkEvent>();
        {
            // The queue is copied and cleared under the lock and handled after the lock is
            // released. Observer pushes are blocked only for the copy, and events pushed during
            // handling wait for the next Update.
            m_lock_list_events.EnterWriteLock();
            foreach (var evt in m_list_events)
            {
                lstEvent.Add(evt);
            }
            m_list_events.Clear();
            m_lock_list_events.ExitWriteLock();
        }

        foreach (var evt in lstEvent)
        {
            switch (evt.Type)
            {
                case NetworkEventType.Connect:
                    OnEventConnectGameServer(evt.Info);
                    break;
                case NetworkEventType.Disconnect:
                    OnEventDisconnectGameServer();
                    break;
                case NetworkEventType.PacketRecieve:
                    {
                        uint nRet = evt.Packet.GetPacketResult();
                        // A nonzero result is reported as an error, and the message is read from
                        // the packet only when a listener is set. The packet still goes on to its
                        // parser below.
                        if (nRet != 0u)
                        {
                            if (OnShowErrorInfo != null)
                            {
                                String msg = evt.Packet.ReadString();
                                OnShowErrorInfo(nRet, msg);
                            }
                        }

                        // Packets whose ID has no registered parser are dropped here.
                        if (m_dct_parsers.ContainsKey(evt.Packet.GetPacketID()) == true)
                        {
                            if (OnShowReceiveInfo != null)
                            {
                                OnShowReceiveInfo(evt.Packet.GetPacketID(), evt.Packet.GetRemoteIP().GetIP());
                            }

                            // Ack packets are answers to requests this client sent; the
                            // matching request is taken out of the pending set by its token so the
                            // handler gets both.
                            if (evt.Packet.GetPacketType() == (uint)MxNwkPacket.MxNwkPacketType.NPT_ACK)
                            {
                                MxToken token = null;
                                MxNwkPacket request_packet = null;
                                // The request is looked up by the ACK's token, so the handler gets
                                // the request that this answer belongs to.
                                MxNetworkManager.GetInstance().RemoveSendRequest(evt.Packet.GetPacketToken(), out request_packet, out token);

                                
                                // The handler reads the request from byte offset 28 onward, not
                                // from wherever its read position was left.
                                request_packet.SetReadOffset(28u);
                         
                                // OnRecieveRequestFromServer fires only for ACK packets, and
                                // before their parser runs.
                                if (OnRecieveRequestFromServer != null)
                                {
                                    OnRecieveRequestFromServer();
                                }
                                m_dct_parsers[evt.Packet.GetPacketID()](evt.Packet, request_packet);
                            }
                            else
                            {
                                // Non-ACK packets, such as messages the server pushes unprompted,
                                // reach the parser with no request.
                                m_dct_parsers[evt.Packet.GetPacketID()](evt.Packet, null);
                            }
                        }
                    }
                    break;
            }
        }
    }
}
