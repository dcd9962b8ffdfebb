/*
 * Static helpers that service classes use to read the current web request and signed-in user,
 * reach the database context, check permissions and read or write settings. Form values come from
 * RequestHelper, user and org data from AccountState, and the database and language from
 * MyContext. Nothing here keeps per-request state of its own except the thread-static Req.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Web;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Core.Configuration;
using Lanrotec.Core;
using Lanrotec.Core.Web;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Core
{
    public class ServiceBase
    {
        /// <summary>
        /// 跟单ID分隔符
        /// </summary>
        public const string FollowIdSplit = ".";

        /// <summary>
        /// 分页参数
        /// </summary>
        public static PagingHelper Paging = new PagingHelper();

        /// <summary>
        /// The state of the request that the current thread handles: each thread keeps its own
        /// value, so one request does not see or overwrite another's.
        /// </summary>
        [ThreadStatic]
        public static IRequiresRequestState Req;

        /// <summary>
        /// 当前DB
        /// </summary>
        protected static BoxDataEntities DB
        {
            get
            {
                return MyContext.DB;
            }
        }

        protected static BoxDataEntities NewDB
        {
            get
            {
                return MyContext.NewDB;
            }
        }

        /// <summary>
        /// 语言
        /// </summary>
        public static Language lang
        {
            get
            {
                return MyContext.Lang;
            }
        }


        /// <summary>
        /// 是否post提交
        /// </summary>
        public static bool IsPost
        {
            get
            {
                return RequestHelper.IsPost();
            }
        }

        /// <summary>
        /// Request.Form  只读
        /// </summary>
        public static NameValueCollection RForm
        {
            get
            {
                return RequestHelper.Form();
            }
        }


        /// <summary>
        /// HttpContext.Current is null outside an ASP.NET request, so reading this property there
        /// throws a NullReferenceException.
        /// </summary>
        public static System.Web.HttpRequest Request
        {
            get
            {
                return HttpContext.Current.Request;
            }
        }

        /// <summary>
        /// Request 参数里的ID
        /// </summary>
        protected static string Id
        {
            get
            {
                // The NameValueCollection indexer returns null when the form has no "id" key.
                return RForm["id"];
            }
        }

        /// <summary>
        /// Request 参数里的IdNoEmpty
        /// </summary>
        protected static string IdNoEmpty
        {
            get
            {
                var id = Id;
                // The empty check applies only to POST requests; on other requests a null or empty
                // id is returned unchecked.
                if (IsPost && id.NullOrEmpty())
                    throw new NoDataException("ID为空");
                return id;
            }
        }

        /// <summary>
        /// 多选  ，隔开
        /// </summary>
        protected static string Ids
        {
            get
            {
                return RForm["ids"];
            }
        }

        /// <summary>
        /// 多选  ，隔开
        /// </summary>
        protected static string[] IdArray
        {
            get
            {
                // Splitting keeps empty entries: "a,,b" gives three items, the middle one empty,
                // and an empty string gives one empty item rather than an empty array.
                return Ids.ToStr().Split(',');
            }
        }

        /// <summary>
        /// 查询关键字
        /// </summary>
        public static string SearchKey
        {
            get
            {
                return RForm["key"];
            }
        }




        /// <summary>
        /// 当前用户Id
        /// </summary>
        public static string CurrentUserId
        {
            get
            {
                return AccountState.CurrentUserId;
            }
        }

        /// <summary>
        /// 当前用户信息
        /// </summary>
        public static Lanrotec.Box.Data.User CurrentUser
        {
            get
            {
                // When AccountState has no user info, this returns null instead of throwing, and
                // CurrentOrgId relies on that.
                return AccountState.CurrentUserInfo == null ? null : AccountState.CurrentUserInfo.User;
            }
        }


        /// <summary>
        /// 用户当前登录机构
        /// </summary>
        public static string CurrentOrgId
        {
            get
            {
                return CurrentUser == null ? null : CurrentUser.OrgId;
            }
        }

        /// <summary>
        /// 用户当前登录机构信息
        /// </summary>
        public static Lanrotec.Box.Data.Org CurrentOrg
        {
            get
            {
                return AccountState.CurrentUserInfo == null ? null : AccountState.CurrentUserInfo.Org;
            }
        }




        /// <summary>
        /// 组合明细（发票，订单，出库，退换货，退供）。数据采集Type选择，外键第一条原始单据ID，对应外键Id 【订单】InfoId，不需要跟订单内ID
        /// </summary>
        /// <param name="infoId">订单内部唯一ID</param>
        /// <param name="type">来源类型</param>
        public static string GetFollowId(string infoId, string type)
        {
            // For example, infoId "1001" and type "2" give "1001.2"; the two parts are joined with
            // no escaping.
            return infoId + FollowIdSplit + type;
        }

        /// <summary>
        /// 方法或类上有 Pass 时，当前用户须拥有其中任一功能编号
        /// </summary>
        public static bool IsAuthority(Type @class, MethodInfo method)
        {
            // Pass attributes on the method come first, then those on the class; passing true also
            // collects inherited attributes.
            var passes = method.GetCustomAttributes<PassAttribute>(true).Concat(@class.GetCustomAttributes<PassAttribute>(true)).ToArray();
            // With no Pass attribute anywhere, the member is open to every caller, including
            // anonymous ones.
            if (passes.Length == 0) return true;
            var info = AccountState.CurrentUserInfo;
            // Access is denied when there is no user info. Otherwise one match is enough: if a
            // method's Pass lists function ids A and B and the user's Authority contains B, this
            // returns true.
            return info != null && passes.Any(p => p.FunctionIds.Any(info.Authority.Contains));
        }

        /// <summary>
        /// 当前用户在 db 中的记录
        /// </summary>
        protected static User GetUser(BoxDataEntities db)
        {
            var userId = CurrentUserId;
            // Single throws when no row has the current user's id, or when more than one does.
            return db.User.Single(u => u.Id == userId);
        }

        protected static string GetSettingValue(string @for, string type, string name)
        {
            return ConfigHelper.Get(@for, type, name);
        }

        /// <summary>
        /// This passes its arguments through to ConfigHelper.Set in the same order that
        /// GetSettingValue uses for ConfigHelper.Get, so a value saved here is read back with the
        /// same three keys.
        /// </summary>
        protected static void SaveSettingValue(string @for, string type, string name, string value)
        {
            ConfigHelper.Set(@for, type, name, value);
        }
    }
}
