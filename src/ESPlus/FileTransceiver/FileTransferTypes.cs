using ESBasic;

namespace ESPlus.FileTransceiver
{
    /// <summary>
    /// 文件传输中断的原因。
    /// </summary>
    public enum FileTransDisrupttedType
    {
        ActiveCancel = 0,
        DestOffline,
        SelfOffline,
        ReliableP2PChannelClosed,

        /// <summary>
        /// Reading the file or sending a package failed.
        /// </summary>
        InnerError
    }

    /// <summary>
    /// Progress of a project: total bytes and bytes transferred so far.
    /// </summary>
    internal delegate void CbFileSendedProgress(string projectID, ulong total, ulong transfered);

    /// <summary>
    /// 文件传输的事件。
    /// </summary>
    internal interface IFileTransferingEvents
    {
        event CbGeneric<TransferingProject> FileTransStarted;
        event CbGeneric<TransferingProject> FileResumedTransStarted;
        event CbFileSendedProgress FileTransProgress;
        event CbGeneric<TransferingProject> FileTransCompleted;
        event CbGeneric<TransferingProject, FileTransDisrupttedType> FileTransDisruptted;
    }

    /// <summary>
    /// 传输工程的管理者的基类。
    /// </summary>
    internal abstract class ProjectManager
    {
    }

    /// <summary>
    /// 一条续传记录。
    /// </summary>
    internal class ResumedProjectItem
    {
    }
}
