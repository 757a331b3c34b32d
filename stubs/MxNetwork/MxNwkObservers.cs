// Stand-in replacement for the MxNetwork packet library: observer base classes.
namespace MxNetwork
{
    /// <summary>
    /// Receives a channel's events, all on that channel's reader thread. Remote type/ID are always 0
    /// (there is no handshake); local type/ID come from the listener desc, or are 0 for connecters.
    /// ErrorCode is 0 when either side closed the channel, -1 for a malformed frame, otherwise a SocketError code.
    /// </summary>
    public class MxNwkObsChannel
    {
        public virtual bool OnConnected(int hChannel, uint LocalType, uint LocalID, uint RemoteType, uint RemoteID, string IP)
        {
            return true;
        }

        public virtual bool OnDisConnected(int hChannel, int ErrorCode, uint LocalType, uint LocalID, uint RemoteType, uint RemoteID, string IP)
        {
            return true;
        }

        public virtual bool OnRecvPacket(int hChl, MxNwkPacket pPkt)
        {
            return true;
        }
    }

    public class MxNwkObsConnecter
    {
        /// <summary>Called on the connecting thread when the desc's attempts ran out; ErrorCode is the last SocketError code.</summary>
        public virtual bool OnConnectFailed(int ErrorCode)
        {
            return true;
        }
    }

    /// <summary>Listener observer; accepted connections are reported through the channel observer.</summary>
    public class MxNwkObsListener
    {
    }
}
