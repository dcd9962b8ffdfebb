/*
 * Reports and sets per-role storage space for the current organisation. RolesSpace lists its roles
 * with two looked-up sizes; SetSpaceSize checks manage rights, then inserts or updates one
 * RoleSpaceSize row.
 */
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using System;
using System.Linq;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 角色服务
    /// </summary>
    public class RoleService : Lanrotec.Box.Core.ServiceBase
    {
        public static Lanrotec.Core.Ajax.PageResult RolesSpace()
        {
            string myOrgId = CurrentOrgId;
            using (BoxDataEntities db = NewDB)
            {
                // Both sizes are subqueries cast to long?, so a role lacking a matching row gets
                // null rather than a failure.
                var roles = db.Role.Where(a => a.OrgId == myOrgId).Select(a => new
                {
                    Id = a.Id,
                    IsPublic = a.IsPublic,
                    Name = a.Name,
                    Size = (long?)db.RoleSpaceSize.FirstOrDefault(d => d.RoleId == a.Id && d.OrgId == myOrgId).SpaceSize,
                    DefaultSize = (long?)db.RoleSpaceSize.FirstOrDefault(d => d.RoleId == a.Id && d.OrgId == "").SpaceSize
                });
                // Count runs as its own query, and no paging is applied to the array.
                return new Lanrotec.Core.Ajax.PageResult(roles.Count(), roles.ToArray());
            }
        }

        public static Lanrotec.Core.Ajax.ActionResult SetSpaceSize()
        {
            AccountState.CheckManage();
            string roleId = RForm["roleId"];
            // The text is read as a double and then cast, dropping the fraction: 2.7 becomes 2,
            // and 0.5 becomes 0, which is rejected below.
            long size = (long)RForm["size"].ToDouble(0);
            if (size <= 0)
            {
                return Lanrotec.Core.Ajax.ActionResult.Faild("单位空间必须大于0");
            }

            string myOrgId = CurrentOrgId;
            using (BoxDataEntities db = NewDB)
            {
                // The row is keyed by role and organisation, so each organisation keeps its own
                // row for a role; a missing one is added and an existing one is overwritten.
                RoleSpaceSize model = db.RoleSpaceSize.FirstOrDefault(a => a.RoleId == roleId && a.OrgId == myOrgId);
                if (model == null)
                {
                    model = new RoleSpaceSize()
                    {
                        OrgId = myOrgId,
                        RoleId = roleId,
                        SpaceSize = size
                    };
                    db.RoleSpaceSize.AddObject(model);
                }
                else
                {
                    model.SpaceSize = size;
                }

                db.SaveChanges();
                return ActionResult.Success(null, null);
            }
        }
    }
}
