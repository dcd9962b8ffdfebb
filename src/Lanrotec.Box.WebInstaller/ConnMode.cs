using System.Data.SqlClient;

namespace Lanrotec.Box.WebInstaller
{
    /// <summary>
    /// 连接模式
    /// </summary>
    enum ConnMode
    {
        /// <summary>
        /// SQL Server 数据库登陆方式（数据库账号+密码）
        /// </summary>
        Account = 1,
        /// <summary>
        /// 信任登陆（Windows 集成登陆方式）
        /// </summary>
        Trust = 2,
        /// <summary>
        /// 文件登陆方式（mdf，ldf）
        /// </summary>
        File = 4
    }
}
