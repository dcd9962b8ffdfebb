/*
 * Adds an authority gate to the AJAX handler pipeline inherited from BaseHandler. CheckAuthority
 * passes the resolved class and method to DoCheckAuthority, which asks ServiceBase.IsAuthority
 * about them. A refused call gets the "#NoPass" text from MessageCenter, and an allowed one gets
 * null. Class and method name resolution stay with the base handler.
 */
using System;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using System.Web;
using System.Reflection;
using Lanrotec.Box.Data;
using System.Data.SqlClient;
using Lanrotec.Box;
using Lanrotec.Box.Core;
using Lanrotec.Box.Core.Configuration;

namespace Lanrotec.Box.Core
{
    public class RealAjaxService : BaseHandler
    {
        protected const string DefaultNamespace = "Lanrotec.Box.Services";

        protected override void GetClassAndMethodName(out string className, out string methodName)
        {
            base.GetClassAndMethodName(out className, out methodName);
        }

        readonly static Type defaultType = typeof(ServiceBase);
        protected override Type GetClass(string className)
        {
            return base.GetClass(className);
        }
        protected override object CheckAuthority(Type @class, MethodInfo method)
        {
            return DoCheckAuthority(@class, method);
        }
        /// <summary>
        /// Public and static, so the check can run outside a handler instance. It returns the
        /// refusal text rather than throwing, which leaves the caller to decide how to reply.
        /// </summary>
        public static object DoCheckAuthority(Type @class, MethodInfo method)
        {
            if (!ServiceBase.IsAuthority(@class, method)) return GetNoPassMessage();
            return null;
        }

        public static string GetNoPassMessage()
        {
            return MessageCenter.GetMessage("#NoPass");
        }

        public static string GetNoLoginMessage()
        {
            return MessageCenter.GetMessage("#UserNotLogin");
        }
    }
}
