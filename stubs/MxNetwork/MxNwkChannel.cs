// Stand-in replacement for the MxNetwork packet library: one open TCP connection and its reader thread.
using System;
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MxNetwork
{
    /// <summary>
    /// A connected socket. Its reader thread reports OnConnected, then every packet, then
    /// OnDisConnected exactly once. Sends are serialized by a per-channel lock.
    /// </summary>
    internal sealed class MxNwkChannel
    {
        private readonly int m_handle;
        private readonly Socket m_socket;
        private readonly MxNwkObsChannel m_obs;
        private readonly uint m_localType;
        private readonly uint m_localID;
        private readonly string m_remoteIP;
        private readonly object m_sendLock = new object();
        private int m_closed;

        internal MxNwkChannel(int handle, Socket socket, MxNwkObsChannel obs, uint localType, uint localID)
        {
            m_handle = handle;
            m_socket = socket;
            m_obs = obs;
            m_localType = localType;
            m_localID = localID;
            IPAddress address = ((IPEndPoint)socket.RemoteEndPoint).Address;
            m_remoteIP = (address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address).ToString();
        }

        internal void Start()
        {
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Name = "MxNwkChannel " + m_handle;
            thread.Start();
        }

        internal bool Send(MxNwkPacket pkt)
        {
            try
            {
                lock (m_sendLock)
                {
                    m_socket.Send(pkt.Buffer, 0, pkt.Length, SocketFlags.None);
                }
                return true;
            }
            catch (SocketException)
            {
                // A failed or partial send leaves the stream unusable.
                Close();
                return false;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
        }

        internal void Close()
        {
            if (Interlocked.Exchange(ref m_closed, 1) != 0)
            {
                return;
            }
            MxNetworkManager.GetInstance().ForgetChannel(m_handle);
            try
            {
                m_socket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            m_socket.Close();
        }

        private void Run()
        {
            m_obs.OnConnected(m_handle, m_localType, m_localID, 0u, 0u, m_remoteIP);
            // 0: closed by either side; -1: bad frame; otherwise the SocketError code.
            int error = 0;
            try
            {
                byte[] header = new byte[MxNwkPacket.HeaderSize];
                while (ReadExact(header, 0, header.Length))
                {
                    uint length = BinaryPrimitives.ReadUInt32LittleEndian(header);
                    uint magic = BinaryPrimitives.ReadUInt32LittleEndian(new ReadOnlySpan<byte>(header, 4, 4));
                    if (magic != MxNwkPacket.Magic || length < MxNwkPacket.HeaderSize || length > MxNwkPacket.MaxSize)
                    {
                        error = -1;
                        break;
                    }
                    byte[] data = new byte[length];
                    header.CopyTo(data, 0);
                    if (!ReadExact(data, header.Length, data.Length - header.Length))
                    {
                        break;
                    }
                    m_obs.OnRecvPacket(m_handle, new MxNwkPacket(data, m_handle, m_remoteIP));
                }
            }
            catch (SocketException e)
            {
                error = Volatile.Read(ref m_closed) != 0 ? 0 : (int)e.SocketErrorCode;
            }
            catch (ObjectDisposedException)
            {
            }
            Close();
            m_obs.OnDisConnected(m_handle, error, m_localType, m_localID, 0u, 0u, m_remoteIP);
        }

        /// <summary>Fills buffer[offset, offset + count); false if the stream ended first.</summary>
        private bool ReadExact(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = m_socket.Receive(buffer, offset, count, SocketFlags.None);
                if (n == 0)
                {
                    return false;
                }
                offset += n;
                count -= n;
            }
            return true;
        }
    }
}
