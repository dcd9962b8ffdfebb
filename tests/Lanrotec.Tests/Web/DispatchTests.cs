using Lanrotec.Box.Services;
using Lanrotec.Tests.Data;
using Xunit;

namespace Lanrotec.Tests.Web
{
    /// <summary>
    /// How the Box ajax handlers find the service and method, refuse a visitor who is not logged
    /// in, and write results and errors.
    /// </summary>
    [Collection("Database")]
    public class DispatchTests
    {
        [Fact]
        public void LoginThenServiceCallThenLogout() { Site.Run(LoginThenServiceCallThenLogoutInSite); }
        static void LoginThenServiceCallThenLogoutInSite()
        {
            // A visitor who is not logged in gets a script that sends the top frame to the login
            // page.
            Assert.Contains("top.location.href='/login.aspx'", Site.Call(new AjaxService(), "Ajax.ashx", "service=UserService&method=GetLoginInfo"));
            Assert.Equal("{\"msg\":\"密码错误\",\"success\":false}", Site.Call(new AjaxService(), "Ajax.ashx", "service=SysService&method=Login", "loginName=admin&password=x"));
            // Service and method names are matched without regard to case.
            Assert.Equal("{\"msg\":null,\"success\":true,\"data\":true}", Site.Call(new AjaxService(), "Ajax.ashx", "service=sysservice&method=login", "loginName=admin&password=admin"));
            // The AjaxR and AjaxS handlers see the same session login.
            var info = Site.Call(new AjaxRService(), "AjaxR.ashx", "service=UserService&method=GetLoginInfo");
            Assert.Contains("\"loginname\":\"admin\"", info);
            Assert.Contains("\"orgname\":\"默认组织\"", info);
            // 10737418240 = 10 × 1024³, admin's space size.
            Assert.Contains("\"spacesize\":10737418240", info);
            Assert.Contains("\"loginname\":\"admin\"", Site.Call(new AjaxSService(), "AjaxS.ashx", "service=UserService&method=GetLoginInfo"));
            Site.Call(new AjaxService(), "Ajax.ashx", "service=SysService&method=Logout");
            Assert.Contains("/login.aspx", Site.Call(new AjaxService(), "Ajax.ashx", "service=UserService&method=GetLoginInfo"));
        }

        [Fact]
        public void UnknownServiceOrMethodAndErrorsAreWrittenAsFailures() { Site.Run(UnknownServiceOrMethodAndErrorsAreWrittenAsFailuresInSite); }
        static void UnknownServiceOrMethodAndErrorsAreWrittenAsFailuresInSite()
        {
            // A bare service name is looked up in the Lanrotec.Box.Services namespace.
            Assert.Equal("{\"msg\":\"服务不存在：Lanrotec.Box.Services.NoSuch\",\"success\":false}", Site.Call(new AjaxService(), "Ajax.ashx", "service=NoSuch&method=X"));
            Assert.Equal("{\"msg\":\"方法不存在：NoSuch\",\"success\":false}", Site.Call(new AjaxService(), "Ajax.ashx", "service=SysService&method=NoSuch"));
            // an exception in the service becomes a failure with its message
            Assert.StartsWith("{\"msg\":\"Object reference not set", Site.Call(new AjaxService(), "Ajax.ashx", "service=SysService&method=Login", "password=x"));
            // a string result is written as it is
            Assert.Equal("无效重置ID", Site.Call(new AjaxService(), "Ajax.ashx", "service=SysService&method=ResetPassword&id=none"));
        }

        [Fact]
        public void SysAndClientHandlersNameTheServiceTheirWay() { Site.Run(SysAndClientHandlersNameTheServiceTheirWayInSite); }
        static void SysAndClientHandlersNameTheServiceTheirWayInSite()
        {
            // Without a login, the client handler answers with an HTML message rather than JSON.
            Assert.Contains("你好，请<a href='/login.aspx'>重新登录</a>", Site.Call(new Lanrotec.Box.ClientServices.AjaxService(), "ClientAjax.ashx", "$c=Sys&$m=Logout"));
            // the method is the file name, the class is always SysService; the client login adds the user
            var login = Site.Call(new Lanrotec.Box.ClientServices.AjaxSysService(), "Base/Resource/Login.ashx", "", "loginName=admin&password=admin");
            Assert.Contains("\"user\":{\"id\":\"" + DatabaseFixture.AdminId + "\",\"loginname\":\"admin\"", login);
            Assert.DoesNotContain("password", login);
            Assert.Equal("{\"msg\":null,\"success\":true,\"data\":null}", Site.Call(new Lanrotec.Box.ClientServices.AjaxService(), "ClientAjax.ashx", "$c=Sys&$m=Logout"));
            Assert.Equal("{\"msg\":null,\"success\":true,\"data\":true}", Site.Call(new AjaxSysService(), "AjaxSys.ashx", "fn=SysService.Login", "loginName=admin&password=admin"));
        }

        [Fact]
        public void PasswordResetMailCarriesALinkThatLogsIn() { Site.Run(PasswordResetMailCarriesALinkThatLogsInInSite); }
        static void PasswordResetMailCarriesALinkThatLogsInInSite()
        {
            // Mail goes to .eml files in this folder. The one-second margin keeps a file written
            // within this test from being missed when file times are coarse.
            var mail = System.IO.Directory.CreateDirectory("/var/lib/lanrotec/mail");
            var before = System.DateTime.Now.AddSeconds(-1);
            Assert.Equal("{\"msg\":\"没有找到对应邮箱的账户\",\"success\":false}", Site.Call(new AjaxService(), "Ajax.ashx", "service=SysService&method=ApplyResetPassword", "email=nobody@localhost"));
            Assert.Contains("\"success\":true", Site.Call(new AjaxService(), "Ajax.ashx", "service=SysService&method=ApplyResetPassword", "email=admin@localhost"));
            var sent = System.Linq.Enumerable.Single(mail.GetFiles("*.eml"), f => f.LastWriteTime >= before);
            // The mail body is the block after the first blank line, Base64-encoded.
            var body = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(System.Text.RegularExpressions.Regex.Split(System.IO.File.ReadAllText(sent.FullName), "\r?\n\r?\n")[1].Replace("\r", "").Replace("\n", "")));
            var id = System.Text.RegularExpressions.Regex.Match(body, "ResetPassword.ashx\\?id=(\\w+)").Groups[1].Value;
            // Dropping the session makes sure any login afterwards comes from the reset link
            // alone.
            Site.Session = null;
            // The reset redirects, which aborts the thread; ResetAbort lets the test go on.
            try { Site.Call(new Lanrotec.Box.ClientServices.AjaxSysService(), "Base/Resource/ResetPassword.ashx", "id=" + id); }
            catch (System.Threading.ThreadAbortException) { System.Threading.Thread.ResetAbort(); }
            Assert.Contains("\"loginname\":\"admin\"", Site.Call(new AjaxService(), "Ajax.ashx", "service=UserService&method=GetLoginInfo"));
            // A reset id logs in only once.
            Assert.Equal("无效重置ID", Site.Call(new Lanrotec.Box.ClientServices.AjaxSysService(), "Base/Resource/ResetPassword.ashx", "id=" + id));
        }
    }
}
