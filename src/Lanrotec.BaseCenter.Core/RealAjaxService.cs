/*
 * Serves ajax requests by turning the "method" form field into a service class and method name,
 * loading that class from the handler's own assembly, and checking login and Pass attributes
 * before the base handler proceeds. It also supplies the per-request state, and the authority
 * check stores the current request in ServiceBase.Req so that services can read it.
 */
using System;
using System.Linq;
using Lanrotec.Core.Ajax;
using Lanrotec.Core;
using Lanrotec.Core.Web;
using System.Web;
using System.Reflection;
using Lanrotec.BaseCenter.Core;

namespace Lanrotec.BaseCenter.Core
{
    public class RealAjaxService : BaseHandler, IRequestState
    {
        protected const string DefaultNamespace = "Lanrotec.BaseCenter.Services";

        protected override void GetClassAndMethodName(out string className, out string methodName)
        {
            var methodAndParams = RequestHelper.Form("method").HasValue();
            if (methodAndParams.NullOrEmpty())
                throw new ArgumentException("服务名称为空");
            // "User/Login" gives method "Login" and class "User"; a bare "Login" gives the default
            // namespace itself as the class name.
            var tmpNames = methodAndParams.Split('/');
            methodName = tmpNames[tmpNames.Length - 1];

            if (tmpNames.Length == 1)
                className = DefaultNamespace;
            else
            {
                className = Enumerable.Range(0, tmpNames.Length - 1).Select(n => tmpNames[n]).StringJoin(".");
            }

            // "User" becomes "Lanrotec.BaseCenter.Services.User", "Services.User" has its
            // "Services." part replaced by the full namespace, and an already full name is kept.
            if (!className.StartsWith(DefaultNamespace, StringComparison.OrdinalIgnoreCase))
            {
                if (!className.StartsWith("Services", StringComparison.OrdinalIgnoreCase))
                    className = DefaultNamespace + "." + className;
                else
                    className = DefaultNamespace + "." + className.RightOf("Services.");
            }
        }

        /// <summary>
        /// Static, so the first resolved runtime type is shared by every instance.
        /// </summary>
        private static Type serviceType;

        protected override Type GetClass(string className)
        {
            if (serviceType == null)
                serviceType = GetType();
            // throwOnError is true, so an unknown name throws TypeLoadException instead of
            // returning null, and ignoreCase makes the lookup case-insensitive.
            return serviceType.Assembly.GetType(className, true, true);
        }

        protected override object CheckAuthority(Type @class, MethodInfo method)
        {
            return DoCheckAuthority(@class, method);
        }

        public static object DoCheckAuthority(Type @class, MethodInfo method)
        {
            // Req is assigned before any check runs, so it is set even when access is then denied;
            // a request that does not implement IRequestState is refused.
            ServiceBase.Req = RequestHelper.Current as IRequestState;
            if (ServiceBase.Req == null)
            {
                return new ResultInfo<bool>().SetValues(false, GetNoPassMessage());
            }
            // Anonymous users get through when NeedLogin is false.
            if (!AccountState.Logined && AccountState.NeedLogin)
                return new ResultInfo<bool>().SetValues(false, GetNoLoginMessage());
            // 方法或类标了 Pass 时，用户须有其中任一功能
            var passes = method.GetCustomAttributes<PassAttribute>(true).Concat(@class.GetCustomAttributes<PassAttribute>(true)).ToArray();
            // Attributes from the method and the class are pooled, so one function id from any
            // attribute is enough; when there are no attributes this check is skipped.
            if (passes.Length > 0 && !passes.Any(p => p.FunctionIds.Any(AccountState.CurrentUserInfo.Authority.Contains)))
                return new ResultInfo<bool>().SetValues(false, GetNoPassMessage());
            return new ResultInfo<bool>().SetValues(true);
        }

        #region IRequestState
        /// <summary>
        /// Created along with the handler, one per instance.
        /// </summary>
        private readonly SessionPerRequest sessionPerRequest = new SessionPerRequest();

        public SessionPerRequest SessionPerRequest
        {
            get { return sessionPerRequest; }
        }

        public Language BLanguage
        {
            get { return MyContext.Lang; }
        }

        public string CurrentUserId
        {
            get { return AccountState.CurrentUserId; }
        }

        public Lanrotec.BaseCenter.Data.User CurrentUser
        {
            get { return AccountState.CurrentUserInfo == null ? null : AccountState.CurrentUserInfo.User; }
        }

        /// <summary>
        /// Null when there is no current user.
        /// </summary>
        public string CurrentOrgId
        {
            get { return CurrentUser == null ? null : CurrentUser.OrgId; }
        }

        public Lanrotec.BaseCenter.Data.Org CurrentOrg
        {
            get { return AccountState.CurrentUserInfo == null ? null : AccountState.CurrentUserInfo.Org; }
        }
        #endregion

        /// <summary>
        /// Result message when the request state is missing or a Pass check fails.
        /// </summary>
        public static string GetNoPassMessage()
        {
            return "您没有权限访问该模块，请返回前台重新登录 ";
        }

        /// <summary>
        /// Result message when login is required but nobody is logged in.
        /// </summary>
        public static string GetNoLoginMessage()
        {
            return "您未登录或者登录超时，请返回前台重新登录! ";
        }
    }
}
