using System;
using System.IO;
using System.Threading;
using ESBasic;
using ESBasic.Loggers;

namespace ESPlus.FileTransceiver
{
    /// <summary>
    /// 在自己的线程上发送一个工程的发送者。It raises progress for each package, then either
    /// completion or one disruption (on Disrupt or on a read or send error).
    /// </summary>
    internal abstract class ActiveSender
    {
        private IAgileLogger logger;
        private TransferChannel transferChannel;
        private string accepterID;
        private ManualResetEvent disruptSignal = new ManualResetEvent(false);
        private FileTransDisrupttedType disrupttedType;
        private string disruptCause;
        private string projectID;
        private int packageSize = 4096;
        private int sendingSpan = 0;
        private int fileReadBufferSize = 1024 * 1024;

        public event CbFileSendedProgress FileTransProgress;
        public event CbGeneric<string> FileTransCompleted;
        public event CbGeneric<string, FileTransDisrupttedType, string> FileTransDisruptted;

        protected ActiveSender(IAgileLogger logger, TransferChannel transferChannel, string accepterID)
        {
            this.logger = logger;
            this.transferChannel = transferChannel;
            this.accepterID = accepterID;
        }

        public string ProjectID { get { return this.projectID; } set { this.projectID = value; } }

        public int PackageSize { get { return this.packageSize; } set { this.packageSize = value; } }

        /// <summary>
        /// Milliseconds to wait between packages.
        /// </summary>
        public int SendingSpan { get { return this.sendingSpan; } set { this.sendingSpan = value; } }

        public int FileReadBufferSize { get { return this.fileReadBufferSize; } set { this.fileReadBufferSize = value; } }

        protected WaitHandle DisruptSignal { get { return this.disruptSignal; } }

        public void Start()
        {
            new Thread(this.Run) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Asks the sender to stop; the first request's type and cause are reported.
        /// </summary>
        public void Disrupt(FileTransDisrupttedType disrupttedType, string cause)
        {
            lock (this.disruptSignal)
            {
                if (!this.disruptSignal.WaitOne(0))
                {
                    this.disrupttedType = disrupttedType;
                    this.disruptCause = cause;
                    this.disruptSignal.Set();
                }
            }
        }

        /// <summary>
        /// Sends everything; false when stopped by Disrupt.
        /// </summary>
        protected abstract bool SendAll();

        private void Run()
        {
            FileTransDisrupttedType disrupttedType = FileTransDisrupttedType.InnerError;
            string cause = null;
            bool completed = false;
            try
            {
                completed = this.SendAll();
            }
            catch (Exception ex)
            {
                cause = ex.Message;
                this.logger.LogWithTime("File sending of " + this.projectID + " failed: " + ex.Message);
            }

            if (completed)
            {
                this.FileTransCompleted(this.projectID);
                return;
            }

            lock (this.disruptSignal)
            {
                if (this.disruptSignal.WaitOne(0))
                {
                    disrupttedType = this.disrupttedType;
                    cause = this.disruptCause;
                }
            }

            this.FileTransDisruptted(this.projectID, disrupttedType, cause);
        }

        /// <summary>
        /// Sends the file from offset, counting into transfered; false when stopped by Disrupt.
        /// </summary>
        protected bool SendFile(string path, string relativePath, ulong offset, ulong total, ref ulong transfered)
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                ulong length = (ulong)stream.Length;
                stream.Position = (long)offset;
                byte[] buffer = new byte[Math.Max(1, this.fileReadBufferSize)];
                bool first = true;
                do
                {
                    int count = (int)Math.Min((ulong)buffer.Length, length - offset);
                    stream.ReadExactly(buffer, 0, count);
                    // An empty file, or one sent up to its end, still gets its one last package.
                    for (int start = 0; start < count || (first && count == 0); start += this.packageSize)
                    {
                        if (this.disruptSignal.WaitOne(first ? 0 : this.sendingSpan))
                        {
                            return false;
                        }

                        int size = Math.Min(this.packageSize, count - start);
                        byte[] content = new byte[size];
                        Buffer.BlockCopy(buffer, start, content, 0, size);
                        this.transferChannel.SendFilePackage(this.accepterID, new FilePackage(this.projectID, relativePath, offset, content, offset + (ulong)size == length));
                        offset += (ulong)size;
                        transfered += (ulong)size;
                        first = false;
                        this.FileTransProgress(this.projectID, total, transfered);
                    }
                }
                while (offset < length);
            }

            return true;
        }
    }
}
