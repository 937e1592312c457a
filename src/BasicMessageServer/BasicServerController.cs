using System.Net;
using ESBasic;
using ESFramework;
using ESFramework.Server.UserManagement;

using ESFramework.Server.FrameworkCore;

using ESPlus.Application.Basic;
using ESPlus.Application.Basic.Server;
using MessageSerialization;
using Messages;
using Contracts;

namespace BasicMessageServer
{
    internal partial class BasicServerController : IBasicController, IMessageProcessor
    {
        private IPlatformUserManager platformUserManager;
        private BasicMessageTypeRoom messageTypeRoom = null;
        private IUserManager userManager = null;
        private MessageHelper messageHelper = null;
        private MessageChannel messageChannel = null;
        private bool heartBeatEnabled = true;
        private IBasicHandler basicHandler = new EmptyBasicHandler();
        private bool secureLogon = false;
        private bool pingSupported = true;
        private bool relaySupported = true;

        public BasicMessageTypeRoom GetMessageTypeRoom()
        {
            return messageTypeRoom;
        }

        public void SetMessageTypeRoom(BasicMessageTypeRoom room)
        {
            messageTypeRoom = room;
        }

        public void SetUserManager(IUserManager userManager)
        {
            this.userManager = userManager;
        }

        public void SetMessageBuilder(MessageHelper helper)
        {
            messageHelper = helper;
        }

        public MessageChannel GetMessageChannel()
        {
            return messageChannel;
        }

        public void SetMessageChannel(MessageChannel channel)
        {
            messageChannel = channel;
        }

        public bool IsHeartBeatEnabled()
        {
            return heartBeatEnabled;
        }

        public void SetHeartBeatEnabled(bool flag)
        {
            heartBeatEnabled = flag;
        }

        public void SetBasicHandler(IBasicHandler basicHandler)
        {
            this.basicHandler = basicHandler ?? new EmptyBasicHandler() ;
        }
        public void SetPlatformUserManager(IPlatformUserManager manager)
        {
            platformUserManager = manager;
        }

        public void SetSecureLogon(bool flag)
        {
            secureLogon = flag ;
        }

        public bool IsPingSupported()
        {
            return pingSupported ;
        }

        public void SetPingSupported(bool flag)
        {
            pingSupported = flag ;
        }

        public event CbGeneric<string, IPEndPoint> UserLoggedOn;

        public bool IsRelaySupported()
        {
            return relaySupported;
        }

        public void SetRelaySupported(bool flag)
        {
            relaySupported = flag;
        }

        public void SubscribeUserEvents()
        {
            userManager.SomeOneBeingPushedOut += new CbGeneric<UserData>(OnSomeOneBeingPushedOut);
        }

        private void OnSomeOneBeingPushedOut(UserData userData)
        {
            Message message = messageHelper.CreateMessage<EmptyContract>("", messageTypeRoom.BeingPushedOutNotify, null, userData.UserID);
            messageChannel.PostMessage(message, userData.Address, ActionTypeOnChannelIsBusy.Continue);
        }
    }
}
