// Stand-in replacement for the MxNetwork packet library: the record of a request awaiting its ack.
namespace MxNetwork
{
    /// <summary>Kept by MxNetworkManager from SendRequest until RemoveSendRequest hands it back.</summary>
    public class MxToken
    {
        internal readonly MxNwkPacket Request;

        internal MxToken(MxNwkPacket request)
        {
            Request = request;
        }
    }
}
