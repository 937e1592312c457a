/*
 * Provides the shared half of a message formatter. Subclasses supply body serialization and
 * deserialization through the two abstract members. The public CreateMessage overloads fill in
 * default values and pass everything to the five-argument abstract CreateMessage. Overloads
 * without a message ID draw one from a thread-safe counter, and overloads without a destination
 * use DefaultDestID. CreateResponseHeader builds a reply header by swapping the user fields.
 */
using System;
using System.Text;
using System.Threading;
using Messages;
using MessageHeaders;
using MessageSerialization;
using Formatters;
using ContractFormats;
using Contracts;

namespace MessageContracts
{
    /// <summary>
    /// 基于长连接(如TCP)的通信契约
    /// </summary>
    internal abstract class MessageFormatterBase : MessageHelper, IMessageFormatter
    {
        /// <summary>
        /// Decoded once from Base64 as UTF-16 text when the type is initialized, and used as the
        /// destination by the overloads that take no destID.
        /// </summary>
        internal static readonly string DefaultDestID = System.Text.Encoding.Unicode.GetString(Convert.FromBase64String("XwAwAA=="));

        /// <summary>
        /// Starts at 0 and changes only in GetNextMessageID, so the first ID is 1 and every ID lies
        /// between 1 and int.MaxValue; each instance has its own counter.
        /// </summary>
        private int messageIDCounter = 0;

        public abstract FormatStyle ContractFormatStyle { get; }

        /// <summary>
        /// 构造消息
        /// </summary>
        /// <typeparam name="TBody"></typeparam>
        /// <param name="userID"></param>
        /// <param name="messageType"></param>
        /// <param name="tBody"></param>
        /// <param name="destID"></param>
        /// <param name="messageID"></param>
        /// <returns></returns>
        public abstract Message CreateMessage<TBody>(string userID, int messageType, TBody tBody, string destID, int messageID) where TBody : class;

        /// <summary>
        /// 从消息中获取消息体(反序列)
        /// </summary>
        /// <typeparam name="TBody"></typeparam>
        /// <param name="message"></param>
        /// <returns></returns>
        public abstract TBody DeserializeBody<TBody>(Message message) where TBody : class, new();

        private int GetNextMessageID()
        {
            // After int.MaxValue the next ID handed out is 1 instead of a negative value. The
            // counter only moves by compare-and-swap, so concurrent callers get distinct IDs.
            int current, next;
            do
            {
                current = this.messageIDCounter;
                next = current == int.MaxValue ? 1 : current + 1;
            }
            while (Interlocked.CompareExchange(ref this.messageIDCounter, next, current) != current);
            return next;
        }

        public Message CreateMessage(string userID, int messageType)
        {
            return this.CreateMessage<EmptyContract>(userID, messageType, null, DefaultDestID, this.GetNextMessageID());
        }

        public Message CreateMessage<TBody>(string userID, int messageType, TBody tBody) where TBody : class
        {
            return this.CreateMessage<TBody>(userID, messageType, tBody, DefaultDestID, this.GetNextMessageID());
        }

        public Message CreateMessage<TBody>(string userID, int messageType, TBody tBody, string destID) where TBody : class
        {
            return this.CreateMessage<TBody>(userID, messageType, tBody, destID, this.GetNextMessageID());
        }

        /// <summary>
        /// No ID is drawn from the counter here; the message takes header.MessageID, UserID and
        /// DestUserID as they stand.
        /// </summary>
        public Message CreateMessage<TBody>(GroupResponseHeader header, TBody tBody) where TBody : class
        {
            return this.CreateMessage<TBody>(header.UserID, header.MessageType, tBody, header.DestUserID, header.MessageID);
        }

        /// <summary>
        /// 复制消息头，并交换发送者与接收者
        /// </summary>
        public GroupResponseHeader CreateResponseHeader(GroupResponseHeader header)
        {
            // The clone receives the swapped values, which are read from the header passed in.
            GroupResponseHeader clone = (GroupResponseHeader)header.Clone();
            clone.UserID = header.DestUserID;
            clone.DestUserID = header.UserID;
            return clone;
        }
    }
}
