/*
 * Defines the set of built-in message type codes that a room uses, leaving each concrete code to a
 * subclass, and offers Contains so a processor can tell whether an incoming type belongs to this
 * built-in set. Every property is abstract, so whichever subclass is supplied fixes the numbering,
 * and Contains reads all of the properties back.
 */
using ESPlus.Rooms;
using ESPlus.Rooms.Basic;
using ESBasic;
using ESPlus.Application.Basic;


namespace ESPlus.Application.Basic
{  
    /// <summary>
    /// 内置的消息类型
    /// </summary>
    public abstract class BasicMessageTypeRoom
    {               
        /// <summary>
        /// 服务器向客户端发送的Ping
        /// </summary>
        public abstract int PingByServer { get;  } 

        /// <summary>
        /// 打通P2P通道时发送的Ping
        /// </summary>
        public abstract int PingByP2PChannel { get;}                

        /// <summary>
        /// The type that a ping reply carries; RoomMessageProcessor changes the reply header of an
        /// incoming ping to this value.
        /// </summary>
        public abstract int PingAck { get; }

        public abstract int BeingPushedOutNotify { get; }

        public abstract int BeingKickedOutNotify { get; }

        public abstract int HeartBeat { get; }
        public abstract int GetMyIPE { get; }
        public abstract int GetUserIPE { get; }
        public abstract int GetAllOnlineUsers { get; }
        public abstract int QueryOnline { get; }
        public abstract int QueryOnlines { get; }
        public abstract int Logon { get; }
        public abstract int KickOut { get; }

        /// <summary>
        /// 判断当前对象中是否已经初始化为适应某种Room的消息
        /// </summary>       
        public bool Contains(int messageType)
        {
            // True when the value equals any of the thirteen codes; for example, if a subclass
            // numbers them 1 to 13, Contains(13) is true and Contains(14) is false.
            return messageType == this.PingByServer ||
                messageType == this.PingByP2PChannel ||
                messageType == this.PingAck||
                messageType == this.BeingPushedOutNotify ||
                messageType == this.BeingKickedOutNotify ||
                messageType == this.HeartBeat ||
                messageType == this.GetMyIPE ||
                messageType == this.GetUserIPE ||
                messageType == this.GetAllOnlineUsers ||
                messageType == this.QueryOnline ||
                messageType == this.QueryOnlines ||
                messageType == this.Logon ||
                messageType == this.KickOut;
        }
    }
}
