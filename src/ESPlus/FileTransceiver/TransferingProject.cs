using System;

namespace ESPlus.FileTransceiver
{
    /// <summary>
    /// 一个文件或文件夹的传输工程。
    /// </summary>
    internal class TransferingProject
    {
        private string projectID;
        private bool isFolder;
        private string originPath;
        private string accepterID;
        private SendingFileParas sendingParas;
        private string disruptInfo;

        public TransferingProject(string projectID, bool isFolder, string originPath, DateTime originLastUpdateTime, string accepterID, string senderID, ulong totalSize, bool isSender, string comment)
        {
            this.projectID = projectID;
            this.isFolder = isFolder;
            this.originPath = originPath;
            this.accepterID = accepterID;
        }

        public string ProjectID { get { return this.projectID; } }

        public bool IsFolder { get { return this.isFolder; } }

        public string OriginPath { get { return this.originPath; } }

        public string AccepterID { get { return this.accepterID; } }

        /// <summary>
        /// The cause given when the project was disrupted, or null.
        /// </summary>
        public string DisruptInfo { get { return this.disruptInfo; } }

        public void SetDisruptInfo(string info)
        {
            this.disruptInfo = info;
        }

        public SendingFileParas GetSendingParas()
        {
            return this.sendingParas;
        }

        public void SetSendingParas(SendingFileParas paras)
        {
            this.sendingParas = paras;
        }
    }
}
