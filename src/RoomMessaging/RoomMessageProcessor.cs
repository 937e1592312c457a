/*
 * Handles the framework's built-in room messages on the receiving side: it answers pings with a
 * PingAck over the channel and turns push-out and kick-out notices into events on the listener.
 * The type table, factory, channel and listener are injected through setters, and all of them must
 * be set before messages arrive. Every path returns null, so none of these messages reaches the
 * application.
 */
using System;
using ESPlus.Application.Basic;
using App.Basic.Outbound;
using Contracts;
using MessageHeaders;
using Messages;
using MessageSerialization;

namespace RoomMessaging
{
    /// <summary>
    /// 处理框架内置的消息：Ping、被挤掉线、被踢出.
    /// </summary>
    internal class RoomMessageProcessor : IMessageProcessor
    {
        public BasicMessageTypeRoom GetMessageTypes()
        {
            return this.messageType;
        }

        public void SetMessageTypes(BasicMessageTypeRoom messageTypes)
        {
            this.messageType = messageTypes;
        }

        /// <summary>
        /// 消息工厂
        /// </summary>
        public void SetMessageFactory(MessageHelper factory)
        {
            this.messageFactory = factory;
        }

        /// <summary>
        /// 用于发送应答消息的通道
        /// </summary>
        public void SetChannel(ChannelSession session)
        {
            this.channel = session;
        }

        internal void SetRoomEventListener(BasicOutterAgent listener)
        {
            this.roomEventListener = listener;
        }

        /// <summary>
        /// Claims all thirteen built-in types, while ProcessMessage acts only on the two pings and
        /// the two notices; it throws if SetMessageTypes was never called.
        /// </summary>
        public bool CanProcess(int messageType)
        {
            return this.messageType.Contains(messageType);
        }

        /// <summary>
        /// 处理通讯消息. 如果返回null，则不外转给应用程序
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public Message ProcessMessage(Message message)
        {
            if (message.Header.MessageType == this.messageType.PingByServer ||
                message.Header.MessageType == this.messageType.PingByP2PChannel)
            {
                // The reply header is built from the incoming header and then given a new type, so
                // the ack keeps whatever the factory copies from the request.
                GroupResponseHeader header = this.messageFactory.CreateResponseHeader(message.Header);
                header.MessageType = this.messageType.PingAck;
                Message ack = this.messageFactory.CreateMessage<EmptyContract>(header, null);
                this.channel.Send(ack, true, ESFramework.ActionTypeOnChannelIsBusy.Continue);
                return null;
            }

            if (message.Header.MessageType == this.messageType.BeingPushedOutNotify)
            {
                this.roomEventListener.RaisePushedOut();
                return null;
            }

            if (message.Header.MessageType == this.messageType.BeingKickedOutNotify)
            {
                this.roomEventListener.RaiseKickedOut();
                return null;
            }

            // Other built-in types, such as HeartBeat or Logon, end here; they get no reply and
            // are not passed to the application.
            return null;
        }

        private BasicMessageTypeRoom messageType = null;
        private MessageHelper messageFactory = null;
        private ChannelSession channel;
        private BasicOutterAgent roomEventListener;
    }
}
