using System.Configuration;
using System.Web;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Core
{
    /// <summary>
    /// Box 数据库上下文：DB 为当前请求共用的一个，NewDB 每次新建
    /// </summary>
    static class MyData
    {
        private const string RequestKey = "Lanrotec.Box.Core.MyData.DB";

        /// <summary>
        /// 配置的连接字符串；为 null 时用上下文默认的连接
        /// </summary>
        private static string connection;

        /// <summary>
        /// One context per HTTP request, kept in HttpContext.Items. Callers must not dispose it,
        /// since later gets in the same request return the same instance. Outside a request, each
        /// get returns a new context that the caller owns.
        /// </summary>
        public static BoxDataEntities DB
        {
            get
            {
                var context = HttpContext.Current;
                if (context == null) return NewDB;
                var db = context.Items[RequestKey] as BoxDataEntities;
                if (db == null)
                {
                    context.Items[RequestKey] = db = NewDB;
                }
                return db;
            }
        }

        /// <summary>
        /// Always the default connection, ignoring SetConnection.
        /// </summary>
        public static BoxDataEntities NewDB0
        {
            get { return new BoxDataEntities(); }
        }

        public static BoxDataEntities NewDB
        {
            get { return connection == null ? new BoxDataEntities() : new BoxDataEntities(connection); }
        }

        /// <summary>
        /// 连接字符串或配置中连接字符串的名称；"{...}" 形式的名称在配置中没有时用默认连接
        /// </summary>
        public static void SetConnection(string connectionStr)
        {
            var setting = ConfigurationManager.ConnectionStrings[connectionStr];
            // A connection string name in config wins. An unknown name such as "{BoxData}" falls
            // back to the default connection, and any other text is used as the connection string
            // itself.
            connection = setting != null ? setting.ConnectionString : connectionStr.StartsWith("{") ? null : connectionStr;
        }

        /// <summary>
        /// 释放当前请求的上下文，之后的查询取新的数据
        /// </summary>
        public static void ClearTranceQueryResult()
        {
            var context = HttpContext.Current;
            var db = context == null ? null : context.Items[RequestKey] as BoxDataEntities;
            if (db != null)
            {
                // The context is removed before Dispose, so the next DB get builds a new one
                // instead of returning a disposed context.
                context.Items.Remove(RequestKey);
                db.Dispose();
            }
        }

        public static string CurrentUserId
        {
            get { return AccountState.CurrentUserId; }
        }

        public static User CurrentUser
        {
            get { return AccountState.CurrentUserInfo == null ? null : AccountState.CurrentUserInfo.User; }
        }
    }
}
