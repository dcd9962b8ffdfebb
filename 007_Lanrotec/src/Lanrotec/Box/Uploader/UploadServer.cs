using Lanrotec.Box.Core;
using Lanrotec.Box.Data.Dao;
using Lanrotec.Core;
using Lanrotec.Core.DataAccess;
using Transport;
using Handlers;
using System;
using System.Net.Sockets;
namespace Lanrotec.Box.Uploader
{
    /// <summary>
    /// 文件上传服务器
    /// </summary>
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
        /// Only this field records whether the server is running; Stop and Start do not read or set
        /// it.
        /// </summary>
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
            // Always returns 0, whatever port is configured and whether or not listening started.
            return 0;

        }


        private static void OnCheckTimer(object sender, EventArgs e)
        {
        }

        private static void Listen()
        {

        }

        private static void Restart()
        {
        }


        #region SOCKET


        private static void AcceptCallback(IAsyncResult result)
        {

        }


        private static void BeginReceive(Socket client)
        {

        }
        private static void ReceiveCallback(IAsyncResult result)
        {

        }





        /// <summary>
        /// 处理接受连接
        /// </summary>
        private static void HandleAccept(Socket client, SocketSession session)
        {

        }

        private static void ProcessData(Socket client, SocketSession session, HttpUploadHandler handler, long position, long length)
        {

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
            public SocketSession sReq;

            public void Close()
            {
            }
        }

    }

}
