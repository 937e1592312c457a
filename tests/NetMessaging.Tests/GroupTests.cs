using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using ESFramework;
using ESFramework.Server.FrameworkCore;
using ESPlus.Application.Basic;
using Xunit;

public class GroupTests : IDisposable
{
    readonly NetServer server = new NetServer(IPAddress.Loopback, 0) { HeartbeatTimeoutInMSecs = 2000 };
    readonly List<ChannelHost> hosts = new List<ChannelHost>();

    public GroupTests()
    {
        foreach (string user in new[] { "alice", "bob", "carol" })
        {
            this.server.Groups.AddMember("g", user);
        }
    }

    public void Dispose()
    {
        this.hosts.ForEach(h => h.Dispose());
        this.server.Dispose();
    }

    ChannelHost LoggedOn(string userID)
    {
        ChannelHost host = new ChannelHost(userID, new IPEndPoint(IPAddress.Loopback, this.server.Port)) { HeartbeatPeriodInMSecs = 100 };
        this.hosts.Add(host);
        Assert.Equal(LogonResult.Succeed, host.BasicOutter.Logon("", "pw").LogonResult);
        return host;
    }

    static ManualResetEventSlim On(Action<Action<string>> subscribe, string userID)
    {
        ManualResetEventSlim signal = new ManualResetEventSlim();
        subscribe(u => { if (u == userID) signal.Set(); });
        return signal;
    }

    [Fact]
    public void MembersAndBroadcastReachTheOthersOnly()
    {
        ChannelHost alice = this.LoggedOn("alice"), bob = this.LoggedOn("bob"), carol = this.LoggedOn("carol");
        Assert.Equal(new[] { "alice", "bob", "carol" }, alice.GroupOutter.GetGroupMembers("g").Members.OrderBy(u => u));
        Assert.Empty(alice.GroupOutter.GetGroupMembers("none").Members);

        List<string> seen = new List<string>();
        CountdownEvent delivered = new CountdownEvent(2);
        ManualResetEventSlim aliceGotBob = new ManualResetEventSlim();
        foreach (ChannelHost host in new[] { bob, carol })
        {
            host.GroupOutter.BroadcastReceived += (sender, group, type, info) => { lock (seen) seen.Add(host.UserID + ":" + sender + "/" + group + "/" + type + "/" + info[1]); if (type == 7) delivered.Signal(); };
        }

        alice.GroupOutter.BroadcastReceived += (sender, group, type, info) => { lock (seen) seen.Add("alice:" + sender); aliceGotBob.Set(); };
        alice.GroupOutter.Broadcast("g", 7, new byte[] { 1, 2 }, ActionTypeOnChannelIsBusy.Continue);
        Assert.True(delivered.Wait(5000));
        // The server handles alice's broadcast before bob's, so a copy to alice would come first.
        bob.GroupOutter.Broadcast("g", 8, new byte[] { 3, 4 }, ActionTypeOnChannelIsBusy.Continue);
        Assert.True(aliceGotBob.Wait(5000));
        Assert.Equal(new[] { "alice:bob", "bob:alice/g/7/2", "carol:alice/g/7/2" }, seen.Where(s => !s.StartsWith("carol:bob")).OrderBy(s => s));
    }

    [Fact]
    public void GroupmatesSeeLogonAndOfflineWhileHeartbeatsKeepUsersOnline()
    {
        ChannelHost alice = this.LoggedOn("alice"), bob = this.LoggedOn("bob");
        ManualResetEventSlim aliceSawCarol = On(h => alice.GroupOutter.GroupmateConnected += h.Invoke, "carol");
        ManualResetEventSlim bobSawCarol = On(h => bob.GroupOutter.GroupmateConnected += h.Invoke, "carol");
        ChannelHost carol = this.LoggedOn("carol");
        Assert.True(aliceSawCarol.Wait(5000) && bobSawCarol.Wait(5000));

        List<string> dropped = new List<string>();
        this.server.UserManager.UserOffline += d => { lock (dropped) dropped.Add(d.UserID); };
        ManualResetEventSlim aliceLostCarol = On(h => alice.GroupOutter.GroupmateOffline += h.Invoke, "carol");
        ManualResetEventSlim bobLostCarol = On(h => bob.GroupOutter.GroupmateOffline += h.Invoke, "carol");
        carol.Dispose();
        Assert.True(aliceLostCarol.Wait(8000) && bobLostCarol.Wait(5000));
        Assert.Equal(new[] { "alice", "bob" }, alice.BasicOutter.GetAllOnlineUsers().OrderBy(u => u));
        lock (dropped) Assert.Equal(new[] { "carol" }, dropped);
    }
}
