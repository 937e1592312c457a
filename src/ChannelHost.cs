using System;
using System.Net;
using System.Threading;
using App.Basic.Outbound;
using App.Processing.Selection;
using ChannelClient2;
using ESBasic;
using ESFramework.Server.FrameworkCore;
using ESPlus.Application.Basic;
using ESPlus.Application.Basic.Passive;
using ESPlus.Application.Group;
using ESPlus.Rooms.Basic;
using FileTransceiverApp;
using GroupClient;
using GroupMessaging;
using MessageContracts;
using Messages;
using MessageSerialization;
using RoomMessaging;
using StreamSerialization;

/// <summary>
/// 客户端：创建UDP引擎、消息格式、会话与各处理器，并把它们连接起来。
/// An incoming message goes first to the session's ResponseManager (a reply someone waits for),
/// else to its processor; what no processor takes, or what a processor returns, is raised to the
/// application through MessageReceived.
/// </summary>
internal class ChannelHost : IDisposable
{
    private BusyAwareUdpClient engine = new BusyAwareUdpClient();
    private StreamMessageContract messageHelper = new StreamMessageContract();
    private ChannelSession channelSession;
    private BasicOutterAgent basicOutter = new BasicOutterAgent();
    private ProcesserSelector processerSelector;
    private FileTransferManager fileTransferManager = new FileTransferManager();
    private GroupClient2 groupClient = new GroupClient2();
    private Timer heartbeatTimer;
    private int heartbeatPeriodInMSecs = 10000;
    private string userID;

    /// <summary>
    /// Messages for the application, raised on the receive thread.
    /// </summary>
    public event CbGeneric<Message> MessageReceived;

    public ChannelHost(string userID, IPEndPoint serverAddress)
    {
        this.userID = userID;
        // A server on loopback is reached only from loopback.
        this.engine.IPAddress = IPAddress.IsLoopback(serverAddress.Address) ? serverAddress.Address : null;
        this.engine.MessageParser = new MessageFrameParser(this.messageHelper, NetServer.MaxDatagramSize, "");
        this.channelSession = new ChannelSession(this.engine, serverAddress);
        BasicMessageTypeRoom basicRoom = new DefaultBasicMessageTypeRoom();

        this.basicOutter.SetUserId(userID);
        this.basicOutter.SetMessageType(basicRoom);
        this.basicOutter.SetMessageHelper(this.messageHelper);
        this.basicOutter.SetChannelSession(this.channelSession);
        this.basicOutter.SetChannel(this);

        RoomMessageProcessor roomProcessor = new RoomMessageProcessor();
        roomProcessor.SetMessageTypes(basicRoom);
        roomProcessor.SetMessageFactory(this.messageHelper);
        roomProcessor.SetChannel(this.channelSession);
        roomProcessor.SetRoomEventListener(this.basicOutter);

        this.fileTransferManager.SetChannelSession(this.channelSession);
        this.fileTransferManager.SetMessageHelper(this.messageHelper);
        this.fileTransferManager.Initialize(userID, NetServer.FilePackageMessageType);
        this.basicOutter.Closing += this.fileTransferManager.DisruptOnSelfOffline;

        GroupMessageTypeRoom groupRoom = new GroupMessageTypeRoom();
        this.groupClient.SetGroupMessageType(groupRoom);
        this.groupClient.SetMessageHelper(this.messageHelper);
        this.groupClient.SetMessageSender(this.channelSession);
        this.groupClient.SetChannelHost(this);
        this.groupClient.SetAppServerId(MessageFormatterBase.DefaultDestID);
        this.groupClient.GroupmateOffline += this.fileTransferManager.DisruptOnDestOffline;

        this.processerSelector = new ProcesserSelector(new IMessageProcessor[] { roomProcessor, new GroupMessageProcessor(this.groupClient, groupRoom, this.messageHelper) });
        this.engine.MessageReceived += this.OnMessageReceived;
        this.engine.Start();
        this.heartbeatTimer = new Timer(this.SendHeartBeat);
        this.HeartbeatPeriodInMSecs = this.heartbeatPeriodInMSecs;
    }

    public string UserID
    {
        get { return this.userID; }
    }

    public IBasicOutter BasicOutter
    {
        get { return this.basicOutter; }
    }

    public IGroupOutter GroupOutter
    {
        get { return this.groupClient; }
    }

    /// <summary>
    /// How often a heartbeat goes to the server, so that it keeps this user online.
    /// </summary>
    public int HeartbeatPeriodInMSecs
    {
        get { return this.heartbeatPeriodInMSecs; }
        set
        {
            this.heartbeatPeriodInMSecs = value;
            this.heartbeatTimer.Change(value, value);
        }
    }

    public ChannelSession ChannelSession
    {
        get { return this.channelSession; }
    }

    public MessageHelper MessageHelper
    {
        get { return this.messageHelper; }
    }

    /// <summary>
    /// Sends files to other users; their packages reach them through MessageReceived.
    /// </summary>
    public FileTransferManager FileTransferManager
    {
        get { return this.fileTransferManager; }
    }

    public BusyAwareUdpClient Engine
    {
        get { return this.engine; }
    }

    private void OnMessageReceived(Message message)
    {
        if (this.channelSession.ResponseManager.Accept(message))
        {
            return;
        }

        IMessageProcessor processor = this.processerSelector.FindProcesser(message.Header.MessageType);
        Message forApplication = processor == null ? message : processor.ProcessMessage(message);
        if (forApplication != null && this.MessageReceived != null)
        {
            this.MessageReceived(forApplication);
        }
    }

    private void SendHeartBeat(object state)
    {
        try
        {
            this.basicOutter.SendHeartBeatMessage();
        }
        catch (Exception)
        {
            // A heartbeat that cannot be sent (the host is closing) is lost, as a datagram is.
        }
    }

    /// <summary>
    /// Disrupts this side's file projects as SelfOffline, then closes the engine.
    /// </summary>
    public void Dispose()
    {
        this.fileTransferManager.DisruptOnSelfOffline();
        this.heartbeatTimer.Dispose();
        this.engine.Dispose();
    }
}
