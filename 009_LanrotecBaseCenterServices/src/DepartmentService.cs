using Lanrotec.BaseCenter.Core;
using Lanrotec.BaseCenter.Data;
using Lanrotec.BaseCenter.Data.Cached;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Core.Data;
using Lanrotec.Core.QueryModels;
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
                Department depart =SaveForm<Department>();
                depart.Depth = 0;

                if (!string.IsNullOrEmpty(depart.ParentId))
                {
                    var parentDepart = Db.Department().FirstOrDefault(t => t.Id == depart.ParentId);//父级
                    if (parentDepart != null)
                        depart.Depth = ++parentDepart.Depth;//父级分类长度
                }
                bool isExist = Db.Department().Any(t => t.ParentId == depart.ParentId && t.Id != depart.Id && t.Name == depart.Name);//是否存在相同的名称

                if (isExist)
                {
                    result.Status  = Status.HasExist;
                    return;
                }
                if (depart.FullParentId == null)
                    depart.FullParentId = depart.Id;
                else if (!depart.FullParentId.Contains(depart.Id))
                    depart.FullParentId += "," + depart.Id;

                if (depart.IsRegistDeparment == null)
                    depart.IsRegistDeparment = false;
                Db.Department().AddOrUpdate(depart);//保存
                if (depart.IsRegistDeparment==true)
                    Db.Department().Where(m => m.Id != depart.Id).ExecuteUpdate(m => new Department { IsRegistDeparment = false });

                if (depart.AldaLor_Connectors != null)
                {
                    foreach (var connector in depart.AldaLor_Connectors)
                    {
                        if (string.IsNullOrEmpty(connector.Id))
                            connector.Id = CreateSid();
                        connector.DataId = depart.Id;
                        Db.Connector().AddOrUpdate(connector);
                    }
                }
                depart.AldaLor_Connectors = Db.Connector().Where(p => p.DataId == depart.Id).ToList();
            });
        }

        [Pass("00000000-BA00-0000-4000-000000000000")]
        public static ActionResult Delete()
        {

            return ActionResult.Invoke(delegate(ActionResult result)
            {
                var departs = GetInArray<Department>("departs");//批量删除

                var deleteIds = departs.Select(m => m.Id).ToList();
                var unDeleteIds = Db.Department().Where(t => deleteIds.Contains(t.ParentId) && !deleteIds.Contains(t.Id)).Select(m => m.ParentId).Distinct().ToList();
                if (unDeleteIds.Count() > 0)
                {
                    result.Message = "检测到岗位中有子节点没有删除,请先删除所有的子节点,再删除父节点";
                    result.Status = Status.Error;
                    return;
                }
                foreach (var depart in departs)
                {
                    Db.Account_DepartSet().Where(m => m.DepartmentId == depart.Id).Delete();//删除部门设置
                    Db.Department().Where(m => m.Id == depart.Id).Delete();//删除
                }
            });
        }

        public static PageResult PageData()
        {
            var strWhere = Request("where");

            Department param = strWhere == "" ? new Department() : Lanrotec.Core.Serializer.ObjectSerializer.Current.Deserialize(strWhere) as Department;

            return PageResult.Invoke(delegate(PageResult result)
            {
                WherePipe<Department> where = Db.Department().Where(t => t.OrgId == param.OrgId);//添加查询条件

                if (!string.IsNullOrEmpty(param.Name))
                    where.And(t => t.Name.Contains(param.Name));

                List<Department> models = where.ToList();
                models.ForEach(m => m.AldaLor_Connectors = Db.Connector().Where(p => p.DataId == m.Id).ToList());
                result.Data = new { Items = models, Total = where.Count() };//响应数据
            });
        }

        public static ActionResult GetById()
        {
            var id = Request("DepartmentId");
            return ActionResult.Invoke(delegate(ActionResult result)
            {
                Department unit = Db.Department().FirstOrDefault(t => t.Id == id);
                if (unit != null)
                    unit.AldaLor_Connectors = Db.Connector().Where(p => p.DataId == unit.Id).ToList();
                result.Data= unit;//返回数据
            });
        }

        public static string GetRegistUserDepartmentId(string orgId)
        {
            return Db.Department().Where(m => m.IsRegistDeparment==true && m.OrgId == orgId).Select(m => m.Id).FirstOrDefault();
        }

        public static ActionResult ChildrenTree()
        {
            var parentId = Request("ParentId");

            var appCode = Request("appCode");

            return ActionResult.Invoke(delegate(ActionResult result)
            {
                List<Department> models = null;
                if (parentId == "#")
                {
                    parentId = "-1";

                }
                else
                {
                    models = Db.Department().Where(t => t.ParentId == parentId).ToList();//查询子项
                }

                result.Data = new
                {
                    id = string.IsNullOrEmpty(parentId) ? "" : parentId,
                    isRoot = "#" == parentId,
                    children = from p in models
                               select new
                               {
                                   text = p.Name,
                                   id = p.Id,//id
                                   icon = "fa icon-" + p.Id,
                                   children = !Db.Department().Any(m => m.ParentId == p.Id)
                               }
                };

            });
        }
        public static ActionResult UserList()
        {
            var departmentId = Request("DepartmentId");
            return ActionResult.Invoke(delegate(ActionResult result)
            {
                var baseDb = new AuthorizeDb();
                List<User> userlist;
                var userdepart = baseDb.Development_AccountDepart().Where(t => t.DepartmentId ==departmentId).Select(m => m.AccountId).ToList();
                if (userdepart.Count == 0)
                {
                    result.Data = null;
                     return;
                }
                userlist = baseDb.Base_User().Where(t => userdepart.Contains(t.UserId)).Distinct().ToList();
                result.Data = userlist;
            });
        }
    }
}
