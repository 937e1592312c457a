using System;
using System.Collections.Concurrent;
using System.Net;
using ESFramework;
using ESFramework.Server.FrameworkCore;
using ESFramework.Server.UserManagement;
using ESPlus.Application.Basic;
using ESPlus.Application.P2PSession;
using Messages;
using Xunit;

public class P2PTests : IDisposable
{
    readonly NetServer server = new NetServer(IPAddress.Loopback, 0);
    readonly P2PSessionMessageTypeRoom room = new P2PSessionMessageTypeRoom();
    readonly ChannelHost alice, bob;
    readonly BlockingCollection<Message> bobReceived = new BlockingCollection<Message>();

    public P2PTests()
    {
        IPEndPoint address = new IPEndPoint(IPAddress.Loopback, this.server.Port);
        this.alice = new ChannelHost("alice", address);
        this.bob = new ChannelHost("bob", address);
        this.bob.MessageReceived += this.bobReceived.Add;
        Assert.Equal(LogonResult.Succeed, this.alice.BasicOutter.Logon("", "pw").LogonResult);
        Assert.Equal(LogonResult.Succeed, this.bob.BasicOutter.Logon("", "pw").LogonResult);
    }

    public void Dispose()
    {
        this.alice.Dispose();
        this.bob.Dispose();
        this.server.Dispose();
    }

    TBody Query<TBody>(ChannelHost host, int type, object body) where TBody : class, new()
    {
        Message request = host.MessageHelper.CreateMessage(host.UserID, type, body);
        return host.MessageHelper.DeserializeBody<TBody>(host.ChannelSession.QueryResponse(request, type));
    }

    [Fact]
    public void UserDataGivesTheP2PAddressStoredAtP2PLogon()
    {
        this.alice.ChannelSession.Send(this.alice.MessageHelper.CreateMessage("alice", this.room.P2PLogon, new P2PLogonContract(new P2PAddress("127.0.0.1", 4000))), false, ActionTypeOnChannelIsBusy.Continue);

        ResUserDataContract res = this.Query<ResUserDataContract>(this.bob, this.room.ReqUserData, new ReqUserDataContract("alice"));
        Assert.Equal(("alice", "127.0.0.1", 4000), (res.FriendID, res.P2PAddress.IP, res.P2PAddress.Port));
        Assert.Null(this.Query<ResUserDataContract>(this.bob, this.room.ReqUserData, new ReqUserDataContract("nobody")));
    }

    [Fact]
    public void InvitationAndProbeReachTheDestination()
    {
        foreach (int type in new[] { this.room.InviteTcpP2P, this.room.ReceiveUdpP2PProbe })
        {
            this.alice.ChannelSession.Send(this.alice.MessageHelper.CreateMessage<Contracts.EmptyContract>("alice", type, null, "bob"), false, ActionTypeOnChannelIsBusy.Continue);
            Message got;
            Assert.True(this.bobReceived.TryTake(out got, 5000));
            Assert.Equal((type, "alice"), (got.Header.MessageType, got.Header.UserID));
        }
    }

    [Fact]
    public void PublicAddressAndPortAreTheAskersOwn()
    {
        PublicIPEResponseContract ipe = this.Query<PublicIPEResponseContract>(this.alice, this.room.GetMyPublicIPE, null);
        Assert.Equal(new IPEndPoint(IPAddress.Loopback, this.alice.Engine.Port), new IPEndPoint(IPAddress.Parse(ipe.IP), ipe.Port));
        Assert.Equal(this.alice.Engine.Port, this.Query<ResPublicUdpPortContract>(this.alice, this.room.GetMyPublicUdpPort, null).Port);
    }
}
