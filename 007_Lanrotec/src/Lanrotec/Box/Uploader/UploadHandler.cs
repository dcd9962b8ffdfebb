using System;
using System.IO;
using System.Net.Sockets;
using System.Web;
using System.Web.SessionState;

using Lanrotec.Box.Core;

using Lanrotec.Core.PathDriver;


namespace Lanrotec.Box.Uploader
{
    public class UploadHandler : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {

        /// <summary>
        /// 平均传输速度
        /// </summary>
        static float uploadSpeed = 0f;
        public HttpResponse Response => null;
        public virtual HttpRequest Req => null;
        public virtual RequestCmds Cmd => default(RequestCmds);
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
        /// Always true, so request handling always takes the by-part-code branch.
        /// </summary>
        public virtual bool ByPartCode => true;
        /// <summary>
        /// Always 0; the static uploadSpeed field is never read here.
        /// </summary>
        private static float AverageSpeed => 0;
        public virtual FileInfo FileInfo => fileInfo;
        public virtual UploadFileEntityInfo FileEntity
        {
            get { return fileEntity; }
            set { fileEntity = value; }
        }
        public virtual PathManage PathManager => pathManager;
        public virtual string CheckFileByCode()
        {
            return null;
        }

        /// <summary>
        /// Static, so the uploaded amount can be asked for with only a PathManage and no request.
        /// </summary>
        public static long GetUploaded(PathManage pathManager)
        {
            // Always returns 0, so clients are told that nothing has been uploaded yet.
            return default(long);
        }
        /// <summary>
        /// 上传处理
        /// </summary>
        protected virtual string Upload()
        {
            return null;
        }

        private FileInfo fileInfo;

        private UploadFileEntityInfo fileEntity;

        private PathManage pathManager;

        private FileCheckResult checkResult;

        private string SaveChunk()
        {
            return null;
        }

        /// <summary>
        /// 删除已上传文件
        /// </summary>
        public virtual string Delete()
        {
            return null;
        }

        private string QueryStatus()
        {
            return null;
        }

        public virtual string Process()
        {
            return null;
        }



        #region IHttpHandler 成员

        public void ProcessRequest(HttpContext context)
        {
        }

        /// <summary>
        /// ASP.NET may reuse one instance across requests, so per-request state kept in these
        /// fields can be shared between requests.
        /// </summary>
        public bool IsReusable => true;





        #endregion
    }
    /// <summary>
    /// 策略服务器
    /// </summary>
    public class PolicyServer
    {
        //服务器对象
        private static Socket serverSocket;

        private static byte[] helpBuffer;





        static int port;


        static byte[] bytes;



        static bool _isRuning = false;


        /// <summary>
        /// 停止
        /// </summary>
        public static void Stop()
        {
        }


        /// <summary>
        /// 开始监听文件上传
        /// </summary>
        public static int Start()
        {
            // Always returns 0; port and the policy bytes are never set here.
            return 0;

        }


        private static void OnCheckTimer(object sender, EventArgs e)
        {

        }

        private static void Listen()
        {

        }

        private static void ReceiveCallback(IAsyncResult result)
        {

        }


        private static void repeatAccept(IAsyncResult result)
        {

        }

        private static void dealAccpet(IAsyncResult result)
        {

        }


    }
}
