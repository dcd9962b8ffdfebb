/*
 * Provides two static lookup endpoints that read request values through ServiceBase, query a
 * database context opened per call, and return results with ActionResult.Success. Search matches
 * users by name or phone text. UserTree serves a people tree one level at a time: the first call
 * returns the current user's organization, and later calls pass a node's type and id to get its
 * children as org, department or user nodes with the same id/type/name shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanrotec.Box.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Data;
using System.Data;

namespace Lanrotec.Box.Services
{
    public class BaseService : ServiceBase
    {
        public static ActionResult Search()
        {
            var key = Request["key"];
            using (var db = NewDB)
            {
                // ToArray runs the query while the context is still open, and each row looks up
                // its organization's name by OrgId.
                var query = db.User.Where(x => x.NickName.Contains(key) || x.MobilePhone.Contains(key)).Select(x => new
                {
                    id = x.Id,
                    name = x.NickName,
                    phone = x.MobilePhone,
                    orgName = db.Org.FirstOrDefault(y => y.Id == x.OrgId).Name,
                    type=$""
                }).ToArray();
                return ActionResult.Success(query);
            }
        }

        /// <summary>
        /// 用户树
        /// </summary>
        /// <returns></returns>
        public static ActionResult UserTree()
        {
            var type = OrgType.UnKnown;
            // The parse is case-insensitive and its result is ignored; on failure type takes the
            // enum's default value.
            Enum.TryParse(Request["type"], true, out type);
            var id = Id;
            var result = new List<object>();
            if (type == OrgType.UnKnown || string.IsNullOrEmpty(id))
            {
                var user = AccountState.CurrentUserInfo;
                // The root node uses the same shape as child nodes, so the client can expand it
                // with type "org" and this id.
                result.Add(new { id = user.Org.Id, type = "org",name=user.Org.Name });
                return ActionResult.Success(result);
            }
            using (var db = NewDB)
            {
                if (type == OrgType.Org)
                {
                    var orgs = db.Org.Where(x => x.ParentId == ServiceBase.Id).Select(x => new { id = x.Id, type = "org", name = x.Name }).ToArray();
                    result.AddRange(orgs);
                    // Only top-level departments and users outside any department come back here;
                    // deeper ones appear when their parent department is expanded.
                    var departments = db.Department.Where(x => x.ParentId == null && x.OrgId == ServiceBase.Id).Select(x => new { id = x.Id, type = "department",name=x.Name }).ToArray();
                    result.AddRange(departments);
                    var exusers = db.User.Where(x => x.DepartmentId == null && x.OrgId == ServiceBase.Id).Select(x => new { id = x.Id, type = "user", name = x.NickName }).ToArray();
                    result.AddRange(exusers);
                }
                if (type == OrgType.Department)
                {
                    var departments = db.Department.Where(x => x.ParentId == ServiceBase.Id).Select(x => new { id = x.Id, type = "department", name = x.Name }).ToArray();
                    result.AddRange(departments);
                    var users = db.User.Where(x => x.DepartmentId == ServiceBase.Id).Select(x => new { id = x.Id, type = "user", name = x.NickName }).ToArray();
                    result.AddRange(users);
                }
                // A type other than Org or Department yields an empty list.
                return ActionResult.Success(result);
            }
        }
    }
}
