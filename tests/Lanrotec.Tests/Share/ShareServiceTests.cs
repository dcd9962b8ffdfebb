using System;
using System.IO;
using System.Linq;
using System.Web;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Tests.Data;
using Newtonsoft.Json.Linq;
using Xunit;
using Lanrotec.Tests.Files;
using static Lanrotec.Tests.Files.FileServiceTests;

namespace Lanrotec.Tests.Sharing
{
    /// <summary>
    /// Sharing through the Box ajax handler: admin shares his files, a second user (made through
    /// BaseCenter's UserService and the Box's UserService.SetSpaceSize) opens and saves them.
    /// </summary>
    [Collection("Database")]
    public class ShareServiceTests
    {
        /// <summary>
        /// The folder the tests create their folders under.
        /// </summary>
        const string Root = "d0996cd09b68474b0ca8a4628acce650ea";
        /// <summary>
        /// The tests show suffixed variants: ".2" after a share is deleted, ".3" after it expires,
        /// ".4" when a private share is asked for without its password.
        /// </summary>
        const string ShareError = "cpc.server.share.service.validatePassword.shareError";

        internal static void Login(string name, string password = "pw")
        {
            // Clears the session so the login starts fresh, with nothing left from the previous
            // user.
            Site.Session = null;
            Assert.True((bool)Call("SysService", "Login", "", "loginName=" + name + "&password=" + password)["success"]);
        }

        /// <summary>
        /// The second user, with a space of his own; admin is logged in afterwards.
        /// </summary>
        internal static string Li()
        {
            // Admin is logged in first, so it is still logged in both when li already exists and
            // after he is created.
            Login("admin", "admin");
            using (var db = new BoxDataEntities())
            {
                // li is created once per database and reused by every later test in the
                // collection.
                var id = db.User.Where(u => u.LoginName == "li").Select(u => u.Id).FirstOrDefault();
                if (id != null) return id;
            }
            var user = new JObject { ["LoginName"] = "li", ["NickName"] = "李四", ["OrgId"] = "4ed59940fb673b168823fa3bf6f93866", ["Password"] = "pw", ["DataRight"] = "role-normal-user", ["Status"] = 1 };
            Site.Call(new Lanrotec.BaseCenter.Services.AjaxService(), "BaseAjax.ashx", "", "method=UserService/Save&isadd=true&data=" + HttpUtility.UrlEncode(user.ToString()));
            using (var db = new BoxDataEntities())
            {
                var id = db.User.Single(u => u.LoginName == "li").Id;
                // li gets a space of his own, which SaveTo needs to put copies into.
                Assert.True((bool)Call("UserService", "SetSpaceSize", "", "UserId=" + id + "&Size=100000")["success"]);
                return id;
            }
        }

        internal static JObject Share(bool isPublic, params string[] fileIds)
        {
            return (JObject)Call("ShareService", "CreateShareLink", "", "isPublic=" + (isPublic ? "true" : "false") + "&fileIds=" + string.Join(",", fileIds))["data"];
        }

        internal static void Db(Action<BoxDataEntities> action)
        {
            using (var db = new BoxDataEntities())
            {
                action(db);
                db.SaveChanges();
            }
        }

        [Fact]
        public void SharesGiveCodesAndUrlsAndAreListedRenamedAndRevoked() { Site.Run(CreateInSite); }
        static void CreateInSite()
        {
            Login("admin", "admin");
            var a = Folder("享", Root);
            var x = FileServiceTests.Upload(a, "x.doc", 3);
            var y = FileServiceTests.Upload(a, "y.doc", 5);
            // An empty file list is rejected with an error key rather than creating an empty
            // share.
            Assert.Equal("cpc.server.share.service.createShareLink.argsError", (string)Call("ShareService", "CreateShareLink", "", "isPublic=true&fileIds=")["msg"]);
            var pub = Share(true, x.Id, y.Id);
            var code = (string)pub["code"];
            // A public code is 6 characters and has no password.
            Assert.Equal(new object[] { 6, "/s.aspx/" + code, null }, new object[] { code.Length, (string)pub["shareurl"], (string)pub["password"] });
            // the same files shared publicly again give the same share
            Assert.Equal(code, (string)Share(true, y.Id, x.Id)["code"]);
            // one file in common is not the same files
            var xz = (string)Share(true, x.Id, FileServiceTests.Upload(a, "z.doc", 1).Id)["code"];
            Assert.NotEqual(code, xz);
            // Removing xz leaves x shared by exactly pub and pri for the counts below.
            Call("ShareToService", "Delete", "", "ids=" + xz);
            var pri = Share(false, x.Id);
            var priCode = (string)pri["code"];
            // A private code is 20 characters with 'S' second; its URL uses the first 8
            // characters, and its password is 4 characters.
            Assert.Equal(new object[] { 20, 'S', "/s.aspx/" + priCode.Substring(0, 8), 4 }, new object[] { priCode.Length, priCode[1], (string)pri["shareurl"], ((string)pri["password"]).Length });
            Assert.True((bool)Call("ShareService", "SetNeedLogin", "&code=" + code, "needLogin=true")["success"]);
            using (var db = new BoxDataEntities())
            {
                // x is in pub and pri (2), y only in pub (1); xz no longer counts once deleted.
                Assert.Equal(new[] { 2, 1 }, new[] { x.Id, y.Id }.Select(i => db.SpaceFile.Single(f => f.Id == i).ShareCount));
                // The title is the first file's name with the file count appended. Size 8 = 3 + 5
                // bytes.
                Assert.Equal(new object[] { "x.doc(2)", 8L, true }, db.Share.Where(s => s.FetchCode == code).Select(s => new { s.Title, s.Size, s.NeedLogin }).AsEnumerable().SelectMany(s => new object[] { s.Title, s.Size, s.NeedLogin }));
            }
            // my shares: paged, sorted, searched
            var page = Call("ShareToService", "PageData", "&start=0&limit=1&sort=Size&dir=asc", "fileId=" + x.Id);
            // Both shares holding x; sorted by Size ascending, the 3-byte private one comes first
            // within limit 1.
            Assert.Equal(2, (int)page["total"]);
            Assert.Equal(new object[] { priCode, 32 }, new object[] { (string)page["rows"].Single()["id"], (int)page["rows"][0]["type"] });
            // The row name for a private share carries its password.
            Assert.Contains("访问密码：" + pri["password"], (string)page["rows"][0]["name"]);
            // Only pub's title "x.doc(2)" contains "(2)".
            Assert.Equal(new[] { code }, Call("ShareToService", "PageData", "&start=0&limit=9", "key=(2)")["rows"].Select(r => (string)r["id"]));
            // A name of only whitespace counts as empty.
            Assert.Equal("名称不能为空", (string)Call("ShareToService", "Rename", "", "ids=" + code + "&name= ")["msg"]);
            Call("ShareToService", "Rename", "", "ids=" + code + "&name=两份");
            Assert.Equal("两份", (string)Call("ShareToService", "PageData", "&start=0&limit=9", "key=两")["rows"].Single()["name"]);
            Assert.True((bool)Call("ShareToService", "Delete", "", "ids=" + code)["success"]);
            // Filtering by several file ids returns the shares holding any of them; only pri is
            // left.
            Assert.Equal(new[] { priCode }, Call("ShareToService", "PageData", "&start=0&limit=9", "fileId=" + x.Id + "," + y.Id)["rows"].Select(r => (string)r["id"]));
            using (var db = new BoxDataEntities())
                Assert.Equal(new[] { 1, 0 }, new[] { x.Id, y.Id }.Select(i => db.SpaceFile.Single(f => f.Id == i).ShareCount));
            Assert.Equal(ShareError + ".2", (string)Call("ShareService", "GetById", "&code=" + code)["msg"]);
        }

        [Fact]
        public void PublicSharesStandInTheSquare() { Site.Run(SquareInSite); }
        static void SquareInSite()
        {
            Login("admin", "admin");
            var a = Folder("广场", Root);
            var pub = (string)Share(true, FileServiceTests.Upload(a, "square.doc", 1).Id)["code"];
            var pri = (string)Share(false, FileServiceTests.Upload(a, "hidden.doc", 1).Id)["code"];
            Li();
            Login("li");
            // li sees admin's public share but not the private one.
            var rows = Call("FromShareService", "PageData", "&start=0&limit=50&sort=title&dir=asc")["rows"];
            Assert.Contains(pub, rows.Select(r => (string)r["id"]));
            Assert.DoesNotContain(pri, rows.Select(r => (string)r["id"]));
            var row = Call("FromShareService", "PageData", "&start=0&limit=5", "key=square")["rows"].Single();
            Assert.Equal(new object[] { "管理员", 32 }, new object[] { (string)row["user"], (int)row["type"] });
        }

        [Fact]
        public void AShareIsBrowsedOnlyInsideItsSubtreeAndItsFilesSavedWithTheirChildren() { Site.Run(BrowseInSite); }
        static void BrowseInSite()
        {
            Login("admin", "admin");
            var a = Folder("浏览", Root);
            var sub = Folder("sub", a);
            var inner = Folder("inner", sub);
            var f = FileServiceTests.Upload(inner, "deep.doc", 7);
            var outside = FileServiceTests.Upload(a, "outside.doc", 2);
            var code = (string)Share(true, sub)["code"];
            var liId = Li();
            Login("li");
            // The share's top level is the shared folder itself, not its parent.
            Assert.Equal(new[] { "sub" }, Names(Call("ViewShareService", "PageData", "&code=" + code + "&start=0&limit=9")));
            Assert.Equal(new[] { "deep.doc" }, Names(Call("ViewShareService", "PageData", "&code=" + code + "&start=0&limit=9", "parentId=" + inner)));
            // Its parent lies outside the shared subtree, so listing it returns nothing.
            Assert.Empty(Names(Call("ViewShareService", "PageData", "&code=" + code + "&start=0&limit=9", "parentId=" + a)));
            Assert.Equal(new object[] { "deep.doc", 7 }, new object[] { (string)Call("ShareService", "GetFileInfo", "&code=" + code + "&fileId=" + f.Id)["data"]["name"], (int)Call("ShareService", "GetFileInfo", "&code=" + code + "&fileId=" + f.Id)["data"]["size"] });
            Assert.Equal("【" + outside.Id + "】没有权限或不存在，操作无效。", (string)Call("ShareService", "GetFileInfo", "&code=" + code + "&fileId=" + outside.Id)["msg"]);
            // A file outside the subtree is refused both for viewing and for saving.
            Assert.Equal("【" + outside.Id + "】没有权限或不存在，操作无效。", (string)Call("ViewShareService", "SaveTo", "&code=" + code, "ids=" + outside.Id)["msg"]);
            // saved into li's root folder: the folder with its children, as li's files
            Assert.True((bool)Call("ViewShareService", "SaveTo", "&code=" + code, "folderId=fs_space")["success"]);
            using (var db = new BoxDataEntities())
            {
                var space = db.UserSpace.Single(u => u.UserId == liId).SpaceId;
                var copy = db.SpaceFile.Where(m => m.SpaceID == space && m.Name == "deep.doc").Select(m => new { m.UserId, m.FileId, m.Extension, Parent = db.SpaceFile.FirstOrDefault(p => p.Id == m.ParentId) }).Single();
                // The copy points to the same stored file (same FileId) under li's user. Its
                // parent folder's size is its child's 7 bytes.
                Assert.Equal(new object[] { liId, f.FileId, ".doc", "inner", 7L }, new object[] { copy.UserId, copy.FileId, copy.Extension, copy.Parent.Name, copy.Parent.Size });
                Assert.Equal("sub", db.SpaceFile.Single(m => m.Id == copy.Parent.ParentId).Name);
                // Saving charges the 7 bytes to li's space.
                Assert.Equal(7L, db.Space.Single(s => s.Id == space).Used);
                Assert.Equal(1, db.Log.Count(l => l.InfoId == code && l.Action == ActionTypes.SaveTo));
            }
        }

        [Fact]
        public void APrivateShareOpensWithItsPasswordAndExpiredOrUnknownSharesAreRefused() { Site.Run(PasswordInSite); }
        static void PasswordInSite()
        {
            Login("admin", "admin");
            var f = FileServiceTests.Upload(Folder("私", Root), "p.doc", 1);
            var pri = Share(false, f.Id);
            var code = (string)pri["code"];
            var prefix = code.Substring(0, 8);
            Li();
            Login("li");
            // Without the password, the prefix is refused in the same way by all three services.
            Assert.Equal(ShareError + ".4", (string)Call("ShareService", "ValidatePassword", "", "id=" + prefix + "&password=nope")["msg"]);
            Assert.Equal(ShareError + ".4", (string)Call("ShareService", "GetById", "&code=" + prefix)["msg"]);
            Assert.Equal(ShareError + ".4", (string)Call("ViewShareService", "PageData", "&code=" + prefix + "&start=0&limit=9")["msg"]);
            // An upper-cased password with a trailing space still opens the share. The reply gives
            // the full code and its URL.
            var opened = Call("ShareService", "ValidatePassword", "", "id=" + prefix + "&password=" + ((string)pri["password"]).ToUpper() + " ")["data"];
            Assert.Equal(new[] { code, "/s.aspx/" + code }, new[] { (string)opened["code"], (string)opened["shareurl"] });
            var share = Call("ShareService", "GetById", "&code=" + code)["data"];
            // li didn't create it, and download is off by default.
            Assert.Equal(new object[] { "p.doc", "管理员", false, false }, new object[] { (string)share["files"].Single()["name"], (string)share["user"], (bool)share["iscreated"], (bool)share["candown"] });
            // The password may also be passed straight to GetById with the prefix.
            Assert.Equal("p.doc", (string)Call("ShareService", "GetById", "&code=" + prefix, "password=" + pri["password"])["data"]["title"]);
            // An end time a minute in the past makes the share expired for every service.
            Db(db => db.Share.Single(s => s.FetchCode == code).EndTime = DateTime.Now.AddMinutes(-1));
            Assert.Equal(ShareError + ".3", (string)Call("ShareService", "GetById", "&code=" + code)["msg"]);
            Assert.Equal(ShareError + ".3", (string)Call("ViewShareService", "SaveTo", "&code=" + code)["msg"]);
            // An unknown code gets the bare key with no suffix.
            Assert.Equal(ShareError, (string)Call("ShareService", "GetById", "&code=NOSUCH")["msg"]);
        }

        [Fact]
        public void PraisesAndCommentsAreCounted() { Site.Run(PraiseInSite); }
        static void PraiseInSite()
        {
            Login("admin", "admin");
            var code = (string)Share(true, FileServiceTests.Upload(Folder("赞", Root), "c.doc", 1).Id)["code"];
            Assert.Equal(1, (int)Call("ShareService", "Praise", "&code=" + code)["data"]);
            // A second praise by the same user does not count again.
            Assert.Equal(1, (int)Call("ShareService", "Praise", "&code=" + code)["data"]);
            Assert.True((bool)Call("ShareService", "GetById", "&code=" + code)["data"]["praised"]);
            Li();
            Login("li");
            Assert.Equal(2, (int)Call("ShareService", "Praise", "&code=" + code)["data"]);
            // Unpraising removes only li's praise.
            Assert.Equal(1, (int)Call("ShareService", "UnPraise", "&code=" + code)["data"]);
            var comment = Call("ShareService", "Comment", "&code=" + code, "content=好")["data"];
            Assert.Equal("李四", (string)comment["nickname"]);
            using (var db = new BoxDataEntities())
            {
                Assert.Equal(new[] { "好" }, db.Comment.Where(c => c.InfoType == "Share" && c.InfoId == code && c.State == 1).Select(c => c.Content).ToArray());
                Assert.Equal(1, db.Log.Count(l => l.InfoType == "Share" && l.InfoId == code && l.Action == "Comment"));
            }
            Login("admin", "admin");
            // admin, though the sharer, deletes 0 comments: only the author's delete counts.
            Assert.Equal(0, (int)Call("CommentService", "Delete", "&c_id=" + comment["id"])["data"]);
            Login("li");
            Assert.Equal(1, (int)Call("CommentService", "Delete", "&c_id=" + comment["id"])["data"]);
            using (var db = new BoxDataEntities())
                Assert.Equal(new[] { 0, 0 }, new[] { db.Comment.Count(c => c.InfoId == code), db.Log.Count(l => l.InfoId == code && l.Action == "Comment") });
        }

        [Fact]
        public void AShareIsMailedSentToUsersAndItsFilesUnshared() { Site.Run(SendInSite); }
        static void SendInSite()
        {
            // Li() leaves admin logged in, so the folders and shares below are admin's.
            var liId = Li();
            var a = Folder("送", Root);
            var sub = Folder("sub", a);
            var f = FileServiceTests.Upload(sub, "s.doc", 1);
            var pri = Share(false, sub);
            var code = (string)pri["code"];
            var both = (string)Share(true, sub, FileServiceTests.Upload(a, "t.doc", 1).Id)["code"];
            // mail: the body must carry the code and the password
            var mail = Directory.CreateDirectory("/var/lib/lanrotec/mail");
            // One second back covers the file time's resolution when finding the new mail.
            var before = DateTime.Now.AddSeconds(-1);
            // A body with the code but not the password is rejected.
            Assert.Equal("cpc.server.share.service.sendMail.argsError.2", (string)Call("ShareService", "SendNotifyMail", "&code=" + code, "toEmails=li@localhost&subject=s&body=" + code)["msg"]);
            Assert.True((bool)Call("ShareService", "SendNotifyMail", "&code=" + code, "toEmails=li@localhost&subject=s&body=" + code + "+" + pri["password"])["success"]);
            // The mail is written as a .eml file in this folder; the one for this recipient is
            // removed so later runs find only their own.
            mail.GetFiles("*.eml").Single(m => m.LastWriteTime >= before && System.IO.File.ReadAllText(m.FullName).Contains("li@localhost")).Delete();
            // only to the users it is sent to
            Assert.True((bool)Call("ShareService", "SetPower", "&code=" + code, "power=" + (int)(SharePower.ToPerson | SharePower.Download))["success"]);
            Login("li");
            // With ToPerson set, li is refused until the share is sent to him.
            Assert.Equal("管理员未将该资源分享给你，你可以和他联系。", (string)Call("ShareService", "GetById", "&code=" + code)["msg"]);
            // Only the sharer may send the share on.
            Assert.Equal("cpc.server.share.service.validatePassword.shareError", (string)Call("ShareService", "SendToUsers", "&code=" + code, "userNames=li")["msg"]);
            // nor may he change the share or share the sharer's files himself
            Assert.Equal(ShareError, (string)Call("ShareService", "SetNeedLogin", "&code=" + code, "needLogin=true")["msg"]);
            Assert.Equal("【" + f.Id + "】没有权限或不存在，操作无效。", (string)Call("ShareService", "CreateShareLink", "", "isPublic=true&fileIds=" + f.Id)["msg"]);
            Login("admin", "admin");
            // A list where every name is unknown is an error. A mixed list succeeds and reports
            // each name as sent or failed.
            Assert.Equal("用户不存在", (string)Call("ShareService", "SendToUsers", "&code=" + code, "userNames=nobody")["msg"]);
            var sent = Call("ShareService", "SendToUsers", "&code=" + code, "userNames=li,nobody")["data"];
            Assert.Equal(new[] { "li", "nobody" }, new[] { (string)sent["success"].Single(), (string)sent["fail"].Single() });
            Assert.Equal("李四", (string)Call("ShareService", "GetTargets", "&code=" + code)["data"].Single()["name"]);
            Login("li");
            Assert.True((bool)Call("ShareService", "GetById", "&code=" + code)["data"]["candown"]);
            Assert.Equal(new[] { code }, Call("ShareService", "GetShares", "&start=0&limit=9")["rows"].Select(r => (string)r["id"]));
            // cancelling the folder's sharing dissolves the share that held only it
            Login("admin", "admin");
            // Cancelling sub's sharing deletes the share that held only sub and resets its
            // NeedLogin flag. `both` stays, holding t.doc alone.
            Assert.True((bool)Call("ShareService", "CancelAll", "", "ids=" + sub)["success"]);
            using (var db = new BoxDataEntities())
            {
                Assert.Equal(new[] { (int)InfoStatus.Deleted, (int)InfoStatus.Normal }, new[] { code, both }.Select(c => db.Share.Single(s => s.FetchCode == c).Status));
                Assert.False(db.Share.Single(s => s.FetchCode == code).NeedLogin);
                Assert.Equal(new[] { 0, 0 }, new[] { sub, f.Id }.Select(i => db.SpaceFile.Single(m => m.Id == i).ShareCount));
                Assert.Equal(1, db.ShareFile.Count(s => s.FetchCode == both));
            }
        }

        [Fact]
        public void TheShareCheckAsksForLoginTargetsAndTheFullCode() { Site.Run(CheckInSite); }
        static void CheckInSite()
        {
            Login("admin", "admin");
            var f = FileServiceTests.Upload(Folder("查", Root), "q.doc", 1);
            var pub = (string)Share(true, f.Id)["code"];
            var pri = Share(false, f.Id);
            Site.Session = null;
            // IsChecked reads the current request's session; here it is an anonymous one.
            Site.Request("s.aspx");
            Assert.Equal(ShareCheckResult.Success, ShareServiceBase.IsChecked(pub, 0));
            // The power flags ByLogin and ToPerson both require a logged-in user.
            Assert.Equal(ShareCheckResult.NoLogin, ShareServiceBase.IsChecked(pub, (int)SharePower.ByLogin));
            Assert.Equal(ShareCheckResult.NoLogin, ShareServiceBase.IsChecked(pub, (int)SharePower.ToPerson));
            Db(db => db.Share.Single(s => s.FetchCode == pub).NeedLogin = true);
            // The share's own NeedLogin flag requires login even with no power flags.
            Assert.Equal(ShareCheckResult.NoLogin, ShareServiceBase.IsChecked(pub, 0));
            using (var db = new BoxDataEntities())
            {
                // a public code is never taken as the prefix of a private one
                var prefix = ((string)pri["code"]).Substring(0, 8);
                Assert.Equal((string)pri["code"], ShareServiceBase.GetShare(db, prefix).FetchCode);
                // A shortened public code matches no share.
                Assert.Null(ShareServiceBase.GetShare(db, pub.Substring(0, 4)));
                string message;
                // A private share found by its prefix without a password needs the password. A
                // NeedLogin share with no session gets NoLogin and a message.
                Assert.Equal(ShareCheckResult.NeedPassword, ShareServiceBase.Check(db, ShareServiceBase.GetShare(db, prefix), prefix, null, out message));
                Assert.Equal(ShareCheckResult.NoLogin, ShareServiceBase.Check(db, ShareServiceBase.GetShare(db, pub), pub, null, out message));
                Assert.Equal("您未登录或者登录超时，请重新登录", message);
            }
        }
    }
}
