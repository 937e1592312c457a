using System;
using System.Collections.Concurrent;
using System.Net;
using ChannelClient2;
using GroupMessaging;
using Messages;
using StreamSerialization;
using Xunit;

/// <summary>
/// A raw engine on 127.0.0.1 that talks to a server and keeps what it receives.
/// </summary>
class Peer : IDisposable
{
    public readonly StreamMessageContract Helper = new StreamMessageContract();
    public readonly BusyAwareUdpClient Engine = new BusyAwareUdpClient { IPAddress = IPAddress.Loopback };
    readonly BlockingCollection<Message> received = new BlockingCollection<Message>();
    readonly IPEndPoint server;

    public Peer(int serverPort)
    {
        this.server = new IPEndPoint(IPAddress.Loopback, serverPort);
        this.Engine.MessageParser = new MessageFrameParser(this.Helper, ESFramework.Server.FrameworkCore.NetServer.MaxDatagramSize, "");
        this.Engine.MessageReceived += this.received.Add;
        this.Engine.Start();
    }

    public IPEndPoint Address
    {
        get { return new IPEndPoint(IPAddress.Loopback, this.Engine.Port); }
    }

    public void Send(Message message)
    {
        this.Engine.SendMessage(message, this.server);
    }

    /// <summary>
    /// The next received message of the type, skipping others; null after the wait.
    /// </summary>
    public Message Next(int messageType, int waitMs = 5000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(waitMs);
        Message message;
        while (this.received.TryTake(out message, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
        {
            if (message.Header.MessageType == messageType)
            {
                return message;
            }
        }

        return null;
    }

    public TBody Query<TBody>(Message request) where TBody : class, new()
    {
        this.Send(request);
        Message reply = this.Next(request.Header.MessageType);
        Assert.NotNull(reply);
        return this.Helper.DeserializeBody<TBody>(reply);
    }

    public void Dispose()
    {
        this.Engine.Dispose();
    }
}
