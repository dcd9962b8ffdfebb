/*
 * Serves system calls such as login through a handler that always targets SysService and takes the
 * method name from the requested file name. The wrapping Login adds a summary of the signed-in
 * user to a successful result.
 */
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Box.Services;
using Lanrotec.Core.Ajax;
using System;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;

namespace Lanrotec.Box.ClientServices {
  using RealService = Lanrotec.Box.Services.SysService;
  using System.Web.SessionState;

  public class SysService : RealService {
    public static new ActionResult Login() {
      var r = RealService.Login();
      if (r.success) {
        var user = ServiceBase.CurrentUser;
        r["user"] = new { id = user.Id, loginName = user.LoginName, nickName = user.NickName, sex = user.Sex };
      }
      return r;
    }

  }

  public class AjaxSysService : BaseHandler, IRequiresSessionState {
    protected const string DefaultNamespace = "Lanrotec.Box.ClientServices";
    private static Type sysType = typeof(SysService);
    protected override void GetClassAndMethodName(out string className, out string methodName) {
      // A request path ending in Login.ashx gives the method name Login.
      methodName = Path.GetFileNameWithoutExtension(HttpContext.Current.Request.FilePath);
      className = "Sys";
    }

    protected override Type GetClass(string className) {
      return sysType;
    }

    /// <summary>
    /// Returns null instead of calling DoCheckAuthority, so no login state is consulted for these
    /// methods.
    /// </summary>
    protected override object CheckAuthority(Type @class, MethodInfo method) {
      return null;
    }
  }
}
