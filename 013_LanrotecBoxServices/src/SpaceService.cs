using System;
using System.Collections.Generic;
using System.Linq;
using Lanrotec.Core.Ajax;
using Lanrotec.Core;
using Lanrotec.Core.Web;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;
using System.Data.SqlClient;
using System.Data;
using EntityFramework.Extensions;

namespace Lanrotec.Box.Services
{
    public partial class SpaceService 
    {
        /// <summary>
        /// 获取全部当前用户的空间绑定关系数据
        /// </summary>
        /// <returns></returns>
        public static Lanrotec.Core.Ajax.ActionResult GetCurrentSpace()
        {
            try
            {
                using (BoxEntities db = new BoxEntities())
                {
                    // Inner join keeps only active bindings of the signed-in user whose object is
                    // a folder ("文件夹"); bindings without a matching object are dropped.
                    var q = from o in db.RFSpaces
                                join j in db.VFastFileObjects
                                on o.ObjectId equals j.FastFileId
                                where o.IsActivity == true && o.UserId == Lanrotec.Identity.AuthenticationService.User.Id && j.Type == "文件夹"
                            select new 
                            {
                                o.TemplateId, 
                                j.Name,
                                o.FastFileId
                            };
                    var list = q.ToList();
                    ActionResult exp = new Lanrotec.Core.Ajax.ActionResult(true, list);
                    return exp;
                }
            }
            catch (Exception ex)
            {
                ActionResult exp = new Lanrotec.Core.Ajax.ActionResult(ex);
                return exp;
            }
        }

        /// <summary>
        /// 获取当前人员的文件空间大小，用户空间列表，机构空间列表（需判断是否有管理机构权限）（包含已删除文件大小）
        /// 如果一个用户管理多个机构，权限必须要完全一样才能获取到。如果存在一个机构的权限不一样则只会获取到个人空间
        /// 先通过EF调用spaceFile的sp获取当前用户自己创建的空间列表和为组织创建空间列表
        /// 比对组织列表和当前用户所在部门列表的交集，如果有交集，则将交集再比对人员权限列表，如果人员权限有交集，则为管理员，否则不是
        /// </summary>
        /// <returns></returns>
        public static Lanrotec.Core.Ajax.ActionResult GetSpaceSize()
        {
            List<string> list = new List<string>();
            try
            {
                var db = new BoxEntities();
                //添加space字段 用户空间
                var myspace = db.MY_SPACE(Lanrotec.Identity.AuthenticationService.User.ObjectId).ToList();
                // A user with no personal space gets an empty list and organisation spaces are
                // never looked up.
                if (myspace.Count > 0)
                {
                    //遍历，构造返回值
                    myspace.ForEach(o =>
                    {
                        // Each entry is a hand-built object-literal string, e.g.
                        // "{spaceType:1,generalId:abc,spaceId:xyz}"; values are not quoted or
                        // escaped.
                        list.Add(string.Concat("{", "spaceType:1,", "generalId:", o.General_Id, ",", "spaceId:", o.Space_Id, "}"));
                    });
                }
                else
                {
                    return new ActionResult(true,list);
                }
                //查询机构并添加space字段
                var prindex = new SqlParameter("@pr_index", 1);
                // The org menu procedure is asked for page 1 of up to 1000 rows with no sort or
                // filter, so organisations past the first 1000 are not listed.
                var prsize = new SqlParameter("@pr_size", 1000);
                var prsort = new SqlParameter("@pr_sort", "");
                var prwhere = new SqlParameter("@pr_where", "");
                var pruserId = new SqlParameter("@pr_userId", Lanrotec.Identity.AuthenticationService.User.ObjectId);

                // The procedure result is materialised first, so the join with SpaceFileMainIdMaps
                // runs in memory rather than in the database.
                var q = from o in db.Database.SqlQuery<SP_OA_Org_GetMenu_Result>("Exec SP_OA_Org_GetMenu @pr_index, @pr_size, @pr_sort,@pr_where,@pr_userId", prindex, prsize, prsort, prwhere, pruserId).ToList()
                        from j in db.SpaceFileMainIdMaps
                        where LinqDbFunctions.DiffEquals_NotNullAndSame(j.GeneralId, o.ID)
                        select new
                        {
                            GeneralId = o.ID,
                            Name = o.NAME,
                            Parent_Id = o.PARENT_ID,//父节点
                            fmid = j.SpaceFileMainId,
                        };

                //过滤掉两个子管理员职位，过滤IconType为0,专业技术人员管理员和专业技术人员通用账号没有web端
                var result = (from o in SpaceAdministratorOrgPositions where o.Description != "市直事业单位管理员" && o.Description != "区直事业单位管理员" select o.Id).Distinct().ToList();
                var positionIdList = result.ToList();
                //添加机构子管理员职位
                result = (from o in SpaceAdministratorOrgPositions where o.Description.Contains("单位管理员") select o.Id).Distinct().ToList();
                positionIdList.AddRange(result);
                //投递机构职位id
                positionIdList.HandleOrgIds(q.Select(o => o.GeneralId).ToList().ConvertAll(c => new Guid(c)), db);
                // Organisations for which GetIsGather is true are removed before the result is
                // built.
                q = q.ToList().Where(o => Lanrotec.Core.SpaceFileOrg.GetIsGather(new Guid(o.GeneralId)) == false).AsQueryable();
                //遍历，构造返回值
                q.ToList().ForEach(o =>
                {
                    list.Add(string.Concat("{", "spaceType:2,", "generalId:", o.GeneralId, ",", "spaceId:", o.fmid, "}"));
                });

                return new ActionResult(true, list);
            }
            catch (Exception ex)
            {
                // Any exception, including from the stored procedures, is returned as an error
                // result instead of being thrown.
                return new ActionResult(ex);
            }
        }

        /// <summary>
        /// 获取我的空间数据和我管理的空间数据（仅用于 “我管理的空间”和 “我的空间” 这两个空间的展示数据）
        /// </summary>
        /// <returns></returns>
        public static Lanrotec.Core.Ajax.ActionResult GetMySpaceAndOrgSpace()
        {
            //totalcount变量为了添加pager组件
            var totalCount = 0;
            List<SPO_GetMyAndManagerSpaceData_Result> sP_OA_Org_GetMenuListBybbAndOrgIdResult = null;
            using (BoxEntities db = new BoxEntities())
            {
                #region 我的空间和我管理的空间数据获取
                sP_OA_Org_GetMenuListBybbAndOrgIdResult = db.Database.SqlQuery<SPO_GetMyAndManagerSpaceData_Result>("EXEC SPO_GetMyAndManagerSpaceData ").ToList();
                #endregion

                totalCount = sP_OA_Org_GetMenuListBybbAndOrgIdResult.ToList().Count;
            }
            // All rows are returned as a single page: PageSize equals Total, so a pager shows one
            // page holding everything.
            return new Lanrotec.Core.Ajax.CustomActionResult(true, sP_OA_Org_GetMenuListBybbAndOrgIdResult, new ExtensionResult() { Source = new ExtensionResult.PagingExtensionResult() { PageIndex = 0, PageSize = totalCount, Total = totalCount } });

        }
    }
}
