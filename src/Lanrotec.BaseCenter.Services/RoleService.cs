/*
 * Role maintenance service: it saves, deletes, pages and reads roles, and links users to roles
 * through UserRole rows. Every method works on the shared DB context and request values from the
 * base class, and each writing method ends with a single SaveChanges call once its changes are
 * staged. Delete walks the role tree through SearchChildrenByRoleId, so removing a parent also
 * removes each descendant along with its user and function links. Several reads are limited to
 * CurrentOrgId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Lanrotec.BaseCenter.Core;
using Lanrotec.Core;
using Lanrotec.BaseCenter.Data;
using Lanrotec.Core.Ajax;
using EntityFramework.Extensions;

namespace Lanrotec.BaseCenter.Services
{
	public class RoleService : Lanrotec.BaseCenter.Core.RoleServiceBase
	{
        /// <summary>
        /// 角色保存，添加修改
		/// Save, Delete and AssignUser carry the same Pass attribute value; the other methods here
		/// have none.
		/// </summary>
		[Pass("00000000-BA00-0000-7000-000000000000")]
		public static ActionResult Save()
		{
            Role role = Request.GetModel<Role>();
            // SpellCode is recomputed from Name on every save, so it always follows the current
            // name.
            role.SpellCode = Lanrotec.Core.String.ChineseFormatting.GetSpellCode(role.Name);
            // An empty or missing Id means insert: a fresh id is generated, and OrgId comes from
            // the OfficeId request value rather than CurrentOrgId.
            if (role.Id.NullOrEmpty())
            {
                role.Id = IdManager.GeneralId();
                role.OrgId = Request["OfficeId"];
                DB.Role.AddObject(role);
            }
            else
            {
                // For an update the stored role must exist, because First throws when no row
                // matches. The posted role is then passed to Fill on the tracked entity.
                DB.Role.Where(o => o.Id == role.Id).First().Fill(role);
            }
            DB.SaveChanges();
            return ActionResult.Success();
		}

        /// <summary>
        /// 删除操作，连同下级角色
        /// </summary>
		[Pass("00000000-BA00-0000-7000-000000000000")]
		public static ActionResult Delete()
		{
            // First throws when Id matches no role. A role with IsManager true is refused before
            // anything is removed.
            var role = DB.Role.Where(d => d.Id == Id).First();
            if (role.IsManager == true)
            {
                throw new Exception("管理员不能删除 ");
            }

            var result = new List<Role>();
            // The list holds the role itself followed by all of its descendants, so the loop
            // removes the whole subtree.
            SearchChildrenByRoleId(result, Id);
            foreach (Role o in result)
            {
                // Link rows in UserRole and RoleFunction go through the EntityFramework.Extensions
                // Delete call for each role. The role rows themselves are removed by SaveChanges.
                DB.UserRole.Where(d => d.RoleId == o.Id).Delete();
                DB.RoleFunction.Where(d => d.RoleId == o.Id).Delete();
                DB.Role.DeleteObject(DB.Role.Where(d => d.Id == o.Id).First());
            }
            DB.SaveChanges();
            return ActionResult.Success();
		}

        /// <summary>
        /// 角色 roleId 与其各级下级角色
        /// </summary>
        private static void SearchChildrenByRoleId(List<Role> result, string roleId)
        {
            // This is a pre-order walk: for A with child B, and B with child C, the list becomes
            // A, B, C. Child ids are read into a list before recursing, so each nested query
            // starts after the outer read has finished.
            result.Add(DB.Role.Where(d => d.Id == roleId).First());
            foreach (var child in DB.Role.Where(d => d.ParentId == roleId).Select(d => d.Id).ToList())
                SearchChildrenByRoleId(result, child);
        }

        /// <summary>
        /// 分页查询
        /// </summary>
		public static PageResult PageData()
		{
            // Lists only the direct children of the role given by Id, within the current
            // organisation. A null ParentId is sent as an empty string.
            return DB.Role.Where(o => o.ParentId == Id && o.OrgId == CurrentOrgId).QueryPage(o => new
            {
                RoleId = o.Id,
                RoleName = o.Name,
                ParentId = o.ParentId ?? "",
                Remark = o.Remark,
                OfficeId = o.OrgId,
            });

		}

        /// <summary>
        /// 查询数据
        /// </summary>
		public static ActionResult GetById()
		{
            // A missing role still returns success, with null data, so callers must test the
            // payload.
            Role model = DB.Role.Where(d => d.Id == Id).FirstOrDefault();
            if (model != null)
            {
                return ActionResult.Success(new
                {
                    RoleId = model.Id,
                    RoleName = model.Name,
                    ParentId = model.ParentId ?? "",
                    Remark = model.Remark,
                    IsAdmin = model.IsManager,
                    OfficeId = model.OrgId,
                });
            }
            else
            {
                return ActionResult.Success(null);
            }
		}

        /// <summary>
        /// 查询用户角色
        /// </summary>
		public static ActionResult Authority()
		{
            string userId = Request.GetValue("UserId");
            // Returns the role ids linked to the user named by the UserId request value, with no
            // organisation filter.
            return ActionResult.Success(DB.UserRole.Where(d => d.UserId == userId).Select(d => d.RoleId));
		}

        /// <summary>
        /// 查询用户单位对应的角色数据
        /// </summary>
		public static ActionResult GetAuthorityInfo()
		{
            // Roles are limited to the current organisation, while the ids come from all of the
            // current user's links.
            var roleInfo = DB.Role.Where(d => d.OrgId == CurrentOrgId).Select(d => new { RoleId = d.Id, RoleName = d.Name });
            var userInfo = AccountState.CurrentUserInfo;
            IQueryable<string> authorityIds = DB.UserRole.Where(d => d.UserId == userInfo.UserId).Select(d => d.RoleId);
            return ActionResult.Success(new { RoleInfo = roleInfo, AuthorityIds = authorityIds });
        }

        /// <summary>
        /// 查询单位下用户信息
        /// </summary>
        public static ActionResult GetUserInfos()
        {
            // Only users of the current organisation whose Status equals AuditState.Pass are
            // listed.
            var userInfos = DB.User.Where(d => d.OrgId == CurrentOrgId && d.Status == (int)AuditState.Pass).Select(d => new
            {
                UserId = d.Id,
                UserName = d.NickName,
                MobilePhone = d.MobilePhone,
                EntryDate = d.RegisterTime,
            });
            return ActionResult.Success(userInfos);
        }
        
        /// <summary>
        /// 角色绑定用户
        /// </summary>
        [Pass("00000000-BA00-0000-7000-000000000000")]
        public static ActionResult AssignUser()
        {
            var userIds = Request["UserId"];
            var roleId = Request.GetValue("RoleId");
            // UserId is a comma-separated list, and a missing value makes Split throw. This method
            // only adds links and never removes them.
            var userids = userIds.Split(',');
            userids.ForEach(d =>
            {
                // The check reads stored rows, not objects added earlier in this loop, so it
                // guards only against links saved by earlier requests.
                if (!DB.UserRole.Any(o => o.RoleId == roleId && o.UserId == d))
                {
                    DB.UserRole.AddObject(new UserRole
                    {
                        Id = IdManager.GeneralId(),
                        RoleId = roleId,
                        UserId = d
                    });
                }
            });

            DB.SaveChanges();

            return ActionResult.Success();
        }

        /// <summary>
        /// 获取指定名称角色的角色Id
        /// Unlike the other methods, this one takes an argument and returns a plain string rather
        /// than an ActionResult.
        /// </summary>
        /// <returns>roleId</returns>
        public static string GetPublicRoleId(string roleName)
        {
            string roleId = null;
            // A null or empty name returns null without running a query. Otherwise the first role
            // with that exact name is taken, from any organisation.
            if (!string.IsNullOrEmpty(roleName))
            {
                var role = DB.Role.Where(o => o.Name == roleName).ToList().FirstOrDefault();
                if (role != null)
                {
                    roleId = role.Id;
                }
            }
            return roleId;
        }

		public static ActionResult RuleNames()
		{
            // Returns the same id and name pairs as the RoleInfo part of GetAuthorityInfo.
            var roles = DB.Role.Where(o => o.OrgId == CurrentOrgId).Select(o => new { RoleId = o.Id, RoleName = o.Name });
            return ActionResult.Success(roles);
		}
	}
}
