/*
 * Pairs a string key with a cached Message and the DateTime it expires at; the constructor fills
 * all three, and plain getters and setters read or replace each one separately.
 */
using System;
using ESBasic;
using Messages;
namespace CacheModels
{
    class CacheEntry
    {        
        Message value;

        DateTime expiry;

        string key;        

        public CacheEntry(string _key, Message res, DateTime time)
        {
            this.key = _key;
            this.value = res;
            this.expiry = time;
        }

        public Message GetValue()
        {
            return value;
        }

        public void SetValue(Message message)
        {
            value = message;
        }

        public DateTime GetExpiry()
        {
            return expiry;
        }

        /// <summary>
        /// No method here compares the expiry with the current time, so changing it matters only to
        /// callers that check it.
        /// </summary>
        public void SetExpiry(DateTime dateTime)
        {
            expiry = dateTime;
        }

        public string GetKey()
        {
            return key;
        }

        public void SetKey(string text)
        {
            key = text;
        }        
    }
}
