namespace Lanrotec.Box.Uploader
{
    /// <summary>
    /// 上传的命令，请求参数 cmd 的值（整数）。客户端 Lanrotec.Box.UploaderLite 的 Cmds 取同样的值；
    /// UploadBinary 是套接字上传（客户端 SocketSend 发的命令），只经上传服务器
    /// </summary>
    public enum RequestCmds
    {
        /// <summary>
        /// 查询状态：已上传的大小与平均速度
        /// </summary>
        ServerInfo = 0x00,
        /// <summary>
        /// 按文件的 MD5 检查：回复要接着上传的位置，已有完整的文件时直接放进文件夹，回复 OK
        /// </summary>
        Check = 0x02,
        /// <summary>
        /// 上传一块：请求的内容写到 pos 处
        /// </summary>
        Upload = 4,
        /// <summary>
        /// 删除没有上传完的文件
        /// </summary>
        Delete = 8,
        UploadBinary = 16,
        /// <summary>
        /// 当前用户没有上传完的文件
        /// </summary>
        List = 128,
        /// <summary>
        /// 以表单文件上传一块
        /// </summary>
        Upload_swf = 256,
    }
}
