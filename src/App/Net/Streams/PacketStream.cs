/*
 * Holds the settings for packet I/O over a NetworkStream: the stream, a buffer size, the end-token
 * bytes and a message encoder. Values come from the four-argument constructor or the setters. No
 * reading or writing happens here.
 */
namespace App.Net.Streams
{
    using System.Net.Sockets;
    using TokenCoding;


    public sealed class PacketStream
    {
        #region Proto

        private IMessageEncoder m_encoder;
        private NetworkStream m_stream;
        private byte[] m_token_end;
        private int m_buffSize;

        /// <summary>
        /// This constructor leaves the stream, the token and the encoder null and the buffer size 0
        /// until the setters are called.
        /// </summary>
        public PacketStream()
        {
        }


        /// <summary>
        /// Each value is stored as given, without checks. The token array is kept by reference.
        /// </summary>
        public PacketStream(NetworkStream stream, int buffSize, byte[] token_end, IMessageEncoder encoder)
        {
            this.m_stream = stream;
            this.m_buffSize = buffSize;
            this.m_token_end = token_end;
            this.m_encoder = encoder;
        }

        public IMessageEncoder GetEncoder()
        {
            return m_encoder;
        }

        public void SetEncoder(IMessageEncoder encoder)
        {
            m_encoder = encoder;
        }

        public NetworkStream GetStream()
        {
            return m_stream;
        }

        public void SetStream(NetworkStream stream)
        {
            m_stream = stream;
        }

        /// <summary>
        /// The stored array itself is returned, so changes to its bytes change this stream's end
        /// token.
        /// </summary>
        public byte[] GetEndToken()
        {
            return m_token_end;
        }

        public void SetEndToken(byte[] token_end)
        {
            m_token_end = token_end;
        }

        public int GetBufferSize()
        {
            return m_buffSize;
        }

        public void SetBufferSize(int buffSize)
        {
            m_buffSize = buffSize;
        }
        #endregion
    }
}
