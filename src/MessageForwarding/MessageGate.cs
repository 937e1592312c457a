/*
 * Runs each message through a check, a transformation and a second check in either direction,
 * returning the transformed message or null when a check rejects it. Outgoing messages are checked
 * by the inner spy before the transformer's ApplyInbound and by the gateway spy after it; incoming
 * ones by the gateway spy before ApplyOutbound and by the inner spy after. Any rejection raises
 * MessageForbidden with the message as it arrived.
 */
using ESBasic;


namespace MessageForwarding
{
    /// <summary>
    /// 消息转换。转换前后都要经过检查，未通过检查的消息被禁止。
    /// </summary>
    class MessageGate : MessagePipes.IMessagePipe
    {
        #region Public Members
        /// <summary>
        /// 消息未通过检查时触发。
        /// </summary>
        public event CbGeneric<Messages.Message> MessageForbidden;

        public MessageTransforms.IMessageFilter MessageTransformer
        {
            get
            {
                return this.transformer;
            }
            set
            {
                // Null is replaced by PassThroughFilter, so the transformer field is never null.
                this.transformer = value == null ? new Filters2.PassThroughFilter() : value;
            }
        }

        public MessageChecks.IMessageFilter InnerMessageSpy
        {
            set
            {
                // A null value is ignored and the previous spy, initially PassAllCheck, stays in
                // place.
                if (value != null)
                {
                    this.innerSpy = value == null ? new DefaultChecks.PassAllCheck() : value;
                }
            }
        }

        public MessageChecks.IMessageFilter GatewayMessageSpy
        {
            set
            {
                if (value != null)
                {
                    this.gatewaySpy = value == null ? new DefaultChecks.PassAllCheck() : value;
                }
            }
        }
        #endregion

        #region 內部变量
        private MessageTransforms.IMessageFilter transformer = new Filters2.PassThroughFilter();
        private MessageChecks.IMessageFilter innerSpy = new DefaultChecks.PassAllCheck();
        private MessageChecks.IMessageFilter gatewaySpy = new DefaultChecks.PassAllCheck();
        #endregion
        
        public MessageGate()
        {
            // Subscribing this empty handler keeps the event non-null, so ProcessOutgoing and
            // ProcessIncoming can raise it without a null check.
            this.MessageForbidden += MessageGate_MessageForbidden;
        }

        void MessageGate_MessageForbidden(Messages.Message message)
        {
        
        }

        public Messages.Message ProcessOutgoing(Messages.Message message)
        {
            if (!this.innerSpy.AllowOutgoing(message))
            {
                this.MessageForbidden(message);
                // Null tells the caller the message was dropped; the transformer is not called at
                // all.
                return null;
            }


            Messages.Message transformed = this.transformer.ApplyInbound(message);
            
            // The second check sees the transformed message, yet the event reports the original
            // one.
            if (!this.gatewaySpy.AllowOutgoing(transformed))
            {
                this.MessageForbidden(message);
                return null;
            }
            
            return transformed;
        }

        public Messages.Message ProcessIncoming(Messages.Message message)
        {
            if (!this.gatewaySpy.AllowIncoming(message))
            {
                this.MessageForbidden(message);
                return null;
            }

            // Incoming messages use ApplyOutbound, the opposite of ProcessOutgoing, and the inner
            // spy then judges the transformed result.
            Messages.Message messageTrans = this.transformer.ApplyOutbound(message);

            if (!this.innerSpy.AllowIncoming(messageTrans))
            {
                this.MessageForbidden(message);
                return null;
            }

            return messageTrans;
        }
    }
}
