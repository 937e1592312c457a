/*
 * Holds the outcome of parsing one incoming message: its remote endpoint, plus either the parsed
 * Message or a MessageInvalidType rejection reason. The first constructor marks the result valid.
 * The second records a rejection and throws when given Valid, so a valid result cannot be built
 * without a message. Getters and setters expose all three fields.
 */
using System;
using System.Net;
using Messages;
using ESFramework.Core;

namespace InvalidMessages
{
    internal class ParseResult
    {
        public ParseResult(System.Net.IPEndPoint address, Message msg)
        {
            this.invalidType = ESFramework.Core.MessageInvalidType.Valid;
            this.remoteAddress = address;
            this.message = msg;
        }

        /// <summary>
        /// Leaves message null, so a result built here carries only an endpoint and a reason.
        /// </summary>
        public ParseResult(System.Net.IPEndPoint address, ESFramework.Core.MessageInvalidType invalidType)
        {
            this.remoteAddress = address;
            this.invalidType = invalidType;

            if (invalidType == ESFramework.Core.MessageInvalidType.Valid)
            {
                throw new System.Exception(PrivateImplementationDetails1.CS_0_0005("VABoAGUAIABDAHQAbwByACAAagB1AHMAdAAgAHMAdQBwAHAAbwByAHQAIABJAG4AdgBhAGwAaQBkACAATQBlAHMAcwBhAGcAZQAgACEA"));
            }
        }

        public System.Net.IPEndPoint GetRemoteAddress()
        {
            return this.remoteAddress;
        }
        public void SetRemoteAddress(System.Net.IPEndPoint iPEndPoint)
        {
            this.remoteAddress = iPEndPoint;
        }

        public Message GetMessage()
        {
            return this.message;
        }
        public void SetMessage(Message message)
        {
            this.message = message;
        }

        public ESFramework.Core.MessageInvalidType GetInvalidType()
        {
            return this.invalidType;
        }
        public void SetInvalidType(ESFramework.Core.MessageInvalidType invalidType)
        {
            this.invalidType = invalidType;
        }

        /// <summary>
        /// Validity comes from invalidType alone, and SetInvalidType can change it without checking
        /// the stored message.
        /// </summary>
        public bool IsValid()
        {
            return this.invalidType == ESFramework.Core.MessageInvalidType.Valid;
        }

        private System.Net.IPEndPoint remoteAddress;
        private Message message;
        private ESFramework.Core.MessageInvalidType invalidType;
    }
}
