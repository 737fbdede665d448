/*
 * Builds and parses the fixed 16-byte header in front of each network object: a 4-byte magic
 * marker, then packet ID, client ID and size, each stored little-endian. Constructors either
 * create a fresh header, drawing packet IDs from one counter shared by every instance, or load one
 * from a stream or byte array. Ack and Nack headers reuse the packet ID they answer and carry
 * their flag in the top two bits of the size field. Readers check IsValid after loading and can
 * use FindMagic to locate a header inside a raw receive buffer.
 */
using System;
using System.Threading;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// [Magic] [Packet id] [Client id] [Size]
    /// [0xBABEFACE] [4 byte] [4 byte] [30 bit + 2 bit]
    /// [byte[0..3]] [byte[4..7]] [byte[8..11]] [byte[12..15] .. mask out 2 msb of byte[15]]
    /// setting the msb indicates ACK, the second msb indicates NAK
    /// </summary>
    public class NetworkObjectHeader
    {
        private const byte _Magic0 = 0xBA;
        private const byte _Magic1 = 0xBE;
        private const byte _Magic2 = 0xFA;
        private const byte _Magic3 = 0xCE;

        protected byte[] _Buffer;
        public const int BufferLength = 16;

        /// <summary>
        /// Shared by all instances and advanced with Interlocked.Increment, so concurrent
        /// constructors get distinct IDs; the first ID handed out is 1.
        /// </summary>
        static private int _IDGenerator = 0;

        public const UInt32 AckSizeValue = 0x80000000;
        public const UInt32 NackSizeValue = 0x40000000;

        public byte[] Buffer
        {
            get { return _Buffer; }
        }

        public UInt32 PacketID
        {
            get { return (UInt32)(_Buffer[4] | _Buffer[5] << 8 | _Buffer[6] << 16 | _Buffer[7] << 24); }
        }

        public UInt32 ClientID
        {
            get { return (UInt32)(_Buffer[8] | _Buffer[9] << 8 | _Buffer[10] << 16 | _Buffer[11] << 24); }
        }

        public UInt32 Size
        {
            // Masks byte 15 with 0x3F so the ACK and NAK flag bits never count toward the size; an
            // Ack header whose size was set to 0x80000000 reads back as size 0.
            get { return (UInt32)(_Buffer[12] | _Buffer[13] << 8 | _Buffer[14] << 16 | (_Buffer[15]&0x3F)<<24); }
            // Writes all 32 bits unmasked, which is how the constructors store the flags:
            // 0x40000000 puts 0x40 into byte 15. Sizes of 0x40000000 or more therefore set flag
            // bits.
            set
            {
                _Buffer[12] = (byte)(value & 0xFF);
                _Buffer[13] = (byte)((value >> 8) & 0xFF);
                _Buffer[14] = (byte)((value >> 16) & 0xFF);
                _Buffer[15] = (byte)((value >> 24) & 0xFF);
            }
        }

        public bool IsAck
        {
            get { return ((_Buffer[15] & 0x80) == 0x80); }
        }

        public bool IsNack
        {
            get { return ((_Buffer[15] & 0x40) == 0x40); }
        }

        public bool IsAckOrNack
        {
            get { return ((_Buffer[15] & 0xC0) != 0); }
        }

        
        private void SetMagic()
        {
            _Buffer[0] = _Magic0;
            _Buffer[1] = _Magic1;
            _Buffer[2] = _Magic2;
            _Buffer[3] = _Magic3;
        }

        public bool IsValid
        {
            get
            {
                // Only the magic bytes are checked; the ID and size fields are not validated.
                return ((_Buffer[0] == _Magic0) &&
                        (_Buffer[1] == _Magic1) &&
                        (_Buffer[2] == _Magic2) &&
                        (_Buffer[3] == _Magic3));
            }
        }

        private void SetPacketID(UInt32 id)
        {
            _Buffer[4] = (byte)(id & 0xFF);
            _Buffer[5] = (byte)((id >> 8) & 0xFF);
            _Buffer[6] = (byte)((id >> 16) & 0xFF);
            _Buffer[7] = (byte)((id >> 24) & 0xFF);
        }

        private void SetClientID(UInt32 id)
        {
            _Buffer[8] = (byte)(id & 0xFF);
            _Buffer[9] = (byte)((id >> 8) & 0xFF);
            _Buffer[10] = (byte)((id >> 16) & 0xFF);
            _Buffer[11] = (byte)((id >> 24) & 0xFF);
        }

        private NetworkObjectHeader()
        {
            
        }

        public NetworkObjectHeader(NetworkObjectTypeEnum objType, UInt32 clientId, UInt32 packetId)
        {
            _Buffer = new byte[BufferLength];
            SetClientID(clientId);
            SetMagic();

            // A type outside these three cases leaves packet ID and size at zero.
            switch (objType)
            {
                case NetworkObjectTypeEnum.Standard:
                    // Standard headers ignore packetId and take the next shared counter value.
                    SetPacketID((UInt32) Interlocked.Increment(ref _IDGenerator));
                    Size = 0;
                    break;
                
                case NetworkObjectTypeEnum.Ack:
                    SetPacketID(packetId);                    
                    Size = AckSizeValue;
                    break;
                
                case NetworkObjectTypeEnum.Nack:
                    SetPacketID(packetId);
                    Size = NackSizeValue;
                    break;                
            }
        }


        public NetworkObjectHeader(UInt32 size, UInt32 clientId)
        {
            _Buffer = new byte[BufferLength];
            SetPacketID((UInt32)Interlocked.Increment(ref _IDGenerator));
            SetClientID(clientId);
            Size = size;
            SetMagic();
        }

        public NetworkObjectHeader(UInt32 packetId, UInt32 clientId, UInt32 size)
        {
            _Buffer = new byte[BufferLength];
            SetPacketID(packetId);
            SetClientID(clientId);
            Size = size;
            SetMagic();
        }

        public NetworkObjectHeader(System.IO.Stream stream)
        {
            _Buffer = new byte[BufferLength];

            // A single Read may return fewer bytes than asked; any short read is treated as
            // invalid data rather than retried, and the magic is not checked here.
            if (stream.Read(_Buffer, 0, BufferLength) < BufferLength)
                throw new ArcException("Invalid data.");
        }

        public NetworkObjectHeader(byte[] buffer)
        {
            _Buffer = new byte[BufferLength];

            SetBuffer(buffer);
        }

        public void SetBuffer(byte[] buffer)
        {
            if (buffer == null)
                throw new NullReferenceException();

            if (buffer.Length < BufferLength)
                throw new ArgumentException("buffer to small");

            _Buffer = new byte[BufferLength];
            // Only the first 16 bytes are copied, so later changes to the caller's array do not
            // affect the header.
            Array.Copy(buffer, _Buffer, BufferLength);
        }


        /// <summary>
        /// Returns the index of the first magic marker that has room for a whole header before
        /// length, or -1.
        /// </summary>
        public static int FindMagic(byte[] buffer, int length)
        {
            int i = 0;

            if (length < (NetworkObjectHeader.BufferLength-1))
                return -1;


            // The bound i < length - 15 keeps i + 15 below length; with length 20, candidates are
            // 0 to 4.
            for (; i < length - (NetworkObjectHeader.BufferLength-1); i++)
            {
                if ((buffer[i] == _Magic0) &&
                    (buffer[i + 1] == _Magic1) &&
                    (buffer[i + 2] == _Magic2) &&
                    (buffer[i + 3] == _Magic3))
                {
                    return i;
                }
            }

            return -1;
        }

    }
}
