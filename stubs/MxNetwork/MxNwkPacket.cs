// Stand-in replacement for the MxNetwork packet library: the packet, its header and body encoding.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace MxNetwork
{
    /// <summary>
    /// A packet: a 28-byte header followed by a body. The header is seven little-endian uint32
    /// values: total length (header + body), magic, packet id, packet type, token, result, reserved.
    /// Body values are little-endian; strings are a uint32 UTF-8 byte count followed by the bytes.
    /// Reading past the end of the packet throws EndOfStreamException.
    /// </summary>
    public class MxNwkPacket
    {
        public enum MxNwkPacketType
        {
            NPT_MESSAGE = 1,
            NPT_REQUEST = 2,
            NPT_ACK = 3
        }

        internal const int HeaderSize = 28;
        internal const uint Magic = 0x574E584Du; // "MXNW"
        internal const int MaxSize = 16 * 1024 * 1024;

        private const int OffLength = 0;
        private const int OffMagic = 4;
        private const int OffID = 8;
        private const int OffType = 12;
        private const int OffToken = 16;
        private const int OffResult = 20;

        private byte[] m_buf;
        private int m_length;
        private int m_readOffset;
        private readonly MxNwkAddress m_remote;

        public MxNwkPacket(MxNwkPacketType type)
        {
            m_buf = new byte[64];
            m_length = HeaderSize;
            m_readOffset = HeaderSize;
            m_remote = new MxNwkAddress(string.Empty);
            SetHeader(OffLength, HeaderSize);
            SetHeader(OffMagic, Magic);
            SetHeader(OffType, (uint)type);
        }

        /// <summary>A received packet: data holds header and body, reading starts at the body.</summary>
        internal MxNwkPacket(byte[] data, int hChannel, string remoteIP)
        {
            m_buf = data;
            m_length = data.Length;
            m_readOffset = HeaderSize;
            m_remote = new MxNwkAddress(remoteIP);
            Channel = hChannel;
        }

        /// <summary>Channel the packet arrived on (0 for packets built locally).</summary>
        internal int Channel { get; }

        internal byte[] Buffer
        {
            get { return m_buf; }
        }

        internal int Length
        {
            get { return m_length; }
        }

        public uint GetPacketID()
        {
            return GetHeader(OffID);
        }

        public void SetPacketID(uint id)
        {
            SetHeader(OffID, id);
        }

        public uint GetPacketType()
        {
            return GetHeader(OffType);
        }

        internal void SetPacketType(MxNwkPacketType type)
        {
            SetHeader(OffType, (uint)type);
        }

        public uint GetPacketToken()
        {
            return GetHeader(OffToken);
        }

        internal void SetPacketToken(uint token)
        {
            SetHeader(OffToken, token);
        }

        public uint GetPacketResult()
        {
            return GetHeader(OffResult);
        }

        public void SetPacketResult(uint result)
        {
            SetHeader(OffResult, result);
        }

        public MxNwkAddress GetRemoteIP()
        {
            return m_remote;
        }

        /// <summary>Moves the read position; offsets count from the start of the header.</summary>
        public void SetReadOffset(uint offset)
        {
            if (offset > (uint)m_length)
            {
                throw new ArgumentOutOfRangeException(nameof(offset), "MxNwkPacket: read offset " + offset + " is past the packet length " + m_length + ".");
            }
            m_readOffset = (int)offset;
        }

        public void Write(byte value)
        {
            Append(1)[0] = value;
        }

        public void Write(short value)
        {
            BinaryPrimitives.WriteInt16LittleEndian(Append(2), value);
        }

        public void Write(ushort value)
        {
            BinaryPrimitives.WriteUInt16LittleEndian(Append(2), value);
        }

        public void Write(int value)
        {
            BinaryPrimitives.WriteInt32LittleEndian(Append(4), value);
        }

        public void Write(uint value)
        {
            BinaryPrimitives.WriteUInt32LittleEndian(Append(4), value);
        }

        public void Write(long value)
        {
            BinaryPrimitives.WriteInt64LittleEndian(Append(8), value);
        }

        public void Write(ulong value)
        {
            BinaryPrimitives.WriteUInt64LittleEndian(Append(8), value);
        }

        public void Write(float value)
        {
            BinaryPrimitives.WriteSingleLittleEndian(Append(4), value);
        }

        public void Write(double value)
        {
            BinaryPrimitives.WriteDoubleLittleEndian(Append(8), value);
        }

        /// <summary>Writes a uint32 UTF-8 byte count and the bytes; null is written as "".</summary>
        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            BinaryPrimitives.WriteUInt32LittleEndian(Append(4), (uint)bytes.Length);
            bytes.CopyTo(Append(bytes.Length));
        }

        public byte ReadUInt8()
        {
            return Take(1)[0];
        }

        public short ReadInt16()
        {
            return BinaryPrimitives.ReadInt16LittleEndian(Take(2));
        }

        public ushort ReadUInt16()
        {
            return BinaryPrimitives.ReadUInt16LittleEndian(Take(2));
        }

        public int ReadInt32()
        {
            return BinaryPrimitives.ReadInt32LittleEndian(Take(4));
        }

        public uint ReadUInt32()
        {
            return BinaryPrimitives.ReadUInt32LittleEndian(Take(4));
        }

        public long ReadInt64()
        {
            return BinaryPrimitives.ReadInt64LittleEndian(Take(8));
        }

        public ulong ReadUInt64()
        {
            return BinaryPrimitives.ReadUInt64LittleEndian(Take(8));
        }

        public float ReadFloat()
        {
            return BinaryPrimitives.ReadSingleLittleEndian(Take(4));
        }

        public double ReadDouble()
        {
            return BinaryPrimitives.ReadDoubleLittleEndian(Take(8));
        }

        public string ReadString()
        {
            uint count = BinaryPrimitives.ReadUInt32LittleEndian(Take(4));
            if (count > (uint)(m_length - m_readOffset))
            {
                m_readOffset -= 4;
                throw ReadError(count);
            }
            return Encoding.UTF8.GetString(Take((int)count));
        }

        private Span<byte> Append(int count)
        {
            if (m_length + count > m_buf.Length)
            {
                Array.Resize(ref m_buf, Math.Max(m_buf.Length * 2, m_length + count));
            }
            Span<byte> span = new Span<byte>(m_buf, m_length, count);
            m_length += count;
            SetHeader(OffLength, (uint)m_length);
            return span;
        }

        private ReadOnlySpan<byte> Take(int count)
        {
            if (count > m_length - m_readOffset)
            {
                throw ReadError((uint)count);
            }
            ReadOnlySpan<byte> span = new ReadOnlySpan<byte>(m_buf, m_readOffset, count);
            m_readOffset += count;
            return span;
        }

        private EndOfStreamException ReadError(uint count)
        {
            return new EndOfStreamException("MxNwkPacket " + GetPacketID() + ": cannot read " + count + " bytes at offset " + m_readOffset + ", packet length is " + m_length + ".");
        }

        private uint GetHeader(int offset)
        {
            return BinaryPrimitives.ReadUInt32LittleEndian(new ReadOnlySpan<byte>(m_buf, offset, 4));
        }

        private void SetHeader(int offset, uint value)
        {
            BinaryPrimitives.WriteUInt32LittleEndian(new Span<byte>(m_buf, offset, 4), value);
        }
    }

    /// <summary>The address a packet came from.</summary>
    public class MxNwkAddress
    {
        private readonly string m_ip;

        internal MxNwkAddress(string ip)
        {
            m_ip = ip;
        }

        public string GetIP()
        {
            return m_ip;
        }
    }
}
