/*
 * Pre-login system endpoints for the ajax dispatcher: login, logout, a two-step password reset,
 * and small diagnostic and key endpoints. RealAjaxService.DoCheckAuthority exempts SysService, so
 * every method here runs without a logged-in session. ApplyResetPassword stores "userId,date" in
 * ConfigHelper under "reset" plus a new id and mails a link. ResetPassword reads, expires and
 * deletes that entry, then signs the user in.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using Lanrotec.Box.Core;
using Lanrotec.Box.Core.Configuration;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using System.Runtime.CompilerServices;
using Lanrotec.Box.Data;
using Log = Lanrotec.Core.Logger;
using File = System.IO.File;

namespace Lanrotec.Box.Services
{
    public class SysService : ServiceBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult GetCer()
        {
            // Returns the raw bytes of /lic.txt at the site root as Base64.
            var bytes = File.ReadAllBytes(HttpContext.Current.Server.MapPath("/lic.txt"));
            return ActionResult.Success("", Convert.ToBase64String(bytes));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult GetActiveXLic()
        {
            // Each SHA1 hash is 40 hex characters. The first hash is of the host plus ".apikey",
            // and the second is of that result with the month number appended, so the key differs
            // per host and changes monthly; in March, for example, the second input ends in "3".
            string apiKey = FormsAuthentication.HashPasswordForStoringInConfigFile(HttpContext.Current.Request.Url.Host + ".apikey", "sha1").Right(20);
            apiKey =
                FormsAuthentication.HashPasswordForStoringInConfigFile(apiKey + DateTime.Now.Month, "sha1").Left(20);

            return ActionResult.Success("", apiKey);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ErrLog()
        {
            HttpContext.Current.Response.ContentType = "text/html;charset=utf-8";
            // Null and empty logs both give the no-errors text; otherwise the entries are joined
            // with <br/> so each shows on its own line.
            if (Log.LastLogs == null || Log.LastLogs.Count == 0)
            {
                HttpContext.Current.Response.Write("没有测试到任何错误日志");
            }
            else
            {
                HttpContext.Current.Response.Write(Log.LastLogs.Join("<br/>"));
            }
            HttpContext.Current.Response.End();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult Login()
        {
            var loginName = RForm["loginName"].Trim();
            var password = RForm["password"];
            var validCode = RForm["validCode"];
            // Clearing first keeps no data from a previous session in the new login.
            HttpContext.Current.Session.Clear();
            var result = AccountState.Login(loginName, password);

            if (result.Flag == LoginResultFlag.Success)
            {
                return ActionResult.Success(AccountState.CurrentUserInfo.User.IsManager);
            }
            if (string.IsNullOrEmpty(result.Message))
            {
                // Without a message from AccountState, the text comes from the language table
                // under "login" plus the flag name. Any {0} in it is then filled with the login
                // name.
                result.Message = MyContext.Lang["login" + result.Flag];
            }
            if (!string.IsNullOrEmpty(result.Message))
            {
                result.Message = string.Format(result.Message, loginName);
            }
            return new ActionResult() { msg = result.Message, success = false };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ResetPassword()
        {
            var id = Request["id"];
            // A missing entry, including one already consumed, gives the invalid-ID text.
            var resetString = ConfigHelper.Get("ResetPassword", "password", "reset" + id, null);
            if (string.IsNullOrEmpty(resetString))
            {
                return "无效重置ID";
            }
            var args = resetString.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            string userId = args[0];
            // ToShortDateString stored only the day, so this parses to that day's midnight. The
            // link lapses 48 hours later, at the end of the following day, whatever hour the reset
            // was requested.
            DateTime time = DateTime.Parse(args[1]);
            if ((DateTime.Now - time).TotalDays > 2)
            {
                return "重置密码已过期";
            }
            // Deleting the entry before the user lookup makes each reset ID usable at most once,
            // even if the account then turns out to be missing.
            ConfigHelper.Set("ResetPassword", "password", "reset" + id, null);
            using (var db = DB)
            {
                var user = db.User.FirstOrDefault(o => o.Id == userId);
                if (user == null)
                {
                    return "找不到对应账户";
                }
                // The user is signed in without a password. The page then opens the
                // password-change page in the top window, and Response.End stops the request.
                AccountState.LoginBy(user);
                var loginScript = @"<!DOCTYPE html>
                            <html>
                              <head>
                                <meta http-equiv='Content-Type' content='text/html; charset=utf-8' />
                                <script type='text/javascript'>
		                            function init(){
			                            top.goPage('/app/user/password/password.htm',undefined);
		                            }
                                </script>
                              </head>
                              <body onload='javascript:init()'>
                              </body>
                            </html>
                            ";
                HttpContext.Current.Response.Write(loginScript);
                HttpContext.Current.Response.End();
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult ApplyResetPassword()
        {
            var email = RForm["email"];
            var user = AccountState.FindUser(email);
            if (user == null)
            {
                return ActionResult.Faild("没有找到对应邮箱的账户");
            }
            if (string.IsNullOrEmpty(user.Email))
            {
                return ActionResult.Faild("对应的账户没有设置邮箱");
            }
            var resetUrl = @"ResetPassword.ashx?id="; var id = IdManager.GeneralId();
            resetUrl = resetUrl + id;

            try
            {
                using (var db = NewDB)
                {
                    
                    var trans = BoxTransaction.CreateTransaction(db);
                    using (trans)
                    {
                        ConfigHelper.Set("ResetPassword", "password", "reset"+id, user.Id + "," + DateTime.Now.ToShortDateString());
                        var tpName = ConfigHelper.Get("ResetPassword", "mailTp", "RPMail", null);
                        var absUrl = Request.Url.Scheme + "://" + Request.Url.Authority + WebUtils.ResolveUrl("/Base/Resource/");
                        // The same substitution fills the subject and the body template stored
                        // under mailTp/RPMail. {UserName} falls back to LoginName when NickName is
                        // null.
                        Func<string, string> func = tp => tp.Replace("{UserName}", user.NickName ?? user.LoginName).Replace("{LoginName}", user.LoginName).Replace("{ResetUrl}", absUrl + resetUrl).Replace("{CommonUrlPrefix}", absUrl);
                        MyContext.MailSender.Send(user.Email, true, func("[BOX]密码重置"), func(tpName), new string[0]);
                        // Commit runs only after Send returns. Any exception skips it, and the
                        // catch returns the exception's message as a failure.
                        trans.Commit();
                        return ActionResult.Success(user.Email);
                    }
                }                
            }
            catch (Exception ex)
            {
                return ActionResult.Faild(ex.Message);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult Logout()
        {
            // Because it is in SysService, logout passes the login check even when no user is in
            // the session.
            AccountState.Logout();
            return ActionResult.Success();
        }
    }
}
