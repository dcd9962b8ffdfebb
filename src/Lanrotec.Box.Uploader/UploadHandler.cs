/*
 * Serves resumable file uploads over HTTP, where each upload is identified by the MD5 of its
 * content, and also runs a small socket listener that answers a policy request. A client first
 * sends a check: the handler finds or creates the stored File for that MD5 and pairs it with a new
 * folder entry in a static dictionary that all requests share. The check replies with the offset
 * to resume from, or OK when the content is already stored. Upload commands then write chunks into
 * a temporary file at their pos. Once that file reaches the File's size, its MD5 is verified, it
 * is moved to its final path and the entry is added to the folder. PolicyServer answers the policy
 * request on its own port and retries listening on a timer.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Web;
using System.Web.SessionState;

using Lanrotec.Box.Core;

using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Configuration;
using Lanrotec.Box.Data;
using Lanrotec.Box.Services;
using Lanrotec.Core;
using File = Lanrotec.Box.Data.File;


namespace Lanrotec.Box.Uploader
{
    /// <summary>
    /// Session state is read but never locked for writing. IsReusable is false, so each request
    /// gets its own instance. Fields such as context and fileInfo therefore stay per request, while
    /// checkedFiles and uploadSpeed are shared by all requests.
    /// </summary>
    public class UploadHandler : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {

        /// <summary>
        /// 平均传输速度
        /// </summary>
        static float uploadSpeed = 0f;
        /// <summary>
        /// 检查过的上传，以文件的 MD5 为键：套接字上传只带 code，文件夹、名称与用户取自检查时
        /// </summary>
        static readonly Dictionary<string, UploadFileEntityInfo> checkedFiles = new Dictionary<string, UploadFileEntityInfo>();
        /// <summary>
        /// ProcessRequest sets this before Process runs, and the base Response and Req read through
        /// it.
        /// </summary>
        HttpContext context;
        public HttpResponse Response => context.Response;
        public virtual HttpRequest Req => context.Request;
        /// <summary>
        /// 不是命令的值为 -1
        /// </summary>
        public virtual RequestCmds Cmd => Enum.TryParse(Req[RequestParameter.cmd], out RequestCmds cmd) ? cmd : (RequestCmds)(-1);
        /// <summary>
        /// A virtual property over a private field, so a subclass can replace how the check result
        /// is stored.
        /// </summary>
        public virtual FileCheckResult CheckResult
        {
            get { return checkResult; }
            set { checkResult = value; }
        }
        /// <summary>
        /// byPartCode=true 时每块带它的 MD5 (pCode)，不符的块不写
        /// </summary>
        public virtual bool ByPartCode => Req[RequestParameter.byPartCode] == "true";
        /// <summary>
        /// 字节/秒
        /// </summary>
        private static float AverageSpeed => uploadSpeed;
        /// <summary>
        /// Built once from the request values and then cached. Missing numbers default to 0. The
        /// code is lowercased so it matches the keys in checkedFiles and GetMD5's lowercase hex.
        /// dir fills both Dir and PathFolderId. A non-numeric size or pos makes Convert throw,
        /// which ends up as an error reply.
        /// </summary>
        public virtual FileInfo FileInfo => fileInfo ?? (fileInfo = new FileInfo
        {
            Name = Req[RequestParameter.name],
            Size = Convert.ToInt64(Req[RequestParameter.size] ?? "0"),
            Pos = Convert.ToInt64(Req[RequestParameter.pos] ?? "0"),
            BlockSize = Convert.ToInt32(Req[RequestParameter.blockSize] ?? "0"),
            PartCode = Req[RequestParameter.pCode],
            Code = (Req[RequestParameter.code] ?? "").ToLower(),
            Dir = Req[RequestParameter.dir],
            PathFolderId = Req[RequestParameter.dir],
            FetchCode = Req[RequestParameter.fetchCode],
            SpaceFileId = Req[RequestParameter.spaceFileId],
            Path = Req[RequestParameter.path],
            UploadTime = DateTime.Now,
        });
        /// <summary>
        /// 没有检查过这个文件时为 null
        /// </summary>
        public virtual UploadFileEntityInfo FileEntity
        {
            // Falls back to the entry stored by an earlier check for the same MD5, because upload
            // requests carry only the code. The lock guards the shared dictionary. A found entry
            // is kept, so later reads skip the lookup.
            get { if (fileEntity == null) lock (checkedFiles) checkedFiles.TryGetValue(FileInfo.Code, out fileEntity); return fileEntity; }
            set { fileEntity = value; }
        }
        /// <summary>
        /// Needs FileEntity to be non-null, so it can only be used after a check has stored an
        /// entry for this code.
        /// </summary>
        public virtual PathManage PathManager => pathManager ?? (pathManager = new PathManage(FileEntity.File));
        /// <summary>
        /// 按 MD5 检查文件：没有时建 File（选存储、占用存储空间），回复要接着上传的位置；
        /// 已有完整的文件时不用上传，直接放进文件夹，回复 OK
        /// </summary>
        public virtual string CheckFileByCode()
        {
            // Login, a file name and the target folder are all checked before any File record is
            // created.
            AccountState.ErrorIfNotLogin();
            var info = FileInfo;
            if (string.IsNullOrEmpty(info.Name)) throw new MessageException("请提供文件名称");
            SpaceFileService.CheckAuth(info.PathFolderId);
            var file = FileService.GetFileByMD5(info.Code);
            if (file == null)
            {
                CheckResult = FileCheckResult.NotExists;
                // No stored content exists for this MD5, so a File record is created with the
                // client's declared size, and the upload that follows fills it.
                file = FileService.Create(new File { Id = IdManager.GeneralId(), UserId = AccountState.CurrentUserId, MD5 = info.Code, Size = info.Size });
            }
            else
            {
                // Counts as complete only when the recorded UploadSize reaches Size and the stored
                // file is still on disk. For example, Size 1000 with UploadSize 600 gives Exists,
                // and the upload resumes from GetUploaded.
                CheckResult = file.UploadSize >= file.Size && System.IO.File.Exists(file.Path) ? FileCheckResult.ExistsAndSame : FileCheckResult.Exists;
            }
            // Every check prepares a new folder entry that points at the File. It is saved only
            // when Complete runs.
            FileEntity = new UploadFileEntityInfo
            {
                File = file,
                SpaceFile = new SpaceFile { Id = IdManager.FileId(), FileId = file.Id, Name = info.Name, Extension = System.IO.Path.GetExtension(info.Name), Size = file.Size,
                    Type = (int)FileType.GetType(info.Name), UserId = AccountState.CurrentUserId, ParentId = info.PathFolderId },
            };
            // A second check with the same MD5 replaces the earlier entry, so later chunks go to
            // the most recently checked folder and name.
            lock (checkedFiles) checkedFiles[info.Code] = FileEntity;
            if (CheckResult == FileCheckResult.ExistsAndSame)
                return Complete();
            // The reply is the number of bytes already present, written as a decimal string, and
            // the client sends it as its next pos.
            return GetUploaded(PathManager).ToString();
        }

        /// <summary>
        /// Static, so the uploaded amount can be asked for with only a PathManage and no request.
        /// </summary>
        public static long GetUploaded(PathManage pathManager)
        {
            // 临时文件的长度；没有临时文件时，存好的文件为它上传了的大小，都没有为 0
            if (System.IO.File.Exists(pathManager.TempFilePath))
                return new System.IO.FileInfo(pathManager.TempFilePath).Length;
            // The temporary file comes first because it holds bytes not yet moved into place. A
            // finished file reports its recorded UploadSize, not its length on disk.
            return System.IO.File.Exists(pathManager.FilePath) ? pathManager.File.UploadSize : 0;
        }
        /// <summary>
        /// 上传处理
        /// </summary>
        protected virtual string Upload()
        {
            // Chunks are accepted only after a check has put an entry for this MD5 into
            // checkedFiles.
            if (FileEntity == null) throw new MessageException("请先检查文件");
            return SaveChunk();
        }

        /// <summary>
        /// 这一块的内容：请求的内容，以表单文件上传时为那个文件
        /// </summary>
        protected virtual Stream InputStream => Cmd == RequestCmds.Upload_swf ? Req.Files[0].InputStream : Req.InputStream;

        /// <summary>
        /// These back the lazy properties, so each value is computed at most once per request.
        /// </summary>
        private FileInfo fileInfo;

        private UploadFileEntityInfo fileEntity;

        private PathManage pathManager;

        private FileCheckResult checkResult;

        /// <summary>
        /// 把这一块写到临时文件的 pos 处。pos 只能在已上传的大小以内，否则不写，回复已上传的大小；
        /// 没传完时回复已上传的大小，传完时校验 MD5 后放进文件夹，回复 OK
        /// </summary>
        private string SaveChunk()
        {
            var info = FileInfo;
            var uploaded = GetUploaded(PathManager);
            // A chunk that starts past the stored end would leave a gap, so it is dropped and the
            // current size is returned. For example, with 4096 bytes stored, pos 8192 gets the
            // reply "4096". A pos below the stored size rewrites bytes that are already there.
            if (info.Pos > uploaded)
                return uploaded.ToString();
            var begin = DateTime.Now;
            // The whole chunk is buffered so its MD5 can be checked before the temporary file is
            // touched.
            var data = new MemoryStream();
            InputStream.CopyTo(data);
            if (ByPartCode && GetMD5(data.ToArray()) != (info.PartCode ?? "").ToLower())
                throw new MessageException("分块校验失败，请重新上传这一块");
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(PathManager.TempFilePath));
            // OpenOrCreate does not truncate, so earlier chunks are kept. Writing at pos
            // overwrites from there and can extend the file.
            using (var stream = new FileStream(PathManager.TempFilePath, FileMode.OpenOrCreate, FileAccess.Write))
            {
                stream.Seek(info.Pos, SeekOrigin.Begin);
                data.WriteTo(stream);
            }
            var seconds = (DateTime.Now - begin).TotalSeconds;
            // Each new sample counts for half of the running average, so 1000 B/s followed by 3000
            // B/s gives 2000. Empty chunks are skipped, and so are chunks timed at zero seconds,
            // which would divide by zero.
            if (data.Length > 0 && seconds > 0)
                uploadSpeed = uploadSpeed == 0 ? (float)(data.Length / seconds) : (uploadSpeed + (float)(data.Length / seconds)) / 2;
            // The size is re-read from disk rather than taken as pos plus the chunk length. It is
            // then saved so a later check or List can resume from it.
            info.Uploaded = GetUploaded(PathManager);
            FileEntity.File.UploadSize = info.Uploaded;
            FileService.UpdateFileUploadedSize(FileEntity.File.Id, info.Uploaded);
            // Complete runs once the temporary file reaches the declared size.
            if (info.Uploaded < FileEntity.File.Size)
                return info.Uploaded.ToString();
            return Complete();
        }

        /// <summary>
        /// 上传完：临时文件的 MD5 须与文件的相符（不符时删掉重传），移到存储位置，文件放进文件夹
        /// </summary>
        private string Complete()
        {
            var file = FileEntity.File;
            // When no temporary file exists, the stored file is taken as already in place, which
            // is the ExistsAndSame case from a check.
            if (System.IO.File.Exists(PathManager.TempFilePath))
            {
                using (var stream = System.IO.File.OpenRead(PathManager.TempFilePath))
                {
                    // On a mismatch, the partial data and the recorded size are both reset, so the
                    // next check resumes from 0.
                    if (GetMD5(stream) != file.MD5)
                    {
                        // The read handle is closed first because it would block deleting the
                        // file.
                        stream.Close();
                        System.IO.File.Delete(PathManager.TempFilePath);
                        FileService.UpdateFileUploadedSize(file.Id, 0);
                        throw new MessageException("文件校验失败，请重新上传");
                    }
                }
                // Any older stored copy is removed first because File.Move does not overwrite an
                // existing target.
                if (System.IO.File.Exists(PathManager.FilePath))
                    System.IO.File.Delete(PathManager.FilePath);
                System.IO.File.Move(PathManager.TempFilePath, PathManager.FilePath);
            }
            // The checked entry is dropped, so another upload of this MD5 needs a new check.
            lock (checkedFiles) checkedFiles.Remove(file.MD5);
            var spaceFile = FileEntity.SpaceFile;
            // Only at this point does the folder entry get added and logged.
            SpaceCenter.Upload(spaceFile.ParentId, spaceFile);
            LogServiceBase.AddLog(DataTypes.SpaceFile, spaceFile.Id, ActionTypes.FileUpload, spaceFile.UserId, spaceFile.Name, spaceFile.Size);
            return RequestParameter.SuccessFlag;
        }

        static string GetMD5(byte[] data)
        {
            return GetMD5(new MemoryStream(data));
        }

        /// <summary>
        /// Produces 32 lowercase hex characters, the same form as the lowercased code sent by the
        /// client.
        /// </summary>
        static string GetMD5(Stream stream)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return string.Concat(md5.ComputeHash(stream).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// 删除已上传文件：当前用户自己的、还没有放进文件夹的上传，连同它的 File 与占用的存储空间
        /// </summary>
        public virtual string Delete()
        {
            AccountState.ErrorIfNotLogin();
            var file = FileService.GetFileByMD5(FileInfo.Code);
            bool used;
            using (var db = MyContext.NewDB)
                used = file != null && db.SpaceFile.Any(f => f.FileId == file.Id);
            // Missing, in use and owned by someone else all give the same error.
            if (file == null || used || file.UserId != AccountState.CurrentUserId)
                throw new MessageException("没有可以删除的上传");
            var path = new PathManage(file);
            if (System.IO.File.Exists(path.TempFilePath))
                System.IO.File.Delete(path.TempFilePath);
            FileService.Delete(file.Id);
            lock (checkedFiles) checkedFiles.Remove(file.MD5);
            return RequestParameter.SuccessFlag;
        }

        /// <summary>
        /// 已上传的大小（没有这个文件时为 0）与平均速度（字节/秒），JSON
        /// </summary>
        private string QueryStatus()
        {
            // Without a checked entry, the File is looked up by MD5, so status also works for an
            // upload that was never checked by this process.
            var file = FileEntity != null ? FileEntity.File : FileService.GetFileByMD5(FileInfo.Code);
            // speed is the average shared by all uploads, not the rate of this one file.
            return JsonHelper.ToString(new { uploaded = file == null ? 0 : GetUploaded(new PathManage(file)), speed = AverageSpeed });
        }

        public virtual string Process()
        {
            // A missing or unknown cmd comes out of Cmd as -1 and reaches the default error.
            switch (Cmd)
            {
                case RequestCmds.ServerInfo:
                    return QueryStatus();
                case RequestCmds.Check:
                    return CheckFileByCode();
                // The three upload commands share one path and differ only in where InputStream
                // reads the chunk from.
                case RequestCmds.Upload:
                case RequestCmds.UploadBinary:
                case RequestCmds.Upload_swf:
                    return Upload();
                case RequestCmds.Delete:
                    return Delete();
                case RequestCmds.List:
                    // 当前用户没有上传完的文件：MD5、大小、已上传的大小
                    return JsonHelper.ToString(SpaceFileService.GetUndones().Select(f => new { code = f.MD5, size = f.Size, uploaded = GetUploaded(new PathManage(f)) }).ToArray());
                default:
                    throw new MessageException("不支持的命令：" + Req[RequestParameter.cmd]);
            }
        }

        /// <summary>
        /// 出错时回复的文字
        /// </summary>
        internal static string GetErrorMessage(Exception error)
        {
            // Only unexpected exceptions are logged, since a MessageException carries text meant
            // for the client. A message starting with # is passed to MessageCenter.GetMessage to
            // get the reply text.
            if (!(error is MessageException))
                Logger.Error(error.ToString());
            var message = error.Message ?? "";
            return message.StartsWith("#") ? MessageCenter.GetMessage(message) : message;
        }



        #region IHttpHandler 成员

        /// <summary>
        /// 回复：OK、接着上传的位置、查询的 JSON 或出错的文字
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // The context must be stored before Process runs, because Req and Response read it.
            this.context = context;
            MyContext.Check();
            string result;
            try
            {
                // Every failure, including login and validation errors, becomes the plain-text
                // reply instead of reaching ASP.NET.
                result = Process();
            }
            catch (Exception error)
            {
                result = GetErrorMessage(error);
            }
            context.Response.ContentType = "text/plain";
            context.Response.Write(result);
        }

        /// <summary>
        /// Per-request state is kept in fields, so ASP.NET must not reuse one instance across
        /// requests.
        /// </summary>
        public bool IsReusable => false;





        #endregion
    }
    /// <summary>
    /// 策略服务器
    /// </summary>
    /// <remarks>
    /// 浏览器插件（Silverlight）连上传服务器前，先到这台机器的 943 端口取策略：发 &lt;policy-file-request/&gt;，
    /// 收到允许连 4502-4534 端口的 clientaccesspolicy 后才连。地址取设置 UploadServerIP（默认所有地址）
    /// </remarks>
    public class PolicyServer
    {
        //服务器对象
        private static Socket serverSocket;

        /// <summary>
        /// Start builds both this and policyResponse.
        /// </summary>
        private static byte[] policyRequest;

        /// <summary>
        /// 策略
        /// </summary>
        const string policy = @"<?xml version=""1.0"" encoding=""utf-8""?>
<access-policy>
  <cross-domain-access>
    <policy>
      <allow-from>
        <domain uri=""*"" />
      </allow-from>
      <grant-to>
        <socket-resource port=""4502-4534"" protocol=""tcp"" />
      </grant-to>
    </policy>
  </cross-domain-access>
</access-policy>";

        static int port;


        static byte[] policyResponse;

        static System.Timers.Timer timer;

        /// <summary>
        /// Becomes true only after the first Listen succeeds, and Start returns early while it is
        /// true.
        /// </summary>
        static bool _isRuning = false;


        /// <summary>
        /// 停止
        /// </summary>
        public static void Stop()
        {
            _isRuning = false;
            if (timer != null) timer.Stop();
            if (serverSocket != null)
            {
                serverSocket.Close();
                serverSocket = null;
            }
        }


        /// <summary>
        /// 开始监听文件上传：返回监听的端口，不能监听时为 0
        /// </summary>
        public static int Start()
        {
            // Repeated calls return the same port without opening another socket.
            if (_isRuning) return port;
            port = 943;
            //要回答的请求与回答的策略
            policyRequest = Encoding.UTF8.GetBytes("<policy-file-request/>");
            policyResponse = Encoding.UTF8.GetBytes(policy);
            try
            {
                // If this first bind fails, no timer is started, and the listener stays off until
                // Start is called again.
                Listen();
            }
            catch (SocketException e)
            {
                Logger.Error("策略服务器不能监听 " + port + " 端口：" + e.Message);
                return 0;
            }
            timer = new System.Timers.Timer(60000);
            timer.Elapsed += OnCheckTimer;
            timer.Start();
            _isRuning = true;
            return port;

        }


        /// <summary>
        /// Runs every 60 seconds. serverSocket is null here only after an accept error closed it.
        /// Stop clears _isRuning, so a stopped server is not revived.
        /// </summary>
        private static void OnCheckTimer(object sender, EventArgs e)
        {
            // 监听出错关掉后重新监听
            if (_isRuning && serverSocket == null)
                Listen();
        }

        private static void Listen()
        {
            var ip = ConfigurationManager.AppSettings["UploadServerIP"];
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Bind(new IPEndPoint(string.IsNullOrEmpty(ip) ? IPAddress.Any : IPAddress.Parse(ip), port));
            // serverSocket is set so that repeatAccept can tell whether this socket is still the
            // current listener.
            socket.Listen(100);
            serverSocket = socket;
            socket.BeginAccept(repeatAccept, socket);
        }

        /// <summary>
        /// Handles a single receive. The trimmed text must match the request exactly, otherwise
        /// nothing is sent, and the connection is closed in either case.
        /// </summary>
        private static void ReceiveCallback(IAsyncResult result)
        {
            var state = (object[])result.AsyncState;
            var client = (Socket)state[0];
            var buffer = (byte[])state[1];
            try
            {
                var count = client.EndReceive(result);
                if (Encoding.UTF8.GetString(buffer, 0, count).Trim('\0', ' ', '\r', '\n') == Encoding.UTF8.GetString(policyRequest))
                    client.Send(policyResponse);
            }
            catch (SocketException)
            {
            }
            client.Close();
        }


        private static void repeatAccept(IAsyncResult result)
        {
            var listener = (Socket)result.AsyncState;
            dealAccept(result);
            // Accepting continues only while this socket is still the current listener, so the
            // loop ends after Stop or an error.
            if (serverSocket == listener)
                listener.BeginAccept(repeatAccept, listener);
        }

        private static void dealAccept(IAsyncResult result)
        {
            var listener = (Socket)result.AsyncState;
            try
            {
                // Once Stop has closed the listener, EndAccept throws ObjectDisposedException,
                // which is ignored.
                var client = listener.EndAccept(result);
                // Leaves 8 spare bytes for trailing zeros, spaces or line breaks, which
                // ReceiveCallback trims.
                var buffer = new byte[policyRequest.Length + 8];
                client.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, ReceiveCallback, new object[] { client, buffer });
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException e)
            {
                // 关掉，由 OnCheckTimer 重新监听
                Logger.Error("策略服务器出错：" + e.Message);
                listener.Close();
                if (serverSocket == listener) serverSocket = null;
            }
        }


    }
}
