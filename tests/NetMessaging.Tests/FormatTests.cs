using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using App.Processing.Selection;
using App.Server.Users;
using ESFramework;
using ESFramework.Core;
using ESFramework.Server.UserManagement;
using GroupMessaging;
using InvalidMessages;
using Messages;
using StreamMessages;
using StreamSerialization;
using Xunit;

public class FormatTests
{
    static readonly IPEndPoint From = new IPEndPoint(IPAddress.Loopback, 5000);
    readonly StreamMessageContract contract = new StreamMessageContract();

    byte[] Frame(Message message)
    {
        return ((StreamMessage)message).ToStream();
    }

    [Fact]
    public void BodyRoundTripsThroughFrameAndParser()
    {
        MessageFrameParser parser = new MessageFrameParser(contract, 1024, "");
        Message sent = contract.CreateMessage<List<string>>("alice", 7, new List<string> { "x", "y" }, "bob");
        ParseResult result = parser.ParseMessage(From, Frame(sent));

        Assert.True(result.IsValid());
        Message got = result.GetMessage();
        Assert.Equal(("alice", "bob", 7, sent.Header.MessageID), (got.Header.UserID, got.Header.DestUserID, got.Header.MessageType, got.Header.MessageID));
        Assert.Equal(From, got.SourceAddress);
        Assert.Equal(new[] { "x", "y" }, contract.DeserializeBody<List<string>>(got));

        Message empty = parser.ParseMessage(From, Frame(contract.CreateMessage("alice", 8))).GetMessage();
        Assert.Null(contract.DeserializeBody<List<string>>(empty));
    }

    [Fact]
    public void ParserRejectsBadFrames()
    {
        MessageFrameParser parser = new MessageFrameParser(contract, 200, "");
        byte[] frame = Frame(contract.CreateMessage<List<string>>("a", 1, new List<string> { "body" }));

        Assert.Null(parser.ParseMessage(From, null));
        Assert.Equal(MessageInvalidType.MessageSizeOverflow, parser.ParseMessage(From, new byte[201]).GetInvalidType());
        Assert.Equal(MessageInvalidType.DataLacked, parser.ParseMessage(From, frame.Take(contract.MessageHeaderLength - 1).ToArray()).GetInvalidType());
        Assert.Equal(MessageInvalidType.DataLacked, parser.ParseMessage(From, frame.Take(frame.Length - 1).ToArray()).GetInvalidType());

        byte[] badToken = (byte[])frame.Clone();
        badToken[0]++;
        Assert.Equal(MessageInvalidType.InvalidToken, parser.ParseMessage(From, badToken).GetInvalidType());

        byte[] negative = (byte[])frame.Clone();
        System.BitConverter.GetBytes(-5).CopyTo(negative, 9);
        Assert.Equal(MessageInvalidType.InvalidHeader, parser.ParseMessage(From, negative).GetInvalidType());
        System.BitConverter.GetBytes(int.MaxValue - 1).CopyTo(negative, 9);
        Assert.Equal(MessageInvalidType.DataLacked, parser.ParseMessage(From, negative).GetInvalidType());
    }

    [Fact]
    public void ResponseHeaderSwapsSenderAndReceiver()
    {
        Message request = contract.CreateMessage<List<string>>("alice", 3, null, "bob");
        MessageHeaders.GroupResponseHeader header = contract.CreateResponseHeader(request.Header);

        Assert.Equal(("bob", "alice", request.Header.MessageID), (header.UserID, header.DestUserID, header.MessageID));
        Assert.Equal("alice", request.Header.UserID);
    }

    class Accepts : IMessageProcessor
    {
        public int[] Types;
        public bool CanProcess(int messageType) { return Types.Contains(messageType); }
        public Message ProcessMessage(Message message) { return null; }
    }

    [Fact]
    public void SelectorTakesFirstProcessorThatAccepts()
    {
        Accepts first = new Accepts { Types = new[] { 1, 2 } }, second = new Accepts { Types = new[] { 2, 3 } };
        ProcesserSelector selector = new ProcesserSelector(new IMessageProcessor[] { first, second });

        Assert.Same(first, selector.FindProcesser(2));
        Assert.Same(second, selector.FindProcesser(3));
        Assert.Null(selector.FindProcesser(4));
    }

    [Fact]
    public void RegistryMapsIdsAndAddressesBothWays()
    {
        UserRegistry registry = new UserRegistry();
        registry.Add(new UserData { UserID = "alice", Address = From });

        Assert.Equal("alice", registry.GetUserIdByAddress(new IPEndPoint(IPAddress.Loopback, 5000)));
        Assert.Equal(From, registry.GetAddress("alice"));
        Assert.Throws<System.ArgumentException>(() => registry.Add(new UserData { UserID = "bob", Address = From }));
        Assert.Null(registry.GetUser("bob"));
        registry.Remove("alice");
        Assert.Null(registry.GetUserIdByAddress(From));
        Assert.Null(registry.GetUser("alice"));

        UserManager users = new UserManager();
        users.AddUser("alice", From);
        PlatformUserManagement.PlatformUserManagerAdapter platform = new PlatformUserManagement.PlatformUserManagerAdapter(users);
        Assert.Equal(new[] { "alice", "alice" }, platform.SelectOnlineUserFrom(new[] { "alice", "bob", "alice" }));
        Assert.Empty(platform.SelectOnlineUserFrom(null));
    }

    [Fact]
    public void AgileIpeParsesAndComparesByText()
    {
        AgileIPE ipe = new AgileIPE("127.0.0.1:3100");

        Assert.Equal(new IPEndPoint(IPAddress.Loopback, 3100), ipe.IPEndPoint);
        Assert.True(ipe == new AgileIPE(" 127.0.0.1", 3100));
        Assert.False(ipe.Equals(new AgileIPE("127.0.0.1", 3101)));
    }

    [Fact]
    public void SmallParts()
    {
        string[] ids = new string[200];
        Parallel.For(0, ids.Length, i => ids[i] = App.Util.Ids.UniqueIdGenerator.AppendUniqueSuffix("a"));
        Assert.Equal(ids.Length, ids.Distinct().Count());

        TokenCoding.IMessageEncoder codec = Encoding.ByteCodec.GetInstance();
        Assert.Empty(codec.EncodeString(null));
        Assert.Equal("héllo", codec.DecodeString(codec.EncodeString("héllo"), 0, 6));

        Payloads.MtuChangePacket packet = Payloads.MtuChangePacket.FromRemaining(new byte[100], 24);
        byte[] dst = Enumerable.Repeat((byte)9, 80).ToArray();
        packet.ToStream(dst, 2);
        Assert.Equal(76, packet.BodyTotalLength);
        Assert.Equal(new byte[] { 9, 9, 0 }, dst.Take(3));
        Assert.Equal(new byte[] { 0, 9, 9 }, dst.Skip(77));
    }
}
