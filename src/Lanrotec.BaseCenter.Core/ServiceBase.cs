/*
 * Base for services, exposing static helpers tied to the current request: a per-thread
 * IRequestState, form-field shortcuts and the current user and organisation. Every member that
 * reads Req needs Req set on the current thread, since the field is ThreadStatic and starts null
 * on each new thread. SettingServiceBase turns three stored settings into boolean properties
 * through ConfigHelper.
 */
using System;
using Lanrotec.Core;
using Lanrotec.Core.Web;
using System.Data.Entity;
using System.Collections.Specialized;
using System.Web;
using Lanrotec.BaseCenter.Data;
using Lanrotec.BaseCenter.Core.Configuration;

namespace Lanrotec.BaseCenter.Core
{
    public class ServiceBase
    {
        /// <summary>
        /// Paging is shared by all threads and created once, when the class is first used.
        /// </summary>
        static ServiceBase()
        {
            Paging = new PagingHelper();
        }

        #region 功能性
        public static PagingHelper Paging;
        /// <summary>
        /// Each thread sees its own Req, so request state set on one thread is not visible on
        /// another.
        /// </summary>
        [ThreadStatic]
        public static IRequestState Req;

        /// <summary>
        /// Each read opens a new request-scoped context; ConfigHelper wraps the same call in using
        /// so that the context is disposed.
        /// </summary>
        protected static BaseDataEntities NewDB
        {
            get
            {
                return Req.SessionPerRequest.NewDBRequest;
            }
        }

        /// <summary>
        /// 本次请求共用的数据上下文，请求结束时释放
        /// </summary>
        protected static BaseDataEntities DB
        {
            get
            {
                return MyContext.DB;
            }
        }

        /// <summary>
        /// 站内的图片地址（如 ~/userdata/icon/a.png）转成可访问的地址
        /// </summary>
        protected static string GetImageUri(string path)
        {
            return WebUtils.ResolveUrl(path);
        }
        #endregion

        #region 基本属性

        //客户端当前语言
        public static Language Language
        {
            get
            {
                return Req.BLanguage;
            }
        }

        public static bool IsPost
        {
            get
            {
                return RequestHelper.IsPost();
            }
        }

        public static NameValueCollection RForm
        {
            get
            {
                return RequestHelper.Form();
            }
        }

        public static HttpRequest Request
        {
            get
            {
                return RequestHelper.Current.Request;
            }
        }

        #endregion

        #region 常用参数

        // 列表操作涉及Id的字段名必须都为id
        protected static string Id
        {
            get
            {
                // Returns null when the form has no "id" field, as NameValueCollection does for a
                // missing key.
                return RForm["id"];
            }
        }

        protected static string IdNoEmpty
        {
            get
            {
                var id = Id;
                // Only POST requests are checked, so on a GET an empty or null id passes through
                // unchanged.
                if (IsPost && id.NullOrEmpty())
                    throw new NoDataException("ID为空");
                return id;
            }
        }

        protected static string Ids
        {
            get
            {
                return RForm["ids"];
            }
        }

        protected static string[] IdArray
        {
            get
            {
                // Split keeps empty parts: "a,,b" gives three items, and an empty string gives one
                // empty item.
                return Ids.ToStr().Split(',');
            }
        }

        public static string SearchKey
        {
            get
            {
                return RForm["key"];
            }
        }

        public static string CurrentUserId
        {
            get
            {
                return Req.CurrentUserId;
            }
        }

        public static User CurrentUser
        {
            get
            {
                return Req.CurrentUser;
            }
        }

        public static string CurrentOrgId
        {
            get
            {
                return Req.CurrentOrgId;
            }
        }

        public static Org CurrentOrg
        {
            get
            {
                return Req.CurrentOrg;
            }
        }

        #endregion
    }

    public class RoleServiceBase : ServiceBase
    {
    }

    public class SettingServiceBase : ServiceBase
    {
        public static bool CanRegistUser
        {
            // Convert.ToBoolean accepts "True" or "False" in any case. The default "true" applies
            // only when no row exists, and any other stored text throws FormatException.
            get { return Convert.ToBoolean(ConfigHelper.Get("", ConfigType.Base, ConfigName.CanRegistUser, "true")); }
            // bool.ToString writes "True" or "False", which the getter parses back.
            set { ConfigHelper.Set("", ConfigType.Base, ConfigName.CanRegistUser, value.ToString()); }
        }

        public static bool RegistUserNeedAudit
        {
            get { return Convert.ToBoolean(ConfigHelper.Get("", ConfigType.Base, ConfigName.RegistUserNeedAudit, "true")); }
            set { ConfigHelper.Set("", ConfigType.Base, ConfigName.RegistUserNeedAudit, value.ToString()); }
        }

        public static bool ModifyUserMainInfoBySelf
        {
            get { return Convert.ToBoolean(ConfigHelper.Get("", ConfigType.Base, ConfigName.ModifyUserMainInfoBySelf, "true")); }
            set { ConfigHelper.Set("", ConfigType.Base, ConfigName.ModifyUserMainInfoBySelf, value.ToString()); }
        }
    }
}
