/*
 * Maps an incoming AJAX request to a service class and method. The "fn" query value is split at
 * dots into a class name and a method name, and the class is then looked up in this assembly under
 * the Lanrotec.Box.Services namespace.
 */
namespace Lanrotec.Box.Services
{
    using Lanrotec.Core.Ajax;
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.SessionState;

    [UseDynamicMethodInvocation]
    public class AjaxSysService : BaseHandler, IRequiresSessionState
    {
        protected const string DefaultNamespace = "Lanrotec.Box.Services";
        private static Type serviceType = typeof(AjaxSysService);

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override object CheckAuthority(Type @class, MethodInfo method)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetClass(string className)
        {
            // The lookup ignores case and returns null instead of throwing when no type matches;
            // for example "pluginservice" resolves to Lanrotec.Box.Services.PluginService.
            return serviceType.Assembly.GetType(DefaultNamespace + "." + className, false, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void GetClassAndMethodName(out string className, out string methodName)
        {
            // For "fn=PluginService.Load" this yields class "PluginService" and method "Load";
            // segments after the second dot are ignored.
            string queryString = base.Context.Request.QueryString["fn"];
            className = queryString.Split(new char[] { '.' })[0];
            methodName = queryString.Split(new char[] { '.' })[1];
        }
    }
}
