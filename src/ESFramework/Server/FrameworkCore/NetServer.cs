using System;
using System.Net;
using System.Threading;
using App.Processing.Selection;
using BasicMessageServer;
using ChannelClient2;
using ESPlus.Application.Basic;
using ESPlus.Application.Basic.Server;
using ESPlus.Application.P2PSession;
using ESPlus.Application.Group;
using ESPlus.Application.Group.Server;
using ESPlus.Rooms.Basic;
using ESFramework.Server.UserManagement;
using FileTransceiverApp;
using GroupMessaging;
using MessageContracts;
using Messages;
using PlatformUserManagement;
using Settings;
using StreamSerialization;

namespace ESFramework.Server.FrameworkCore
{
    /// <summary>
    /// 服务端：创建UDP引擎、消息格式、用户管理器与各处理器，并把它们连接起来。
    /// Each message goes to the processor that takes its type, whose reply goes back to the
    /// sender; one that no processor takes, addressed to another online user, is relayed.
    /// </summary>
    internal class NetServer : IDisposable
    {
        /// <summary>
        /// The largest UDP payload; the parser refuses longer frames.
        /// </summary>
        public const int MaxDatagramSize = 65507;

        /// <summary>
        /// The message type of file packages, distinct from every room's types.
        /// </summary>
        public const int FilePackageMessageType = 1301;

        private BusyAwareUdpClient engine = new BusyAwareUdpClient();
        private StreamMessageContract messageHelper = new StreamMessageContract();
        private UserManager userManager = new UserManager();
        private MessageChannel messageChannel;
        private BasicServerController basicController = new BasicServerController();
        private ProcesserSelector processerSelector;
        private FileTransferManager fileTransferManager = new FileTransferManager();
        private GroupTable groups = new GroupTable();
        private Timer offlineTimer;
        private int heartbeatTimeoutInMSecs = 30000;

        /// <summary>
        /// Binds to ipAddress (null: any) and port (0: any free one) and starts receiving.
        /// </summary>
        public NetServer(IPAddress ipAddress, int port)
        {
            this.engine.IPAddress = ipAddress;
            this.engine.ListenPort = port;
            this.engine.MessageParser = new MessageFrameParser(this.messageHelper, MaxDatagramSize, "");
            this.messageChannel = new MessageChannel(this.engine, this.userManager);
            PlatformUserManagerAdapter platformUserManager = new PlatformUserManagerAdapter(this.userManager);

            this.basicController.SetMessageTypeRoom(new DefaultBasicMessageTypeRoom());
            this.basicController.SetUserManager(this.userManager);
            this.basicController.SetMessageBuilder(this.messageHelper);
            this.basicController.SetMessageChannel(this.messageChannel);
            this.basicController.SetPlatformUserManager(platformUserManager);
            this.basicController.SubscribeUserEvents();
            this.basicController.UserLoggedOn += this.userManager.AddUser;

            this.fileTransferManager.SetFileSource(this.messageChannel);
            this.fileTransferManager.SetMessageHelper(this.messageHelper);
            this.fileTransferManager.Initialize(MessageFormatterBase.DefaultDestID, FilePackageMessageType);
            this.userManager.UserOffline += userData => this.fileTransferManager.DisruptOnDestOffline(userData.UserID);

            P2PMessageHandler p2pHandler = new P2PMessageHandler();
            p2pHandler.SetMessageHelper(this.messageHelper);
            p2pHandler.SetMessageTypeRoom(new P2PSessionMessageTypeRoom());
            p2pHandler.SetMessageSender(this.messageChannel);
            p2pHandler.SetUserManager(this.userManager);
            p2pHandler.SetPlatformUserManager(platformUserManager);

            GroupServerController groupController = new GroupServerController(new GroupMessageTypeRoom(), this.groups, this.userManager, this.messageHelper, this.messageChannel);
            if (FeatureFlags.AllowGroupmateNotify)
            {
                this.basicController.UserLoggedOn += groupController.OnUserLoggedOn;
                this.userManager.UserOffline += groupController.OnUserOffline;
            }

            this.processerSelector = new ProcesserSelector(new IMessageProcessor[] { this.basicController, p2pHandler, groupController });
            this.engine.MessageReceived += this.OnMessageReceived;
            this.engine.Start();
            this.offlineTimer = new Timer(this.DropSilentUsers);
            this.HeartbeatTimeoutInMSecs = this.heartbeatTimeoutInMSecs;
        }

        public int Port
        {
            get { return this.engine.Port; }
        }

        public BusyAwareUdpClient Engine
        {
            get { return this.engine; }
        }

        public IBasicController BasicController
        {
            get { return this.basicController; }
        }

        public IUserManager UserManager
        {
            get { return this.userManager; }
        }

        /// <summary>
        /// Sends files from the server through the message channel.
        /// </summary>
        public FileTransferManager FileTransferManager
        {
            get { return this.fileTransferManager; }
        }

        /// <summary>
        /// The group membership the group service reads; the application fills it.
        /// </summary>
        public GroupTable Groups
        {
            get { return this.groups; }
        }

        /// <summary>
        /// A user not heard from for this long is taken offline; checked at a quarter of it.
        /// </summary>
        public int HeartbeatTimeoutInMSecs
        {
            get { return this.heartbeatTimeoutInMSecs; }
            set
            {
                this.heartbeatTimeoutInMSecs = value;
                int period = Math.Max(1, value / 4);
                this.offlineTimer.Change(period, period);
            }
        }

        public RelogonMode RelogonMode
        {
            get { return this.userManager.RelogonMode; }
            set { this.userManager.RelogonMode = value; }
        }

        public void SetBasicHandler(IBasicHandler basicHandler)
        {
            this.basicController.SetBasicHandler(basicHandler);
        }

        /// <summary>
        /// Null, empty or the server's own ID all address the server.
        /// </summary>
        public static bool IsServerUser(string userID)
        {
            return string.IsNullOrEmpty(userID) || userID == MessageFormatterBase.DefaultDestID;
        }

        private void OnMessageReceived(Message message)
        {
            UserData sender = this.userManager.GetUserData(this.userManager.GetUserIdByAddress(message.SourceAddress));
            if (sender != null)
            {
                sender.LastHeatTime = DateTime.Now;
            }

            IMessageProcessor processor = this.processerSelector.FindProcesser(message.Header.MessageType);
            if (processor != null)
            {
                Message reply = processor.ProcessMessage(message);
                if (reply != null)
                {
                    this.engine.SendMessage(reply, message.SourceAddress);
                }

                return;
            }

            if (!IsServerUser(message.Header.DestUserID))
            {
                this.messageChannel.PostMessage(message, ActionTypeOnChannelIsBusy.Continue);
            }
        }

        private void DropSilentUsers(object state)
        {
            DateTime limit = DateTime.Now.AddMilliseconds(-this.heartbeatTimeoutInMSecs);
            try
            {
                foreach (string userID in this.userManager.GetOnlineUserList())
                {
                    UserData userData = this.userManager.GetUserData(userID);
                    if (userData != null && userData.LastHeatTime < limit)
                    {
                        this.userManager.RemoveUser(userData);
                    }
                }
            }
            catch (Exception)
            {
                // A notification that cannot be posted (the server is closing) is lost, as UDP loses it.
            }
        }

        public void Dispose()
        {
            this.fileTransferManager.DisruptOnSelfOffline();
            this.offlineTimer.Dispose();
            this.engine.Dispose();
        }
    }
}
