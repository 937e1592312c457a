using System;
using System.Collections.Generic;
using System.Net;
using ESFramework;
using ESFramework.Server.FrameworkCore;
using ESFramework.Server.UserManagement;
using ESPlus.Application.Basic;
using ESPlus.Application.Basic.Server;
using ESPlus.Rooms.Basic;
using MessageForwarding;
using MessageFiltering;
using Messages;
using Xunit;

public class ServerTests : IDisposable
{
    readonly NetServer server = new NetServer(IPAddress.Loopback, 0);
    readonly BasicMessageTypeRoom room = new DefaultBasicMessageTypeRoom();

    public void Dispose()
    {
        this.server.Dispose();
    }

    Peer LoggedOn(string userID, LogonResult expected = LogonResult.Succeed)
    {
        Peer peer = new Peer(this.server.Port);
        ResLogonContract res = peer.Query<ResLogonContract>(peer.Helper.CreateMessage(userID, this.room.Logon, new ReqLogonContract("pw", "", null)));
        Assert.Equal(expected, res.LogonResult);
        return peer;
    }

    class Refuses : IBasicHandler
    {
        public bool VerifyUser(string systemToken, string userID, string password, out string sessionID)
        {
            sessionID = null;
            return false;
        }
    }

    [Fact]
    public void LogonChecksVersionHandlerAndRelogon()
    {
        using Peer first = this.LoggedOn("alice");
        Assert.True(this.server.UserManager.IsUserOnLine("alice"));

        using Peer second = this.LoggedOn("alice");
        Assert.NotNull(first.Next(this.room.BeingPushedOutNotify));
        Assert.Equal(second.Address, this.server.UserManager.GetUserAddress("alice"));

        this.server.RelogonMode = RelogonMode.RejectNewLogon;
        using Peer third = this.LoggedOn("alice", LogonResult.HadLoggedOn);

        ReqLogonContract otherVersion = new ReqLogonContract("pw", "", null) { AuthorizedUser = "other" };
        Assert.Equal(LogonResult.VersionMismatched, third.Query<ResLogonContract>(third.Helper.CreateMessage("bob", this.room.Logon, otherVersion)).LogonResult);

        this.server.SetBasicHandler(new Refuses());
        using Peer refused = this.LoggedOn("carol", LogonResult.Failed);
        Assert.False(this.server.UserManager.IsUserOnLine("carol"));
    }

    [Fact]
    public void PingIsAnsweredAndHeartBeatEchoed()
    {
        using Peer alice = this.LoggedOn("alice");

        alice.Send(alice.Helper.CreateMessage<Contracts.EmptyContract>("alice", this.room.PingByServer, null));
        Assert.NotNull(alice.Next(this.room.PingAck));

        alice.Send(alice.Helper.CreateMessage<Contracts.EmptyContract>("alice", this.room.HeartBeat, null, "Ping", 0));
        Assert.NotNull(alice.Next(this.room.HeartBeat));
    }

    [Fact]
    public void ServerKickOutNotifiesTheTarget()
    {
        using Peer alice = this.LoggedOn("alice");

        this.server.BasicController.KickOut("alice");
        Assert.NotNull(alice.Next(this.room.BeingKickedOutNotify));
    }

    class Marker : FilteredMessageTransformer
    {
        public List<int> Transformed = new List<int>();
        protected override Message TransformInbound(Message message) { this.Transformed.Add(message.Header.MessageType); return message; }
        protected override Message TransformOutbound(Message message) { return null; }
    }

    class RefuseType : MessageChecks.IMessageFilter
    {
        public bool AllowOutgoing(Message message) { return message.Header.MessageType != 2; }
        public bool AllowIncoming(Message message) { return message.Header.MessageType != 2; }
    }

    [Fact]
    public void GateTransformsListedTypesAndDropsForbidden()
    {
        StreamSerialization.StreamMessageContract helper = new StreamSerialization.StreamMessageContract();
        Marker marker = new Marker();
        List<Message> forbidden = new List<Message>();
        MessageGate gate = new MessageGate { MessageTransformer = marker, GatewayMessageSpy = new RefuseType() };
        gate.MessageForbidden += forbidden.Add;

        marker.SetMode(FilteredMessageTransformer.FilterMode.AllowListed);
        marker.SetAllowList(new List<int> { 1 });
        gate.ProcessOutgoing(helper.CreateMessage("a", 1));
        gate.ProcessOutgoing(helper.CreateMessage("a", 3));
        marker.SetMode(FilteredMessageTransformer.FilterMode.BlockListed);
        marker.SetBlockList(new List<int> { 1 });
        gate.ProcessOutgoing(helper.CreateMessage("a", 1));
        gate.ProcessOutgoing(helper.CreateMessage("a", 3));
        Assert.Equal(new[] { 1, 3 }, marker.Transformed);

        Message refused = helper.CreateMessage("a", 2);
        Assert.Null(gate.ProcessIncoming(refused));
        Assert.Null(gate.ProcessOutgoing(refused));
        Assert.Equal(new[] { refused, refused }, forbidden);
    }

    class NoNetwork : ESFramework.Engine.Udp.EnhancedP2P.IUdpNotifier
    {
        public void Send(byte[] data, IPEndPoint dest) { }
    }

    [Fact]
    public void BusyChannelDropsOnlyDiscardMessages()
    {
        using Peer peer = new Peer(this.server.Port);
        IPEndPoint serverAddress = new IPEndPoint(IPAddress.Loopback, this.server.Port);
        peer.Engine.EnhancedUdpClient = new ESFramework.Engine.Udp.EnhancedP2P.EnhancedUdpClient(new NoNetwork());
        ulong sent = 0;
        for (; !peer.Engine.ChannelIsBusy(serverAddress); sent++)
        {
            peer.Engine.EnhancedUdpClient.SendPayload(serverAddress, new byte[1]);
        }

        Assert.False(peer.Engine.SendMessageToClient(serverAddress, peer.Helper.CreateMessage("a", this.room.PingByServer), ActionTypeOnChannelIsBusy.Discard));
        Assert.True(peer.Engine.SendMessageToClient(serverAddress, peer.Helper.CreateMessage("a", this.room.PingByServer), ActionTypeOnChannelIsBusy.Continue));
        Assert.NotNull(peer.Next(this.room.PingAck));
        Assert.Null(peer.Next(this.room.PingAck, 300));

        peer.Engine.EnhancedUdpClient.GetTransport(serverAddress).ProcessAcks(0, sent, new[] { sent + 1 }, true); // all delivered
        Assert.False(peer.Engine.ChannelIsBusy(serverAddress));
        Assert.True(peer.Engine.SendMessageToClient(serverAddress, peer.Helper.CreateMessage("a", this.room.PingByServer), ActionTypeOnChannelIsBusy.Discard));
        Assert.NotNull(peer.Next(this.room.PingAck));
    }
}
