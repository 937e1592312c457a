using System.Net;
using ChatMessaging;
using DelimitedMessages;
using ESFramework.Core;
using InvalidMessages;
using ServerMessageValidation;
using Xunit;

public class DelimitedTests
{
    static readonly IPEndPoint From = new IPEndPoint(IPAddress.Loopback, 5000);
    readonly MessageValidator validator = new MessageValidator(new MessageVerifier(), 64, "");

    ParseResult Parse(string datagram)
    {
        return this.validator.ParseMessage(From, System.Text.Encoding.UTF8.GetBytes(datagram));
    }

    [Fact]
    public void WellFormedDatagramGivesChatMessage()
    {
        ParseResult result = Parse("alice|bob|3|7|hi|there\n");

        Assert.True(result.IsValid());
        ChatMessage message = Assert.IsType<ChatMessage>(result.GetMessage());
        Assert.Equal(("alice", "bob", 3, 7), (message.Header.UserID, message.Header.DestUserID, message.Header.MessageType, message.Header.MessageID));
        Assert.Equal("alice|bob|3|7|hi|there\n", message.Text);
        Assert.Equal(From, message.SourceAddress);
    }

    [Fact]
    public void BadDatagramsAreRejected()
    {
        Assert.Null(this.validator.ParseMessage(From, null));
        Assert.Equal(MessageInvalidType.MessageSizeOverflow, Parse("alice|bob|3|7|" + new string('x', 60) + "\n").GetInvalidType());
        Assert.Equal(MessageInvalidType.InvalidToken, Parse("alice|bob|3|7|hi").GetInvalidType());
        Assert.Equal(MessageInvalidType.InvalidHeader, Parse("alice|bob|three|7|hi\n").GetInvalidType());
        Assert.Equal(MessageInvalidType.InvalidHeader, Parse("alice|bob|3\n").GetInvalidType());
    }
}
