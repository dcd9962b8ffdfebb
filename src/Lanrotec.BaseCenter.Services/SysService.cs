/*
 * Static request handlers for site user registration. RegistInit returns every Org whose Status is
 * not 4 as id/name pairs, and echoes LogonName and UserName from the request. RegistUser builds a
 * User from the posted fields and links it to the registration role. It adds the Org if its id is
 * new and commits everything in one SaveChanges call.
 */
using System;
using System.Linq;
using Lanrotec.Core.Ajax;
using Lanrotec.BaseCenter.Core;
using Lanrotec.BaseCenter.Core.Security;
using Lanrotec.BaseCenter.Data;
using System.Runtime.CompilerServices;

namespace Lanrotec.BaseCenter.Services
{
    /// <summary>
    /// 系统接口
    /// </summary>
    public class SysService : ServiceBase
    {

        /// <summary>
        /// 网站用户初始化注册
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult RegistInit()
        {
            return ActionResult.Success(new
            { 
                // 单位即 Org，状态 4 为删除（同用户）
                OfficeList = DB.Org.Where(d => d.Status != 4).Select(d => new { OfficeId = d.Id, OfficeName = d.Name }).ToList(),
                LogonName = Request.GetValue("LogonName"),
                UserName = Request.GetValue("UserName")
            });
        }

        /// <summary>
        /// 用户注册
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult RegistUser()
        {
            // All inputs come from the current Request, and none is checked for empty or duplicate
            // values before saving.
            string logonName = Request.GetValue("LogonName");
            string officeId = Request.GetValue("OfficeId");
            string PromotionCode = Request.GetValue("PromotionCode");
            bool IsAdmin = Request.GetValue("IsAdmin").ToBool();

			User model = new User();
            model.Id = IdManager.UserId();
            model.NickName = Request.GetValue("UserName");
            model.LoginName = logonName;
            // The password is stored only as the output of UserPassword.Encrypt, not as the raw
            // form value.
            model.Password = MD5_BaseCenter.UserPassword.Encrypt(Request.GetValue("LogonPassword").ToStr());
            model.OrgId = officeId;
            // New users are saved already in the Pass audit state.
            model.Status = (int)AuditState.Pass;
            model.PinYin = Lanrotec.Core.String.ChineseFormatting.GetSpellCode(model.NickName);
            model.QPinYin = Lanrotec.Core.String.ChineseFormatting.GetSpell(model.NickName);
			model.RegisterTime = DateTime.Now;
			// Every registration gets the same fixed AreaId and Address, whatever the request
			// sends.
			model.AreaId = "520100";
            model.Address = "示例省;示例市;示例路";
            model.PromotionCode = PromotionCode;
            model.IsManager = IsAdmin;
            DB.User.AddObject(model);

            // 注册用户的角色
            Role role = DB.Role.Where(d => d.Id == ConstantBase.RegistUser).Take(1).First();
            // If the registration role row is missing, First() above throws and nothing is saved.
            UserRole newUserRole= new UserRole {
                Id = IdManager.GeneralId(),
                RoleId = role.Id,
                UserId = model.Id
            };
            DB.UserRole.AddObject(newUserRole);

            // 单位（Org）还没有时登记
            if (!DB.Org.Any(d => d.Id == officeId))
            {
                // A new Org takes the posted OfficeId and OfficeName with Status 1, and an
                // existing Org is left unchanged.
                DB.Org.AddObject(new Org { Id = officeId, Name = Request.GetValue("OfficeName"), RegistTime = DateTime.Now, Status = 1 });
            }
            // The user, its role link and any new Org are written together here, and nothing is
            // persisted before this call.
            DB.SaveChanges();
            return ActionResult.Success();
        }


    }
}
