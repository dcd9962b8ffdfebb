using Lanrotec.Box.Data;

namespace Lanrotec.Box.Core
{
    /// <summary>
    /// 文件类型
    /// </summary>
    public enum FileTypes
    {
        /// <summary>
        /// 无
        /// </summary>
        None = -2,
        /// <summary>
        /// 目录
        /// </summary>
        Folder = -1,
        /// <summary>
        /// 未知
        /// </summary>
        Unknow = 0,
        /// <summary>
        /// 图片
        /// </summary>
        Image = 1,
        /// <summary>
        /// 音乐
        /// </summary>
        Audio = 2,
        /// <summary>
        /// 视频
        /// </summary>
        Video = 4,
        /// <summary>
        /// 压缩文件
        /// </summary>
        Compress = 8,
        /// <summary>
        /// 程序
        /// </summary>
        App = 16,
        /// <summary>
        /// 文档
        /// </summary>
        Doc = 32,
        /// <summary>
        /// 分享连接
        /// </summary>
        Share = 1024,
    }
}
