/*
 * Organization space quotas through Entity Framework. OrgsSpace pages organizations, each with a
 * leaf flag and its stored OrgSpaceSize. SetSpaceSize creates or overwrites one organization's
 * size, and TopOrg finds an organization with no parent.
 */
using System;
using System.Linq;
using System.Data.Common;
using System.Data.Entity.Core.Objects;
using System.Runtime.CompilerServices;
using Lanrotec.Core.Ajax;
using Lanrotec.Core;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
namespace Lanrotec.Box.Services
{
    public class OrgService : ServiceBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PageResult OrgsSpace()
        {
            using (var db = NewDB)
            {
                IQueryable<Org> orgs = db.Org.OrderBy(p => p.Name);
                var parentId = Request["parentId"];
                // With a parentId, that organization's children are listed by name. Without one,
                // only the current organization is returned, so the tree starts there.
                if (!string.IsNullOrEmpty(parentId))
                {
                    orgs = orgs.Where(p => p.ParentId == parentId);
                }
                else
                {
                    orgs = orgs.Where(p => p.Id == CurrentOrgId);
                }
                var count = orgs.Count();
                // leaf is true when no organization names this one as its parent. SpaceSize is
                // null when no quota row exists.
                var os = Paging.Paged(orgs, null, null).Select(p => new
                {
                    Id = p.Id,
                    Name = p.Name,
                    leaf = !db.Org.Any(x => x.ParentId == p.Id),
                    SpaceSize = (long?)db.OrgSpaceSize.FirstOrDefault(x => x.OrgId == p.Id).SpaceSize
                }).ToArray();
                return new PageResult(count, os);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult SetSpaceSize()
        {
            AccountState.CheckManage();
            var orgId = RForm["orgId"];
            // The size is parsed as a double and then truncated, so "12.7" gives 12 and "0.5"
            // gives 0. Any value of 0 or less is rejected.
            var size = (long)RForm["size"].ToDouble(0);
            if (size <= 0) return ActionResult.Faild("不能为空或小于0！");
            using (var db = NewDB)
            {
                var userId = CurrentOrgId;
                // One row is kept per organization: an existing row is overwritten, otherwise a
                // new one is added.
                var os = db.OrgSpaceSize.FirstOrDefault(p => p.OrgId == orgId);
                if (os == null)
                {
                    os = new OrgSpaceSize
                    {
                        OrgId = orgId,
                        SpaceSize = size
                    };
                    db.OrgSpaceSize.AddObject(os);
                }
                else
                {
                    os.SpaceSize = size;
                }
                db.SaveChanges();
                return ActionResult.Success();
            }
        }

        /// <summary>
        /// 顶级单位
        /// </summary>
        public static Org TopOrg {
            get {
                // 没有上级的单位；有多个时取哪一个由查询顺序决定
                using (var db = NewDB)
                    return db.Org.FirstOrDefault(o => o.ParentId == null);
            }
        }
    }
}
