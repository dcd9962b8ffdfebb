using System.Collections.Specialized;
using Lanrotec.Core;
using Lanrotec.Core.Web;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Core
{
    /// <summary>
    /// All members are static, so every service that derives from this class sees the same values
    /// and holds no state of its own.
    /// </summary>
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
        /// A single static field shared by all services and threads. Assigning it changes what
        /// every caller sees at once.
        /// </summary>
        public static IRequiresRequestState Req;

        /// <summary>
        /// 当前DB
        /// </summary>
        protected static BoxDataEntities DB
        {
            get
            {
                return null;
            }
        }

        protected static BoxDataEntities NewDB
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// 语言
        /// </summary>
        public static Language lang
        {
            get
            {
                return null;
            }
        }


        /// <summary>
        /// 是否post提交
        /// </summary>
        public static bool IsPost
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Request.Form  只读
        /// </summary>
        public static NameValueCollection RForm
        {
            get
            {
                return null;
            }
        }


        /// <summary>
        /// Exposes System.Web.HttpRequest, so this class depends on ASP.NET and is tied to web
        /// hosting.
        /// </summary>
        public static System.Web.HttpRequest Request
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Request 参数里的ID
        /// </summary>
        protected static string Id
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Request 参数里的IdNoEmpty
        /// </summary>
        protected static string IdNoEmpty
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// 多选  ，隔开
        /// </summary>
        protected static string Ids
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// 多选  ，隔开
        /// </summary>
        protected static string[] IdArray
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// 查询关键字
        /// </summary>
        public static string SearchKey
        {
            get
            {
                return null;
            }
        }




        /// <summary>
        /// 当前用户Id
        /// </summary>
        public static string CurrentUserId
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// 当前用户信息
        /// </summary>
        public static Lanrotec.Box.Data.User CurrentUser
        {
            get
            {
                return null;
            }
        }


        /// <summary>
        /// 用户当前登录机构
        /// </summary>
        public static string CurrentOrgId
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// 用户当前登录机构信息
        /// </summary>
        public static Lanrotec.Box.Data.Org CurrentOrg
        {
            get
            {
                return null;
            }
        }




        /// <summary>
        /// 组合明细（发票，订单，出库，退换货，退供）。数据采集Type选择，外键第一条原始单据ID，对应外键Id 【订单】InfoId，不需要跟订单内ID
        /// </summary>
        /// <param name="infoId">订单内部唯一ID</param>
        /// <param name="type">来源类型</param>
        public static string GetFollowId(string infoId, string type)
        {
            return null;
        }
    }
}
