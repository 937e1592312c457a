using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ESBasic;
using ESFramework.Engine.Udp.EnhancedP2P;
using InvalidMessages;
using MessagePipes;
using Messages;
using StreamMessages;

namespace ChannelClient2
{
    /// <summary>
    /// UDP引擎：绑定端口，解析收到的每个数据报，经过消息管道后交给拥有者。
    /// </summary>
    internal abstract class BaseUdpEngine : IDisposable
    {
        private IUdpTransport udpTransport;
        private BlockingCollection<Tuple<Message, IPEndPoint>> postQueue = new BlockingCollection<Tuple<Message, IPEndPoint>>();
        private volatile bool disposed = false;

        /// <summary>
        /// Null binds to any address.
        /// </summary>
        public IPAddress IPAddress { get; set; }

        /// <summary>
        /// 0 binds to any free port; Port then gives the one bound.
        /// </summary>
        public int ListenPort { get; set; }

        public bool AutoDetectIp { get; set; }

        public EnhancedUdpClient EnhancedUdpClient { get; set; }

        public IMessageParser MessageParser { get; set; }

        /// <summary>
        /// Received messages pass its ProcessIncoming, sent ones its ProcessOutgoing; a null result
        /// is dropped.
        /// </summary>
        public IMessagePipe MessagePipe { get; set; } = new MessageForwarding.MessageGate();

        /// <summary>
        /// Raised on the receive thread for each valid message that passed the pipe.
        /// </summary>
        public event CbGeneric<Message> MessageReceived;

        public int Port
        {
            get { return ((IPEndPoint)this.udpTransport.Client.LocalEndPoint).Port; }
        }

        protected abstract IUdpTransport BindUdpClient();

        public void Start()
        {
            this.udpTransport = this.BindUdpClient();
            new Thread(this.ReceiveLoop) { IsBackground = true }.Start();
            new Thread(this.SendLoop) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Sends now, on the calling thread.
        /// </summary>
        public void SendMessage(Message message, IPEndPoint iPEndPoint)
        {
            Message outgoing = this.MessagePipe.ProcessOutgoing(message);
            if (outgoing == null)
            {
                return;
            }

            byte[] frame = ((StreamMessage)outgoing).ToStream();
            this.udpTransport.Send(frame, frame.Length, iPEndPoint);
        }

        /// <summary>
        /// Queues the send; queued messages go out in order on the engine's send thread.
        /// </summary>
        public void PostMessage(Message message, IPEndPoint iPEndPoint)
        {
            if (!this.disposed)
            {
                this.postQueue.TryAdd(Tuple.Create(message, iPEndPoint));
            }
        }

        private void SendLoop()
        {
            foreach (Tuple<Message, IPEndPoint> item in this.postQueue.GetConsumingEnumerable())
            {
                try
                {
                    this.SendMessage(item.Item1, item.Item2);
                }
                catch (Exception)
                {
                    // A datagram that cannot be sent is lost, as UDP loses it; the queue goes on.
                }
            }
        }

        private void ReceiveLoop()
        {
            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
            while (!this.disposed)
            {
                byte[] data;
                try
                {
                    data = this.udpTransport.Receive(ref remote);
                }
                catch (SocketException)
                {
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                ParseResult result = this.MessageParser.ParseMessage(remote, data);
                if (result == null || !result.IsValid())
                {
                    continue;
                }

                Message message = this.MessagePipe.ProcessIncoming(result.GetMessage());
                if (message != null && this.MessageReceived != null)
                {
                    try
                    {
                        this.MessageReceived(message);
                    }
                    catch (Exception)
                    {
                        // A handler's fault concerns one message only; the engine keeps receiving.
                    }
                }
            }
        }

        public void Dispose()
        {
            this.disposed = true;
            this.postQueue.CompleteAdding();
            if (this.udpTransport != null)
            {
                this.udpTransport.Close();
            }
        }
    }

    /// <summary>
    /// 引擎所用的UDP套接字
    /// </summary>
    internal class IUdpTransport : UdpClient
    {
        public IUdpTransport(int port) : base(port)
        {
        }

        public IUdpTransport(IPAddress iPAddress, int port) : base(new IPEndPoint(iPAddress, port))
        {
        }
    }

    internal interface IBusyChannel
    {
    }

    /// <summary>
    /// What the server's MessageChannel sends through.
    /// </summary>
    internal interface IMessageChannel
    {
        bool PostMessageToClient(IPEndPoint iPEndPoint, Message message, ESFramework.ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy);
    }

    /// <summary>
    /// What a client's ChannelSession sends through.
    /// </summary>
    internal interface ClientChannel
    {
        bool SendMessageToClient(IPEndPoint iPEndPoint, Message message, ESFramework.ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy);
        bool PostMessageToClient(IPEndPoint iPEndPoint, Message message, ESFramework.ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy);
    }

    internal interface EngineDisposedArgs
    {
    }
}
