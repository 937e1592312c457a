namespace TokenCoding
{
    /// <summary>
    /// 字符串与字节的相互转换
    /// </summary>
    public interface IMessageEncoder
    {
        string DecodeString(byte[] array, int index, int count);
        byte[] EncodeString(string text);
    }
}
