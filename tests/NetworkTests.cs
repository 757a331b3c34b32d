/*
 * Tests NetworkDispatcher and the MxNetwork packet types on their own, without engine frames. The
 * first test runs a loopback listener that answers random-name requests. It checks that a reply
 * reaches a registered parser and that a refusal reaches OnShowErrorInfo. The second test
 * round-trips every numeric width and a string through one packet. Pump calls the dispatcher's
 * Update directly, because only the network layer is under test.
 */
using System;
using System.Threading;
using MxNetwork;
using Xunit;

/// <summary>The MxNetwork replacement under NetworkDispatcher, on 127.0.0.1.</summary>
public class NetworkTests
{
    /// <summary>A listener that answers a random-name request with "male" or "female", or refuses it.</summary>
    class Answerer : MxNwkObsChannel
    {
        /// <summary>
        /// Result code put into every ack: 0 answers with a gender word, and any other value
        /// refuses.
        /// </summary>
        public uint Result;
        /// <summary>
        /// Id of the last request received, so the test can check which packet the client sent.
        /// </summary>
        public uint LastId;

        public override bool OnRecvPacket(int hChl, MxNwkPacket pPkt)
        {
            LastId = pPkt.GetPacketID();
            MxNwkPacket ack = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_ACK);
            ack.SetPacketResult(Result);
            // The request's first byte is the flag SubmitGetRandomName wrote. A value of 1 gives
            // male, so the call with true is answered with male.
            ack.Write(Result != 0 ? "refused" : pPkt.ReadUInt8() == 1 ? "male" : "female");
            MxNetworkManager.GetInstance().SendAck(pPkt, ack);
            return true;
        }
    }

    static void Pump(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!done())
        {
            Assert.True(DateTime.Now < end, "timed out");
            NetworkDispatcher.Instance.Update();
            Thread.Sleep(5);
        }
    }

    [Fact]
    public void ReplyAndRequestReachTheParserAndAnErrorReachesTheErrorHandler()
    {
        Engine.Reset();
        int port = Servers.FreePort();
        Answerer answerer = new Answerer();
        MxNetworkManager.GetInstance().CreateListener(new MxNwkListenerDesc("127.0.0.1", port, false, 1u, 1u), new MxNwkObsListener(), answerer);
        NetworkDispatcher nd = NetworkDispatcher.Instance;
        // The pause gives the listener time to start before the client connects.
        Thread.Sleep(50);
        nd.Update();
        nd.ConnectGameServer("127.0.0.1", port);
        Pump(() => nd.IsConnectGameServer());

        string name = null;
        MxNwkPacket request = null;
        NetworkDispatcher.DgtParsePacket parser = (pkt, rq) =>
        {
            // Guarded on result 0, so a refused reply leaves name unset even if it reaches the
            // parser.
            if (pkt.GetPacketResult() == 0u)
            {
                name = pkt.ReadString();
                request = rq;
            }
        };
        uint code = 0;
        string message = null;
        nd.OnShowErrorInfo = (c, m) => { code = c; message = m; };
        nd.AddParser((uint)PACKET_DEFINE._1002_REQUEST_RANDOM_NAME, parser);
        try
        {
            CharacterMsg.Instance().SubmitGetRandomName(true);
            Pump(() => name != null);
            Assert.Equal(1002u, answerer.LastId);
            Assert.Equal("male", name);
            // The parser also receives the request, and its first byte reads back as the true flag
            // that was sent.
            Assert.Equal(1, request.ReadUInt8());

            // With a non-zero result the answerer refuses. The dispatcher then passes the code and
            // the message text to OnShowErrorInfo.
            answerer.Result = 9005;
            name = null;
            CharacterMsg.Instance().SubmitGetRandomName(false);
            Pump(() => code != 0);
            Assert.Equal(9005u, code);
            Assert.Equal("refused", message);
            Assert.Null(name);
        }
        finally
        {
            // The dispatcher is a singleton, so the parser, the handler and the link are removed
            // for the tests that follow.
            nd.RemoveParser((uint)PACKET_DEFINE._1002_REQUEST_RANDOM_NAME, parser);
            nd.OnShowErrorInfo = null;
            nd.DisconnectGameServer();
        }
    }

    [Fact]
    public void EveryWriteWidthReadsBack()
    {
        MxNwkPacket p = new MxNwkPacket(MxNwkPacket.MxNwkPacketType.NPT_MESSAGE);
        p.Write((byte)200);
        p.Write((short)-30000);
        p.Write((ushort)60000);
        p.Write(-2000000000);
        p.Write(4000000000u);
        p.Write(-9000000000000000000L);
        p.Write(18000000000000000000UL);
        p.Write(1.5f);
        p.Write(-2.25);
        p.Write("名字");
        // Reads start at offset 28, which is where the first written value lies.
        p.SetReadOffset(28u);
        Assert.Equal(200, p.ReadUInt8());
        Assert.Equal(-30000, p.ReadInt16());
        Assert.Equal(60000, p.ReadUInt16());
        Assert.Equal(-2000000000, p.ReadInt32());
        Assert.Equal(4000000000u, p.ReadUInt32());
        Assert.Equal(-9000000000000000000L, p.ReadInt64());
        Assert.Equal(18000000000000000000UL, p.ReadUInt64());
        Assert.Equal(1.5f, p.ReadFloat());
        Assert.Equal(-2.25, p.ReadDouble());
        Assert.Equal("名字", p.ReadString());
        // Reading past the last value throws.
        Assert.ThrowsAny<Exception>(() => p.ReadUInt8());
    }
}
