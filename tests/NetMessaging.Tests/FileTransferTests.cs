using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using ESFramework.Server.FrameworkCore;
using ESPlus.Application.Basic;
using ESPlus.FileTransceiver;
using FileTransceiverApp;
using Xunit;

public class FileTransferTests : IDisposable
{
    readonly NetServer server = new NetServer(IPAddress.Loopback, 0);
    readonly List<ChannelHost> hosts = new List<ChannelHost>();
    readonly string dir = Directory.CreateTempSubdirectory("ft").FullName;
    readonly BlockingCollection<string> log = new BlockingCollection<string>();
    readonly BlockingCollection<FilePackage> received = new BlockingCollection<FilePackage>();

    public void Dispose()
    {
        this.hosts.ForEach(h => h.Dispose());
        this.server.Dispose();
        Directory.Delete(this.dir, true);
    }

    ChannelHost LoggedOn(string userID)
    {
        ChannelHost host = new ChannelHost(userID, new IPEndPoint(IPAddress.Loopback, this.server.Port));
        this.hosts.Add(host);
        Assert.Equal(LogonResult.Succeed, host.BasicOutter.Logon("", "pw").LogonResult);
        return host;
    }

    // alice's manager (logged) sending to bob (packages collected).
    FileTransferManager AliceToBob()
    {
        ChannelHost bob = this.LoggedOn("bob");
        bob.MessageReceived += m => { if (m.Header.MessageType == NetServer.FilePackageMessageType) this.received.Add(bob.MessageHelper.DeserializeBody<FilePackage>(m)); };
        return this.Logged(this.LoggedOn("alice").FileTransferManager);
    }

    FileTransferManager Logged(FileTransferManager m)
    {
        m.FileTransStarted += p => this.log.Add("started " + p.ProjectID);
        m.FileResumedTransStarted += p => this.log.Add("resumed " + p.ProjectID);
        m.FileTransProgress += (id, total, done) => this.log.Add("progress " + id + " " + done + "/" + total);
        m.FileTransCompleted += p => this.log.Add("completed " + p.ProjectID);
        m.FileTransDisruptted += (p, t) => this.log.Add("disrupted " + p.ProjectID + " " + t + " " + p.DisruptInfo);
        return m;
    }

    string Write(string name, int size)
    {
        string path = Path.Combine(this.dir, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)(i * 7 + size)).ToArray());
        return path;
    }

    // Takes one file's packages up to its last, checking they are in order from offset.
    byte[] TakeFile(string relativePath, ulong offset)
    {
        List<byte> bytes = new List<byte>();
        FilePackage package;
        do
        {
            Assert.True(this.received.TryTake(out package, 5000));
            Assert.Equal(relativePath, package.RelativePath);
            Assert.Equal(offset + (ulong)bytes.Count, package.Offset);
            bytes.AddRange(package.Content);
        }
        while (!package.IsLast);
        return bytes.ToArray();
    }

    List<string> TakeLogUntil(string last)
    {
        List<string> lines = new List<string>();
        string line;
        do
        {
            Assert.True(this.log.TryTake(out line, 5000));
            lines.Add(line);
        }
        while (line != last);
        return lines;
    }

    void Start(FileTransferManager m, string id, string path, bool folder, ulong offset, int span = 0)
    {
        m.CreateProject("bob", path, folder, 0, DateTime.Now, id, new SendingFileParas(1000, span), null);
        m.StartTransfer(id, offset, null, 0);
    }

    [Fact]
    public void FileArrivesWholeAndResumedSendStartsAtOffset()
    {
        FileTransferManager alice = this.AliceToBob();
        string path = this.Write("f.bin", 1000000);
        alice.CreateProject("bob", path, false, 0, DateTime.Now, "p1", null, null); // default parameters: 4 KB packages
        alice.StartTransfer("p1", 0, null, 0);
        Assert.Equal(File.ReadAllBytes(path), this.TakeFile("f.bin", 0));
        List<string> lines = this.TakeLogUntil("completed p1");
        Assert.Equal(new[] { "started p1", "progress p1 4096/1000000" }, lines.Take(2));
        Assert.Equal(new[] { "progress p1 1000000/1000000", "completed p1" }, lines.Skip(lines.Count - 2));
        Assert.Null(alice.FindProject("p1"));

        this.Start(alice, "p2", path, false, 998500);
        Assert.Equal(File.ReadAllBytes(path).Skip(998500), this.TakeFile("f.bin", 998500));
        Assert.Equal(new[] { "resumed p2", "progress p2 999500/1000000", "progress p2 1000000/1000000", "completed p2" }, this.TakeLogUntil("completed p2"));
    }

    [Fact]
    public void FolderGoesFileByFileAfterResume()
    {
        FileTransferManager alice = this.AliceToBob();
        byte[] a = File.ReadAllBytes(this.Write("d/a.txt", 1500)), b = File.ReadAllBytes(this.Write("d/sub/b.txt", 700));
        this.Start(alice, "p", Path.Combine(this.dir, "d"), true, 0);
        Assert.Equal(a, this.TakeFile("a.txt", 0));
        Assert.False(this.received.TryTake(out _, 300));
        Assert.Contains("p", alice.GetProjectIds(null));
        alice.ResumeTransfer("p");
        Assert.Equal(b, this.TakeFile(Path.Combine("sub", "b.txt"), 0));
        Assert.Equal("progress p 2200/2200", this.TakeLogUntil("completed p").SkipLast(1).Last());
    }

    [Fact]
    public void DisruptionRaisesOnceAndTouchesOnlyItsProjects()
    {
        FileTransferManager alice = this.AliceToBob();
        alice.FileTransProgress += (id, total, done) => alice.DisruptTransfer(id, FileTransDisrupttedType.ActiveCancel, "stop");
        this.Start(alice, "run", this.Write("big.bin", 9000), false, 0, 1);
        List<string> lines = this.TakeLogUntil("disrupted run ActiveCancel stop");
        Assert.DoesNotContain(lines, l => l.StartsWith("completed"));
        Assert.Null(alice.FindProject("run"));

        alice.CreateProject("bob", "x", false, 0, DateTime.Now, "idle", null, null);
        alice.DisruptTransfer("idle", FileTransDisrupttedType.ActiveCancel, "no");
        Assert.True(this.log.TryTake(out string line, 0));
        Assert.Equal("disrupted idle ActiveCancel no", line);

        alice.CreateProject("bob", "x", false, 0, DateTime.Now, "toBob", null, null);
        alice.CreateProject("carol", "x", false, 0, DateTime.Now, "toCarol", null, null);
        alice.DisruptOnDestOffline("bob");
        Assert.Equal(new[] { "disrupted toBob DestOffline " }, this.log.ToArray());
        Assert.NotNull(alice.FindProject("toCarol"));
    }

    [Fact]
    public void ServerSendsThroughSourceChannel()
    {
        this.AliceToBob();
        FileTransferManager server = this.Logged(this.server.FileTransferManager);
        string path = this.Write("s.bin", 2500);
        this.Start(server, "s", path, false, 0);
        Assert.Equal(File.ReadAllBytes(path), this.TakeFile("s.bin", 0));
        Assert.Equal("completed s", this.TakeLogUntil("completed s").Last());
    }
}
