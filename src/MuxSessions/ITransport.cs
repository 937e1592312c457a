/*
 * Handles the reliable sending side for one destination endpoint over an IUdpNotifier. SendPayload
 * buffers each payload under its ID and sends it. ProcessAcks, fed the peer's ack lists, drops
 * acknowledged IDs from the buffer and resends the IDs listed as missing. CheckResend, driven by a
 * timer, resends the oldest buffered datagram, or raises WindowStalled once that datagram is older
 * than the resend timeout. Every 2000 of accumulated timer time it resizes the window that
 * IsWindowFull checks, based on new sends versus resends. The lock is taken only in ProcessAcks.
 */
using System;

using ESBasic;
using ESFramework.Engine.Udp.EnhancedP2P;
using DatagramTracking;
using Modes;

namespace MuxSessions
{
    internal class ITransport
    {
        /// <summary>
        /// Raised by CheckResend when the oldest buffered datagram has outlived the resend timeout.
        /// </summary>
        public event CbGeneric WindowStalled;
        /// <summary>
        /// Forwards the buffer's SessionResetted event with SendingCacheDetected; it has no default
        /// handler, so it is null-checked before raising.
        /// </summary>
        public event CbGeneric<SessionResetCause> SessionResetRequested;

        /// <summary>
        /// Holds each payload sent by SendPayload until acks remove it. ResetBuffer replaces it.
        /// </summary>
        private SendingCircleBuffer<EnhancedDatagram> _sendingCircleBuffer = new SendingCircleBuffer<EnhancedDatagram>(CircleBufferSize, 1UL);

        private int _resendTimeoutInSecs = 30;
        /// <summary>
        /// Total resends from both acks and the timer. It is never reset; the window adaption
        /// compares it against _lastNoConfirmationCount.
        /// </summary>
        private UInt32 _noConfirmationCount = 0;

        public static int MaxWindowSize = 200;
        /// <summary>
        /// Computed once at type initialisation, so it is 50 with the default 200 and does not
        /// follow later changes to MaxWindowSize.
        /// </summary>
        public static int QuarterMaxWindow = MaxWindowSize / 4;
        private static int CircleBufferSize = 500;

        /// <summary>
        /// The window size IsWindowFull compares against; AdaptiveSendingQueueSize keeps it between
        /// 4 and MaxWindowSize.
        /// </summary>
        private int _sendingQueueSize = 20;  // when congestion occured ,this size is small. 
        /// <summary>
        /// IDs resent in the previous ProcessAcks round; these are skipped in the current round.
        /// </summary>
        private ESBasic.Collections.SortedArray<ulong> _unconfirmedIDPool = new ESBasic.Collections.SortedArray<ulong>();
        /// <summary>
        /// Collects the IDs resent in the current round; swapped into _unconfirmedIDPool at the end
        /// of ProcessAcks.
        /// </summary>
        private ESBasic.Collections.SortedArray<ulong> _sentUnConfirmedIDPool = new ESBasic.Collections.SortedArray<ulong>();
        private object _lockForUnConfirmed = new object();
        /// <summary>
        /// Timer time accumulated since the last window adaption.
        /// </summary>
        private int _currentPeriodTime = 0;
        private ulong _lastNoConfirmationCount = 0;
        /// <summary>
        /// Payloads sent since the last adaption; a zero value marks a period with no new data.
        /// </summary>
        private int _totalSentDataCount = 0;
        private IUdpNotifier _client;
        private System.Net.IPEndPoint DestIPEndPoint;

        public ITransport(IUdpNotifier client, System.Net.IPEndPoint destIpe, int _resendTimeoutInSecs)
        {
            // The empty handler means WindowStalled is never null after construction.
            this.WindowStalled += delegate { };

            this._client = client;
            this.DestIPEndPoint = destIpe;

            this._resendTimeoutInSecs = _resendTimeoutInSecs;

            // ResetBuffer must repeat this subscription on its new buffer, or buffer resets would
            // no longer reach SessionResetRequested.
            _sendingCircleBuffer.SessionResetted  += new CbGeneric(_sendingCircleBuffer_SessionResetted);
        }

        private void _sendingCircleBuffer_SessionResetted()
        {
            if (SessionResetRequested != null)
            {
                SessionResetRequested(SessionResetCause.SendingCacheDetected);
            }
        }


        public int GetBufferedCount()
        {
            return _sendingCircleBuffer.Count;
        }

        public bool IsWindowFull(int newCount)
        {
            // For example, with a window of 20 and 20 datagrams buffered, the window is full
            // whatever newCount is.
            return _sendingCircleBuffer.Count >= this._sendingQueueSize || _sendingCircleBuffer.GapIsFull(newCount);
        }

        public UInt32 GetResendCount()
        {
            return _noConfirmationCount;
        }

        public int GetWindowSize()
        {
            return this._sendingQueueSize;
        }

        public void ResetBuffer()
        {
            // Drops all buffered datagrams. The resend pools and counters are left as they are.
            this._sendingCircleBuffer = new SendingCircleBuffer<EnhancedDatagram>(CircleBufferSize, 1UL);

            _sendingCircleBuffer.SessionResetted += new CbGeneric(_sendingCircleBuffer_SessionResetted);
        }

        /// <summary>
        /// missingIDs lists the IDs still missing. Only those are resent; the IDs between them are
        /// dropped from the buffer as delivered.
        /// </summary>
        public void ProcessAcks(UInt64 startID, UInt64 endID, UInt64[] missingIDs, bool isMergeMode)
        {
            lock (this._lockForUnConfirmed)
            {
                // An empty missingIDs removes nothing from the buffer in either mode.
                if (isMergeMode)
                {
                    // In merge mode missingIDs is read ascending: everything below the first entry is
                    // removed, then each gap between neighbours.
                    for (int i = 0; i < missingIDs.Length; i++)
                    {
                        UInt64 missingID = missingIDs[i];

                        if (i == 0)
                        {
                            _sendingCircleBuffer.RemoveSmaller(missingID - 1);
                        }

                        // Trace for {5, 8}: remove below 5, resend 5, remove 6..7, resend 8; IDs
                        // above 8 stay buffered.
                        EnhancedDatagram gcSending = _sendingCircleBuffer.Peek(missingID);
                        if (gcSending != null)
                        {
                            // An ID resent in one round is skipped in the next round and may be
                            // resent again in the round after that, which limits back-to-back
                            // duplicate resends.
                            if (!this._unconfirmedIDPool.Contains(missingID))
                            {
                                _client.Send(gcSending.GetEnhancedData(), this.DestIPEndPoint);
                                this._sentUnConfirmedIDPool.Add(missingID);
                                _noConfirmationCount++;
                            } 
                        } 

                        // The last entry has no neighbour, so no gap removal follows it.
                        if (i < missingIDs.Length - 1)
                        {
                            _sendingCircleBuffer.RemoveBetween(missingID + 1, missingIDs[i + 1] - 1);
                        }
                    }
                }
                else
                {
                    // Otherwise missingIDs is read descending: IDs above the first entry up to endID
                    // are removed, then each gap down to the next entry.
                    for (int i = 0; i < missingIDs.Length; i++)
                    {
                        UInt64 missingID = missingIDs[i];

                        if (i == 0)
                        {
                            // Trace with endID 10 and {8, 5}: remove 9..10, resend 8, remove 6..7,
                            // resend 5; IDs below 5 stay buffered.
                            _sendingCircleBuffer.RemoveBetween(missingID + 1, endID);
                        }

                        EnhancedDatagram gcSending = _sendingCircleBuffer.Peek(missingID);
                        if (gcSending != null)
                        {
                            if (!this._unconfirmedIDPool.Contains(missingID))
                            {
                                _client.Send(gcSending.GetEnhancedData(), this.DestIPEndPoint);
                                this._sentUnConfirmedIDPool.Add(missingID);
                                _noConfirmationCount++;
                            } 
                        }

                        if (i < missingIDs.Length - 1)
                        {
                            _sendingCircleBuffer.RemoveBetween(missingIDs[i + 1] + 1, missingID - 1);
                        }
                    }
                }

                //关键：交换两个pool
                ESBasic.Collections.SortedArray<ulong> tmp = this._unconfirmedIDPool;
                // The swap makes this round's resends the skip set for the next round; an empty
                // missingIDs leaves that set empty.
                this._unconfirmedIDPool = this._sentUnConfirmedIDPool;
                this._sentUnConfirmedIDPool = tmp;

                // After the swap this holds the old skip set; it is cleared so it can collect the
                // next round's resends.
                this._sentUnConfirmedIDPool.Clear();
            } 
        }


        public void SendPayload(UInt64 id, byte[] data, int offset, int length, ChunkPosition chunkPosition)
        {
            PacketBuilder contentMessage = PacketBuilder.CreatePayload(id, data, offset, length, chunkPosition);
            byte[] sendingData = contentMessage.GetSendingData();
            // Buffered under id so acks and the timer can resend it; the other Send methods are
            // never buffered or resent.
            this._sendingCircleBuffer.Add(id, new EnhancedDatagram(sendingData, id));
            this._client.Send(sendingData, this.DestIPEndPoint);
            // Feeds the window adaption as this period's count of new sends.
            ++_totalSentDataCount;
        }

        public void SendBytes(byte[] data)
        {
            PacketBuilder notConfirmableMessage = PacketBuilder.CreateRaw(data);
            byte[] sendingData = notConfirmableMessage.GetSendingData();
            this._client.Send(sendingData, this.DestIPEndPoint);
        }

        public void SendAckPacket(UInt64 startID, UInt64 endID, UInt64[] ids, bool isMergeMode)
        {
            PacketBuilder confirmationMessage = PacketBuilder.CreateAck(startID, endID, ids, isMergeMode);
            byte[] sendingData = confirmationMessage.GetSendingData();
            this._client.Send(sendingData, this.DestIPEndPoint);
        }

        public void SendKeepAlive()
        {
            PacketBuilder keepAliveCmd = PacketBuilder.CreateKeepAlive();
            byte[] sendingData = keepAliveCmd.GetSendingData();
            this._client.Send(sendingData, this.DestIPEndPoint);
        }

        public void SendProbe()
        {
            PacketBuilder probeCmd = PacketBuilder.CreateProbe();
            byte[] sendingData = probeCmd.GetSendingData();
            this._client.Send(sendingData, this.DestIPEndPoint);
        }

        public void SendClose()
        {
            PacketBuilder closeCmd = PacketBuilder.CreateClose();
            byte[] sendingData = closeCmd.GetSendingData();
            this._client.Send(sendingData, this.DestIPEndPoint);
        }

        public void SendStatus(DateTime dt, ulong minRetransID, uint noConfirmationAtLast, int bufferCount)
        {
            // The packet carries this transport's total resend count together with the caller's
            // values.
            PacketBuilder statusCmd = PacketBuilder.CreateStatus(dt,this._noConfirmationCount,minRetransID, noConfirmationAtLast, bufferCount);
            byte[] sendingData = statusCmd.GetSendingData();
            this._client.Send(sendingData, this.DestIPEndPoint);
        }
   
        public void SendPeerInfo(ushort credit)
        {
            PacketBuilder peerInfoCmd = PacketBuilder.CreatePeerInfo(credit);
            byte[] sendingData = peerInfoCmd.GetSendingData();
            this._client.Send(sendingData, this.DestIPEndPoint);
        }

        public void SendNack(ushort credit)
        {
            PacketBuilder nackCmd = PacketBuilder.CreateNack(credit);
            byte[] sendingData = nackCmd.GetSendingData();
            this._client.Send(sendingData, this.DestIPEndPoint);
        } 
 

        public void CheckResend(int timerPeekTime)
        {
            EnhancedDatagram gcSending = this._sendingCircleBuffer.GetMinObject();
            if (gcSending != null)
            {
                // Age is measured from the datagram's timestamp against local time.
                TimeSpan ts = DateTime.Now - gcSending.GetTimestamp();
                if (ts.TotalSeconds > this._resendTimeoutInSecs)
                {
                    //Connection break.
                    if (WindowStalled != null)
                    {
                        this.WindowStalled();
                    }

                    // Returning here skips the period accounting, so while the window is stalled
                    // it is never adapted.
                    return;
                }
                else
                {
                    // Only this one datagram is resent per timer tick.
                    this._client.Send(gcSending.GetEnhancedData(), this.DestIPEndPoint);
                    ++_noConfirmationCount;
                } 
            }
            
            this._currentPeriodTime += timerPeekTime;
            if (this._currentPeriodTime >= 2000)
            {
                this.AdaptiveSendingQueueSize();

                //重置
                this._currentPeriodTime = 0;
                // This sets the baseline, so the next period counts only its own resends.
                this._lastNoConfirmationCount = this._noConfirmationCount;
                this._totalSentDataCount = 0;
            }
        }

        private void AdaptiveSendingQueueSize()
        {
            // Resends made during this period.
            int count = (int)(_noConfirmationCount - this._lastNoConfirmationCount);

            // An idle period, with no new data and no resends, leaves the window unchanged.
            if (_totalSentDataCount == 0 && count == 0)
            {
                return;
            }

            if (_totalSentDataCount == 0)
            {
                // Resends without new data shrink the window by 20%; for example, 20 becomes 16.
                this._sendingQueueSize = (int)(this._sendingQueueSize * 0.8);
            }
            else if (count == 0)
            {
                // New data with no resends grows it by at least one; 20 becomes 24, 4 becomes 5.
                this._sendingQueueSize = Math.Max(this._sendingQueueSize + 1, (int)(this._sendingQueueSize * 1.2));
            }
            else
            {
                // Rate is new sends divided by twice the resends, clamped to 0.9..1.2. With 30
                // sent and 10 resends it is 1.5, clamped to 1.2, so 20 becomes 24. With 12 sent it
                // is 0.6, raised to 0.9, so 20 becomes 18. With 20 sent it is exactly 1, so the
                // window stays at 20.
                float rate = (float)_totalSentDataCount / (count * 2);
                if (rate < 0.9)
                {
                    rate = 0.9F;
                }

                if (rate > 1.2F)
                {
                    rate = 1.2F;
                } 

                // A rate above 1 grows the window by at least one, so 4 * 1.2 becomes 5, not 4.
                this._sendingQueueSize = rate > 1 ? Math.Max(this._sendingQueueSize + 1, (int)(this._sendingQueueSize * rate)) : (int)(this._sendingQueueSize * rate);
            }

            if (this._sendingQueueSize > ITransport.MaxWindowSize)
            {
                this._sendingQueueSize = ITransport.MaxWindowSize;
            }

            // This floor catches the shrink cases; for example, 4 * 0.8 truncates to 3 and is
            // raised back to 4.
            if (this._sendingQueueSize < 4)
            {
                this._sendingQueueSize = 4;
            }
        }
    }
}
