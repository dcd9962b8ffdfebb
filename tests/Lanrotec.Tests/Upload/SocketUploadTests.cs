using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Browser;
using Lanrotec.Box.Data;
using Lanrotec.Box.Uploader;
using Lanrotec.Box.UploaderLite;
using Xunit;
using static Lanrotec.Tests.Uploads.UploadTests;

namespace Lanrotec.Tests.Uploads
{
    /// <summary>
    /// Socket upload: Lanrotec.Box.Uploader's UploadServer (header, body at pos, answer) and Lanrotec.Box.UploaderLite's UploadFile in socket and HTTP mode.
    /// </summary>
    [Collection("Database")]
    public class SocketUploadTests
    {
        static readonly string Ip = ConfigurationManager.AppSettings["UploadServerIP"];

        /// <summary>
        /// Sends the parts (the last one is followed by closing the sending side when close) and reads the answer.
        /// </summary>
        static string Send(int port, bool close, params string[] parts)
        {
            using (var client = new TcpClient(Ip, port))
            {
                var stream = client.GetStream();
                foreach (var part in parts)
                {
                    var bytes = Encoding.UTF8.GetBytes(part);
                    stream.Write(bytes, 0, bytes.Length);
                    // The pause gives each part a good chance of arriving as its own read, though
                    // TCP does not guarantee it.
                    Thread.Sleep(50);
                }
                // Closing only the sending side lets the server see the body end early while the
                // answer can still be read.
                if (close) client.Client.Shutdown(SocketShutdown.Send);
                return new StreamReader(stream).ReadToEnd();
            }
        }

        [Fact]
        public void TheServerWritesTheBodyAtPosWithinTheUploadedSize() { Site.Run(ServerInSite); }
        static void ServerInSite()
        {
            var port = UploadServer.Start();
            var dir = Folder("上传套接字");
            var code = Md5("hello socket upload");
            // The code is registered for 19 bytes ("hello socket upload"); each answer is the
            // uploaded size, or "OK" once it reaches 19.
            Check(code, 19, "s.txt", dir);
            // the header and the first bytes may come in one read
            Assert.Equal("5", Send(port, false, "/upload?cmd=16&pos=0&code=" + code + "&dataLength=5\r\n\r\nhel", "lo"));
            // pos 9 lies past the 5 bytes uploaded, so nothing is written and the answer stays 5.
            Assert.Equal("5", Send(port, false, "/upload?cmd=16&pos=9&code=" + code + "&dataLength=2\r\n\r\n", "xx"));
            // an interrupted body keeps what arrived
            Assert.Equal("12", Send(port, true, "/upload?cmd=16&pos=5&code=" + code + "&dataLength=14\r\n\r\n", " socket"));
            // 12 + 7 = 19, the declared size, so the upload completes.
            Assert.Equal("OK", Send(port, false, "/upload?cmd=16&pos=12&code=" + code + "&dataLength=7\r\n\r\n", " upload"));
            Assert.Equal("不支持的命令：99", Send(port, false, "/upload?cmd=99&code=" + code + "\r\n\r\n"));
            Assert.Equal("请先检查文件", Send(port, false, "/upload?cmd=16&pos=0&code=00&dataLength=1\r\n\r\n", "x"));
            using (var db = new BoxDataEntities())
                Assert.Equal("hello socket upload", System.IO.File.ReadAllText(db.File.Single(f => f.MD5 == code).Path));
        }

        /// <summary>
        /// Hands the callback to the client and returns its first argument as text, failing after
        /// 20 seconds without an answer.
        /// </summary>
        static string Wait(Action<ScriptObject> start)
        {
            string result = null;
            var done = new ManualResetEvent(false);
            start(new ScriptObject(a => { result = Convert.ToString(a[0]); done.Set(); return null; }));
            Assert.True(done.WaitOne(20000));
            return result;
        }

        static UploadFile NewFile(string content, string url)
        {
            var path = Path.GetTempFileName();
            System.IO.File.WriteAllText(path, content);
            return new UploadFile(new System.IO.FileInfo(path)) { Provider = new ScriptObject(new Dictionary<string, object> { { "url", url } }) };
        }

        [Fact]
        public void TheClientSendsItsRangeThroughTheSocketAndGoesOnFromTheAnswer() { Site.Run(ClientInSite); }
        static void ClientInSite()
        {
            // These are static settings of the client, so they stay set for later tests in the
            // same domain.
            App.UseSocket = true;
            App.SocketPort = UploadServer.Start();
            HtmlPage.Document.DocumentUri = new Uri("http://" + Ip + "/");
            var dir = Folder("上传客户端");
            var file = NewFile("from the uploader client", "Upload.ashx?x=");
            var code = Wait(done => file.GetCode(done, null));
            Assert.Equal(Md5("from the uploader client"), code);
            Check(code, 24, "c.txt", dir);
            // The first range answers 10 bytes uploaded; the second reaches 24 and completes.
            Assert.Equal("10", Wait(done => file.Send(0, 10, done, new ScriptObject(a => null))));
            Assert.Equal("OK", Wait(done => file.Send(10, 24, done, new ScriptObject(a => null))));
            using (var db = new BoxDataEntities())
                Assert.Equal(24, db.SpaceFile.Single(f => f.ParentId == dir && f.Name == "c.txt").Size);
        }

        [Fact]
        public void AComputedCodeIsTheContentsMd5AndIsAnsweredOnceWithoutHashingAgain()
        {
            var path = Path.GetTempFileName();
            System.IO.File.WriteAllText(path, "first content");
            var file = new UploadFile(new System.IO.FileInfo(path));
            Assert.Equal(Md5("first content"), Wait(done => file.GetCode(done, null)));
            Assert.Equal(Md5("first content"), EncryptUtility.MD5Encode("first content"));
            System.IO.File.WriteAllText(path, "second content");
            var answers = new List<string>();
            var second = new ManualResetEvent(false);
            // The content has changed, but the cached code must come back once; a second answer
            // within 2 seconds would fail the test.
            file.GetCode(new ScriptObject(a => { lock (answers) { answers.Add(Convert.ToString(a[0])); if (answers.Count > 1) second.Set(); } return null; }), null);
            Assert.False(second.WaitOne(2000));
            Assert.Equal(new[] { Md5("first content") }, answers);
            Assert.Equal(Md5("first content"), file.Code);
            System.IO.File.Delete(path);
        }

        [Fact]
        public void InHttpModeTheClientPostsAtMostTwoMegabytesFromStart()
        {
            // Port 0 lets the system pick a free port.
            var listener = new TcpListener(IPAddress.Parse(Ip), 0);
            listener.Start();
            string request = null;
            var server = new Thread(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var reader = new BinaryReader(client.GetStream());
                    var head = new StringBuilder();
                    while (!head.ToString().EndsWith("\r\n\r\n")) head.Append((char)reader.ReadByte());
                    request = head.ToString();
                    // 15 is the length of "Content-Length:".
                    var length = int.Parse(request.Split('\n').Single(l => l.StartsWith("Content-Length:")).Substring(15).Trim());
                    var body = reader.ReadBytes(length);
                    // Content-Length 7 fits "2097152", the only body length this test expects.
                    var answer = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: 7\r\n\r\n" + body.Length);
                    client.GetStream().Write(answer, 0, answer.Length);
                }
            });
            server.Start();
            App.UseSocket = false;
            HtmlPage.Document.DocumentUri = new Uri("http://" + Ip + ":" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
            var file = NewFile(new string('a', 3 * 1024 * 1024), "Upload.ashx?dir=d");
            file.Code = "c0de";
            // From pos 1 the client sends at most 2 MiB = 2097152 bytes, not the 3145727 that
            // remain.
            Assert.Equal("2097152", Wait(done => file.Send(1, 3 * 1024 * 1024, done, null)));
            Assert.StartsWith("POST /Upload.ashx?dir=d&cmd=4&pos=1&code=c0de&by=sl HTTP/1.1", request);
            listener.Stop();
        }
    }
}
