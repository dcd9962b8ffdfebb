/*
 * Accepts raw TCP uploads into an upload that was checked over HTTP. Each connection sends a
 * query-style request line that ends in a blank line, and ReceiveCallback gathers it into the
 * session buffer. HandleAccept then builds an HttpUploadHandler from that line and streams the
 * body straight into the temporary file at pos. It sends back whatever handler.Process returns and
 * closes the socket. The single static listening socket is rebound by a timer after an accept
 * error, and Start falls back to a free port when the configured one is taken.
 */
using Lanrotec.Box.Core;
using Lanrotec.Core;
using System;
using System.Net.Sockets;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
namespace Lanrotec.Box.Uploader
{
    /// <summary>
    /// 文件上传服务器
    /// </summary>
    /// <remarks>
    /// 客户端连上后发请求头 "/upload?cmd=16&amp;pos=..&amp;code=..&amp;dataLength=.." 与一个空行，接着发 dataLength 个字节；
    /// 这些字节写到 code 那个上传（先经 HTTP 检查过）的 pos 处，再按与 HTTP 上传相同的规则回复 OK、接着上传的位置或出错的文字，然后断开
    /// </remarks>
    public class UploadServer
    {

        //服务器对象
        private static Socket serverSocket;
        //监听端口
        static int port = 4510;

        //是否停止
        static bool _stop = false;
        //绑定的端口，临时保存
        static int TempPort = 4510;


        /// <summary>
        /// Start 后为 true，Stop 后为 false
        /// </summary>
        static bool _isRuning = false;

        static System.Timers.Timer timer;


        /// <summary>
        /// 停止
        /// </summary>
        public static void Stop()
        {
            // _stop keeps a timer tick that is already running from rebinding the socket.
            _stop = true;
            _isRuning = false;
            if (timer != null) timer.Stop();
            if (serverSocket != null)
            {
                serverSocket.Close();
                serverSocket = null;
            }
        }


        /// <summary>
        /// 开始监听文件上传：地址取设置 UploadServerIP（默认所有地址），端口取设置 UploadServerPort（默认 4510）；
        /// 那个端口已被占用时用系统给的空闲端口。返回监听的端口
        /// </summary>
        public static int Start()
        {
            // TempPort is the port actually bound, which can differ from the configured one after
            // the fallback.
            if (_isRuning) return TempPort;
            int value;
            if (int.TryParse(ConfigurationManager.AppSettings["UploadServerPort"], out value))
                port = value;
            _stop = false;
            // A failure to bind even the fallback port is thrown to the caller before the timer
            // starts.
            Listen();
            timer = new System.Timers.Timer(60000);
            timer.Elapsed += OnCheckTimer;
            timer.Start();
            _isRuning = true;
            return TempPort;

        }


        /// <summary>
        /// Restart catches errors, so a failed rebind is logged and tried again on the next
        /// 60-second tick.
        /// </summary>
        private static void OnCheckTimer(object sender, EventArgs e)
        {
            // 监听出错关掉后重新监听
            if (!_stop && serverSocket == null)
                Restart();
        }

        private static void Listen()
        {
            var ip = ConfigurationManager.AppSettings["UploadServerIP"];
            var address = string.IsNullOrEmpty(ip) ? IPAddress.Any : IPAddress.Parse(ip);
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                // If the configured port is taken, a new socket is bound to port 0 so the system
                // picks a free one.
                socket.Bind(new IPEndPoint(address, port));
            }
            catch (SocketException e)
            {
                Logger.Error("上传服务器不能监听 " + port + " 端口，改用空闲端口：" + e.Message);
                socket.Close();
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.Bind(new IPEndPoint(address, 0));
            }
            socket.Listen(100);
            // The real port is read back from the socket because port 0 only asks for any free
            // port.
            TempPort = ((IPEndPoint)socket.LocalEndPoint).Port;
            serverSocket = socket;
            socket.BeginAccept(AcceptCallback, socket);
        }

        private static void Restart()
        {
            try
            {
                Listen();
            }
            catch (Exception e)
            {
                Logger.Error("上传服务器重新监听失败：" + e.Message);
            }
        }


        #region SOCKET


        private static void AcceptCallback(IAsyncResult result)
        {
            var listener = (Socket)result.AsyncState;
            Socket client;
            try
            {
                // ObjectDisposedException means Stop closed the listener, so the accept loop just
                // ends.
                client = listener.EndAccept(result);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (SocketException e)
            {
                // 关掉，由 OnCheckTimer 重新监听
                Logger.Error("上传服务器出错：" + e.Message);
                listener.Close();
                if (serverSocket == listener) serverSocket = null;
                return;
            }
            // The next accept is posted before this client is handled, so a slow upload does not
            // hold up new connections.
            if (serverSocket == listener)
                listener.BeginAccept(AcceptCallback, listener);
            BeginReceive(client);
        }


        /// <summary>
        /// 开始接收一个连接的请求头
        /// </summary>
        private static void BeginReceive(Socket client)
        {
            // The 10240-byte buffer must hold the whole request line and its blank line. Any body
            // bytes that arrive with it are used as well.
            var session = new SocketSession { ClientSocket = client, IsConnected = true, SessionId = Guid.NewGuid().ToString("N"), ReceiveBuffer = new byte[10240] };
            var context = new ClientContext { client = client, session = session };
            try
            {
                // ReceiveTimeout applies only to the blocking Receive calls in ProcessData, not to
                // BeginReceive.
                client.ReceiveTimeout = 60000;
                client.BeginReceive(session.ReceiveBuffer, 0, session.ReceiveBuffer.Length, SocketFlags.None, ReceiveCallback, context);
            }
            catch (SocketException)
            {
                context.Close();
            }
        }
        /// <summary>
        /// 收到请求头（到空行为止）后解析它，再处理这个连接；头与内容可以在同一次收到
        /// </summary>
        private static void ReceiveCallback(IAsyncResult result)
        {
            var context = (ClientContext)result.AsyncState;
            var session = context.session;
            try
            {
                var count = context.client.EndReceive(result);
                session.Received += count;
                // ASCII decoding turns each byte into one char, so the index found equals the byte
                // offset.
                var end = Encoding.ASCII.GetString(session.ReceiveBuffer, 0, session.Received).IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (end < 0)
                {
                    // If the peer closes, or the buffer fills without a blank line, the connection
                    // ends with no reply.
                    if (count == 0 || session.Received == session.ReceiveBuffer.Length)
                    {
                        context.Close();
                        return;
                    }
                    // Receives into the rest of the buffer, after the bytes already held.
                    context.client.BeginReceive(session.ReceiveBuffer, session.Received, session.ReceiveBuffer.Length - session.Received, SocketFlags.None, ReceiveCallback, context);
                    return;
                }
                // The 4 bytes of the blank line are included, so a 60-byte request line puts the
                // body at offset 64.
                session.HeaderLength = end + 4;
                var header = Encoding.UTF8.GetString(session.ReceiveBuffer, 0, end).Trim();
                // The request line is resolved against the local endpoint to form an absolute URI,
                // and its query values are added to the session.
                session.RemoteUri = new Uri(new Uri("http://" + context.client.LocalEndPoint), header);
                session.Add(HttpUtility.ParseQueryString(session.RemoteUri.Query));
            }
            catch (Exception e)
            {
                Logger.Info("上传连接出错：" + e.Message);
                context.Close();
                return;
            }
            HandleAccept(context.client, session);
        }





        /// <summary>
        /// 处理接受连接
        /// </summary>
        private static void HandleAccept(Socket client, SocketSession session)
        {
            var context = new ClientContext { client = client, session = session };
            string reply;
            try
            {
                var code = session[RequestParameter.code];
                // Wraps the path and query in an HttpRequest, so cmd, code and pos are read the
                // same way as over HTTP. The callback passed in only logs the code.
                context.handler = new HttpUploadHandler(new HttpRequest("", session.RemoteUri.GetLeftPart(UriPartial.Path), session.RemoteUri.Query.TrimStart('?')),
                    () => Logger.Info("套接字上传完成：" + code));
                var handler = context.handler;
                // 上传的内容写到临时文件中，只在已上传的大小以内接着写；其余的规则与回复同 HTTP 上传
                if (handler.Cmd == RequestCmds.UploadBinary && handler.FileEntity != null && handler.FileInfo.Pos <= UploadHandler.GetUploaded(handler.PathManager))
                {
                    var length = Convert.ToInt64(session[RequestParameter.dataLength] ?? "0");
                    // first is the part of the body that arrived with the request line, capped at
                    // dataLength. For example, 10240 bytes received after a 64-byte header gives
                    // up to 10176 bytes.
                    var first = (int)Math.Min(length, session.Received - session.HeaderLength);
                    var path = handler.PathManager.TempFilePath;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    using (var stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        stream.Seek(handler.FileInfo.Pos, SeekOrigin.Begin);
                        stream.Write(session.ReceiveBuffer, session.HeaderLength, first);
                    }
                    // The rest of dataLength is read from the socket and written right after those
                    // first bytes.
                    ProcessData(client, session, handler, handler.FileInfo.Pos + first, length - first);
                }
                // Process runs after the body is on disk, so it sees the bytes just written.
                reply = handler.Process();
            }
            catch (Exception e)
            {
                reply = UploadHandler.GetErrorMessage(e);
            }
            try
            {
                // A failed send is ignored, and the connection is closed either way.
                client.Send(Encoding.UTF8.GetBytes(reply));
            }
            catch (SocketException)
            {
            }
            context.Close();
        }

        /// <summary>
        /// 从套接字收 length 个字节写到临时文件的 position 处；连接断开时写下已收到的
        /// </summary>
        private static void ProcessData(Socket client, SocketSession session, HttpUploadHandler handler, long position, long length)
        {
            using (var stream = new FileStream(handler.PathManager.TempFilePath, FileMode.OpenOrCreate, FileAccess.Write))
            {
                stream.Seek(position, SeekOrigin.Begin);
                var buffer = session.ReceiveBuffer;
                try
                {
                    // Reads blocks of up to the buffer size until length runs out or the peer
                    // closes, which makes Receive return 0. A timeout or reset ends the loop, and
                    // bytes already written stay in the file.
                    while (length > 0)
                    {
                        var count = client.Receive(buffer, 0, (int)Math.Min(buffer.Length, length), SocketFlags.None);
                        if (count == 0)
                            break;
                        stream.Write(buffer, 0, count);
                        length -= count;
                    }
                }
                catch (SocketException e)
                {
                    session.IsConnected = false;
                    Logger.Info("上传连接断开：" + e.Message);
                }
            }
        }
        #endregion


        /// <summary>
        /// Groups the handler, socket and session of one connection so a callback gets all three
        /// together.
        /// </summary>
        private sealed class ClientContext
        {
            public HttpUploadHandler handler;
            public Socket client;
            public SocketSession session;

            /// <summary>
            /// Shutdown can throw on a broken socket. That error is ignored so Close still runs.
            /// </summary>
            public void Close()
            {
                session.IsConnected = false;
                try
                {
                    client.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException)
                {
                }
                client.Close();
            }
        }

    }

}
