using System;
using System.IO;
using System.Net;
using System.Threading;
using ESFramework.Server.FrameworkCore;
using ESPlus.Application.Basic.Passive;
using ESPlus.Application.P2PSession;
using Messages;
using ESPlus.FileTransceiver;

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

        P2PSessionMessageTypeRoom p2pRoom = new P2PSessionMessageTypeRoom();
        Message portRequest = aliceHost.MessageHelper.CreateMessage("alice", p2pRoom.GetMyPublicUdpPort);
        Message portReply = aliceHost.ChannelSession.QueryResponse(portRequest, p2pRoom.GetMyPublicUdpPort);
        Console.WriteLine("my public UDP port: " + aliceHost.MessageHelper.DeserializeBody<ResPublicUdpPortContract>(portReply).Port);

        string file = Path.GetTempFileName();
        File.WriteAllText(file, "hello bob");
        ManualResetEventSlim arrived = new ManualResetEventSlim();
        bobHost.MessageReceived += m => { if (m.Header.MessageType == NetServer.FilePackageMessageType && bobHost.MessageHelper.DeserializeBody<FilePackage>(m).IsLast) arrived.Set(); };
        aliceHost.FileTransferManager.CreateProject("bob", file, false, 9, DateTime.Now, "hello", null, null);
        aliceHost.FileTransferManager.StartTransfer("hello", 0, null, 0);
        Console.WriteLine("file arrived at bob: " + arrived.Wait(5000));
        File.Delete(file);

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
