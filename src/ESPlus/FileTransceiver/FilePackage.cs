using System.IO;
using ESPlus.Serialization;

namespace ESPlus.FileTransceiver
{
    /// <summary>
    /// 一个文件包：工程ID、文件在工程内的相对路径、偏移、数据，以及是否为该文件的最后一包。
    /// Bytes: project ID and path as length-prefixed UTF-8, offset (uint64), last flag, data
    /// length (int32) and the data.
    /// </summary>
    internal class FilePackage : BaseSerializeContract
    {
        public FilePackage()
        {
        }

        public FilePackage(string projectID, string relativePath, ulong offset, byte[] content, bool isLast)
        {
            this.ProjectID = projectID;
            this.RelativePath = relativePath;
            this.Offset = offset;
            this.Content = content;
            this.IsLast = isLast;
        }

        public string ProjectID { get; set; }

        public string RelativePath { get; set; }

        public ulong Offset { get; set; }

        public byte[] Content { get; set; }

        public bool IsLast { get; set; }

        public override byte[] ToStream()
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream, System.Text.Encoding.UTF8))
            {
                writer.Write(this.ProjectID ?? "");
                writer.Write(this.RelativePath ?? "");
                writer.Write(this.Offset);
                writer.Write(this.IsLast);
                writer.Write(this.Content == null ? 0 : this.Content.Length);
                writer.Write(this.Content ?? new byte[0]);
            }

            return stream.ToArray();
        }

        protected override void FromStream(byte[] data, int offset)
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data, offset, data.Length - offset), System.Text.Encoding.UTF8))
            {
                this.ProjectID = reader.ReadString();
                this.RelativePath = reader.ReadString();
                this.Offset = reader.ReadUInt64();
                this.IsLast = reader.ReadBoolean();
                this.Content = reader.ReadBytes(reader.ReadInt32());
            }
        }
    }
}
