/*
 * Resolves ajax requests to a service type and method from the "service" and "method" request
 * values, and gates each call on login state. The class name is DefaultNamespace plus the service
 * value, loaded case-insensitively. DoCheckAuthority and GetNoLoginMessage are public static and
 * need no instance.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Lanrotec.Box.Core;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using System.Runtime.CompilerServices;

namespace Lanrotec.Box.Services
{
    public class RealAjaxService : BaseHandler
    {
        protected const string DefaultNamespace = "Lanrotec.Box.Services";
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void GetClassAndMethodName(out string className, out string methodName)
        {
            MyContext.Check();
            className = string.Format("{0}.{1}", DefaultNamespace, HttpContext.Current.Request["service"]);
            methodName = HttpContext.Current.Request["method"];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetClass(string className)
        {
            // With throwOnError false a missing type yields null, and ignoreCase true lets
            // "sysservice" match SysService.
            return Type.GetType(className, false, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override object CheckAuthority(Type @class, MethodInfo method)
        {
            return DoCheckAuthority(@class, method);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object DoCheckAuthority(Type @class, MethodInfo method)
        {
            // SysService 是登录前用的功能（登录、重设密码），不要求登录
            if (AccountState.Logined || !AccountState.NeedLogin || @class == typeof(SysService))
            {
                // Returning null allows the call; otherwise the caller gets the login-redirect
                // markup.
                return null;
            }
            return GetNoLoginMessage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNoLoginMessage()
        {
            // Ajax callers get a bare script that redirects the current location. Other requests
            // get a full page that sets top.location on load, so a page inside a frame sends the
            // whole window to the login page.
            if (BaseHandler.IsByAjax)
            {
                return "<script type=\"text/javascript\">location.href = \"{0}\"</script>".format(AccountState.LoginPage);
            }
            else
            {
                return @"<!DOCTYPE html>
<html>
  <head>
    <meta http-equiv='Content-Type' content='text/html; charset=utf-8' />
    <script type='text/javascript'>
		function init(){{
			top.location.href='{0}';
		}}
    </script>
  </head>
  <body onload='javascript:init()'>
  </body>
</html>
".format(AccountState.LoginPage); 
            }
        }
    }
}
