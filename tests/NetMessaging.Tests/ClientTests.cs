using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using ESFramework.Server.FrameworkCore;
using ESPlus.Application.Basic;
using ESPlus.Application.Basic.Passive;
using Xunit;

public class ClientTests : IDisposable
{
    readonly NetServer server = new NetServer(IPAddress.Loopback, 0);
    readonly List<ChannelHost> hosts = new List<ChannelHost>();

    public void Dispose()
    {
        this.hosts.ForEach(h => h.Dispose());
        this.server.Dispose();
    }

    ChannelHost LoggedOn(string userID)
    {
        ChannelHost host = new ChannelHost(userID, new IPEndPoint(IPAddress.Loopback, this.server.Port));
        this.hosts.Add(host);
        Assert.Equal(LogonResult.Succeed, host.BasicOutter.Logon("", "pw").LogonResult);
        return host;
    }

    static void WaitFor(ManualResetEventSlim signal)
    {
        Assert.True(signal.Wait(5000));
    }

    [Fact]
    public void BasicOperationsAnswerFromServerAndPeer()
    {
        IBasicOutter alice = this.LoggedOn("alice").BasicOutter;
        ChannelHost bobHost = this.LoggedOn("bob");

        Assert.True(alice.Ping() >= 0);
        Assert.True(alice.PingByServer("bob") >= 0);
        Assert.Equal(alice.GetMyIPE(), this.server.UserManager.GetUserAddress("alice"));
        Assert.Equal(new IPEndPoint(IPAddress.Loopback, bobHost.Engine.Port), alice.GetUserIPE("bob"));
        Assert.Null(alice.GetUserIPE("nobody"));
        Assert.Equal(new[] { "alice", "bob" }, alice.GetAllOnlineUsers().OrderBy(u => u));
        Assert.True(alice.IsUserOnline("bob"));
        Assert.Equal(new Dictionary<string, bool> { { "bob", true }, { "eve", false } }, alice.IsUserOnline(new List<string> { "bob", "eve" }));

        ManualResetEventSlim heartBeat = new ManualResetEventSlim();
        this.server.Engine.MessageReceived += m => { if (m.Header.UserID == "alice" && m.Header.MessageType == new ESPlus.Rooms.Basic.DefaultBasicMessageTypeRoom().HeartBeat) heartBeat.Set(); };
        alice.SendHeartBeatMessage();
        WaitFor(heartBeat);
    }

    [Fact]
    public void KickOutAndRelogonRaiseEventsOnTheirTargets()
    {
        ChannelHost alice = this.LoggedOn("alice"), bob = this.LoggedOn("bob");
        ManualResetEventSlim kicked = new ManualResetEventSlim(), pushed = new ManualResetEventSlim();
        bob.BasicOutter.BeingKickedOut += kicked.Set;
        alice.BasicOutter.BeingPushedOut += pushed.Set;

        alice.BasicOutter.KickOut("bob");
        WaitFor(kicked);
        this.LoggedOn("alice");
        WaitFor(pushed);
    }

    [Fact]
    public void NoChannelAndNoReplyThrow()
    {
        ChannelHost alice = this.LoggedOn("alice");
        Assert.Throws<InvalidOperationException>(() => alice.BasicOutter.PingByP2PChannel("bob"));

        this.server.Dispose();
        alice.ChannelSession.ResponseTimeoutInMSecs = 200;
        Assert.Empty(alice.BasicOutter.IsUserOnline(new List<string>()));
        Assert.Throws<TimeoutException>(() => alice.BasicOutter.Ping());
    }

    [Fact]
    public void ReplyWaitEndsAtTheExpiryStoredBeforeTheSendEvenIfPruned()
    {
        ClientResponses.ResponseManager responses = new ClientResponses.ResponseManager { TimeoutInMSecs = 300 };
        responses.Expect(1, 1); // as before a send
        DateTime expiry = DateTime.Now.AddMilliseconds(300);
        new Thread(() => { SpinWait.SpinUntil(() => DateTime.Now > expiry.AddMilliseconds(30), 5000); responses.Expect(1, 2); }).Start();
        Thread.Sleep(100); // the pickup comes later than the send
        Assert.Throws<TimeoutException>(() => responses.PickupResponse(1, 1));
    }
}
