/*
 * Routes Ajax requests to service classes in this namespace: the class name comes from the $c
 * request value with Service appended, and the method name comes from $m. Authority depends only
 * on the account being logged in or on login not being required. AjaxSService and AjaxService add
 * session state to the same routing.
 */
using System;
using System.Web;
using Lanrotec.Box.Core;
using Lanrotec.Core.Ajax;
using System.Reflection;

namespace Lanrotec.Box.ClientServices {
  public class RealAjaxService : BaseHandler {
    protected const string DefaultNamespace = "Lanrotec.Box.ClientServices";

    protected override void GetClassAndMethodName(out string className, out string methodName) {
      MyContext.Check();
      // For $c = SpaceFileC this yields the assembly-qualified name
      // Lanrotec.Box.ClientServices.SpaceFileCService,Lanrotec.Box.ClientServices.
      className = string.Format("{0}.{1}Service,{0}", DefaultNamespace, HttpContext.Current.Request["$c"]);
      methodName = HttpContext.Current.Request["$m"];
    }

    protected override Type GetClass(string className) {
      // The lookup ignores case and returns null instead of throwing when no such type exists.
      return Type.GetType(className, false, true);
    }

    protected override Object CheckAuthority(Type @class, MethodInfo method) {
      return DoCheckAuthority(@class, method);
    }

    public static Object DoCheckAuthority(Type @class, MethodInfo method) {
      if (AccountState.Logined || !AccountState.NeedLogin) {
        return null;
      } else {
        return GetNoLoginMessage();
      }
    }

    public static String GetNoLoginMessage() {
      if (IsByAjax) {
        return "{{success:false,msg:$.noLogin('{0}')}}".format(AccountState.LoginPage);
      } else {
        return "你好，请<a href='{0}'>重新登录</a>。".format(AccountState.LoginPage);
      }
    }
  }

  public class AjaxSService : RealAjaxService, System.Web.SessionState.IRequiresSessionState {
  }

  public class AjaxService : RealAjaxService, System.Web.SessionState.IRequiresSessionState {
  }
}
