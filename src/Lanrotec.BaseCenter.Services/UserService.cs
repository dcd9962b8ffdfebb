/*
 * Handles the user-management actions of the base center. Each public method reads its arguments
 * from the request, works on the User and UserRole tables and returns an ActionResult. A user's
 * DataRight is a comma-separated list of role ids, and SetRoles turns it into UserRole rows. Save
 * and Regist build on a fresh NewDB context so that the user row and its role rows commit in one
 * SaveChanges. Several lookups are limited to CurrentOrgId, so a caller only reaches users of its
 * own organization.
 */
#pragma warning disable
using System;
using System.Linq;
using System.Data;
using Lanrotec.Core;
using Lanrotec.BaseCenter.Data;
using Lanrotec.Core.Ajax;
using Lanrotec.BaseCenter.Core;
using Lanrotec.BaseCenter.Core.Security;
using Lanrotec.Core.Data;
using EntityFramework.Extensions;

namespace Lanrotec.BaseCenter.Services
{
    /// <summary>
    /// 用户服务。
    /// </summary>
    public class UserService : BaseCenter.Core.ServiceBase
    {
        /// <summary>
        /// 获取登录信息。
        /// </summary>
        public static ActionResult GetLoginInfo()
        {
            // CurrentUserInfo is null when nobody is logged in, and the guard then leads to the
            // no-login failure instead of a null dereference.
            var info = AccountState.CurrentUserInfo == null ? null : AccountState.CurrentUserInfo.User;
            var result = info == null ? ActionResult.Faild(RealAjaxService.GetNoLoginMessage()) : ActionResult.Success(new
                {
                    Account = info.LoginName,
                    Name = info.NickName,
                    CompanyID = info.OrgId,
                    CompanyName = AccountState.CurrentUserInfo.Org == null ? null : AccountState.CurrentUserInfo.Org.Name,
                    DeptID = info.DepartmentId,
                    DeptName = DB.Department.Where(d => d.Id == info.DepartmentId).Select(d => d.Name).FirstOrDefault(),
                    DataRight = string.Join(",", DB.UserRole.Where(r => r.UserId == info.Id).Select(r => r.RoleId).ToList()),
                    IconUri = string.IsNullOrEmpty(info.IconUri) || info.IconUri.ToLower().StartsWith("http://") ? info.IconUri : GetImageUri(info.IconUri)
                });
            return result;
        }
        /// <summary>
        /// 保存用户信息。
        /// </summary>
        [Pass(new string[] { "00000000-BA00-0000-6000-000000000000" })]
        public static ActionResult Save()
        {
            var json = Request.CheckAndGet("data", ActionParameterCheckType.ValueNotNull);
            // isadd chooses between inserting a new user and updating the one whose Id is in the
            // JSON.
            var isAdd = Request.CheckAndGet("isadd", ActionParameterCheckType.ValueNotNull).ToBool();
            var user = JsonHelper.FromString<User>(json);

            // Validation runs before any database work, and a non-empty message ends the call with
            // that message.
            var msg = CheckInput(user, isAdd);
            if (!string.IsNullOrEmpty(msg))
                return ActionResult.Faild(msg);

            // A separate context keeps the user change and the role rows pending until the single
            // SaveChanges at the end.
            var db = NewDB;

            if (isAdd)
            {
                user.Id = IdManager.UserId();
                user.RegisterTime = DateTime.Now;

                // A null password is hashed as the empty string.
                user.Password = MD5_BaseCenter.UserPassword.Encrypt(user.Password ?? "");

                db.User.AddObject(user);
            }
            else
            {
                // Single throws when no user has this id. The stored hash is copied over, so an
                // edit through this action cannot change the password, and Status is set to Pass.
                var tuser = db.User.Single(u => u.Id == user.Id);
                user.Password = tuser.Password;
                user.Status = (int)AuditState.Pass;

                // ApplyCurrentValues copies the scalar values of the deserialized user onto the
                // tracked row loaded above.
                db.User.ApplyCurrentValues(user);
            }
            // CheckInput has already rejected an empty DataRight, so Split yields at least one id.
            SetRoles(db, user.Id, user.DataRight.Split(','));

            db.SaveChanges();
            return ActionResult.Success();
        }

        /// <summary>
        /// 删除用户信息。
        /// </summary>
        [Pass(new string[] { "00000000-BA00-0000-6000-000000000000" })]
        public static ActionResult Delete()
        {
            var id = Request.CheckAndGet("id", ActionParameterCheckType.ValueNotNull);

            var orgId = CurrentOrgId;
            // Only a non-manager user of the caller's organization matches, so managers and users
            // of other organizations are never deleted here.
            var users = DB.User.Where(u => u.OrgId == orgId && u.IsManager == false && u.Id == id);
            if (users.Any())
                DB.UserRole.Where(r => r.UserId == id).Delete();//用户的角色
            // When no row was deleted, for example for a manager, the caller gets the no-pass
            // message.
            if (users.Delete() > 0)
                return ActionResult.Success();
            else
                return ActionResult.Faild(RealAjaxService.GetNoPassMessage());
        }

        /// <summary>
        /// 获取id对应的信息。
        /// </summary>
        public static ActionResult GetById()
        {
            var id = Request.CheckAndGet("id");
            //询条件：本单位的用户
            var orgId = CurrentOrgId;
            var query = DB.User.Where(u => u.Id == id && u.OrgId == orgId);

            //单条数据
            var data = query.Select(u => new Show.UserShow { Id = u.Id, LoginName = u.LoginName, NickName = u.NickName, OrgId = u.OrgId, DepartmentId = u.DepartmentId,
                Email = u.Email, MobilePhone = u.MobilePhone, Sex = u.Sex, Status = u.Status, IsManager = u.IsManager, RegisterTime = u.RegisterTime }).FirstOrDefault();
            if (data != null)
                data.DataRight = string.Join(",", DB.UserRole.Where(r => r.UserId == id).Select(r => r.RoleId).ToList());
            return ActionResult.Success(data);
        }

        /// <summary>
        /// 验证用户输入是否合法。
        /// </summary>
        public static string CheckInput(Data.User user, bool isAdd)
        {
            //验证字段
            if (string.IsNullOrEmpty(user.LoginName))
                return "用户账号不可为空";
            if (string.IsNullOrEmpty(user.NickName))
                return "用户姓名不可为空";
            if (string.IsNullOrEmpty(user.OrgId))
                return "用户所属公司不可为空";
            if (string.IsNullOrEmpty(user.DataRight))
                return "用户数据权限不可为空";

            // An empty MainRoleID or NormalUser passes, and any other value is refused.
            if (!string.IsNullOrEmpty(user.MainRoleID) && user.MainRoleID != ConstantBase.NormalUser)
                return "不允许绑定此角色为主角色";

            //验证account是否在账户范围内存在
            IQueryable<Data.User> query;
            if (isAdd)
                query = DB.User.Where(u => u.LoginName == user.LoginName);
            else
            {//除掉当前修改的信息
                // On edit the user's own row is left out, so keeping the same login name is not
                // counted as a duplicate.
                query = DB.User.Where(u => u.Id != user.Id && u.LoginName == user.LoginName);
            }
            if (query.Count() > 0)
                return "具有此账户的用户已存在";

            //验证公司所属
            var company = DB.Org.FirstOrDefault(o => o.Id == user.OrgId);
            if (company == null)
                return "输入的公司不存在";

            //验证数据权限
            var roleIds = user.DataRight.Split(',');
            // Every listed id must match a distinct role: "a,a" has length 2 but counts 1 and is
            // refused, and a trailing comma in "a," adds an empty id that matches no role.
            var count = DB.Role.Count(r => roleIds.Contains(r.Id));
            if (count < roleIds.Length)
                return "输入的数据权限包含不合法的项";
            return null;
        }

        /// <summary>
        /// 注册。
        /// </summary>
        public static ActionResult Regist()
        {
            var json = Request.CheckAndGet("data", ActionParameterCheckType.ValueNotNull);
            var user = JsonHelper.FromString<User>(json);

            // Login-name uniqueness is the only check before the fields below are overwritten.
            var existing = DB.User.FirstOrDefault(u => u.LoginName == user.LoginName);
            if (existing != null)
                return ActionResult.Faild("已经存在此账户");

            if (string.IsNullOrEmpty(user.NickName))
                user.NickName = user.LoginName;
            user.OrgId = CurrentOrgId;
            // DataRight is forced to RegistUser, so the client cannot choose its own roles at
            // registration.
            user.DataRight = ConstantBase.RegistUser;
            user.RegisterTime = DateTime.Now;
            user.Password = MD5_BaseCenter.UserPassword.Encrypt(user.Password ?? "");
            user.IsManager = false;

            var db = NewDB;
            user.Id = IdManager.UserId();
            // Status becomes Wait only when the setting asks for audit; otherwise it keeps the
            // value from the JSON.
            if (SettingServiceBase.RegistUserNeedAudit)
            {
                user.Status = (int)AuditState.Wait;
            }
            db.User.AddObject(user);
            SetRoles(db, user.Id, user.DataRight.Split(','));
            db.SaveChanges();

            // The success message depends on the status that was saved.
            if (user.Status == (int)AuditState.Wait)
                return ActionResult.Success("注册成功，请耐心等待审核");
            else
                return ActionResult.Success();
        }

        /// <summary>
        /// 获取id对应的信息。
        /// </summary>
        public static ActionResult GetAccount()
        {
            var id = Request.CheckAndGet("id", ActionParameterCheckType.ValueNotNull);
            //本单位的用户
            var orgId = CurrentOrgId;
            // Single throws when the id is not a user of the caller's organization.
            var data = DB.User.Single(u => u.Id == id && u.OrgId == orgId);
            return ActionResult.Success(new AccountShow
            {
                Account = data.LoginName,
                Name = data.NickName,
                IconUri = string.IsNullOrEmpty(data.IconUri) ? null : GetImageUri(data.IconUri),
                UserTel = data.MobilePhone,
                UserMail = data.Email
            });
        }

        /// <summary>
        /// 保存用户账号信息。
        /// </summary>
        public static ActionResult SaveAccount()
        {
            var json = Request.CheckAndGet("data", ActionParameterCheckType.ValueNotNull);
            var user = JsonHelper.FromString<AccountShow>(json);

            var db = NewDB;
            // Only the logged-in user's row is edited, and of the JSON only Name, UserTel and
            // UserMail are used.
            var info = db.User.Single(u => u.Id == CurrentUserId);
            info.NickName = user.Name;
            info.MobilePhone = user.UserTel;
            info.Email = user.UserMail;
            db.SaveChanges();

            return ActionResult.Success();
        }

        /// <summary>
        /// 重置用户密码。
        /// </summary>
        public static ActionResult ResetPassword()
        {
            var json = Request.CheckAndGet("data", ActionParameterCheckType.ValueNotNull);
            var info = JsonHelper.FromString<LoginShow>(json);

            var db = NewDB;
            var user = db.User.Single(u => u.Id == CurrentUserId);

            // The old password is checked by hashing it the same way and comparing it with the
            // stored hash.
            if (user.Password != MD5_BaseCenter.UserPassword.Encrypt(info.Password ?? ""))
                return ActionResult.Faild("原始密码错误");

            user.Password = MD5_BaseCenter.UserPassword.Encrypt(info.NewPassword ?? "");
            db.SaveChanges();

            return ActionResult.Success();
        }

        /// <summary>
        /// Gives the client two lists of AuditState items: one built with a null argument, and one
        /// holding only Pass and NotPass.
        /// </summary>
        public static ActionResult GetAudit()
        {
            return ActionResult.Success(new
            {
                AllState = EnumHelper.ToItems<AuditState>(null),
                SingleState = EnumHelper.ToItems<AuditState>(AuditState.Pass, AuditState.NotPass)
            });
        }

        /// <summary>
        /// 审核。
        /// </summary>
        [Pass(new string[] { "00000000-BA00-0000-6000-000000000000" })]
        public static ActionResult Audit()
        {
            var id = Request.CheckAndGet("id", ActionParameterCheckType.ValueNotNull);
            // The state text is parsed to AuditState and stored as its integer value.
            var state = Request.CheckAndGet("state", ActionParameterCheckType.ValueNotNull).ToEnum<AuditState>().ToInt();

            var orgId = CurrentOrgId;
            var users = DB.User.Where(u => u.Id == id && u.OrgId == orgId);
            // This is a batch update run at once, limited to the caller's organization, and it
            // returns success even when no row matched.
            users.Update(u => new Data.User { Status = state });
            return ActionResult.Success();
        }
        /// <summary>
        /// 获取设置角色所需信息。
        /// </summary>
        public static ActionResult GetRoleInfos()
        {
            var id = Request.CheckAndGet("id", ActionParameterCheckType.ValueNotNull);
            var choices = RoleChoices();
            var preIds = (from p in DB.UserRole where p.UserId == id select p.RoleId).ToList();
            // Each role the caller may assign is listed, with IsChecked marking the ones the user
            // already has.
            var roles = (from r in choices.ToList()
                         select new { ID = r.Id, Name = r.Name, IsChecked = preIds.Contains(r.Id) }).ToList();

            return ActionResult.Success(new
            {
                Roles = roles
            });
        }

        /// <summary>
        /// 设置角色。
        /// </summary>
        [Pass(new string[] { "00000000-BA00-0000-6000-000000000000" })]
        public static ActionResult SetRole()
        {
            var id = Request.CheckAndGet("id", ActionParameterCheckType.ValueNotNull);
            var role = Request.CheckAndGet("role", ActionParameterCheckType.ValueNotNull);
            var choices = RoleChoices();
            var allIds = (from r in choices select r.Id).ToList();
            // Intersect drops unknown ids and duplicates: "a,b,x" with choices a and b gives a and
            // b.
            var roleIds = role.Split(',').Intersect(allIds).ToArray();
            var orgId = CurrentOrgId;
            // Fails when no valid role is left or the user is not in the caller's organization.
            if (roleIds.Length != 0 && DB.User.Any(u => u.Id == id && u.OrgId == orgId))
            {
                SetRoles(DB, id, roleIds);
                DB.SaveChanges();
                return ActionResult.Success();
            }
            else
                return ActionResult.Faild("没有权限操作");

        }

        /// <summary>
        /// 可设置给用户的角色：本单位的与公共的
        /// </summary>
        private static IQueryable<Data.Role> RoleChoices()
        {
            var orgId = CurrentOrgId;
            // Roles of the current organization plus all public roles.
            return DB.Role.Where(r => r.OrgId == orgId || r.IsPublic);
        }

        /// <summary>
        /// 用户的角色改为 roleIds（数据权限即用户的角色）
        /// </summary>
        private static void SetRoles(BaseDataEntities db, string userId, string[] roleIds)
        {
            // Existing rows are only marked deleted and the new rows only added in the given
            // context, so nothing is stored until the caller's SaveChanges. Each new row gets its
            // own GeneralId.
            foreach (var r in db.UserRole.Where(r => r.UserId == userId).ToList())
                db.UserRole.DeleteObject(r);
            foreach (var roleId in roleIds)
                db.UserRole.AddObject(new UserRole { Id = IdManager.GeneralId(), UserId = userId, RoleId = roleId });
        }
    }
}
