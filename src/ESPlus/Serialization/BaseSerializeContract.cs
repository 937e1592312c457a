using StreamMessages;

namespace ESPlus.Serialization
{
    /// <summary>
    /// A contract that writes and reads its own body bytes.
    /// </summary>
    internal abstract class BaseSerializeContract
    {
        public abstract byte[] ToStream();

        protected abstract void FromStream(byte[] data, int offset);

        public static TBody DeserializeBody<TBody>(StreamMessage message) where TBody : class, new()
        {
            TBody body = new TBody();
            ((BaseSerializeContract)(object)body).FromStream(message.GetBody().Data, message.GetBody().Offset);
            return body;
        }
    }
}
