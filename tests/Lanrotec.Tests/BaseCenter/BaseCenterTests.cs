using System;
using System.Linq;
using System.Web;
using Lanrotec.BaseCenter.Core;
using Lanrotec.BaseCenter.Data;
using Lanrotec.BaseCenter.Services;
using Lanrotec.Core.Ajax;
using Lanrotec.Tests.Data;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lanrotec.Tests.BaseCenter
{
    /// <summary>
    /// BaseCenter jobs (Lanrotec.BaseCenter.Services) through its handlers in the site, as the seeded administrator unless a test says otherwise.
    /// </summary>
    [Collection("Database")]
    public class BaseCenterTests
    {
        /// <summary>
        /// Org that every user and department made through the handlers belongs to; OtherOrgUser
        /// deliberately uses a different org.
        /// </summary>
        const string OrgId = "4efe2454ba184aa983c146295e6a2545";

        /// <summary>
        /// Calls BaseAjax.ashx (or BaseAjaxSys.ashx with sys) with method and the form pairs name, value, ...
        /// </summary>
        static JObject Call(string method, params string[] form)
        {
            // Names and the method are sent as they are and only values are URL-encoded. An odd
            // number of form items throws at form[i + 1].
            var body = "method=" + method;
            for (int i = 0; i < form.Length; i += 2) body += "&" + form[i] + "=" + HttpUtility.UrlEncode(form[i + 1]);
            return JObject.Parse(Site.Call(new AjaxService(), "BaseAjax.ashx", "", body));
        }

        static JObject Sys(string method, params string[] form)
        {
            // Here the method travels in the query string, so the body is only the pairs. Each
            // pair is prefixed with "&", including the first.
            var body = "";
            for (int i = 0; i < form.Length; i += 2) body += "&" + form[i] + "=" + HttpUtility.UrlEncode(form[i + 1]);
            return JObject.Parse(Site.Call(new AjaxSysService(), "BaseAjaxSys.ashx", "clazz=SysService&method=" + method, body));
        }

        static void Login(string name, string password)
        {
            // Clearing the session and making a fresh request keeps this login from running on the
            // previous user's session.
            Site.Session = null;
            Site.Request("BaseAjax.ashx");
            // A failed login stops the test here, not at a later call that would fail with a less
            // clear message.
            Assert.Equal(Lanrotec.Core.LoginResultFlag.Success, AccountState.Login(name, password).Flag);
        }

        /// <summary>
        /// Needs a login that may save users; every caller logs in as admin first. The new user's
        /// password is always "pw".
        /// </summary>
        static string NewUser(string name, string roles)
        {
            var user = new JObject { ["LoginName"] = name, ["NickName"] = "用户" + name, ["OrgId"] = OrgId, ["Password"] = "pw", ["DataRight"] = roles, ["Status"] = 1 };
            // A login name already in use is refused, which fails the assert below. Names must
            // therefore be unique within a test.
            var saved = Call("UserService/Save", "isadd", "true", "data", user.ToString());
            Assert.True((bool)saved["success"], (string)saved["msg"]);
            // The id is read back from the database rather than taken from the handler's reply.
            using (var db = new BaseDataEntities()) return db.User.Single(u => u.LoginName == name).Id;
        }

        /// <summary>
        /// A user of another org, written to the database.
        /// </summary>
        static string OtherOrgUser(string name)
        {
            using (var db = new BaseDataEntities())
            {
                var org = new Org { Id = Guid.NewGuid().ToString("N"), Name = "组织" + name, RegistTime = DateTime.Now, Status = 1 };
                var user = new User { Id = Guid.NewGuid().ToString("N"), LoginName = name, NickName = name, OrgId = org.Id, Email = name + "@example.com", Status = 1 };
                db.Org.AddObject(org);
                db.User.AddObject(user);
                db.SaveChanges();
                return user.Id;
            }
        }

        [Fact]
        public void DepartmentsKeepOneNamePerParentAndListTheirTreeAndUsers() { Site.Run(DepartmentsInSite); }
        static void DepartmentsInSite()
        {
            Login("admin", "admin");
            Assert.True((bool)Call("DepartmentService/Save", "Name", "研发部", "OrgId", OrgId)["success"]);
            // A second department with the same name under the same parent is refused with status
            // "HasExist", not just success false.
            var dup = Call("DepartmentService/Save", "Name", "研发部", "OrgId", OrgId);
            Assert.Equal(new object[] { false, "HasExist" }, new object[] { (bool)dup["success"], (string)dup["status"] });
            // The Name filter matches part of a name, so "研发" finds "研发部".
            var page = Call("DepartmentService/PageData", "where", "{\"OrgId\":\"" + OrgId + "\",\"Name\":\"研发\"}");
            var parentId = (string)page["data"]["items"].Single()["id"];
            Assert.Equal(1, (int)page["data"]["total"]);
            // The parent is at the root, so the child's FullParentId is just the parent's id.
            Assert.True((bool)Call("DepartmentService/Save", "Name", "测试组", "OrgId", OrgId, "ParentId", parentId, "FullParentId", parentId)["success"]);
            var child = Call("DepartmentService/ChildrenTree", "ParentId", parentId)["data"]["children"].Single();
            // "children" is false for a leaf and true for a node that has children, as the root
            // listing below shows.
            Assert.Equal(new object[] { "测试组", false }, new object[] { (string)child["text"], (bool)child["children"] });
            // "#" asks for the top level, which is flagged isroot.
            var root = Call("DepartmentService/ChildrenTree", "ParentId", "#")["data"];
            Assert.True((bool)root["children"].Single(c => (string)c["id"] == parentId)["children"]);
            Assert.True((bool)root["isroot"]);
            var read = Call("DepartmentService/GetById", "DepartmentId", (string)child["id"])["data"];
            // Depth counts from 0 at the root. FullParentId is the ancestor chain plus the node
            // itself, e.g. "parentId,childId".
            Assert.Equal(new object[] { 1, parentId + "," + (string)child["id"] }, new object[] { (int)read["depth"], (string)read["fullparentid"] });
            using (var db = new BaseDataEntities())
            {
                // Admin is placed in the child directly in the database so that UserList has a
                // member to return.
                db.User.Single(u => u.LoginName == "admin").DepartmentId = (string)child["id"];
                db.SaveChanges();
            }
            Assert.Equal("admin", (string)Call("DepartmentService/UserList", "DepartmentId", (string)child["id"])["data"].Single()["loginname"]);
            // Deleting a parent alone is refused while its child remains.
            var refused = Call("DepartmentService/Delete", "departs", "[{\"Id\":\"" + parentId + "\"}]");
            Assert.Equal(new object[] { false, "检测到岗位中有子节点没有删除,请先删除所有的子节点,再删除父节点" }, new object[] { (bool)refused["success"], (string)refused["msg"] });
            // Parent and child in one call succeed, and the delete also clears the department of
            // users who were in them.
            Assert.True((bool)Call("DepartmentService/Delete", "departs", "[{\"Id\":\"" + parentId + "\"},{\"Id\":\"" + (string)child["id"] + "\"}]")["success"]);
            using (var db = new BaseDataEntities())
                Assert.Equal(new object[] { false, null }, new object[] { db.Department.Any(d => d.Id == parentId || d.ParentId == parentId), db.User.Single(u => u.LoginName == "admin").DepartmentId });
        }

        [Fact]
        public void UsersAreSavedReadAuditedGivenRolesAndDeleted() { Site.Run(UsersInSite); }
        static void UsersInSite()
        {
            Login("admin", "admin");
            var id = NewUser("zhang", ConstantBase.NormalUser);
            Assert.Equal("具有此账户的用户已存在", (string)Call("UserService/Save", "isadd", "true", "data", new JObject { ["LoginName"] = "zhang", ["NickName"] = "x", ["OrgId"] = OrgId, ["DataRight"] = ConstantBase.NormalUser }.ToString())["msg"]);
            // One unknown item in DataRight rejects the whole save, even next to a valid role.
            Assert.Equal("输入的数据权限包含不合法的项", (string)Call("UserService/Save", "isadd", "true", "data", new JObject { ["LoginName"] = "li", ["NickName"] = "x", ["OrgId"] = OrgId, ["DataRight"] = "nope" }.ToString())["msg"]);
            Assert.Equal("输入的数据权限包含不合法的项", (string)Call("UserService/Save", "isadd", "true", "data", new JObject { ["LoginName"] = "li", ["NickName"] = "x", ["OrgId"] = OrgId, ["DataRight"] = ConstantBase.NormalUser + ",nope" }.ToString())["msg"]);
            var edit = new JObject { ["Id"] = id, ["LoginName"] = "zhang", ["NickName"] = "张三", ["OrgId"] = OrgId, ["Email"] = "z@example.com", ["DataRight"] = ConstantBase.RegistUser + "," + ConstantBase.NormalUser };
            Assert.True((bool)Call("UserService/Save", "isadd", "false", "data", edit.ToString())["success"]);
            var read = Call("UserService/GetById", "id", id)["data"];
            // Roles come back comma-joined in no fixed order, so they are sorted. The expected
            // array assumes NormalUser sorts before RegistUser.
            Assert.Equal(new[] { "张三", "z@example.com", ConstantBase.NormalUser, ConstantBase.RegistUser }, new[] { (string)read["nickname"], (string)read["email"] }.Concat(((string)read["dataright"]).Split(',').OrderBy(s => s)));
            Assert.Equal(new[] { "Pass", "NotPass" }, Call("UserService/GetAudit")["data"]["singlestate"].Select(s => (string)s["key"]));
            Call("UserService/Audit", "id", id, "state", "NotPass");
            // Status stores the AuditState value given to Audit.
            Assert.Equal((int)AuditState.NotPass, (int)Call("UserService/GetById", "id", id)["data"]["status"]);
            var roles = Call("UserService/GetRoleInfos", "id", id)["data"]["roles"];
            Assert.True((bool)roles.Single(r => (string)r["id"] == ConstantBase.RegistUser)["ischecked"]);
            // An unknown role gets the same message as a missing right.
            Assert.Equal("没有权限操作", (string)Call("UserService/SetRole", "id", id, "role", "nope")["msg"]);
            Call("UserService/SetRole", "id", id, "role", ConstantBase.NormalUser);
            // Even admin is refused for a user of another org.
            Assert.Equal("没有权限操作", (string)Call("UserService/SetRole", "id", OtherOrgUser("zhou"), "role", ConstantBase.NormalUser)["msg"]);
            // SetRole replaces the user's roles: RegistUser, checked above, is gone.
            Assert.Equal(new[] { ConstantBase.NormalUser }, Call("RoleService/Authority", "UserId", id)["data"].Select(r => (string)r));
            Assert.True((bool)Call("UserService/Delete", "id", id)["success"]);
            // The seeded administrator cannot be deleted.
            Assert.False((bool)Call("UserService/Delete", "id", DatabaseFixture.AdminId)["success"]);
            // Deleting a user also removes its UserRole rows.
            using (var db = new BaseDataEntities()) Assert.False(db.User.Any(u => u.Id == id) || db.UserRole.Any(r => r.UserId == id));
        }

        [Fact]
        public void OwnAccountIsReadSavedAndItsPasswordChanged() { Site.Run(OwnAccountInSite); }
        static void OwnAccountInSite()
        {
            Login("admin", "admin");
            var id = NewUser("wang", ConstantBase.NormalUser);
            // SaveAccount and ResetPassword act on the logged-in user, so the test switches to
            // that user.
            Login("wang", "pw");
            // Account fields are named Name, UserTel and UserMail, not as on User.
            Assert.True((bool)Call("UserService/SaveAccount", "data", "{\"Name\":\"王五\",\"UserTel\":\"13800000000\",\"UserMail\":\"w@example.com\"}")["success"]);
            // Null values are dropped, so this checks only the filled fields, in property order.
            Assert.Equal(new[] { "wang", "王五", "13800000000", "w@example.com" }, Call("UserService/GetAccount", "id", id)["data"].Select(p => (string)((JProperty)p).Value).Where(v => v != null));
            Assert.False((bool)Call("UserService/GetAccount", "id", OtherOrgUser("zheng"))["success"]);
            Assert.Equal("原始密码错误", (string)Call("UserService/ResetPassword", "data", "{\"Password\":\"bad\",\"NewPassword\":\"new\"}")["msg"]);
            Assert.True((bool)Call("UserService/ResetPassword", "data", "{\"Password\":\"pw\",\"NewPassword\":\"new\"}")["success"]);
            // Logging in again proves that the new password was stored.
            Login("wang", "new");
            Assert.Equal("王五", (string)Call("UserService/GetLoginInfo")["data"]["name"]);
        }

        [Fact]
        public void RegistrationWaitsForAuditWhenTheSettingSaysSo() { Site.Run(RegistrationInSite); }
        static void RegistrationInSite()
        {
            Login("admin", "admin");
            // This reply is plain text, not JSON, so it bypasses Call, which would fail to parse
            // it.
            Assert.Equal("true", Site.Call(new AjaxService(), "BaseAjax.ashx", "", "method=SettingService/get_RegistUserNeedAudit"));
            var r = Call("UserService/Regist", "data", "{\"LoginName\":\"zhao\",\"Password\":\"pw\"}");
            Assert.Equal("注册成功，请耐心等待审核", (string)r["msg"]);
            // A taken login name is refused before the missing password matters.
            Assert.Equal("已经存在此账户", (string)Call("UserService/Regist", "data", "{\"LoginName\":\"zhao\"}")["msg"]);
            Site.Session = null;
            Site.Request("BaseAjax.ashx");
            // The registered account exists but, unaudited, cannot log in to the Box.
            Assert.Equal(Lanrotec.Core.LoginResultFlag.AccountWaitAudit, Lanrotec.Box.Core.AccountState.Login("zhao", "pw").Flag);
        }

        [Fact]
        public void RolesAreSavedPagedAssignedAndDeletedWithTheirChildren() { Site.Run(RolesInSite); }
        static void RolesInSite()
        {
            Login("admin", "admin");
            // Save's reply carries no id, so the role is found again by name through PageData.
            Call("RoleService/Save", "Name", "编辑", "OfficeId", OrgId, "Remark", "r1");
            var parent = (string)Call("RoleService/PageData")["rows"].Single(r => (string)r["rolename"] == "编辑")["roleid"];
            Call("RoleService/Save", "Name", "校对", "OfficeId", OrgId, "ParentId", parent);
            // With an id, PageData lists that role's children.
            var child = (string)Call("RoleService/PageData", "id", parent)["rows"].Single()["roleid"];
            // No OfficeId is sent; the read below shows that the saved one is kept.
            Call("RoleService/Save", "Id", parent, "Name", "编辑组", "Remark", "r2");
            var read = Call("RoleService/GetById", "id", parent)["data"];
            Assert.Equal(new object[] { "编辑组", "r2", OrgId }, new object[] { (string)read["rolename"], (string)read["remark"], (string)read["officeid"] });
            // SpellCode follows the new name, one capital per character.
            using (var db = new BaseDataEntities()) Assert.Equal("BJZ", db.Role.Single(r => r.Id == parent).SpellCode);
            Assert.Equal(new[] { "校对", "编辑组" }, Call("RoleService/RuleNames")["data"].Select(r => (string)r["rolename"]).OrderBy(n => n));
            Call("RoleService/AssignUser", "UserId", DatabaseFixture.AdminId, "RoleId", child);
            Assert.Contains(child, Call("RoleService/GetAuthorityInfo")["data"]["authorityids"].Select(r => (string)r));
            Assert.Equal(parent, RoleService.GetPublicRoleId("编辑组"));
            var deleted = Call("RoleService/Delete", "id", parent);
            Assert.True((bool)deleted["success"], (string)deleted["msg"]);
            using (var db = new BaseDataEntities())
            {
                // Deleting a parent also deletes its child role and the child's user assignments.
                Assert.False(db.Role.Any(r => r.Id == parent || r.Id == child) || db.UserRole.Any(r => r.RoleId == child));
                db.Role.AddObject(new Role { Id = "role-admins", Name = "管理员", IsManager = true });
                db.SaveChanges();
            }
            // Roles with IsManager are refused. The message ends with a space and must match
            // exactly.
            Assert.Equal("管理员不能删除 ", (string)Call("RoleService/Delete", "id", "role-admins")["msg"]);
        }

        [Fact]
        public void CallsNeedALoginAndThePassRight() { Site.Run(PassInSite); }
        static void PassInSite()
        {
            Site.Request("BaseAjax.ashx");
            Assert.Equal(RealAjaxService.GetNoLoginMessage(), (string)Call("RoleService/RuleNames")["msg"]);
            Login("admin", "admin");
            var sun = NewUser("sun", ConstantBase.NormalUser);
            Login("sun", "pw");
            Assert.True((bool)Call("RoleService/RuleNames")["success"]);
            // A normal user may read role names but gets the no-pass message for managing roles.
            Assert.Equal(RealAjaxService.GetNoPassMessage(), (string)Call("RoleService/Delete", "id", ConstantBase.NormalUser)["msg"]);
            Assert.Equal(RealAjaxService.GetNoPassMessage(), (string)Call("UserService/SetRole", "id", sun, "role", ConstantBase.RegistUser)["msg"]);
            // another visitor is not logged in
            Site.Session = null;
            Assert.Equal(RealAjaxService.GetNoLoginMessage(), (string)Call("RoleService/RuleNames")["msg"]);
            // With no session, the system handler answers with the no-pass message rather than the
            // no-login one.
            Assert.Equal(RealAjaxService.GetNoPassMessage(), (string)JObject.Parse(Site.Call(new AjaxSysService(), "BaseAjaxSys.ashx", "clazz=RoleService&method=Delete"))["msg"]);
        }

        [Fact]
        public void UserRegisteredThroughTheSystemInterfaceLogsInToTheBox() { Site.Run(SysRegistrationInSite); }
        static void SysRegistrationInSite()
        {
            Site.Request("BaseAjaxSys.ashx");
            var init = Sys("RegistInit", "LogonName", "qian")["data"];
            Assert.Equal("qian", (string)init["logonname"]);
            Assert.Contains("默认组织", init["officelist"].Select(o => (string)o["officename"]));
            // An OfficeId with no org behind it creates one named OfficeName.
            Assert.True((bool)Sys("RegistUser", "LogonName", "qian", "UserName", "钱七", "LogonPassword", "pw7", "OfficeId", "org-qian", "OfficeName", "钱氏")["success"]);
            using (var db = new BaseDataEntities())
            {
                var user = db.User.Single(u => u.LoginName == "qian");
                // PinYin holds initials and QPinYin the full spelling. The registered user gets
                // exactly one role, RegistUser.
                Assert.Equal(new object[] { "钱氏", "QQ", "qianqi", ConstantBase.RegistUser }, new object[] { db.Org.Single(o => o.Id == user.OrgId).Name, user.PinYin, user.QPinYin, db.UserRole.Single(r => r.UserId == user.Id).RoleId });
            }
            Site.Session = null;
            Site.Request("Ajax.ashx");
            // A fresh session on the Box handler logs in with the password set through the system
            // interface.
            Assert.Equal(Lanrotec.Core.LoginResultFlag.Success, Lanrotec.Box.Core.AccountState.Login("qian", "pw7").Flag);
        }

        [Fact]
        public void BoxStartLoadsThePluginWhichRelaysTheLoginAndWritesPluginScripts() { Site.Run(PluginInSite); }
        static void PluginInSite()
        {
            Site.Request("Ajax.ashx");
            Lanrotec.Box.Core.MyContext.Init();
            Assert.Equal("Lanrotec.BaseCenter.Services.{0}Service,Lanrotec.BaseCenter.Services", BaseHandler.TypeNameFormats["base"]);
            Assert.False(AccountState.Logined);
            // A Box login also sets the BaseCenter current user, which was not logged in a line
            // above.
            Lanrotec.Box.Core.AccountState.LoginBy(DatabaseFixture.AdminId);
            Assert.Equal(DatabaseFixture.AdminId, AccountState.CurrentUserId);
            MyContext.PluginManager.Add(typeof(ScriptPlugin).Assembly.Location);
            MyContext.PluginManager.LoadAssemblys();
            // One script line per plugin, keyed by Key and set to PluginName.
            Assert.Equal("plugins[\"test\"] = \"测试插件\";\n", Site.Call(new AjaxService(), "BaseAjax.ashx", "", "method=PluginService/Load"));
            Lanrotec.BaseCenter.Web.Global.Application_Start();
            Lanrotec.Core.ApplicationModule.Start();
            // After the start steps the plugin list is empty, so the plugin checks must come
            // before them.
            Assert.Empty(MyContext.PluginManager.Plugins);
        }
    }

    /// <summary>
    /// A BaseCenter plugin for the plugin script.
    /// </summary>
    public class ScriptPlugin : ILanrotecBaseCenterPlugin
    {
        /// <summary>
        /// The two names below appear in the script line that PluginService/Load writes.
        /// </summary>
        public ILanrotecBaseCenterPlugin Instance { get { return this; } }
        public string PluginName { get { return "测试插件"; } }
        public string Key { get { return "test"; } }
        public void InitPlugin() { }
    }
}
