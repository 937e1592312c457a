using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ESFramework.Engine.Udp.EnhancedP2P;
using Modes;
using MuxSessions;
using Xunit;

public class ReliableUdpTests
{
    static readonly IPEndPoint Dest = new IPEndPoint(IPAddress.Loopback, 9);

    class Recorder : IUdpNotifier
    {
        public List<(IPEndPoint Dest, byte[] Data)> Sent = new List<(IPEndPoint, byte[])>();
        public void Send(byte[] data, IPEndPoint dest) { lock (Sent) Sent.Add((dest, data)); }
        public ulong[] IDs() { ulong[] ids = Sent.Select(s => BitConverter.ToUInt64(s.Data, 1)).ToArray(); Sent.Clear(); return ids; }
    }

    class UdpNotifier : IUdpNotifier
    {
        public UdpClient Client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        public void Send(byte[] data, IPEndPoint dest) { Client.Send(data, data.Length, dest); }
    }

    static ITransport Sending(Recorder rec, int count, int timeout = 30)
    {
        ITransport t = new ITransport(rec, Dest, timeout);
        for (ulong id = 1; id <= (ulong)count; id++) t.SendPayload(id, new byte[] { (byte)id }, 0, 1, ChunkPosition.Ignore);
        rec.Sent.Clear();
        return t;
    }

    [Fact]
    public void PayloadArrivesOverLoopbackAsBuilt()
    {
        using UdpClient receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        UdpNotifier notifier = new UdpNotifier();
        using UdpClient sender = notifier.Client;
        new ITransport(notifier, (IPEndPoint)receiver.Client.LocalEndPoint, 30).SendPayload(7, new byte[] { 9, 1, 2, 3 }, 1, 3, ChunkPosition.Queue);

        var receive = receiver.ReceiveAsync();
        Assert.True(receive.Wait(5000));
        byte[] got = receive.Result.Buffer;
        Assert.Equal(PacketBuilder.CreatePayload(7, new byte[] { 9, 1, 2, 3 }, 1, 3, ChunkPosition.Queue).GetSendingData(), got);
        Assert.Equal((byte)PacketKind.Payload, got[0]);
        Assert.Equal(7UL, BitConverter.ToUInt64(got, 1));
        Assert.Equal((byte)ChunkPosition.Queue, got[9]);
        Assert.Equal(new byte[] { 1, 2, 3 }, got.Skip(10));
    }

    [Fact]
    public void AcksResendOnlyMissingAndSkipLastRoundsResends()
    {
        Recorder rec = new Recorder();
        ITransport t = Sending(rec, 10);
        t.ProcessAcks(0, 10, new ulong[] { 3, 6 }, true);
        Assert.Equal(new ulong[] { 3, 6 }, rec.IDs());
        Assert.Equal(6, t.GetBufferedCount()); // 3, 6..10
        t.ProcessAcks(0, 10, new ulong[] { 3, 7 }, true);
        Assert.Equal(new ulong[] { 7 }, rec.IDs());
        Assert.Equal(5, t.GetBufferedCount()); // 3, 7..10
        t.ProcessAcks(0, 10, new ulong[] { 3 }, true);
        Assert.Equal(new ulong[] { 3 }, rec.IDs());

        t = Sending(rec, 10);
        t.ProcessAcks(0, 10, new ulong[] { 8, 4 }, false);
        Assert.Equal(new ulong[] { 8, 4 }, rec.IDs());
        Assert.Equal(5, t.GetBufferedCount()); // 1..4, 8
        t.ProcessAcks(0, 10, new ulong[] { 8, 2 }, false);
        Assert.Equal(new ulong[] { 2 }, rec.IDs());
        Assert.Equal(3, t.GetBufferedCount()); // 1, 2, 8
    }

    [Fact]
    public void TimerResendsOldestThenStallsPastTimeout()
    {
        Recorder rec = new Recorder();
        ITransport t = Sending(rec, 3);
        t.CheckResend(100);
        t.ProcessAcks(0, 3, new ulong[] { 2 }, true);
        rec.Sent.Clear();
        t.CheckResend(100);
        Assert.Equal(new ulong[] { 2 }, rec.IDs());

        DateTime start = DateTime.Now;
        t = Sending(rec, 1, 0);
        int stalls = 0;
        t.WindowStalled += () => stalls++;
        Assert.True(SpinWait.SpinUntil(() => DateTime.Now > start.AddMilliseconds(20), 2000));
        t.CheckResend(100);
        Assert.Equal(1, stalls);
        Assert.Empty(rec.Sent);
    }

    [Fact]
    public void WindowAdaptsWithinBounds()
    {
        Recorder rec = new Recorder();
        ITransport t = Sending(rec, 0);
        ulong id = 0;
        void CleanPeriod() { t.SendPayload(++id, new byte[1], 0, 1, ChunkPosition.Ignore); t.ProcessAcks(0, id, new[] { id + 1 }, true); t.CheckResend(2000); }

        CleanPeriod();
        Assert.Equal(24, t.GetWindowSize());
        for (int i = 0; i < 30; i++) CleanPeriod();
        Assert.Equal(ITransport.MaxWindowSize, t.GetWindowSize());

        t.SendPayload(++id, new byte[1], 0, 1, ChunkPosition.Ignore);
        t.CheckResend(2000); // one send, one resend: 200 * 0.9
        Assert.Equal(180, t.GetWindowSize());
        t.CheckResend(2000); // resend only
        Assert.Equal(144, t.GetWindowSize());
        for (int i = 0; i < 30; i++) t.CheckResend(2000);
        Assert.Equal(4, t.GetWindowSize());
        for (int i = 0; i < 3; i++) t.SendPayload(++id, new byte[1], 0, 1, ChunkPosition.Ignore);
        t.CheckResend(2000); // three sends, one resend: 4 * 1.2 still grows
        Assert.Equal(5, t.GetWindowSize());
        t.CheckResend(2000);
        Assert.Equal(4, t.GetWindowSize());

        t.ProcessAcks(0, id, new[] { id + 1 }, true);
        CleanPeriod();
        Assert.Equal(5, t.GetWindowSize());
    }

    [Fact]
    public void ClientIsBusyOnlyForFullDestination()
    {
        Recorder rec = new Recorder();
        EnhancedUdpClient client = new EnhancedUdpClient(rec);
        IPEndPoint other = new IPEndPoint(IPAddress.Loopback, 10);
        Assert.False(client.ChannelIsBusy(Dest));
        for (int i = 0; i < 20; i++)
        {
            Assert.False(client.ChannelIsBusy(Dest));
            client.SendPayload(Dest, new byte[] { 1 });
        }
        client.SendPayload(other, new byte[] { 2 });

        Assert.True(client.ChannelIsBusy(Dest));
        Assert.False(client.ChannelIsBusy(other));
        Assert.Equal(Enumerable.Range(1, 20).Select(i => (ulong)i).Append(1UL), rec.IDs());
    }
}
