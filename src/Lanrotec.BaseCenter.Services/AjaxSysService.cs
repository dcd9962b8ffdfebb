using System;
using System.Web;

using Lanrotec.BaseCenter.Core;

using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using System.Reflection;
using System.Web.SessionState;

namespace Lanrotec.BaseCenter.Services
{
    /// <summary>
    /// 所有的系统内部调用的web service都通过此Handle服务
    /// </summary>
    public class AjaxSysService : BaseHandler, IRequiresSessionState
    {
        #region properties

        /// <summary>
        /// * 代表当前默认的命名空间
        /// </summary>
        protected const string DefaultNamespace = "Lanrotec.BaseCenter.Services";

        #endregion

        /// <summary>
        /// 从页面加载Class及Method  Id名称
        /// </summary>
        protected override void GetClassAndMethodName(out string className, out string methodName)
        {
            // Both out values must be set on every path, so a request without "clazz" or "method"
            // yields null for that name.
            className = null;
            methodName = null;

            var requestParams = this.GetRequestParams();
            if (requestParams.ContainsKey("clazz"))
            {
                className = requestParams["clazz"];
                // Only the tag "*" triggers the prefix, and the empty check keeps Equals from
                // being called on null. With "*", clazz "UserService" becomes
                // "Lanrotec.BaseCenter.Services.UserService". Any other tag leaves the class name
                // exactly as sent.
                if (!string.IsNullOrEmpty(ClientCallParams.NamespaceTag) && ClientCallParams.NamespaceTag.Equals("*"))
                {
                    className = DefaultNamespace + "." + className;
                }
            }
            // The method name is taken as sent, with no namespace handling.
            if (requestParams.ContainsKey("method"))
            {
                methodName = requestParams["method"];
            }
        }

        protected override System.Type GetClass(string className) { return className == null ? null : GetType().Assembly.GetType(className, false, true); }

        /// <summary>
        /// 系统接口 SysService 不需登录；其它服务须经 AjaxService
        /// </summary>
        protected override object CheckAuthority(System.Type @class, MethodInfo method)
        {
            if (@class != typeof(SysService))
                return new ResultInfo<bool>().SetValues(false, RealAjaxService.GetNoPassMessage());
            ServiceBase.Req = new RealAjaxService();
            return null;
        }
    }
}
