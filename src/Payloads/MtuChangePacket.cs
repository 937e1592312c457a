using System;
using BodySerialization;

namespace Payloads
{
    /// <summary>
    /// 信道:Stream,消息体:二进制式序列化
    /// </summary>
    internal class MtuChangePacket : IMessageBody
    {
        /// <summary>
        /// 计算消息体长
        /// </summary>
        public int BodyTotalLength { get { return this.messageBody.Length; } }


        private byte[] messageBody = null;        

        /// <summary>
        /// 构造消息体
        /// </summary>
        /// <param name="payloadLen">有效载荷长度</param>
        public MtuChangePacket(ushort payloadLen)
        {
            this.messageBody = new byte[payloadLen];            
        }

     
        /// <summary>
        /// 获取消息体
        /// </summary>
        /// <returns></returns>
        public byte[] GetBytes()
        {
            // Returns the internal array itself, so writing to it changes this body.
            return this.messageBody;
        }

        /// <summary>
        /// 消息体写入字节流
        /// </summary>
        /// <param name="dst"></param>
        /// <param name="dstOffset"></param>
        public void ToStream(byte[] dst, int dstOffset)
        {           
            Buffer.BlockCopy(this.messageBody, 0, dst, dstOffset, this.messageBody.Length);            
        }
      

        public static MtuChangePacket FromRemaining(byte[] array, int offset)
        {
            // The body is whatever follows offset; e.g. a 100-byte array with offset 24 gives a
            // 76-byte body.
            ushort length = (ushort)(array.Length - offset);//剩下的字节长度,就是消息体的长度            
            // Only sizes the buffer; no bytes are copied from array here.
            return new MtuChangePacket(length);
        }
    }
}
