/*
 * Converts strings to and from UTF-8 bytes through a single instance, which the static constructor
 * builds and GetInstance returns.
 */
namespace Encoding
{
    internal class ByteCodec : TokenCoding.IMessageEncoder
    {
        public static TokenCoding.IMessageEncoder GetInstance()
        {
            return instance;
        }

        public string DecodeString(byte[] array, int index, int count)
        {
            // A null array gives null, and index and count go straight to the UTF-8 decoder.
            if (array == null) 
                return null;

            return System.Text.Encoding.UTF8.GetString(array, index, count);
        }

        public byte[] EncodeString(string text)
        {
            // Null text gives an empty array rather than null.
            if (text == null)
                return new byte[0];

            return System.Text.Encoding.UTF8.GetBytes(text);
        }

        private static TokenCoding.IMessageEncoder instance;
        private ByteCodec() { }
        static ByteCodec()
        {
            instance = new ByteCodec();
        }
    }
}
