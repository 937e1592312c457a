/*
 * Turns typed bodies into stream messages and back, using one of three serialization paths.
 * CreateMessage lets a BaseSerializeContract body write itself. Any other body is serialized by
 * the strategy cached for its type: Property uses CompactPropertySerializer, and any other
 * strategy uses the serializer from SerializerFactory. The body length goes into a new
 * MessageHeader, which is wrapped in a StreamMessage. DeserializeBody makes the same choice on the
 * read side and skips messages whose header reports an empty body. The framing members pass
 * MessageHeader's static values and parser through.
 */
using System;
using System.Collections.Generic;
using ESPlus.Serialization;
using Messages;
using MessageContracts;
using FrameHeaders;
using Formatters;
using ContractFormats;
using Serializers;
using StreamMessages;
using StreamHeaders;

namespace StreamSerialization
{
    /// <summary>
    /// 长连接(如TCP)，序列化消息体的合同
    /// </summary>
    internal class StreamMessageContract : MessageFormatterBase, FramingSettings, IMessageFormatter
    {          
        public override FormatStyle ContractFormatStyle { get { return FormatStyle.Stream; } }

        /// <summary>
        /// Reads a frame header from array starting at offset by delegating to MessageHeader.Parse.
        /// </summary>
        public MessageFraming.MessageHeader ParseFrame(byte[] array, int offset)
        {
            return MessageHeader.Parse(array, offset);
        }

        //消息起始标记
        public byte MessageStartToken
        {
            get { return MessageHeader.StartToken; }
        }

        //消息头长度
        public int MessageHeaderLength
        {
            get { return MessageHeader.HeaderLength; }
        }        

        /// <summary>
        /// 从消息中反序列化出消息体
        /// </summary>
        /// <typeparam name="TBody"></typeparam>
        /// <param name="message"></param>
        /// <returns></returns>
        public override TBody DeserializeBody<TBody>(Message message)
        {
            // The cast throws InvalidCastException for any Message that is not a StreamMessage.
            StreamMessage streamMessage = (StreamMessage)message;
            // CreateMessage records a length of 0 for a null body, so a message built from a null
            // body comes back as null here.
            if (streamMessage.GetHeader().MessageBodyLength == 0)
            {
                return null;//消息体长度为0，说明根本不需要反序列化。
            }

            Type type=typeof(TBody);
            TBody tBody;
            // IsSubclassOf tests the type argument TBody, so only types derived from
            // BaseSerializeContract take this path.
            if (type.IsSubclassOf(baseSerializeContractType))
            {
                tBody = BaseSerializeContract.DeserializeBody<TBody>(streamMessage);
            }
            else
            {
                SerializeStrategy serializeStrategy = this.GetSerializeStrategy(type);
                // Both serializers read from the body's Data array starting at its Offset, using
                // the same per-type strategy that CreateMessage uses.
                tBody = serializeStrategy == SerializeStrategy.Property ? CompactPropertySerializer.Default.Deserialize<TBody>(streamMessage.GetBody().Data, streamMessage.GetBody().Offset) : SerializerFactory.GetSerializer().Deserialize<TBody>(streamMessage.GetBody().Data, streamMessage.GetBody().Offset);
            }

            return tBody;
        }

        /// <summary>
        /// 对象转化为消息：将消息体序列化。
        /// </summary>
        /// <typeparam name="TBody"></typeparam>
        /// <param name="userID"></param>
        /// <param name="messageType"></param>
        /// <param name="tBody"></param>
        /// <param name="destID"></param>
        /// <param name="messageID"></param>
        /// <returns></returns>
        public override Message CreateMessage<TBody>(string userID, int messageType, TBody tBody, string destID, int messageID)
        {
            byte[] messageBody = null;

            if (tBody != null)
            {
                // Here the runtime object decides: any BaseSerializeContract instance serializes
                // itself through ToStream.
                BaseSerializeContract baseSerializeContract = tBody as BaseSerializeContract;
                if (baseSerializeContract != null)
                {
                    messageBody = baseSerializeContract.ToStream();
                }
                else
                {
                    SerializeStrategy serializeStrategy = this.GetSerializeStrategy(typeof(TBody));
                    messageBody = serializeStrategy == SerializeStrategy.Property ? CompactPropertySerializer.Default.Serialize<TBody>(tBody) : SerializerFactory.GetSerializer().Serialize<TBody>(tBody);
                }
                
            }

            // For example, a 40-byte serialized body gives a header length of 40, and a null body
            // gives 0.
            MessageHeader messageHeader = new MessageHeader(userID, messageType, messageBody == null ? 0 : messageBody.Length, destID, messageID);
            return new StreamMessage(messageHeader, messageBody, 0, null);
        }

        private System.Type baseSerializeContractType = typeof(BaseSerializeContract);
        private Dictionary<Type, SerializeStrategy> serializeStrategyDict = new Dictionary<Type, SerializeStrategy>();

        /// <summary>
        /// Reads StreamContratAttribute by reflection only on the first request for a type, then
        /// caches the result under a lock shared by all threads. Because inherit is false, an
        /// attribute declared only on a base class is ignored, and such a type falls back to
        /// Property.
        /// </summary>
        private SerializeStrategy GetSerializeStrategy(Type type)
        {
            lock (this.serializeStrategyDict)
            {
                if (!this.serializeStrategyDict.ContainsKey(type))
                {
                    StreamContratAttribute[] atts = (StreamContratAttribute[])type.GetCustomAttributes(typeof(StreamContratAttribute), false);
                    if (atts == null || atts.Length == 0)
                    {
                        this.serializeStrategyDict.Add(type, SerializeStrategy.Property); //如果没有标记,则按属性方式序列化
                    }
                    else
                    {
                        this.serializeStrategyDict.Add(type, atts[0].SerializeStrategy);
                    }

                }

                return this.serializeStrategyDict[type];
            }
        }       
    }
}
