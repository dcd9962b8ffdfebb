using System;
using System.Linq;
using System.Threading;
using System.Web;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Tests.Data;
using Newtonsoft.Json.Linq;
using Xunit;
using static Lanrotec.Tests.Admin.AdminTests;

namespace Lanrotec.Tests.Admin
{
    /// <summary>
    /// The other Box services as the seeded administrator: logs, charts, the user picker, spaces,
    /// user scripts, online apps, version, help, licence end check, plugin script.
    /// </summary>
    [Collection("Database")]
    public class BoxServicesTests
    {
        [Fact]
        public void LogsAreFilteredByActionFileTimeAndPath() { Site.Run(LogsAreFilteredByActionFileTimeAndPathInSite); }
        static void LogsAreFilteredByActionFileTimeAndPathInSite()
        {
            var a = IdManager.FileId();
            // Two logs go on file a under /logs/ and one goes on another file under /other/. The
            // filters below must tell these apart.
            LogServiceBase.AddLog(DataTypes.SpaceFile, a, ActionTypes.FileUpload, DatabaseFixture.AdminId, "/logs/a.txt");
            LogServiceBase.AddLog(DataTypes.SpaceFile, a, ActionTypes.FileDownload, DatabaseFixture.AdminId, "/logs/a.txt");
            LogServiceBase.AddLog(DataTypes.SpaceFile, IdManager.FileId(), ActionTypes.FileUpload, DatabaseFixture.AdminId, "/other/b.txt");
            Login();
            Func<string, string, JArray> rows = (method, query) => (JArray)Json("LogService", method, null, query + "&start=0&limit=10")["rows"];
            // Only the upload of a matches; the download and the upload under /other/ do not.
            var upload = rows("Upload", "&filePath=/logs/").Single();
            Assert.Equal(a + ":管理员", upload["infoid"] + ":" + upload["username"]);
            // Sorted here, so the order the service returns does not matter.
            Assert.Equal(new[] { "FileDownload", "FileUpload" }, rows("FileAction", "&fileId=" + a).Select(r => (string)r["action"]).OrderBy(x => x));
            // The "s" format gives yyyy-MM-ddTHH:mm:ss.
            Assert.Equal(2, rows("AllAction", "&filePath=/logs/&startTime=" + DateTime.Now.AddMinutes(-5).ToString("s")).Count);
            Assert.Empty(rows("AllAction", "&filePath=/logs/&endTime=" + DateTime.Now.AddDays(-1).ToString("s")));
            // deleteNearMinutes replaces only the log within the window; a month-old one stays
            var c = IdManager.FileId();
            using (var db = new BoxDataEntities())
            {
                // Inserted directly to get a time 30 days back, well outside the 5-minute window.
                db.Log.AddObject(new Log { Id = IdManager.GeneralId(), InfoType = DataTypes.SpaceFile, InfoId = c, Action = ActionTypes.FileOpen, UserId = DatabaseFixture.AdminId, Remark = "old", Time = DateTime.Now.AddDays(-30), IsValid = true });
                db.SaveChanges();
            }
            LogServiceBase.AddLog(DataTypes.SpaceFile, c, ActionTypes.FileOpen, DatabaseFixture.AdminId, "1", deleteNearMinutes: 5);
            // This removes log "1", written less than 5 minutes earlier, and leaves "old".
            LogServiceBase.AddLog(DataTypes.SpaceFile, c, ActionTypes.FileOpen, DatabaseFixture.AdminId, "2", deleteNearMinutes: 5);
            using (var db = new BoxDataEntities())
                Assert.Equal(new[] { "old", "2" }, db.Log.Where(l => l.InfoId == c).OrderBy(l => l.Time).Select(l => l.Remark).ToArray());
        }

        [Fact]
        public void UsageStatisticsAndChartsCountFilesAndLogs() { Site.Run(UsageStatisticsAndChartsCountFilesAndLogsInSite); }
        static void UsageStatisticsAndChartsCountFilesAndLogsInSite()
        {
            // The root folder id of a space is "d0" followed by the space id without its first two
            // characters.
            var file = new SpaceFile { Id = IdManager.FileId(), Name = "chart.txt", SpaceID = DatabaseFixture.SpaceId, ParentId = "d0" + DatabaseFixture.SpaceId.Substring(2),
                Type = 1, State = 1, Size = 5, Time = DateTime.Now, Version = DateTime.Now, ContentVersion = DateTime.Now, UserId = DatabaseFixture.AdminId };
            using (var db = new BoxDataEntities())
            {
                db.SpaceFile.AddObject(file);
                db.SaveChanges();
            }
            LogServiceBase.AddLog(DataTypes.SpaceFile, file.Id, ActionTypes.FileDownload, DatabaseFixture.AdminId, null);
            LogServiceBase.AddLog(DataTypes.SpaceFile, file.Id, ActionTypes.FileUpload, DatabaseFixture.AdminId, null);
            Login();
            var stat = Json("ChartService", "Statistics")["data"];
            // These are at least 1 because other tests in the shared database add files and logs
            // too.
            Assert.True((int)stat["filedaycounts"].Single(d => (int)d["day"] == DateTime.Now.Day)["count"] >= 1);
            Assert.True((int)stat["downloadmonthcounts"].Single(d => (int)d["month"] == DateTime.Now.Month)["count"] >= 1);
            // Exactly 1, since the file is new and has one download log.
            Assert.Equal(1, (int)stat["topfiles"].Single(f => (string)f["id"] == file.Id)["downloadcount"]);
            Assert.True((int)stat["mostactiveusers"].Single(u => (string)u["loginname"] == "admin")["uploadcount"] >= 1);
            Assert.Null(stat["users"].First()["password"]);
            var hour = Json("ChartService", "Upload", null, "&action=hour")["data"]["logs"];
            // The hour key has no leading zero, for example "9".
            Assert.True((int)hour.Single(l => (string)l["key"] == DateTime.Now.Hour.ToString())["value"] >= 2);
            Assert.Equal(DateTime.Now.ToString("yyyy-MM"), (string)Json("ChartService", "Download", null, "&action=month")["data"]["logs"].Last()["key"]);
            Assert.Contains(DateTime.Now.ToString("yyyy-MM-dd"), Call("ChartService", "Interactive", null, "&action=other"));
        }

        [Fact]
        public void UsersAreFoundAndTheOrgTreeIsWalked() { Site.Run(UsersAreFoundAndTheOrgTreeIsWalkedInSite); }
        static void UsersAreFoundAndTheOrgTreeIsWalkedInSite()
        {
            string org = IdManager.GeneralId(), dept = IdManager.GeneralId(), inDept, outside;
            using (var db = new BoxDataEntities())
            {
                db.Org.AddObject(new Org { Id = org, ParentId = OrgId, Name = "树单位", RegistTime = DateTime.Now, Status = 1 });
                db.Department.AddObject(new Department { Id = dept, OrgId = org, Name = "树部门" });
                inDept = AddUser(db, "tree-in", org);
                outside = AddUser(db, "tree-out", org);
                db.SaveChanges();
                // Only tree-in is placed in the department; tree-out stays directly under the org.
                db.User.Single(u => u.Id == inDept).DepartmentId = dept;
                db.SaveChanges();
            }
            Login();
            var found = Json("BaseService", "Search", null, "&key=tree-in")["data"].Single();
            // The phone 1397 is "139" plus the length 7 of "tree-in".
            Assert.Equal("tree-in昵称:1397:树单位", found["name"] + ":" + found["phone"] + ":" + found["orgname"]);
            Func<string, string> tree = form => string.Join(",", Json("BaseService", "UserTree", form)["data"].Select(n => n["type"] + ":" + n["name"]));
            // Without a form only the top org node is returned.
            Assert.Equal("org:默认组织", tree(null));
            // Under an org come its departments, then the users in no department.
            Assert.Equal("department:树部门,user:tree-out昵称", tree("type=org&id=" + org));
            Assert.Equal("user:tree-in昵称", tree("type=department&id=" + dept));
        }

        [Fact]
        public void MySpacesAreListedWithTheirSizes() { Site.Run(MySpacesAreListedWithTheirSizesInSite); }
        static void MySpacesAreListedWithTheirSizesInSite()
        {
            Login();
            var spaces = Json("SpaceService", "GetCurrentSpace")["data"];
            Assert.Equal(new[] { "我的文件", "组织文件" }, spaces.Select(s => (string)s["name"]).OrderBy(n => n));
            var sizes = Json("SpaceService", "GetSpaceSize")["data"].Select(s => (string)s).ToArray();
            // Sizes come back as strings, not JSON objects. The user space holds 10737418240 (10 ×
            // 1024³).
            Assert.StartsWith("{spaceType:1,generalId:" + DatabaseFixture.AdminId + ",spaceId:" + DatabaseFixture.SpaceId + ",size:10737418240,used:", sizes[0]);
            Assert.StartsWith("{spaceType:2,generalId:" + OrgId + ",spaceId:s0f6750f0c3685422ab559fcf1033450e7,size:", sizes[1]);
            var mine = Json("SpaceService", "GetMySpaceAndOrgSpace");
            Assert.Equal("2:user,org", mine["total"] + ":" + string.Join(",", mine["rows"].Select(r => r["type"])));
        }

        [Fact]
        public void UserScriptsAreSavedListedReadRenderedAndDeleted() { Site.Run(UserScriptsAreSavedListedReadRenderedAndDeletedInSite); }
        static void UserScriptsAreSavedListedReadRenderedAndDeletedInSite()
        {
            Login();
            // Save without an id creates the script and returns its new id; with an id it updates.
            var id = (string)Json("SuperExService", "Save", "Script=alert(1)&Order=2&Remark=first")["data"];
            Json("SuperExService", "Save", "id=" + id + "&Script=alert(2)&Order=2&Remark=first&Enable=false");
            var listed = Json("SuperExService", "PageData", null, "&start=0&limit=10")["rows"].Single(r => (string)r["id"] == id);
            Assert.Equal("first:False", listed["remark"] + ":" + listed["enable"]);
            Assert.Equal("alert(2)", (string)Json("SuperExService", "GetById", null, "&id=" + id)["data"]["script"]);
            // RenderToPage returns the script text as it is.
            Assert.Equal("alert(2)", Call("SuperExService", "RenderToPage", null, "&id=" + id));
            Json("SuperExService", "Delete", "id=" + id);
            Assert.DoesNotContain(id, Call("SuperExService", "PageData", null, "&start=0&limit=10"));
        }

        [Fact]
        public void OnlineAppsGoToTheStoreAndTheDesktop() { Site.Run(OnlineAppsGoToTheStoreAndTheDesktopInSite); }
        static void OnlineAppsGoToTheStoreAndTheDesktopInSite()
        {
            Login();
            Assert.Equal("SAVE_MUST_HAVE_ID_APP", (string)Json("OnlineAppService", "Save", "Name=x")["msg"]);
            // the id is the last part of the address's path, the address is its query part
            Assert.Equal("notes", (string)Json("OnlineAppService", "Save", "Id=new&Name=记事本&Url=/apps/notes?http://notes.test/&WindowDefaultWidth=800")["data"]);
            Assert.Equal("http://notes.test/", (string)Json("OnlineAppService", "GetById", "id=notes")["data"]["url"]);
            var init = Json("OnlineAppService", "GetStoreInitInfo")["data"];
            Assert.Equal(true, Json("OnlineAppService", "AppendTo", "ids=notes&targetId=" + init["storefolderid"])["success"]);
            // Adding notes twice, once beside the unknown id "none", still leaves one desktop app.
            Json("OnlineAppService", "AddToDesktopFromManage", "ids=notes,none");
            Json("OnlineAppService", "AddToDesktopFromManage", "ids=notes");
            var app = Json("OnlineAppService", "GetDesktopData")["data"].Single();
            Assert.Equal("记事本:800", app["name"] + ":" + app["windowdefaultwidth"]);
            string link, desk = (string)init["deskfolderid"];
            using (var db = new BoxDataEntities())
                link = db.Shortcuts.Single(s => s.Location == desk).Id;
            Json("OnlineAppService", "RenameApp", "appId=notes&appLnkFileId=" + link + "&appName=便笺&appUrl=/apps/notes?http://notes.test/2");
            Assert.Equal("便笺:http://notes.test/2", string.Join(",", Json("OnlineAppService", "GetDesktopData")["data"].Select(a => a["name"] + ":" + a["url"])));
            Json("OnlineAppService", "RemoveApp", "appId=notes&fldId=" + init["deskfolderid"]);
            Assert.Empty(Json("OnlineAppService", "GetDesktopData")["data"]);
            // The store and desk folder ids stay the same after the app is removed.
            Assert.Equal(init.ToString(), Json("OnlineAppService", "GetStoreInitInfo")["data"].ToString());
        }

        [Fact]
        public void VersionHelpLicenceAndPluginsAnswer() { Site.Run(VersionHelpLicenceAndPluginsAnswerInSite); }
        static void VersionHelpLicenceAndPluginsAnswerInSite()
        {
            Login();
            // With no form the call is refused as not POST; an empty form is enough.
            Assert.Equal("请使用 POST 方式调用", (string)Json("ServerService", "Info")["msg"]);
            Assert.Equal("2017-12-11", (string)Json("ServerService", "Info", "")["data"]["apiversion"]);
            foreach (var page in new[] { "Help:issues/list", "Feedback:feedback" })
            {
                // Response.Redirect ends the response with a ThreadAbortException. Resetting it
                // lets the test go on to read RedirectLocation.
                try { Call("DoService", page.Split(':')[0]); }
                catch (ThreadAbortException) { Thread.ResetAbort(); }
                Assert.Equal("https://support.example/" + page.Split(':')[1] + "?zh-cn&attlibid=0", HttpContext.Current.Response.RedirectLocation);
            }
            Assert.Equal("", Call("LicService", "CheckEnd"));
            using (var db = new BoxDataEntities())
            {
                db.Plugin.AddObject(new Plugin { Id = IdManager.GeneralId(), Name = "on-plugin", Author = "me", Enable = true });
                db.Plugin.AddObject(new Plugin { Id = IdManager.GeneralId(), Name = "off-plugin", Enable = false });
                db.SaveChanges();
            }
            var script = Call("PluginService", "Load");
            // Only enabled plugins are written out, each with its name and author.
            Assert.StartsWith("var plugins = plugins || {};", script);
            Assert.Contains("plugins[\"on-plugin\"] = {\"name\":\"on-plugin\",\"author\":\"me\"};", script);
            Assert.DoesNotContain("off-plugin", script);
        }
    }
}
