/*
 * Sends messages to a remote endpoint over a UDP transport that this client binds itself, and
 * checks first whether the channel to that endpoint is busy. Busy state comes from
 * EnhancedUdpClient. Both send methods follow the same rule: if the channel is busy and the caller
 * chose Discard, nothing is sent and false is returned; otherwise the message goes out and true is
 * returned.
 */
using System;
using Messages;

namespace ChannelClient2
{
    internal class BusyAwareUdpClient : BaseUdpEngine, IBusyChannel, IMessageChannel, ClientChannel, EngineDisposedArgs, System.IDisposable
    {
        public BusyAwareUdpClient()
        {
            this.AutoDetectIp = true;
        }
  

        public bool ChannelIsBusy(System.Net.IPEndPoint iPEndPoint)
        {
            // Before the transport exists there is nothing to ask, so the channel counts as idle
            // and sends go ahead.
            if (this.EnhancedUdpClient == null)
            {
                return false;
            }

            return this.EnhancedUdpClient.ChannelIsBusy(iPEndPoint);
        }

        protected override IUdpTransport BindUdpClient()
        {
            // With no IPAddress set, the transport is bound to ListenPort alone; otherwise it is
            // bound to that address and port.
            if (this.IPAddress == null)
            {
                return new IUdpTransport(this.ListenPort);
            }
            else
            {
                return new IUdpTransport(this.IPAddress, this.ListenPort);
            }
        }


        public bool SendMessageToClient(System.Net.IPEndPoint iPEndPoint, Message message, ESFramework.ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy)
        {
            // Any action other than Discard sends even on a busy channel and still returns true.
            if (this.ChannelIsBusy(iPEndPoint) && actionTypeOnChannelIsBusy == ESFramework.ActionTypeOnChannelIsBusy.Discard)
            {
                return false;
            }

            this.SendMessage(message, iPEndPoint);
            return true;
        }

        public bool PostMessageToClient(System.Net.IPEndPoint iPEndPoint, Message message, ESFramework.ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy)
        {
            if (this.ChannelIsBusy(iPEndPoint) && actionTypeOnChannelIsBusy == ESFramework.ActionTypeOnChannelIsBusy.Discard)
            {
                return false;
            }

            // Same rule as SendMessageToClient; only the send call differs.
            this.PostMessage(message, iPEndPoint);
            return true;
        }
    } 
}
