using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ESBasic.Loggers;

namespace ESPlus.FileTransceiver
{
    /// <summary>
    /// 发送文件夹下的每个文件，按相对路径的序数顺序。Files before the resume point were
    /// received and are skipped; after each file but the last it waits for Resume().
    /// </summary>
    internal class FolderSender : ActiveSender
    {
        private string folderPath;
        private string resumeRelativePath;
        private ulong transferedBefore;
        private ulong resumeOffset;
        private AutoResetEvent resumeSignal = new AutoResetEvent(false);

        /// <summary>
        /// transferedBefore: bytes of the folder already received; resumeRelativePath (null: none)
        /// and resumeOffset: the file to go on with and the bytes of it received.
        /// </summary>
        public FolderSender(IAgileLogger logger, TransferChannel transferChannel, string folderPath, string accepterID, string resumeRelativePath, ulong transferedBefore, ulong resumeOffset)
            : base(logger, transferChannel, accepterID)
        {
            this.folderPath = folderPath;
            this.resumeRelativePath = resumeRelativePath;
            this.transferedBefore = transferedBefore;
            this.resumeOffset = resumeOffset;
        }

        /// <summary>
        /// The go-ahead for the next file.
        /// </summary>
        public void Resume()
        {
            this.resumeSignal.Set();
        }

        protected override bool SendAll()
        {
            List<string> files = new List<string>();
            ulong total = 0;
            foreach (string path in Directory.GetFiles(this.folderPath, "*", SearchOption.AllDirectories))
            {
                files.Add(Path.GetRelativePath(this.folderPath, path));
                total += (ulong)new FileInfo(path).Length;
            }

            files.Sort(StringComparer.Ordinal);
            int first = Math.Max(0, this.resumeRelativePath == null ? 0 : files.IndexOf(this.resumeRelativePath));
            ulong transfered = this.transferedBefore;
            for (int i = first; i < files.Count; i++)
            {
                ulong offset = i == first && files[i] == this.resumeRelativePath ? this.resumeOffset : 0;
                if (!this.SendFile(Path.Combine(this.folderPath, files[i]), files[i], offset, total, ref transfered))
                {
                    return false;
                }

                if (i < files.Count - 1 && WaitHandle.WaitAny(new WaitHandle[] { this.resumeSignal, this.DisruptSignal }) == 1)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
