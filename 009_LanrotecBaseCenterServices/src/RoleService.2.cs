using System;
using System.Collections.Generic;
using System.Linq;
using Lanrotec.Core.Ajax;
using Lanrotec.Core;
using Lanrotec.Core.Encrypt;
using Lanrotec.Core.File;
using System.Data.Entity.Core.Objects;
using Lanrotec.BaseCenter.Core;
using Lanrotec.BaseCenter.Message.Contracts.Model;
using Lanrotec.BaseCenter.Message.Contracts.Entity;
using Lanrotec.BaseCenter.Data;
using Aspose.Cells;
using System.Data.Entity.Core.Objects.SqlClient;
using Lanrotec.Core.Extension;

namespace Lanrotec.BaseCenter.Services
{
    public class RoleService : ServiceBase
    {
        /// <summary>
        /// 角色保存，添加修改
        /// </summary>
        [Pass("00000000-BA00-0000-7000-000000000000")]
        public static ActionResult Save()
        {
            Role role = Request.GetModel<Role>();
            role.SpellCode = Lanrotec.Core.String.ChineseFormatting.GetSpellCode(role.RoleName);
            if (IsNullKey("RoleId"))
            {
                role.OfficeId = Request["OfficeId"].ToInt32();
                LanrotecBaseCenterEntities.Role.AddObject(role);
            }
            else
            {
                LanrotecBaseCenterEntities.Role.Where(o => o.RoleId == role.RoleId).First().Fill(role);
            }
            LanrotecBaseCenterEntities.SaveChanges();
            return ResultNull();
        }

        /// <summary>
        /// 删除操作
        /// </summary>
        [Pass("00000000-BA00-0000-7000-000000000000")]
        public static ActionResult Delete()
        {
            var role = LanrotecBaseCenterEntities.Role.Where(d => d.RoleId == Key).First();
            if (role.IsAdmin == true)
            {
                throw new Exception("管理员不能删除 ");
            }

            var result = new List<Role>();
            SearchParentByRoleId(result, Key);
            foreach (Role o in result)
            {
                LanrotecBaseCenterEntities.UserRole.Where(d => d.RoleId == o.RoleId).ForEach(d => LanrotecBaseCenterEntities.UserRole.DeleteObject(d));
                LanrotecBaseCenterEntities.RoleFunction.Where(d => d.RoleId == o.RoleId).ForEach(d => LanrotecBaseCenterEntities.RoleFunction.DeleteObject(d));
                LanrotecBaseCenterEntities.Role.DeleteObject(LanrotecBaseCenterEntities.Role.Where(d => d.RoleId == o.RoleId).First());
            }
            LanrotecBaseCenterEntities.SaveChanges();
            return ResultNull();
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        public static PageResult PageData()
        {
            return LanrotecBaseCenterEntities.Role.Where(o => o.ParentId == Key && o.OfficeId == OfficeId).QueryPage(o => new
            {
                RoleId = o.RoleId,
                RoleName = o.RoleName,
                ParentId = o.ParentId ?? 0,
                Remark = o.Remark,
                OfficeId = o.OfficeId,
            });

        }

        /// <summary>
        /// 查询数据
        /// </summary>
        public static ActionResult GetById()
        {
            Role model = LanrotecBaseCenterEntities.Role.Where(d => d.RoleId == Key).FirstOrDefault();
            if (model != null)
            {
                return ResultData(new
                {
                    RoleId = model.RoleId,
                    RoleName = model.RoleName,
                    ParentId = model.ParentId ?? 0,
                    Remark = model.Remark,
                    IsAdmin = model.IsAdmin,
                    OfficeId = model.OfficeId,
                }, false);
            }
            else
            {
                return ResultData(null, false);
            }
        }

        /// <summary>
        /// 查询用户角色
        /// </summary>
        public static ActionResult Authority()
        {
            int userId = Request.GetValue("UserId").ToInt32();
            return ResultData(LanrotecBaseCenterEntities.UserRole.Where(d => d.UserId == userId).Select(d => d.RoleId));
        }

        /// <summary>
        /// 查询用户单位对应的角色数据
        /// </summary>
        public static ActionResult GetAuthorityInfo()
        {
            var roleInfo = LanrotecBaseCenterEntities.Role.Where(d => d.OfficeId == OfficeId).Select(d => new { RoleId = d.RoleId, RoleName = d.RoleName });
            var userInfo = Functions.GetUserInfo();
            IQueryable<int> authorityIds = LanrotecBaseCenterEntities.UserRole.Where(d => d.UserId == userInfo.UserId).Select(d => d.RoleId);
            return ResultData(new { RoleInfo = roleInfo, AuthorityIds = authorityIds });
        }

        /// <summary>
        /// 查询单位下用户信息
        /// </summary>
        public static ActionResult GetUserInfos()
        {
            var userInfos = LanrotecBaseCenterEntities.User.Where(d => d.OfficeId == OfficeId && d.State).Select(d => new
            {
                UserId = d.UserId,
                UserName = d.UserName,
                MobilePhone = d.MobilePhone,
                Landline = d.Telephone,
                EntryDate = d.EntryDate,
                Age = SqlFunctions.DateDiff("year", d.BirthDate, DateTime.Today)

            });
            return ResultData(userInfos);
        }

        /// <summary>
        /// 角色绑定用户
        /// </summary>
        [Pass("00000000-BA00-0000-7000-000000000000")]
        public static ActionResult AssignUser()
        {
            var userIds = Request["UserId"];
            var roleId = Request.GetValue("RoleId").ToInt32();
            var userids = userIds.Split(',');
            userids.ForEach(d =>
            {
                int num = int.Parse(d);
                if (!LanrotecBaseCenterEntities.UserRole.Any(o => o.RoleId == roleId && o.UserId == num))
                {
                    LanrotecBaseCenterEntities.UserRole.AddObject(new UserRole
                    {
                        RoleId = roleId,
                        UserId = num
                    });
                }
            });

            LanrotecBaseCenterEntities.SaveChanges();

            return ResultNull();
        }

        /// <summary>
        /// 获取指定名称角色的角色Id
        /// </summary>
        /// <returns>roleId</returns>
        public static string GetPublicRoleId(string roleName) 
        {
            string roleId = null;
            if (!string.IsNullOrEmpty(roleName))
            {
                var role = LanrotecBaseCenterEntities.Role.Where(o => o.RoleName == roleName).ToList().FirstOrDefault();
                if (role != null)
                {
                    roleId = role.RoleId.ParseToString();                    
                }
            }
            return roleId;
        }

        public static ActionResult RuleNames() 
        {
            var roles = LanrotecBaseCenterEntities.Role.Where(o => o.OfficeId == OfficeId).Select(o => new { RoleId = o.RoleId, RoleName = o.RoleName });
            return ResultData(roles,false);
        }

    }
}
