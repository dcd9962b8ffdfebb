/*
 * Department endpoints read their input from the current request and run their work inside
 * ActionResult.Invoke or PageResult.Invoke, writing the outcome into the result object.
 * Departments form a tree through ParentId, Depth and a comma-separated FullParentId path, which
 * Save sets from the parent. Save also stores connector rows keyed by DataId, which the read
 * methods load back for each department. Delete refuses batches that would leave children behind,
 * and ChildrenTree returns one tree level per call.
 */
using Lanrotec.BaseCenter.Core;
using Lanrotec.BaseCenter.Data;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Core.Data;
using EntityFramework.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
namespace Lanrotec.BaseCenter.Services
{
    /// <summary>
    /// 描述：组织机构服务类
    /// </summary>
    public class DepartmentService : ServiceBase
    {
        [Pass("00000000-BA00-0000-4000-000000000000")]
        public static ActionResult Save()
        {
            return ActionResult.Invoke(delegate(ActionResult result)
            {
                Department depart =Request.GetModel<Department>();
                if (string.IsNullOrEmpty(depart.Id))
                    depart.Id = IdManager.DepartmentId();
                // Depth starts at 0 and is only raised to the parent's Depth plus one when that
                // parent is found, so a parent at depth 2 gives 3, while an unknown ParentId
                // leaves the department at root depth.
                depart.Depth = 0;

                if (!string.IsNullOrEmpty(depart.ParentId))
                {
                    var parentDepart = DB.Department.FirstOrDefault(t => t.Id == depart.ParentId);//父级
                    if (parentDepart != null)
                        depart.Depth = parentDepart.Depth + 1;//父级分类长度
                }
                // Names must be unique among siblings; the Id exclusion lets a department be saved
                // again under its own unchanged name.
                bool isExist = DB.Department.Any(t => t.ParentId == depart.ParentId && t.Id != depart.Id && t.Name == depart.Name);//是否存在相同的名称

                if (isExist)
                {
                    result.Status  = Status.HasExist;
                    return;
                }
                // The path ends with the department's own Id: null becomes "C", and "A,B" for Id
                // "C" becomes "A,B,C"; a path already containing the Id is left as it is.
                if (depart.FullParentId == null)
                    depart.FullParentId = depart.Id;
                else if (!depart.FullParentId.Contains(depart.Id))
                    depart.FullParentId += "," + depart.Id;

                if (depart.IsRegistDeparment == null)
                    depart.IsRegistDeparment = false;
                DB.Department.AddOrUpdate(depart);//保存
                // Setting the flag clears it on every other department, in every OrgId, with a
                // single batch update after the save.
                if (depart.IsRegistDeparment==true)
                    DB.Department.Where(m => m.Id != depart.Id).Update(m => new Department { IsRegistDeparment = false });

                if (depart.AldaLor_Connectors != null)
                {
                    foreach (var connector in depart.AldaLor_Connectors)
                    {
                        // Connectors without an Id get a new one, and each is tied to this
                        // department through DataId.
                        if (string.IsNullOrEmpty(connector.Id))
                            connector.Id = IdManager.GeneralId();
                        connector.DataId = depart.Id;
                        DB.Connector.AddOrUpdate(connector);
                    }
                }
                // Reloads the collection from the store so it holds every connector row for this
                // department, not just those sent in the request.
                depart.AldaLor_Connectors = DB.Connector.Where(p => p.DataId == depart.Id).ToList();
            });
        }

        [Pass("00000000-BA00-0000-4000-000000000000")]
        public static ActionResult Delete()
        {

            return ActionResult.Invoke(delegate(ActionResult result)
            {
                var departs = JsonHelper.FromString<Department[]>(Request["departs"]);//批量删除

                var deleteIds = departs.Select(m => m.Id).ToList();
                // Finds parents in the batch that still have children outside it: deleting A alone
                // while child B exists is refused, but deleting A and B together passes.
                var unDeleteIds = DB.Department.Where(t => deleteIds.Contains(t.ParentId) && !deleteIds.Contains(t.Id)).Select(m => m.ParentId).Distinct().ToList();
                if (unDeleteIds.Count() > 0)
                {
                    result.Message = "检测到岗位中有子节点没有删除,请先删除所有的子节点,再删除父节点";
                    result.Status = Status.Error;
                    return;
                }
                foreach (var depart in departs)
                {
                    // Users are detached from the department before it is removed, so no user
                    // keeps a DepartmentId pointing at a deleted row.
                    DB.User.Where(m => m.DepartmentId == depart.Id).Update(m => new User { DepartmentId = null });//删除部门设置（用户所在的部门）
                    DB.Department.Where(m => m.Id == depart.Id).Delete();//删除
                }
            });
        }

        public static PageResult PageData()
        {
            var strWhere = Request["where"].ToStr();

            // With no filter, OrgId stays null, so the query below matches only departments whose
            // OrgId is null.
            Department param = strWhere == "" ? new Department() : JsonHelper.FromString<Department>(strWhere);

            return PageResult.Invoke(delegate(PageResult result)
            {
                IQueryable<Department> where = DB.Department.Where(t => t.OrgId == param.OrgId);//添加查询条件

                if (!string.IsNullOrEmpty(param.Name))
                    where = where.Where(t => t.Name.Contains(param.Name));

                List<Department> models = where.ToList();
                // Runs one connector query for each department returned.
                models.ForEach(m => m.AldaLor_Connectors = DB.Connector.Where(p => p.DataId == m.Id).ToList());
                // Total comes from a separate count query over the same filter; since no paging is
                // applied, it matches the number of items.
                result.Data = new { Items = models, Total = where.Count() };//响应数据
            });
        }

        public static ActionResult GetById()
        {
            var id = Request["DepartmentId"];
            return ActionResult.Invoke(delegate(ActionResult result)
            {
                Department unit = DB.Department.FirstOrDefault(t => t.Id == id);
                if (unit != null)
                    unit.AldaLor_Connectors = DB.Connector.Where(p => p.DataId == unit.Id).ToList();
                result.Data= unit;//返回数据
            });
        }

        public static string GetRegistUserDepartmentId(string orgId)
        {
            // Returns null when the organization has no registration department.
            return DB.Department.Where(m => m.IsRegistDeparment==true && m.OrgId == orgId).Select(m => m.Id).FirstOrDefault();
        }

        public static ActionResult ChildrenTree()
        {
            var parentId = Request["ParentId"];

            var appCode = Request["appCode"];

            return ActionResult.Invoke(delegate(ActionResult result)
            {
                List<Department> models = null;
                // "#" requests the top level, which has a null ParentId; it is rewritten to "-1"
                // so the response marks isRoot as true.
                if (parentId == "#")
                {
                    parentId = "-1";
                    models = DB.Department.Where(t => t.ParentId == null).ToList();//顶级
                }
                else
                {
                    models = DB.Department.Where(t => t.ParentId == parentId).ToList();//查询子项
                }

                result.Data = new
                {
                    id = string.IsNullOrEmpty(parentId) ? "" : parentId,
                    isRoot = "-1" == parentId,
                    children = from p in models
                               select new
                               {
                                   text = p.Name,
                                   id = p.Id,//id
                                   icon = "fa icon-" + p.Id,
                                   children = DB.Department.Any(m => m.ParentId == p.Id)
                               }
                };

            });
        }
        public static ActionResult UserList()
        {
            var departmentId = Request["DepartmentId"];
            return ActionResult.Invoke(delegate(ActionResult result)
            {
                var baseDb = DB;
                List<User> userlist;
                var userdepart = baseDb.User.Where(t => t.DepartmentId ==departmentId).Select(m => m.Id).ToList();
                // A department with no users gives null data rather than an empty list.
                if (userdepart.Count == 0)
                {
                    result.Data = null;
                     return;
                }
                userlist = baseDb.User.Where(t => userdepart.Contains(t.Id)).Distinct().ToList();
                result.Data = userlist;
            });
        }
    }
}
