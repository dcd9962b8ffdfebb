#pragma warning disable
using System;
using System.Linq;
using System.Data;
using Lanrotec.Core;
using Lanrotec.BaseCenter.Data;
using Lanrotec.Core.Ajax;
using Lanrotec.BaseCenter.Core;
using Lanrotec.Core.Data;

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
            var info = ActionContext.GetLogin();
            var result = info == null ? ResultHelper.NotLogin() : ResultHelper.Success(new
                {
                    Account = info.Account,
                    Name = info.Name,
                    CompanyID = info.CompanyID,
                    CompanyName = info.CompanyName,
                    DeptID = info.DeptID,
                    DeptName = info.DeptName,
                    DataRight = info.DataRight,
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
            var json = ActionContext.Current.Request.Parameters.CheckAndGet("data", ActionParameterCheckType.ValueNotNull).ToJson();
            var isAdd = ActionContext.Current.Request.Parameters.CheckAndGet("isadd", ActionParameterCheckType.ValueNotNull).ToBool();
            var user = json.ToObject<User>().Check();

            var msg = CheckInput(user, isAdd);
            if (!string.IsNullOrEmpty(msg))
                return ResultHelper.ValueError(msg);

            var db = AdoHelper.CreateHelper();

            if (isAdd)
            {
                user.ID = db.GenerateNewID<Data.User>();
                user.JoinTime = DateTime.Now;

                user.Password = Md5Helper.Md5(user.Password);

                db.Add(user);
            }
            else
            {
                var tuser = db.GetByID<Data.User>(user.ID);
                user.Password = tuser.Password;
                user.AuditState = AuditState.Pass;
                user.IsEnable = tuser.IsEnable;

                db.ChangeOne(user);
            }

            db.Commit();
            return ResultHelper.Success();
        }

        /// <summary>
        /// 删除用户信息。
        /// </summary>
        [Pass(new string[] { "00000000-BA00-0000-6000-000000000000" })]
        public static ActionResult Delete()
        {
            var id = ActionContext.Current.Request.Parameters.CheckAndGet("id", ActionParameterCheckType.ValueNotNull);

            var c1 = Lambda.Equal(Data.User.Field.CompanyID, ActionContext.GetLogin().CompanyID);
            var c2 = Lambda.Equal(Data.User.Field.IsCompanyAdmin, false);
            var c3 = Lambda.Equal(Data.User.Field.ID, id);
            var c4 = Lambda.Diamond();
            c4.And(c1).And(c2).And(c3);
            var b = AdoHelper.CreateHelper().Delete<Data.User>(c4);
            if (b)
                return ResultHelper.Success();
            else
                return ResultHelper.QueryRefused();
        }

        /// <summary>
        /// 获取id对应的信息。
        /// </summary>
        public static ActionResult GetById()
        {
            var id = ActionContext.Current.Request.Parameters.CheckAndGet("id");
            //询条件
            var c1 = Lambda.Equal(Data.User.Field.ID, id);
            var c2 = DataRightHelper.CompanyLevel(Data.User.Field.CompanyID);
            var lamb = Lambda.Diamond().And(c1).And(c2);

            //单条数据
            var data = AdoHelper.CreateHelper().GetSingle<Show.UserShow>(lamb);
            return ResultHelper.Success(data);
        }

        /// <summary>
        /// 验证用户输入是否合法。
        /// </summary>
        public static string CheckInput(Data.User user, bool isAdd)
        {
            //验证字段
            if (string.IsNullOrEmpty(user.Account))
                return "用户账号不可为空";
            if (string.IsNullOrEmpty(user.Name))
                return "用户姓名不可为空";
            if (string.IsNullOrEmpty(user.CompanyID))
                return "用户所属公司不可为空";
            if (string.IsNullOrEmpty(user.DataRight))
                return "用户数据权限不可为空";

            if (!string.IsNullOrEmpty(user.MainRoleID) && user.MainRoleID != ServiceBase.COMMON_ROLE_ID)
                return "不允许绑定此角色为主角色";

            //验证account是否在账户范围内存在
            DbLambda lambda;
            if (isAdd)
                lambda = Lambda.Equal(Data.User.Field.Account, user.Account);
            else
            {//除掉当前修改的信息
                var c1 = Lambda.Equal(Data.User.Field.ID, user.ID, RelationOperator.NotEqual);
                var c2 = Lambda.Equal(Data.User.Field.Account, user.Account);
                lambda = Lambda.Diamond().And(c1).And(c2);
            }
            var c = AdoHelper.CreateHelper().Count<Data.User>(lambda);
            if (c > 0)
                return "具有此账户的用户已存在";

            //验证公司所属
            var company = AdoHelper.CreateHelper().GetByID<Data.Company>(user.CompanyID);
            if (company == null)
                return "输入的公司不存在";

            //验证数据权限
            var cr = DbLambda.True();
            if (Local.IsCloudCenter)
                cr = Lambda.Equal(Data.Role.Field.PlatformType, Local.DataPlatform);
            var r1 = Lambda.In(Data.Role.Field.ID, ParamParser.GetRelationList(user.DataRight));
            cr.And(r1);
            var c0 = AdoHelper.CreateHelper().Count<Data.Role>(cr);
            if (c0 < 1)
                return "输入的数据权限包含不合法的项";
            return null;
        }

        /// <summary>
        /// 注册。
        /// </summary>
        public static ActionResult Regist()
        {
            var json = ActionContext.Current.Request.Parameters.CheckAndGet("data", ActionParameterCheckType.ValueNotNull).ToJson();
            var user = json.ToObject<User>().Check();

            var user2 = AdoHelper.CreateHelper().GetSingle<Data.User>(Data.User.Field.Account, user.Account);
            if (user2 != null)
                return ResultHelper.ValueError("已经存在此账户");

            if (string.IsNullOrEmpty(user.Name))
                user.Name = user.Account;
            user.CompanyID = Local.CompanyID;
            user.DataRight = Local.RegistRoleID;
            user.JoinTime = DateTime.Now;
            user.Password = Md5Helper.Md5(user.Password);
            user.IsCompanyAdmin = false;

            var db = AdoHelper.CreateHelper();
            user.ID = db.GenerateNewID<Data.User>();
            bool sss = EGeneralObj.Ins.systemInfo.defaultEmployeeData == "is_on";
            if (sss)
            {
                user.AuditState = Data.AuditState.Wait;
            }
            db.Add(user);
            db.Commit();

            if (user.AuditState == Data.AuditState.Wait)
                return ResultHelper.Success("注册成功，请耐心等待审核");
            else
                return ResultHelper.Success();
        }

        /// <summary>
        /// 获取id对应的信息。
        /// </summary>
        public static ActionResult GetAccount()
        {
            var id = ActionContext.Current.Request.Parameters.CheckAndGet("id", ActionParameterCheckType.ValueNotNull);
            var data = AdoHelper.CreateHelper().GetByID<Data.User>(id);
            return ResultHelper.Success(new AccountShow
            {
                Account = data.Account,
                Name = data.Name,
                IconUri = string.IsNullOrEmpty(data.IconUri) ? null : GetImageUri(data.IconUri),
                UserTel = data.UserTel,
                UserMail = data.UserMail
            });
        }

        /// <summary>
        /// 保存用户账号信息。
        /// </summary>
        public static ActionResult SaveAccount()
        {
            var json = ActionContext.Current.Request.Parameters.CheckAndGet("data", ActionParameterCheckType.ValueNotNull).ToJson();
            var user = json.ToObject<AccountShow>().Check();

            var db = AdoHelper.CreateHelper();
            var info = db.GetByID<Data.User>(ActionContext.GetLogin().ID);
            info.Name = user.Name;
            info.UserTel = user.UserTel;
            info.UserMail = user.UserMail;
            db.ChangeOne(info);
            db.Commit();

            return ResultHelper.Success();
        }

        /// <summary>
        /// 重置用户密码。
        /// </summary>
        public static ActionResult ResetPassword()
        {
            var json = ActionContext.Current.Request.Parameters.CheckAndGet("data", ActionParameterCheckType.ValueNotNull).ToJson();
            var info = json.ToObject<LoginShow>().Check();

            var db = AdoHelper.CreateHelper();
            var user = db.GetByID<Data.User>(ActionContext.GetLogin().ID);

            if (user.Password != Md5Helper.Md5(info.Password))
                return ResultHelper.ValueInvalid("原始密码错误");

            user.Password = Md5Helper.Md5(info.NewPassword);
            db.ChangeOne(user);
            db.Commit();

            return ResultHelper.Success();
        }

        public static ActionResult GetAudit()
        {
            return ResultHelper.Success(new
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
            var id = ActionContext.Current.Request.Parameters.CheckAndGet("id", ActionParameterCheckType.ValueNotNull);
            var state = ActionContext.Current.Request.Parameters.CheckAndGet("state", ActionParameterCheckType.ValueNotNull).ToEnum<AuditState>().ToInt32();

            var c0 = Lambda.Equal(Data.User.Field.ID, id);
            var c1 = Lambda.Equal(Data.User.Field.CompanyID, ActionContext.GetLogin().CompanyID);
            var c2 = Lambda.Diamond().And(c0).And(c1);
            AdoHelper.CreateHelper().Update<Data.User>(c2, Lambda.Ins<Data.User>(Data.User.Field.AuditState, state));
            return ResultHelper.Success();
        }
        /// <summary>
        /// 获取设置角色所需信息。
        /// </summary>
        public static ActionResult GetRoleInfos()
        {
            var id = ActionContext.Current.Request.Parameters.CheckAndGet("id", ActionParameterCheckType.ValueNotNull);
            var c1 = Lambda.Equal(Data.Role.Field.RoleType, (int)RoleType.DataRole);
            if (Local.IsCloudCenter)
                c1.And(Lambda.Equal(Data.Role.Field.PlatformType, Local.DataPlatform));
            var pre = AdoHelper.CreateHelper().GetValue<string>(Data.User.Field.DataRight, id);
            var preIds = (from p in ParamParser.GetRelationList(pre) select p.ToString()).ToList();
            var roles = (from r in AdoHelper.CreateHelper().Query<Data.Role>(c1).ExecuteEntityList<Data.Role>()
                         select new { ID = r.ID, Name = r.Name, IsChecked = preIds.Contains(r.ID.ToString()) }).ToList();

            return ResultHelper.Success(new
            {
                Roles = roles
            });
        }

        /// <summary>
        /// 设置角色。
        /// </summary>
        public static ActionResult SetRole()
        {
            var id = ActionContext.Current.Request.Parameters.CheckAndGet("id", ActionParameterCheckType.ValueNotNull);
            var role = ActionContext.Current.Request.Parameters.CheckAndGet("role", ActionParameterCheckType.ValueNotNull);
            var c1 = Lambda.Equal(Data.Role.Field.RoleType, (int)RoleType.DataRole);
            if (Local.IsCloudCenter)
                c1.And(Lambda.Equal(Data.Role.Field.PlatformType, Local.DataPlatform));
            var allds = (from r in AdoHelper.CreateHelper().Query<Data.Role>(c1).ExecuteEntityList<Data.Role>() select r.ID).ToList();
            var rls = ParamParser.GetRelationList(role).Intersect(allds).ToArray();
            if (rls.Length != 0)
            {
                AdoHelper.CreateHelper().UpdateValue<Data.User>(id, Data.User.Field.DataRight, string.Join(",", rls));
                return ResultHelper.Success();
            }
            else
                return ResultHelper.Error(ResultType.Error, "没有权限操作");

        }
    }
}
