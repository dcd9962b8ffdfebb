using System;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Compilation;
using System.Web.UI;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Box.Portal.portal.controls;
using Xunit;
using static Lanrotec.Tests.Files.FileServiceTests;
using static Lanrotec.Tests.Sharing.ShareServiceTests;

namespace Lanrotec.Tests.Portal
{
    /// <summary>
    /// The portal's pages (web/*.aspx, web/portal/controls/*.ascx over Lanrotec.Box.Portal's code-behind), compiled and
    /// run by the ASP.NET page machinery of the hosted site.
    /// </summary>
    [Collection("Database")]
    public class PortalTests
    {
        /// <summary>
        /// The folder the tests create their folders under, shared with the share tests.
        /// </summary>
        const string Root = "d0996cd09b68474b0ca8a4628acce650ea";
        static Page page;

        /// <summary>
        /// Runs a page for a request to its path with the path info (s.aspx/CODE) and returns its HTML.
        /// </summary>
        static string Render(string path, string query = "", string form = null)
        {
            // Compiles only the part up to and including ".aspx" (its 5 characters); for
            // "s.aspx/CODE" the rest is path info. The instance is kept in page so tests can
            // inspect its controls afterwards.
            page = (Page)BuildManager.CreateInstanceFromVirtualPath("~/" + path.Substring(0, path.IndexOf(".aspx") + 5), typeof(Page));
            return Site.Call(new Pipeline(), path, query, form);
        }

        /// <summary>
        /// The page as the pipeline runs it: Response.End (a redirect) ends the page.
        /// </summary>
        class Pipeline : IHttpHandler
        {
            public bool IsReusable { get { return false; } }
            public void ProcessRequest(HttpContext context)
            {
                // Puts the context in the timeout-possible state the real pipeline sets up.
                // Response.End then ends the page as it would in the site.
                typeof(HttpContext).GetMethod("BeginTimeoutPossible", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(context, null);
                page.ProcessRequest(context);
            }
        }

        static string Redirected { get { return HttpContext.Current.Response.RedirectLocation; } }

        /// <summary>
        /// li's shares for the lists: 41 public, one private (removed by Removed, so that li's shares stay his own for the other tests).
        /// </summary>
        static string LiShares()
        {
            var liId = Li();
            Db(db =>
            {
                // 42 shares a minute apart from yesterday: PAGE00–PAGE40 are public, and the 42nd
                // (i = 41, code PAGEPV) is private. 翻页40 is the newest, and 41 public results run
                // onto a second page holding 翻页0.
                for (int i = 0; i < 42; i++)
                    db.Share.AddObject(new Share { FetchCode = i == 41 ? "PAGEPV" : "PAGE" + i.ToString("00"), ShareUserId = liId, Title = "翻页" + i, IsPublic = i < 41, Status = 1, Time = DateTime.Now.AddDays(-1).AddMinutes(i) });
            });
            // Li() leaves admin logged in; clearing the session renders the pages for an anonymous
            // visitor.
            Site.Session = null;
            return liId;
        }

        static void Removed()
        {
            // The "PAGE" prefix also catches PAGEPV, so the private share is removed as well.
            Db(db => db.Share.Where(s => s.FetchCode.StartsWith("PAGE")).ToList().ForEach(db.Share.DeleteObject));
        }

        [Fact]
        public void TheIndexShowsTheNewestAndHottestSharesAndTopSharers() { Site.Run(IndexInSite); }
        static void IndexInSite()
        {
            Login("admin", "admin");
            var hot = (string)Share(true, Folder("热门", Root))["code"];
            Call("ShareService", "Praise", "&code=" + hot);
            Call("ShareService", "Comment", "&code=" + hot, "content=1");
            Call("ShareService", "Comment", "&code=" + hot, "content=2");
            var newest = (string)Share(true, Folder("最新", Root))["code"];
            Assert.Contains(">最新</a>", Render("index.aspx"));
            var content = (IndexContent)page.FindControl("indexContent");
            Assert.Equal(new[] { newest, hot }, new[] { content.NewShares[0].FetchCode, content.HotShares[0].FetchCode });
            Assert.Equal(new object[] { "热门", "/s.aspx/" + hot }, new object[] { content.Slides[0].Title, content.Slides[0].Url });
            // At least 2, not exactly 2, since other tests in the collection may have added admin
            // shares.
            Assert.Contains(content.TopUsers, u => u.Key.LoginName == "admin" && u.Value >= 2);
        }

        [Fact]
        public void ASharePageShowsTheShareAsksItsPasswordAndSendsToLogin() { Site.Run(ShareInSite); }
        static void ShareInSite()
        {
            Login("admin", "admin");
            var a = Folder("页", Root);
            var code = (string)Share(true, Upload(a, "页.doc", 3).Id)["code"];
            Db(db => db.Share.Single(s => s.FetchCode == code).Summary = "<i>说明</i>");
            Call("ShareService", "Comment", "&code=" + code, "content=好看");
            Call("ShareService", "SetPower", "&code=" + code, "power=" + (int)SharePower.Comment);
            var pri = Share(false, a);
            // A private share is opened by the first 8 characters of its code plus the password.
            var prefix = ((string)pri["code"]).Substring(0, 8);
            var byLogin = (string)Share(true, Folder("登录可见", Root))["code"];
            Call("ShareService", "SetNeedLogin", "&code=" + byLogin, "needLogin=true");
            Site.Session = null;
            var html = Render("s.aspx/" + code);
            // The summary is shown HTML-encoded, not as markup.
            foreach (var part in new[] { "<h2>页.doc</h2>", ">管理员</a>", "评论 1 ·", "&lt;i&gt;说明&lt;/i&gt;", "<td>页.doc</td><td>3 字节", "：好看</li>" })
                Assert.Contains(part, html);
            Assert.Contains("name=\"password\"", Render("s.aspx/" + prefix));
            Assert.Contains("提取密码错误", Render("s.aspx/" + prefix, "", "password=nope"));
            Assert.Contains("<h2>页</h2>", Render("s.aspx/" + prefix, "", "password=" + pri["password"]));
            // This share needs login, and the visitor is anonymous at this point.
            Render("s.aspx/" + byLogin);
            Assert.StartsWith("/login.aspx?ReturnUrl=", Redirected);
            Assert.Contains("分享不存在、已失效或已过期", Render("s.aspx/NOSUCH"));
            // a visit is counted when the visitor is logged in
            Assert.Contains("浏览 0 ·", html);
            Login("admin", "admin");
            Assert.Contains("浏览 1 ·", Render("s.aspx/" + code));
        }

        [Fact]
        public void SearchListsSharesByKeywordAndUserNameOverPages() { Site.Run(SearchInSite); }
        static void SearchInSite()
        {
            LiShares();
            var html = Render("search.aspx", "key=翻页");
            Assert.Contains("共找到 41 个分享", html);
            // The next-page link carries the key as lower-case UTF-8 percent escapes.
            Assert.Contains("href=\"search.aspx/2?key=%e7%bf%bb%e9%a1%b5\">下一页", html);
            Assert.Contains(">翻页0</a>", Render("search.aspx/2", "key=翻页"));
            // The key also matches the sharer's login name.
            Assert.Contains(">翻页40</a>", Render("search.aspx", "key=li"));
            Removed();
        }

        [Fact]
        public void AUsersSharePageListsHisPublicShares() { Site.Run(UserShareInSite); }
        static void UserShareInSite()
        {
            var liId = LiShares();
            Render("u-share.aspx/id-" + liId);
            // An id-form address redirects to the login-name form.
            Assert.Equal("/u-share.aspx/li", Redirected);
            var html = Render("u-share.aspx/li");
            Assert.Contains("李四的分享", html);
            Assert.Contains(">翻页40</a>", html);
            // The private 42nd share never appears on his public page.
            Assert.DoesNotContain(">翻页41</a>", html);
            Assert.Contains(">翻页0</a>", Render("u-share.aspx/li/2"));
            Removed();
        }

        [Fact]
        public void LogoutEndsTheSessionAndReturnsToALocalPage() { Site.Run(LogoutInSite); }
        static void LogoutInSite()
        {
            Login("admin", "admin");
            Render("UserCenter/Logout.aspx", "to=/search.aspx");
            Assert.Equal(new object[] { true, "/search.aspx" }, new object[] { Site.Session.IsAbandoned, Redirected });
            Render("UserCenter/Logout.aspx", "to=http://evil.example/");
            // An off-site target falls back to the login page instead of being followed.
            Assert.Equal("/login.aspx", Redirected);
        }

        [Fact]
        public void ToFramesTheGivenAddress() { Site.Run(ToInSite); }
        static void ToInSite()
        {
            // The whole query string is the URL-encoded address, with no parameter name.
            Assert.Contains("<iframe src=\"/lanrotec.box/x.htm?a\"", Render("to.aspx", "%2Flanrotec.box%2Fx.htm%3Fa"));
        }

        [Fact]
        public void TheUserSettingPageHasItsForm() { Site.Run(SettingInSite); }
        static void SettingInSite()
        {
            Assert.Contains("id=\"form1\"", Render("user/setting.aspx"));
        }
    }
}
