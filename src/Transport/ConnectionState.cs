/*
 * Holds a serializable snapshot of the figures for one remote peer: its endpoint and identity
 * byte, open time, window size, datagram ids and resend and receive-cache counts for each side,
 * ping counts and delay, request span and PMTU. Each member is a plain getter or setter over one
 * private field. Nothing derives one value from another, checks ranges or takes a lock, so keeping
 * related figures consistent is up to the callers.
 */
using System;
using System.Net;
namespace Transport
{
    /// <summary>
    /// Serializable includes every field, private ones too, in the runtime's serialized form, so
    /// renaming or retyping a field changes that form.
    /// </summary>
    [Serializable]
    class ConnectionState
    {
        #region 实例变量
        /// <summary>
        /// 对方的IP&Port
        /// </summary>
        System.Net.IPEndPoint remoteEndPoint;

        /// <summary>
        /// 连接打开的时间
        /// </summary>
        DateTime openTime;

        /// <summary>
        /// 已经发送、等待确认的数量
        /// </summary>
        int waitAckCount;

        /// <summary>
        /// 这边最大发送Id
        /// </summary>
        UInt64 maxDatagramIdSent;

        /// <summary>
        /// 这边收到的最大Id
        /// </summary>
        UInt64 maxDatagramIdReceived;

        /// <summary>
        /// 对方收到的最大Id
        /// </summary>
        UInt64 maxDatagramIdReceivedOtherSide;

        /// <summary>
        /// 对方标识
        /// </summary>
        byte destIdentity = 0;

        /// <summary>
        /// 滑动窗口大小
        /// </summary>
        int slideWindowSize = 0;

        /// <summary>
        /// 当前接收缓存
        /// </summary>
        UInt32 countInReceiveCache = 0;

        /// <summary>
        /// 重发计数
        /// </summary>
        UInt64 resendCount = 0;

        /// <summary>
        /// Ping发送的延迟
        /// </summary>
        int pingDelayMs = 0;

        /// <summary>
        /// 请求FR消息发送的间隔时间
        /// </summary>
        int requestFrSpanMs = 80;

        /// <summary>
        /// 对方的重发计数
        /// </summary>
        ulong resendCountOtherSide = 0;

        /// <summary>
        /// 对方的接收缓存计数
        /// </summary>
        uint countInReceiveCacheOtherSide = 0;

        /// <summary>
        /// 对方的PMTU
        /// </summary>
        ushort pmtu = 0;

        /// <summary>
        /// ping计数
        /// </summary>
        ulong pingCount = 0;

        /// <summary>
        /// ping计数正确的
        /// </summary>
        ulong pingAckCount = 0;

        /// <summary>
        /// 对方的ping发出的数量
        /// </summary>
        ulong pingReceivedCount = 0;

        #endregion

        /// <summary>
        /// Leaves the defaults in place: remoteEndPoint is null, openTime is default(DateTime), the
        /// counters are zero, and requestFrSpanMs is 80 from its initializer.
        /// </summary>
        public ConnectionState()
        { 
        
        }

        /// <summary>
        /// Several neighbouring parameters share a type (UInt64, int, uint), so arguments given in
        /// the wrong order still compile and are stored silently in the wrong fields; match the
        /// signature position by position.
        /// </summary>
        public ConnectionState(byte _destIdentity, IPEndPoint dest, DateTime _openTime, int _slideWindowSize, int _waitAckCount, UInt32 _countInRecieveCache, UInt64 _resendCount, UInt64 _maxDatagramIDSended, UInt64 _maxDatagramIDReceived, int _pingDelayInMSecs, int _requestFRSpanInMSecs, UInt64 _maxDatagramIDReceivedOtherSide, UInt64 _resendCountOtherSide, uint _countInRecieveCacheOtherSide, ushort _PMTU, ulong _pingCount, ulong _pingAckCount, ulong _pingReceivedCount)
        {
            this.destIdentity = _destIdentity;
            // Stores the caller's IPEndPoint reference rather than a copy, so later changes to
            // that object's Address or Port show through GetRemoteEndPoint.
            this.remoteEndPoint = dest;
            this.openTime = _openTime;
            this.slideWindowSize = _slideWindowSize;
            this.waitAckCount = _waitAckCount;
            this.countInReceiveCache = _countInRecieveCache;
            this.resendCount = _resendCount;
            this.maxDatagramIdSent = _maxDatagramIDSended;
            this.maxDatagramIdReceived = _maxDatagramIDReceived;
            this.pingDelayMs = _pingDelayInMSecs;
            // Overrides the initializer of 80, so passing 0 here leaves the span at 0 rather than
            // the default.
            this.requestFrSpanMs = _requestFRSpanInMSecs;
            // The peer's figures are kept in their own fields, apart from this side's counters;
            // nothing here compares them, such as checking this against maxDatagramIdSent.
            this.maxDatagramIdReceivedOtherSide = _maxDatagramIDReceivedOtherSide;
            this.resendCountOtherSide = _resendCountOtherSide;
            this.countInReceiveCacheOtherSide = _countInRecieveCacheOtherSide;
            this.pmtu = _PMTU;
            this.pingCount = _pingCount;
            this.pingAckCount = _pingAckCount;
            this.pingReceivedCount = _pingReceivedCount;
        }


        public byte GetDestIdentity()
        {
            return destIdentity;
        }

        public void SetDestIdentity(byte identity)
        {
            destIdentity = identity;
        }

        public IPEndPoint GetRemoteEndPoint()
        {
            return remoteEndPoint;
        }

        /// <summary>
        /// Accepts null as well, after which GetRemoteEndPoint returns null.
        /// </summary>
        public void SetRemoteEndPoint(IPEndPoint endPoint)
        {
            remoteEndPoint = endPoint;
        }

        public DateTime GetOpenTime()
        {
            return openTime;
        }

        public void SetOpenTime(DateTime dateTime)
        {
            openTime = dateTime;
        }

        public int GetSlideWindowSize()
        {
            return slideWindowSize;
        }

        /// <summary>
        /// No range check: a zero or negative size is stored exactly as given.
        /// </summary>
        public void SetSlideWindowSize(int num)
        {
            slideWindowSize = num;
        }

        public int GetWaitAckCount()
        {
            return waitAckCount;
        }

        /// <summary>
        /// This count is a signed int, unlike the unsigned counters around it, so a caller's
        /// decrement below zero gives a negative value rather than wrapping.
        /// </summary>
        public void SetWaitAckCount(int num)
        {
            waitAckCount = num;
        }

        public uint GetCountInReceiveCache()
        {
            return countInReceiveCache;
        }

        public void SetCountInReceiveCache(uint count)
        {
            countInReceiveCache = count;
        }

        public UInt64 GetResendCount()
        {
            return resendCount;
        }

        /// <summary>
        /// A read-modify-write such as SetResendCount(GetResendCount() + 1) takes two separate
        /// calls with no lock, so concurrent updates can be lost; in an unchecked context, adding 1
        /// to UInt64.MaxValue wraps to 0.
        /// </summary>
        public void SetResendCount(UInt64 num)
        {
            resendCount = num;
        }

        public UInt64 GetMaxDatagramIdSent()
        {
            return maxDatagramIdSent;
        }

        /// <summary>
        /// Nothing enforces that ids only grow; a smaller value passed here replaces a larger one.
        /// </summary>
        public void SetMaxDatagramIdSent(UInt64 num)
        {
            maxDatagramIdSent = num;
        }

        public UInt64 GetMaxDatagramIdReceived()
        {
            return maxDatagramIdReceived;
        }

        public void SetMaxDatagramIdReceived(UInt64 id)
        {
            maxDatagramIdReceived = id;
        }

        /// <summary>
        /// 获取Ping延迟时间
        /// </summary>
        public int GetPingDelayMs()
        {
            return pingDelayMs;
        }

        /// <summary>
        /// 设置PingDelay间隔
        /// </summary>
        public void SetPingDelayMs(int num)
        {
            pingDelayMs = num;
        }

        public int GetRequestFrSpanMs()
        {
            return requestFrSpanMs;
        }

        /// <summary>
        /// The value is taken as milliseconds, as the field name says; it is not checked for being
        /// positive.
        /// </summary>
        public void SetRequestFrSpanMs(int num)
        {
            requestFrSpanMs = num;
        }

        public UInt64 GetMaxDatagramIdReceivedOtherSide()
        {
            return maxDatagramIdReceivedOtherSide;
        }

        public void SetMaxDatagramIdReceivedOtherSide(UInt64 num)
        {
            maxDatagramIdReceivedOtherSide = num;
        }

        public UInt64 GetResendCountOtherSide()
        {
            return resendCountOtherSide;
        }

        public void SetResendCountOtherSide(UInt64 num)
        {
            resendCountOtherSide = num;
        }

        public UInt32 GetCountInReceiveCacheOtherSide()
        {
            return countInReceiveCacheOtherSide;
        }

        public void SetCountInReceiveCacheOtherSide(UInt32 num)
        {
            countInReceiveCacheOtherSide = num;
        }

        public ushort GetPmtu()
        {
            return pmtu;
        }

        /// <summary>
        /// Being a ushort, the stored PMTU cannot exceed 65535.
        /// </summary>
        public void SetPmtu(ushort num)
        {
            pmtu = num;
        }

        public UInt64 GetPingCount()
        {
            return pingCount;
        }

        /// <summary>
        /// pingCount, pingAckCount and pingReceivedCount are stored independently; nothing keeps
        /// pingAckCount at or below pingCount, so any ratio a caller derives must guard against
        /// pingCount being 0.
        /// </summary>
        public void SetPingCount(UInt64 num)
        {
            pingCount = num;
        }

        public UInt64 GetPingReceivedCount()
        {
            return pingReceivedCount;
        }

        public void SetPingReceivedCount(UInt64 count)
        {
            pingReceivedCount = count;
        }

        public UInt64 GetPingAckCount()
        {
            return pingAckCount;
        }

        public void SetPingAckCount(UInt64 count)
        {
            pingAckCount = count;
        }
    }
}
