using System;
using System.Net;
using System.Threading;
using ESFramework.Server.FrameworkCore;
using ESPlus.Application.Basic.Passive;

/// <summary>
/// Starts a server on 127.0.0.1 (port from the command line, else a free one), logs two clients
/// on, and prints what the basic and group operations return.
/// </summary>
internal static class Program
{
    private static void Main(string[] args)
    {
        using NetServer server = new NetServer(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 0);
        IPEndPoint serverAddress = new IPEndPoint(IPAddress.Loopback, server.Port);
        Console.WriteLine("server on " + serverAddress);
        server.Groups.AddMember("friends", "alice");
        server.Groups.AddMember("friends", "bob");

        using ChannelHost aliceHost = new ChannelHost("alice", serverAddress), bobHost = new ChannelHost("bob", serverAddress);
        IBasicOutter alice = aliceHost.BasicOutter, bob = bobHost.BasicOutter;
        Console.WriteLine("alice logon: " + alice.Logon("", "pw").LogonResult);
        Console.WriteLine("bob logon: " + bob.Logon("", "pw").LogonResult);

        Console.WriteLine("ping server: " + alice.Ping() + " ms");
        Console.WriteLine("ping bob through the server: " + alice.PingByServer("bob") + " ms");
        Console.WriteLine("my address: " + alice.GetMyIPE());
        Console.WriteLine("bob's address: " + alice.GetUserIPE("bob"));
        Console.WriteLine("online users: " + string.Join(", ", alice.GetAllOnlineUsers()));
        Console.WriteLine("is bob online: " + alice.IsUserOnline("bob"));

        Console.WriteLine("group friends: " + string.Join(", ", aliceHost.GroupOutter.GetGroupMembers("friends").Members));
        ManualResetEventSlim broadcast = new ManualResetEventSlim();
        bobHost.GroupOutter.BroadcastReceived += (sender, groupID, infoType, info) =>
        {
            Console.WriteLine("bob got broadcast " + infoType + " from " + sender + " to " + groupID + ": " + System.Text.Encoding.UTF8.GetString(info));
            broadcast.Set();
        };
        aliceHost.GroupOutter.Broadcast("friends", 1, System.Text.Encoding.UTF8.GetBytes("hello"), ESFramework.ActionTypeOnChannelIsBusy.Continue);
        broadcast.Wait(5000);

        ManualResetEventSlim kicked = new ManualResetEventSlim();
        bob.BeingKickedOut += kicked.Set;
        alice.KickOut("bob");
        Console.WriteLine("bob saw the kick-out: " + kicked.Wait(5000));
    }
}
