/*
 * Tracks outgoing file and folder transfer projects and drives the senders that push their data to
 * an accepter. CreateProject first registers a project. StartTransfer then builds a FileSender or
 * FolderSender over the transfer channel chosen in Initialize and stores it under the same project
 * ID. Sender callbacks for progress, completion and disruption are relayed as this class's events,
 * and completion or disruption drops the project from both registries. The setters for channel
 * session, file source and message helper must run before Initialize, and Initialize before
 * CreateProject, since each new project is built with the current localID.
 */
using System;
using System.Collections.Generic;
using ESBasic;
using ESPlus.FileTransceiver;
using ESBasic.ObjectManagement.Managers;
using ESBasic.Loggers;

using MessageSerialization;

namespace FileTransceiverApp
{
    internal class FileTransferManager : ProjectManager, IFileTransferingEvents
    {
        #region IFileTransferingEvents 成员

        /// <summary>
        /// 文件传输开始的事件。
        /// </summary>
        public event CbGeneric<TransferingProject> FileTransStarted;

        /// <summary>
        /// 恢复续传开始的事件。
        /// </summary>
        public event CbGeneric<TransferingProject> FileResumedTransStarted;

        /// <summary>
        /// 文件传输进度事件。横坐标是字节的数目。
        /// </summary>
        public event CbFileSendedProgress FileTransProgress;

        /// <summary>
        /// 文件传输完成的事件。
        /// </summary>
        public event CbGeneric<TransferingProject> FileTransCompleted;

        /// <summary>
        /// 文件传输中断的事件，给出传输工程ID。由传输的 Origin 端触发,例如中断可能因为网络故障，有可能需要恢复续传。
        /// </summary>
        public event CbGeneric<TransferingProject, FileTransDisrupttedType> FileTransDisruptted;

        #endregion        

        /// <summary>
        /// Empty until Initialize sets it; CreateProject passes it into each new project, so
        /// projects created before Initialize carry the empty string.
        /// </summary>
        private string localID = "";      
        /// <summary>
        /// Built once by Initialize and shared by every sender that StartTransfer creates; it is
        /// null before Initialize runs.
        /// </summary>
        private TransferChannel transferChannel = null;
       

        //收发工程记录
        private ObjectManager<string, TransferingProject> transferingProjects = new ObjectManager<string, TransferingProject>();
        /// <summary>
        /// Holds only started transfers, keyed by the same project ID as transferingProjects: an ID
        /// is in transferingProjects from CreateProject onward, but is in here only between
        /// StartTransfer and completion or disruption.
        /// </summary>
        private ObjectManager<string, ActiveSender> activeSenders = new ObjectManager<string, ActiveSender>();

        /// <summary>
        /// A do-nothing logger, so senders always receive a non-null logger; SetLogger falls back
        /// to it when given null.
        /// </summary>
        private IAgileLogger logger = new EmptyAgileLogger();
        private ChannelSession channelSession = null;
        private MessageHelper messageHelper = null;
        /// <summary>
        /// When this is null, Initialize builds a FilePackageSender over channelSession; otherwise
        /// it builds a SourceTransferChannel over this channel.
        /// </summary>
        private MessageChannel fileSource = null;        

        /// <summary>
        /// Supplies the per-accepter package size and sending interval used in StartTransfer,
        /// unless the project carries its own parameters; SetSendingParasProvider restores this
        /// default when given null.
        /// </summary>
        private IFileParasProvider sendingParasProvider = new DefaultSendingParasProvider();

        public FileTransferManager()
        {
            // Each event gets an empty static handler here, so the events are never null and the
            // class can raise them directly without null checks.
            this.FileTransStarted += FileTransferManager.OnFileTransStarted;
            this.FileResumedTransStarted += FileTransferManager.OnFileResumedTransStarted;
            this.FileTransProgress += FileTransferManager.OnFileTransProgress;
            this.FileTransDisruptted += FileTransferManager.OnFileTransDisruptted;
            this.FileTransCompleted += FileTransferManager.OnFileTransCompleted;
        }

        public void Initialize(string localID, int filePackageMessageType)
        {
            this.localID = localID;          

            // The channel is picked once, here, from whatever was set before this call.
            // SetFileSource, SetChannelSession and SetMessageHelper must therefore run first,
            // and setting them later does not replace the channel already built.
            if (this.IsFileSourceMissing())
            {
                this.transferChannel = new FilePackageSender(localID, filePackageMessageType, this.channelSession, this.messageHelper);
            }
            else
            {
                this.transferChannel = new SourceTransferChannel("FileTransceiver", filePackageMessageType, this.fileSource, this.messageHelper);
            } 
        }

        public void SetLogger(IAgileLogger agileLogger)
        {
            this.logger = agileLogger ?? new EmptyAgileLogger();
        }

        public void SetChannelSession(ChannelSession channelSession)
        {
            this.channelSession = channelSession;
        }

        public void SetFileSource(MessageChannel messageChannel)
        {
            this.fileSource = messageChannel;
        }

        public void SetMessageHelper(MessageHelper messageHelper)
        {
            this.messageHelper = messageHelper;
        }

        public void SetSendingParasProvider(IFileParasProvider parasProvider)
        {
            this.sendingParasProvider = parasProvider ?? new DefaultSendingParasProvider();
        }

        public bool IsFileSourceMissing()
        { 
            return this.fileSource == null;
        }

        public void CreateProject(string accepter, string originFilePath, bool isFolder, ulong file_size, DateTime originFileLastUpdateTime, string projectID, SendingFileParas value, string comment)
        {
            TransferingProject transProject = new TransferingProject(projectID, isFolder, originFilePath, originFileLastUpdateTime, accepter, localID, file_size, true, comment);
            transProject.SetSendingParas(value);

            // This only registers the project; nothing is sent until StartTransfer is called with
            // the same ID.
            this.transferingProjects.Add(transProject.ProjectID, transProject);
        }

        #region 操作

        public void StartTransfer(string projectID, ulong transferedBefore, string disrupttedFileRelativePath, ulong disrupttedFileReceivedCount)
        {
            // An unknown project ID makes this method do nothing, and no event is raised.
            TransferingProject transProject = this.FindProject(projectID);
            if (transProject != null)
            {
                // Provider values are only the fallback: if the provider gives 4096-byte packages
                // but the project was created with its own parameters of 8192, then 8192 is used.
                SendingFileParas paras = this.sendingParasProvider.GetSendingParas(transProject.AccepterID);
                int packageSize = paras.FilePackageSize;
                int sendingSpan = paras.SendingSpanInMSecs;
              

                if (transProject.GetSendingParas() != null)
                {
                    packageSize = transProject.GetSendingParas().FilePackageSize;
                    sendingSpan = transProject.GetSendingParas().SendingSpanInMSecs;
                }

                ActiveSender activeSender;
                // A folder sender also receives the relative path and received byte count of the
                // file that was cut off, so a resumed folder transfer can continue inside that
                // file; a single file needs only the total already transferred.
                if (transProject.IsFolder)
                {
                    activeSender = new FolderSender(this.logger, this.transferChannel,
                        transProject.OriginPath, transProject.AccepterID, disrupttedFileRelativePath, transferedBefore, disrupttedFileReceivedCount);
                }
                else
                {
                    activeSender = new FileSender(this.logger, this.transferChannel,
                        transProject.OriginPath, transProject.AccepterID,
                        transferedBefore);
                }

                activeSender.PackageSize = packageSize;
                activeSender.SendingSpan = sendingSpan;
                // The buffer size is copied at start, so a later change to FileReadBufferSize
                // affects only senders started afterward.
                activeSender.FileReadBufferSize = this.fileReadBufferSize;
                activeSender.ProjectID = transProject.ProjectID;
                // Handlers are attached and the sender is registered before Start, so callbacks
                // fired during sending find it in activeSenders.
                activeSender.FileTransProgress += this.OnSenderProgress;
                activeSender.FileTransCompleted += this.OnSenderCompleted;
                activeSender.FileTransDisruptted += this.OnSenderDisruptted;                

                activeSenders.Add(activeSender.ProjectID, activeSender);
                // Zero bytes transferred means a fresh start; any other value, such as 5000,
                // raises the resumed event instead. Either event fires before Start is called.
                if (transferedBefore == 0)
                {
                    FileTransStarted(transProject);
                }
                else
                {
                    FileResumedTransStarted(transProject);
                }

                activeSender.Start();
            }
        }

        public int FileReadBufferSize
        {
            get
            {
                return this.fileReadBufferSize;
            }
            set
            {
                this.fileReadBufferSize = value;
            }
        }
        /// <summary>
        /// Defaults to 1 MiB (1,048,576 bytes).
        /// </summary>
        private int fileReadBufferSize = 1024 * 1024;

        private void OnSenderProgress(string projectID, ulong total, ulong transfered)
        {
            FileTransProgress(projectID, total, transfered);
        }

        private void OnSenderCompleted(string projectID)
        {
            // Callbacks for a project that is no longer registered are dropped without raising any
            // event.
            TransferingProject transProject = this.FindProject(projectID);
            if (transProject != null)
            {
                // Both records are removed before FileTransCompleted is raised, so a handler that
                // calls FindProject for this ID gets null.
                activeSenders.Remove(projectID);
                this.transferingProjects.Remove(projectID);
                FileTransCompleted(transProject);
            }
        }

        private void OnSenderDisruptted(string projectID, FileTransDisrupttedType fileTransDisrupttedType, string cause)
        {
            TransferingProject transProject = this.FindProject(projectID);
            if (transProject != null)
            {
                // The cause is stored on the project before removal, so FileTransDisruptted
                // handlers can still read it.
                transProject.SetDisruptInfo(cause);
                activeSenders.Remove(projectID);
                this.transferingProjects.Remove(projectID);
                FileTransDisruptted(transProject, fileTransDisrupttedType);
            }
        }       

        public void DisruptTransfer(string projectID, FileTransDisrupttedType fileTransDisrupttedType, string cause)
        {
            // A running transfer is disrupted through its sender, and in that case this method
            // removes no records itself.
            ActiveSender transUnit = activeSenders.Get(projectID);
            if (transUnit != null)
            {
                transUnit.Disrupt(fileTransDisrupttedType, cause);
                return;
            }

            // A project that was created but never started has no sender, so it is removed and the
            // event is raised here.
            TransferingProject transProject = this.transferingProjects.Get(projectID);
            if (transProject != null)
            {
                this.transferingProjects.Remove(projectID);
                transProject.SetDisruptInfo(cause);
                FileTransDisruptted(transProject, fileTransDisrupttedType);
            }

        }

        public void DisruptOnDestOffline(string accepterID)
        {
            // For a non-null accepter, the list comes from transferingProjects, so started and
            // unstarted projects to that accepter are both disrupted. The list is built fresh, so
            // removals inside DisruptTransfer do not change it during the loop.
            IList<string> projectIDs = GetProjectIds(accepterID);

            foreach (string projectID in projectIDs)
            {
                this.DisruptTransfer(projectID, FileTransDisrupttedType.DestOffline, null);
            }
        }

        public void DisruptOnChannelClosed(string accepterID)
        {
            IList<string> projectIDs = GetProjectIds(accepterID);

            foreach (string projectID in projectIDs)
            {
                // Behaves like DisruptOnDestOffline and differs only in the disruption type
                // reported.
                this.DisruptTransfer(projectID, FileTransDisrupttedType.ReliableP2PChannelClosed, null);
            }
        }

        /// <summary>
        /// 监测到自己下线。
        /// </summary>
        public void DisruptOnSelfOffline()
        {
            // Covers every registered project, started or not, whatever its accepter.
            IList<string> projectIDs = this.transferingProjects.GetKeyList();
            foreach (string projectID in projectIDs)
            {
                this.DisruptTransfer(projectID, FileTransDisrupttedType.SelfOffline, null);
            }
        }
        #endregion


        #region 查询

        public TransferingProject FindProject(string projectID)
        {
            return this.transferingProjects.Get(projectID);
        }

        public void GetSendingInfo(string projectID, out int sendingSpan, out int packageSize)
        {
            // Both outputs stay zero when no sender is active for the ID, which includes projects
            // created but not yet started.
            sendingSpan = 0; packageSize = 0;
            ActiveSender transUnit = activeSenders.Get(projectID);
            if (transUnit != null)
            {                
                sendingSpan = transUnit.SendingSpan;
                packageSize = transUnit.PackageSize;
            }
        }

        /// <summary>
        /// 传入 null 表示查询全部正在发送的工程.
        /// </summary>
        /// <param name="accepterID"></param>
        /// <returns></returns>
        public List<string> GetProjectIds(string accepterID)
        {
            // Null returns the IDs of started transfers only, from activeSenders, while a non-null
            // accepter is matched against all registered projects, started or not.
            if (accepterID == null)
            {
                return this.activeSenders.GetKeyList();
            }

            List<string> projectIDs = new List<string>();
            foreach (TransferingProject transProject in this.transferingProjects.GetAll())
            {
                if (transProject.AccepterID == accepterID)
                {
                    projectIDs.Add(transProject.ProjectID);
                }
            }

            return projectIDs;
        }

        public void ResumeTransfer(string projectID)
        {
            // Only folder senders can be resumed here; a file sender or an unknown ID makes the
            // call do nothing.
            FolderSender folderSender = this.activeSenders.Get(projectID) as FolderSender;
            if (folderSender != null)
            {
                folderSender.Resume();
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// An empty handler whose only job is to keep FileTransStarted non-null; the four handlers
        /// below do the same for the other events.
        /// </summary>
        private static void OnFileTransStarted(TransferingProject transferingProject)
        {
        }

        private static void OnFileResumedTransStarted(TransferingProject transferingProject)
        {
        }

        private static void OnFileTransProgress(string projectID, ulong total, ulong transfered)
        {
        }

        private static void OnFileTransDisruptted(TransferingProject transferingProject, FileTransDisrupttedType fileTransDisrupttedType)
        {
        }

        private static void OnFileTransCompleted(TransferingProject transferingProject)
        {
        }

        #endregion
    }
}
