// Stand-in replacement for the MxNetwork packet library: listener settings.
namespace MxNetwork
{
    public class MxNwkListenerDesc
    {
        internal readonly string IP;
        internal readonly int Port;
        internal readonly bool NoDelay;
        internal readonly uint LocalType;
        internal readonly uint LocalID;

        /// <param name="ip">Local IP address to listen on; null or "" listens on all IPv4 addresses.</param>
        /// <param name="port">TCP port.</param>
        /// <param name="noDelay">Disables Nagle's algorithm on accepted channels.</param>
        /// <param name="localType">Reported as LocalType in the accepted channels' OnConnected/OnDisConnected.</param>
        /// <param name="localID">Reported as LocalID in the accepted channels' OnConnected/OnDisConnected.</param>
        public MxNwkListenerDesc(string ip, int port, bool noDelay, uint localType, uint localID)
        {
            IP = ip;
            Port = port;
            NoDelay = noDelay;
            LocalType = localType;
            LocalID = localID;
        }
    }
}
