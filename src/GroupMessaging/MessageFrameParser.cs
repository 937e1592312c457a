/*
 * Decodes one received byte array into either a StreamMessage or a ParseResult tagged with the
 * reason it was rejected. The checks run in a fixed order: null input, oversize, too short for a
 * header, unparsable header, wrong start token, negative body length, and finally a body longer
 * than the data. FramingSettings supplies the header length, the start token and the header
 * parsing for every call.
 */
using InvalidMessages;
using ESFramework.Core;
using FrameHeaders;
using MessageFraming;
using StreamMessages;

namespace GroupMessaging
{
    /// <summary>
    /// 协议解释器
    /// </summary>
    internal class MessageFrameParser : IMessageParser
    {
        private FramingSettings helper;
        /// <summary>
        /// The constructor replaces this default; any array longer than the limit is rejected
        /// before its header is read.
        /// </summary>
        private int maxMessageSize = 1024;
        private string appServerID = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageFrameParser"/> class.
        /// </summary>
        /// <param name="helper">The helper.</param>
        /// <param name="_maxMessageSize">Size of the _max message.</param>
        public MessageFrameParser(FramingSettings helper, int _maxMessageSize, string appServerID)
        {
            this.helper = helper;
            this.maxMessageSize = _maxMessageSize;
            this.appServerID = appServerID;
        }

        #region IMessageParser 成员

        /// <summary>
        /// 数组包转信息包，将网络传输的数据进行解码
        /// </summary>
        /// <param name="iPEndPoint"></param>
        /// <param name="array"></param>
        /// <returns></returns>
        public ParseResult ParseMessage(System.Net.IPEndPoint iPEndPoint, byte[] array)
        {
            //返回的一个ParseResult实例
            ParseResult parseResult;
            // Null input yields a null result rather than a tagged ParseResult, so callers have to
            // check for null.
            if (array == null)
            {
                //返回的parseResult为null
                parseResult = null;
            }
            else if (array.Length > maxMessageSize)
            {
                parseResult = new ParseResult(iPEndPoint, MessageInvalidType.MessageSizeOverflow);
            }
            else if (array.Length < this.helper.MessageHeaderLength)
            {
                // This length check runs before ParseFrame, so the header parser never gets fewer
                // bytes than a full header.
                parseResult = new ParseResult(iPEndPoint, MessageInvalidType.DataLacked);
            }
            else
            {
                //调用Helper的获取Header的方法，生成MessageHeader实例
                MessageHeader header = this.helper.ParseFrame(array, 0);
                if (header == null)
                {
                    parseResult = new ParseResult(iPEndPoint, MessageInvalidType.InvalidHeader);
                }
                else if (header.StartToken != helper.MessageStartToken)
                {
                    parseResult = new ParseResult(iPEndPoint, MessageInvalidType.InvalidToken);
                }
                else
                {
                    //获取消息的总长度
                    // Summed as long, so a body length near int.MaxValue can't wrap negative.
                    long totalMessageSize = (long)helper.MessageHeaderLength + header.MessageBodyLength;
                    // This check must come before the truncation test. For example, with a 10-byte
                    // header and a body length of -5, the total is 5, which would pass that test
                    // and reach a negative-size copy.
                    if (header.MessageBodyLength < 0)
                    {
                        parseResult = new ParseResult(iPEndPoint, MessageInvalidType.InvalidHeader);
                    }
                        //数据截断
                    else if (totalMessageSize > array.Length)
                    {
                        // For example, a 10-byte header with a body length of 100 in a 60-byte
                        // array gives a total of 110, which is more than 60, so the result is
                        // DataLacked.
                        parseResult = new ParseResult(iPEndPoint, MessageInvalidType.DataLacked);
                    }
                    else
                    {
                        // A zero-length body leaves body as null rather than an empty array.
                        byte[] body = null;
                        if (header.MessageBodyLength > 0)
                        {
                            body = new byte[header.MessageBodyLength];
                            // Copies exactly MessageBodyLength bytes starting right after the
                            // header; any bytes past the total size are ignored.
                            System.Buffer.BlockCopy(array, helper.MessageHeaderLength, body, 0, header.MessageBodyLength);
                        }
                        StreamMessage message = new StreamMessage(header, body, 0, iPEndPoint);
                        parseResult = new ParseResult(iPEndPoint, message);
                    }
                }
            }

            return parseResult;
        }

        #endregion
    }

}
