namespace Lanrotec.Box.UploaderLite
{
    /// <summary>
    /// 插件程序的启动参数：上传走套接字(UseSocket)还是 HTTP，套接字上传连页面所在主机的哪个端口。由宿主设定
    /// </summary>
    public static class App
    {
        public static bool UseSocket { get; set; }

        /// <summary>
        /// Port 4510 is used unless the host sets another.
        /// </summary>
        public static int SocketPort { get; set; } = 4510;
    }
}
