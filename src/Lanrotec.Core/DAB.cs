using System;
using System.Configuration;
using System.Web;

namespace Lanrotec.Core
{
    /// <summary>
    /// 数据上下文的取得：DB 为当前请求共用的一个，NewDB 每次新建
    /// </summary>
    public static class DAB
    {
        /// <summary>
        /// 连接字符串；为空或 "{...}" 形式的名称时用上下文默认的连接
        /// </summary>
        public static string DatabaseConnectionStr { get; set; }

        /// <summary>
        /// 出错后不中断后续的数据操作
        /// </summary>
        public static bool IsUninterruptible { get; set; }

        /// <summary>
        /// 配置文件中的连接字符串，按名称取；没有时为名称本身
        /// </summary>
        public static readonly ConnectionList Connections = new ConnectionList();

        public class ConnectionList
        {
            public string this[string name]
            {
                get
                {
                    var setting = ConfigurationManager.ConnectionStrings[name];
                    // An unknown name is returned as it is, so a full connection string can be
                    // passed in.
                    return setting == null ? name : setting.ConnectionString;
                }
            }
        }

        public static T DB<T>() where T : IDisposable
        {
            var context = HttpContext.Current;
            // Outside a request every call creates a new context, which the caller must dispose.
            if (context == null) return NewDB<T>();
            var key = typeof(T).FullName;
            // One context per type and request, keyed by the full type name. It is replaced if the
            // slot holds anything else. It is not disposed here.
            if (!(context.Items[key] is T))
            {
                context.Items[key] = NewDB<T>();
            }
            return (T)context.Items[key];
        }

        public static T NewDB<T>()
        {
            var connection = DatabaseConnectionStr;
            // Empty, or starting with "{", uses T's parameterless constructor. Otherwise T needs a
            // constructor that takes a string.
            return string.IsNullOrEmpty(connection) || connection.StartsWith("{")
                ? Activator.CreateInstance<T>()
                : (T)Activator.CreateInstance(typeof(T), connection);
        }
    }
}
