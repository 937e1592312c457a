using System;
using System.Collections.Generic;
using System.Threading;
using CacheModels;
using Messages;

namespace ClientResponses
{
    /// <summary>
    /// Keeps each awaited reply, matched by message type and MessageID, as a CacheEntry until it
    /// is picked up; entries not picked up before they expire are dropped.
    /// </summary>
    internal class ResponseManager
    {
        private Dictionary<string, CacheEntry> entries = new Dictionary<string, CacheEntry>();

        public int TimeoutInMSecs { get; set; } = 10000;

        private static string GetKey(int messageType, int messageID)
        {
            return messageType + ":" + messageID;
        }

        /// <summary>
        /// Marks a reply as awaited, so that it is kept if it comes before PickupResponse.
        /// </summary>
        public void Expect(int messageType, int messageID)
        {
            lock (this.entries)
            {
                DateTime now = DateTime.Now;
                foreach (CacheEntry expired in new List<CacheEntry>(this.entries.Values))
                {
                    if (expired.GetExpiry() < now)
                    {
                        this.entries.Remove(expired.GetKey());
                    }
                }

                string key = GetKey(messageType, messageID);
                if (!this.entries.ContainsKey(key))
                {
                    this.entries.Add(key, new CacheEntry(key, null, now.AddMilliseconds(this.TimeoutInMSecs)));
                }
            }
        }

        /// <summary>
        /// Keeps the message if it is an awaited reply; false otherwise.
        /// </summary>
        public bool Accept(Message message)
        {
            lock (this.entries)
            {
                CacheEntry entry;
                if (!this.entries.TryGetValue(GetKey(message.Header.MessageType, message.Header.MessageID), out entry) || entry.GetValue() != null)
                {
                    return false;
                }

                entry.SetValue(message);
                Monitor.PulseAll(this.entries);
                return true;
            }
        }

        /// <summary>
        /// Waits for the reply and takes it; throws TimeoutException when it does not come in time.
        /// </summary>
        public Message PickupResponse(int messageType, int messageID)
        {
            string key = GetKey(messageType, messageID);
            lock (this.entries)
            {
                this.Expect(messageType, messageID);
                CacheEntry entry = this.entries[key]; // kept even if another Expect prunes it once expired
                while (true)
                {
                    TimeSpan left = entry.GetExpiry() - DateTime.Now;
                    if (entry.GetValue() != null || left <= TimeSpan.Zero)
                    {
                        this.entries.Remove(key);
                        if (entry.GetValue() == null)
                        {
                            throw new TimeoutException("No reply of type " + messageType + " to message " + messageID + " within " + this.TimeoutInMSecs + " ms.");
                        }

                        return entry.GetValue();
                    }

                    Monitor.Wait(this.entries, left);
                }
            }
        }
    }
}
