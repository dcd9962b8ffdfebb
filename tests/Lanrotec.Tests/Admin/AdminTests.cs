using System;
using System.IO;
using File = System.IO.File;
using System.Linq;
using Lanrotec.Box.Core;
using Lanrotec.Box.Core.Configuration;
using Lanrotec.Box.Data;
using Lanrotec.Box.Services;
using Lanrotec.Tests.Data;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lanrotec.Tests.Admin
{
    /// <summary>
    /// Administration through the Box ajax handler as the seeded administrator: quotas of users,
    /// orgs and roles, stores, skins, system settings.
    /// </summary>
    [Collection("Database")]
    public class AdminTests
    {
        /// <summary>
        /// Id of the seeded top org, named 默认组织. The org tests expect OrgService.TopOrg to be this
        /// org and its quota to be 10737418240 (10 × 1024³).
        /// </summary>
        internal const string OrgId = "4efe2454ba184aa983c146295e6a2545";

        internal static string Call(string service, string method, string form = null, string query = "")
        {
            return Site.Call(new AjaxService(), "Ajax.ashx", "service=" + service + "&method=" + method + query, form);
        }

        internal static JObject Json(string service, string method, string form = null, string query = "")
        {
            return JObject.Parse(Call(service, method, form, query));
        }

        internal static void Login()
        {
            // Every test logs in as the seeded administrator (admin/admin) before it calls a
            // service, and fails right here if that login is refused.
            Assert.Contains("\"success\":true", Call("SysService", "Login", "loginName=admin&password=admin"));
        }

        internal static string AddUser(BoxDataEntities db, string name, string orgId = OrgId)
        {
            var id = IdManager.GeneralId();
            // The phone number is "139" followed by the name's length, so "tree-in" gets 1397. The
            // password "x" is only a placeholder; a user who has to log in gets a real one later.
            db.User.AddObject(new User { Id = id, OrgId = orgId, LoginName = name, NickName = name + "昵称", MobilePhone = "139" + name.Length, Password = "x", Status = 1 });
            return id;
        }

        [Fact]
        public void UsersAreListedWithTheirQuotaAndAQuotaIsSet() { Site.Run(UsersAreListedWithTheirQuotaAndAQuotaIsSetInSite); }
        static void UsersAreListedWithTheirQuotaAndAQuotaIsSetInSite()
        {
            string withSpace, without;
            using (var db = new BoxDataEntities())
            {
                withSpace = AddUser(db, "quota-ann");
                without = AddUser(db, "quota-bob");
                db.SaveChanges();
            }
            SpaceCenter.CreateUserSpace(withSpace, false, 100);
            Login();
            // The key keeps only the users added here out of the shared database. Rows come back
            // ann before bob, and a user without a space shows an empty spacesize.
            var rows = (JArray)Json("UserService", "UsersSpace", "key=quota-", "&start=0&limit=10")["rows"];
            Assert.Equal(new[] { "quota-ann昵称:100", "quota-bob昵称:" }, rows.Select(r => r["nickname"] + ":" + r["spacesize"]));
            // a user without a space gets one of the size; a user with one has it resized
            Assert.Equal(true, Json("UserService", "SetSpaceSize", "UserId=" + without + "&Size=2048")["success"]);
            // "1e3" is accepted and stored as 1000, so the size is read as a number that may have
            // an exponent.
            Assert.Equal(true, Json("UserService", "SetSpaceSize", "UserId=" + withSpace + "&Size=1e3")["success"]);
            rows = (JArray)Json("UserService", "UsersSpace", "key=quota-", "&start=0&limit=10")["rows"];
            Assert.Equal(new[] { "1000", "2048" }, rows.Select(r => (string)r["spacesize"]));
            // Empty, non-numeric, zero and negative sizes all get the same refusal.
            foreach (var size in new[] { "", "abc", "0", "-5" })
                Assert.Equal("空间大小须大于0", (string)Json("UserService", "SetSpaceSize", "UserId=" + without + "&Size=" + size)["msg"]);
            Assert.Equal("用户不存在", (string)Json("UserService", "SetSpaceSize", "UserId=nobody&Size=5")["msg"]);
        }

        [Fact]
        public void AnOrdinaryUserSetsNoQuotaAndNoStore() { Site.Run(AnOrdinaryUserSetsNoQuotaAndNoStoreInSite); }
        static void AnOrdinaryUserSetsNoQuotaAndNoStoreInSite()
        {
            string user;
            using (var db = new BoxDataEntities())
            {
                user = AddUser(db, "ordinary");
                db.SaveChanges();
                // The password is set from MD5_Box.UserPassword after the first save, replacing
                // the placeholder, so the ordinary user can log in below.
                db.User.Single(u => u.Id == user).Password = Lanrotec.Box.Core.Security.MD5_Box.UserPassword.Encrypt("pw");
                db.SaveChanges();
            }
            SpaceCenter.CreateUserSpace(user, false, 100000);
            Login();
            // A fresh temp directory per run keeps store paths apart from other runs.
            var dir = Path.Combine(Path.GetTempPath(), "stores-" + Guid.NewGuid().ToString("N"));
            Json("StoreService", "Save", "Path=" + dir + "&Size=10");
            string store;
            using (var db = new BoxDataEntities())
                store = db.Store.Single(s => s.Path == dir + "/").Id;
            Sharing.ShareServiceTests.Login("ordinary");
            Assert.Equal("您没有权限访问该功能", (string)Json("UserService", "SetSpaceSize", "UserId=" + user + "&Size=900000")["msg"]);
            Assert.Equal("您没有权限访问该功能", (string)Json("OrgService", "SetSpaceSize", "orgId=" + OrgId + "&size=900000")["msg"]);
            Assert.Equal("您没有权限访问该功能", (string)Json("RoleService", "SetSpaceSize", "roleId=role-normal-user&size=900000")["msg"]);
            Assert.Equal("您没有权限访问该功能", (string)Json("StoreService", "Delete", "id=" + store)["msg"]);
            Assert.Equal("您没有权限访问该功能", (string)Json("StoreService", "Save", "Path=" + dir + "-2&Size=10")["msg"]);
            // None of the refused calls changed anything. The StartsWith filter would also match
            // dir + "-2/", so it proves the second store was not added.
            using (var db = new BoxDataEntities())
            {
                Assert.Equal(100000, db.Space.Single(s => s.Id == db.UserSpace.FirstOrDefault(u => u.UserId == user).SpaceId).Size);
                Assert.Equal(10737418240, db.OrgSpaceSize.Single(o => o.OrgId == OrgId).SpaceSize);
                Assert.False(db.RoleSpaceSize.Any(r => r.SpaceSize == 900000));
                Assert.Equal(new[] { dir + "/" }, db.Store.Where(s => s.Path.StartsWith(dir)).Select(s => s.Path).ToArray());
            }
            Assert.True(Directory.Exists(dir));
            // Back as administrator to remove the store; Delete also removes its directory.
            Sharing.ShareServiceTests.Login("admin", "admin");
            Json("StoreService", "Delete", "id=" + store);
        }

        [Fact]
        public void OrgTreeShowsQuotasAndAnOrgQuotaIsSet() { Site.Run(OrgTreeShowsQuotasAndAnOrgQuotaIsSetInSite); }
        static void OrgTreeShowsQuotasAndAnOrgQuotaIsSetInSite()
        {
            var child = IdManager.GeneralId();
            using (var db = new BoxDataEntities())
            {
                db.Org.AddObject(new Org { Id = child, ParentId = OrgId, Name = "分部", RegistTime = DateTime.Now, Status = 1 });
                db.SaveChanges();
            }
            Login();
            // Without parentId only the top org is listed. It is no longer a leaf because of the
            // child added above.
            var top = Json("OrgService", "OrgsSpace", null, "&start=0&limit=10")["rows"].Single();
            Assert.Equal(new object[] { "默认组织", false, 10737418240L }, new object[] { (string)top["name"], (bool)top["leaf"], (long)top["spacesize"] });
            var sub = Json("OrgService", "OrgsSpace", null, "&parentId=" + OrgId + "&start=0&limit=10")["rows"].Single(r => (string)r["id"] == child);
            Assert.True((bool)sub["leaf"]);
            // An org with no quota of its own has no spacesize.
            Assert.Null(sub["spacesize"]);
            Assert.Equal(true, Json("OrgService", "SetSpaceSize", "orgId=" + child + "&size=5000")["success"]);
            // Setting the size again overwrites it and adds no second quota.
            Assert.Equal(true, Json("OrgService", "SetSpaceSize", "orgId=" + child + "&size=6000")["success"]);
            sub = Json("OrgService", "OrgsSpace", null, "&parentId=" + OrgId + "&start=0&limit=10")["rows"].Single(r => (string)r["id"] == child);
            Assert.Equal(6000, (long)sub["spacesize"]);
            // Here only empty and non-numeric sizes are checked.
            foreach (var size in new[] { "", "x" })
                Assert.Equal("不能为空或小于0！", (string)Json("OrgService", "SetSpaceSize", "orgId=" + child + "&size=" + size)["msg"]);
            Assert.Equal(OrgId, OrgService.TopOrg.Id);
        }

        [Fact]
        public void RoleQuotasOfMyOrgAreListedAndSet() { Site.Run(RoleQuotasOfMyOrgAreListedAndSetInSite); }
        static void RoleQuotasOfMyOrgAreListedAndSetInSite()
        {
            var role = IdManager.GeneralId();
            using (var db = new BoxDataEntities())
            {
                db.Role.AddObject(new Role { Id = role, OrgId = OrgId, Name = "编辑", IsPublic = true });
                // This seeded row comes back as defaultsize 300. The value set below for the org
                // comes back as size 700.
                db.RoleSpaceSize.AddObject(new RoleSpaceSize { RoleId = role, OrgId = "", SpaceSize = 300 });
                db.SaveChanges();
            }
            Login();
            Assert.Equal(true, Json("RoleService", "SetSpaceSize", "roleId=" + role + "&size=700")["success"]);
            var row = Json("RoleService", "RolesSpace")["rows"].Single(r => (string)r["id"] == role);
            Assert.Equal("编辑:700:300", row["name"] + ":" + row["size"] + ":" + row["defaultsize"]);
            Assert.Equal("单位空间必须大于0", (string)Json("RoleService", "SetSpaceSize", "roleId=" + role + "&size=abc")["msg"]);
            // the data tests count the roles of the org
            using (var db = new BoxDataEntities())
            {
                // This also removes the row SetSpaceSize added for the org.
                foreach (var size in db.RoleSpaceSize.Where(r => r.RoleId == role).ToList()) db.DeleteObject(size);
                db.DeleteObject(db.Role.Single(r => r.Id == role));
                db.SaveChanges();
            }
        }

        [Fact]
        public void StoresAreAddedEditedDisabledAndDeleted() { Site.Run(StoresAreAddedEditedDisabledAndDeletedInSite); }
        static void StoresAreAddedEditedDisabledAndDeletedInSite()
        {
            var dir = Path.Combine(Path.GetTempPath(), "stores-" + Guid.NewGuid().ToString("N"));
            Login();
            Assert.Equal(true, Json("StoreService", "Save", "Path=" + dir + "/a/&Size=1000")["success"]);
            // A path without a trailing slash is stored with one, and Save makes the directory.
            Assert.Equal(true, Json("StoreService", "Save", "Path=" + dir + "/b&Size=2000&IsDisabled=true")["success"]);
            Assert.True(Directory.Exists(dir + "/a"));
            Func<string, JToken> store = p => Json("StoreService", "PageData")["rows"].SingleOrDefault(r => (string)r["path"] == p);
            Assert.Equal(true, (bool)store(dir + "/b/")["isdisabled"]);
            var a = (string)store(dir + "/a/")["id"];
            // This file proves that an edit moves the directory's contents.
            File.WriteAllText(dir + "/a/kept.txt", "x");
            // edit: size, disabled, and the directory moves to the new path with its files
            Assert.Equal(true, Json("StoreService", "Save", "id=" + a + "&Path=" + dir + "/c&Size=3000&IsDisabled=true")["success"]);
            Assert.Equal("3000:True", store(dir + "/c/")["size"] + ":" + store(dir + "/c/")["isdisabled"]);
            Assert.True(File.Exists(dir + "/c/kept.txt") && !Directory.Exists(dir + "/a"));
            // size 0 keeps the size
            Json("StoreService", "Save", "id=" + a + "&Path=" + dir + "/c/&Size=");
            Assert.Equal(3000, (long)store(dir + "/c/")["size"]);
            Assert.Equal(true, Json("StoreService", "Delete", "id=" + a)["success"]);
            Assert.Null(store(dir + "/c/"));
            Assert.False(Directory.Exists(dir + "/c"));
            // a missing path, or one that cannot be made, is refused
            Assert.StartsWith("路径不能使用：", (string)Json("StoreService", "Save", "Size=10")["msg"]);
            // A file named like a directory makes the next path impossible to create.
            File.WriteAllText(dir + "/file", "");
            Assert.StartsWith("路径不能使用：", (string)Json("StoreService", "Save", "Path=" + dir + "/file/sub&Size=10")["msg"]);
            // Only store b is left under dir; the refused saves added nothing.
            Assert.Single(Json("StoreService", "PageData")["rows"], r => ((string)r["path"]).StartsWith(dir));
        }

        [Fact]
        public void SkinsAreListedInOrderAndOneIsChosen() { Site.Run(SkinsAreListedInOrderAndOneIsChosenInSite); }
        static void SkinsAreListedInOrderAndOneIsChosenInSite()
        {
            Login();
            var skins = (JArray)Json("SkinService", "Skins")["data"];
            // Skins are listed green before blue.
            Assert.Equal(new[] { "green:绿色", "blue:蓝色" }, skins.Select(s => s["dir"] + ":" + s["name"]));
            Assert.Equal(true, Json("SkinService", "Set", "dir=green")["success"]);
            // Dropping the cached configs makes Get read from the table, as after a restart.
            ConfigHelper.Configs = null;
            Assert.Equal("green", ConfigHelper.Get(DatabaseFixture.SpaceId, ConfigType.UserUI, ConfigName.Skin));
            Assert.Equal(false, Json("SkinService", "Set", "dir=")["success"]);
        }

        [Fact]
        public void SystemSettingsAreReadAndSaved() { Site.Run(SystemSettingsAreReadAndSavedInSite); }
        static void SystemSettingsAreReadAndSavedInSite()
        {
            Login();
            // System settings go through AjaxSys.ashx with fn=Service.Method, and the answer is
            // under "data".
            Func<string, string, JToken> sys = (fn, form) => JObject.Parse(Site.Call(new AjaxSysService(), "AjaxSys.ashx", "fn=SettingService." + fn, form))["data"];
            var saved = sys("Save", "CanRegistUser=true&FileMaxScore=12&DelInStore=false");
            Assert.Equal("True:12:False", saved["canregistuser"] + ":" + saved["filemaxscore"] + ":" + saved["delinstore"]);
            // a setting not in the form stays; the values come back from the table after a restart
            sys("Save", "RegistUserNeedAudit=on");
            ConfigHelper.Configs = null;
            var read = sys("SettingInit", null);
            Assert.Equal("True:True:12", read["canregistuser"] + ":" + read["registuserneedaudit"] + ":" + read["filemaxscore"]);
            Assert.Equal("http://box.test", (string)sys("SaveAppSetting", "ExternalUrl=http://box.test&UseMicrosoftOffice=true")["externalurl"]);
            Assert.Equal(true, (bool)sys("GetAppSetting", null)["usemicrosoftoffice"]);
            var folder = (string)sys("CreateShareResourceInRoot", null);
            // A second call returns the same folder instead of making another.
            Assert.Equal(folder, (string)sys("CreateShareResourceInRoot", null));
            using (var db = new BoxDataEntities())
                Assert.Equal("d0f6750f0c3685422ab559fcf1033450e7", db.SpaceFile.Single(f => f.Id == folder).ParentId);
        }
    }
}
