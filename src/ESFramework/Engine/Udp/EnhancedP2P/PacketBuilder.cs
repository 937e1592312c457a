using System;
using System.IO;
using Modes;

namespace ESFramework.Engine.Udp.EnhancedP2P
{
    /// <summary>
    /// The first byte of every datagram of a reliable session.
    /// </summary>
    internal enum PacketKind : byte
    {
        Payload = 1,
        Raw = 2,
        Ack = 3,
        KeepAlive = 4,
        Probe = 5,
        Close = 6,
        Status = 7,
        PeerInfo = 8,
        Nack = 9
    }

    /// <summary>
    /// Builds one datagram: the kind byte, then that kind's fields, little-endian, in the order
    /// the Create method lists them (a byte array goes last, unprefixed, to the datagram's end).
    /// </summary>
    internal class PacketBuilder
    {
        private byte[] data;

        private PacketBuilder(PacketKind kind, Action<BinaryWriter> writeFields)
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write((byte)kind);
                if (writeFields != null)
                {
                    writeFields(writer);
                }
            }

            this.data = stream.ToArray();
        }

        public byte[] GetSendingData()
        {
            return this.data;
        }

        /// <summary>
        /// ID (uint64), chunk position (byte), then length bytes of data from offset.
        /// </summary>
        public static PacketBuilder CreatePayload(ulong id, byte[] data, int offset, int length, ChunkPosition chunkPosition)
        {
            return new PacketBuilder(PacketKind.Payload, w => { w.Write(id); w.Write((byte)chunkPosition); w.Write(data, offset, length); });
        }

        public static PacketBuilder CreateRaw(byte[] data)
        {
            return new PacketBuilder(PacketKind.Raw, w => w.Write(data));
        }

        /// <summary>
        /// startID and endID (uint64), merge mode (byte 0/1), ID count (int32), then the IDs (uint64 each).
        /// </summary>
        public static PacketBuilder CreateAck(ulong startID, ulong endID, ulong[] ids, bool isMergeMode)
        {
            return new PacketBuilder(PacketKind.Ack, w =>
            {
                w.Write(startID);
                w.Write(endID);
                w.Write(isMergeMode);
                w.Write(ids.Length);
                foreach (ulong id in ids)
                {
                    w.Write(id);
                }
            });
        }

        public static PacketBuilder CreateKeepAlive()
        {
            return new PacketBuilder(PacketKind.KeepAlive, null);
        }

        public static PacketBuilder CreateProbe()
        {
            return new PacketBuilder(PacketKind.Probe, null);
        }

        public static PacketBuilder CreateClose()
        {
            return new PacketBuilder(PacketKind.Close, null);
        }

        /// <summary>
        /// Time (int64 ticks), resend count (uint32), min resent ID (uint64), resends at last
        /// status (uint32), buffered count (int32).
        /// </summary>
        public static PacketBuilder CreateStatus(DateTime time, uint resendCount, ulong minRetransID, uint noConfirmationAtLast, int bufferCount)
        {
            return new PacketBuilder(PacketKind.Status, w => { w.Write(time.Ticks); w.Write(resendCount); w.Write(minRetransID); w.Write(noConfirmationAtLast); w.Write(bufferCount); });
        }

        public static PacketBuilder CreatePeerInfo(ushort credit)
        {
            return new PacketBuilder(PacketKind.PeerInfo, w => w.Write(credit));
        }

        public static PacketBuilder CreateNack(ushort credit)
        {
            return new PacketBuilder(PacketKind.Nack, w => w.Write(credit));
        }
    }
}
