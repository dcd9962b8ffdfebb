/*
 * Reads the current user's storage spaces from the Box data context and returns them as Ajax
 * results. GetCurrentSpace lists personal and organisation spaces with their root folder names.
 * GetSpaceSize reports capacity and used bytes, computing usage by summing file sizes.
 * GetMySpaceAndOrgSpace returns the stored size and usage as one page. Organisation spaces need
 * the user to be a manager in the last two methods, but not in GetCurrentSpace.
 */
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
    public partial class SpaceService : ServiceBase
    {
        /// <summary>
        /// 获取全部当前用户的空间绑定关系数据
        /// </summary>
        /// <returns></returns>
        public static Lanrotec.Core.Ajax.ActionResult GetCurrentSpace()
        {
            try
            {
                // The context is created here and disposed when the block ends, so every query
                // must be materialised with ToList inside it.
                using (BoxDataEntities db = NewDB)
                {
                    // 当前用户的个人空间与其单位的空间，各带根文件夹的名称
                    var userId = CurrentUserId;
                    // User and org ids are copied into locals so the query expressions capture
                    // plain values.
                    var orgId = CurrentOrgId;
                    // A space is kept if it is bound to the user or to the user's org. Because the
                    // filter runs over Space, a space bound both ways still appears once.
                    var spaces = db.Space.Where(o => db.UserSpace.Any(u => u.UserId == userId && u.SpaceId == o.Id) || db.OrgSpace.Any(g => g.OrgId == orgId && g.SpaceId == o.Id)).ToList();
                    // All root folder rows are loaded in one query through Contains, then joined
                    // in memory.
                    var rootIds = spaces.Select(o => o.RootDirId).ToArray();
                    // This is an inner join, so a space whose RootDirId matches no SpaceFile row
                    // is left out of the result.
                    var q = from o in spaces
                                join j in db.SpaceFile.Where(f => rootIds.Contains(f.Id)).ToList()
                                on o.RootDirId equals j.Id
                            select new 
                            {
                                SpaceId = o.Id, 
                                j.Name,
                                RootDirId = j.Id
                            };
                    var list = q.ToList();
                    return new Lanrotec.Core.Ajax.ActionResult(true, list);
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes a failed result instead of propagating to the caller.
                return Lanrotec.Core.Ajax.ActionResult.Faild(ex);
            }
        }

        /// <summary>
        /// 获取当前人员的文件空间大小，用户空间列表，机构空间列表（需判断是否有管理机构权限）（包含已删除文件大小）
        /// </summary>
        /// <returns></returns>
        public static Lanrotec.Core.Ajax.ActionResult GetSpaceSize()
        {
            List<string> list = new List<string>();
            try
            {
                // This shared context is used without a using block, unlike NewDB elsewhere, so it
                // is not disposed here.
                var db = DB;
                var userId = CurrentUserId;
                //添加space字段 用户空间
                var myspace = (from o in db.UserSpace
                               where o.UserId == userId
                               select new
                               {
                                   // Used adds up the sizes of all non-folder files in the space;
                                   // for example, files of 10 and 5 plus a folder give 15. The
                                   // cast to long? makes an empty set sum to null, which then
                                   // becomes 0.
                                   General_Id = o.UserId,
                                   Space_Id = o.SpaceId,
                                   o.fBox_Space.Size,
                                   Used = db.SpaceFile.Where(f => f.SpaceID == o.SpaceId && f.Type != (int)FileTypes.Folder).Sum(f => (long?)f.Size) ?? 0
                               }).ToList();
                // A user with no personal space gets an empty list and organisation spaces are
                // never looked up.
                if (myspace.Count > 0)
                {
                    //遍历，构造返回值
                    myspace.ForEach(o =>
                    {
                        // Each entry is a hand-built object-literal string, e.g.
                        // "{spaceType:1,generalId:abc,spaceId:xyz,size:10,used:2}"; values are not
                        // quoted or escaped.
                        list.Add(string.Concat("{", "spaceType:1,", "generalId:", o.General_Id, ",", "spaceId:", o.Space_Id, ",", "size:", o.Size, ",", "used:", o.Used, "}"));
                    });
                }
                else
                {
                    return new ActionResult(true,list);
                }
                //查询机构并添加space字段：管理员才有其单位的空间
                var orgId = CurrentOrgId;
                var isManager = CurrentUser.IsManager;
                // When isManager is false the where clause matches nothing, so the query still
                // runs but adds no org entries.
                var q = from o in db.OrgSpace
                        where isManager && o.OrgId == orgId
                        select new
                        {
                            GeneralId = o.OrgId,
                            SpaceId = o.SpaceId,
                            o.fBox_Space.Size,
                            Used = db.SpaceFile.Where(f => f.SpaceID == o.SpaceId && f.Type != (int)FileTypes.Folder).Sum(f => (long?)f.Size) ?? 0
                        };
                //遍历，构造返回值
                q.ToList().ForEach(o =>
                {
                    // spaceType:2 marks org entries, while personal entries use spaceType:1.
                    list.Add(string.Concat("{", "spaceType:2,", "generalId:", o.GeneralId, ",", "spaceId:", o.SpaceId, ",", "size:", o.Size, ",", "used:", o.Used, "}"));
                });

                return new ActionResult(true, list);
            }
            catch (Exception ex)
            {
                // Any exception is returned as an error result instead of being thrown.
                return ActionResult.Faild(ex);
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
            var userId = CurrentUserId;
            var orgId = CurrentOrgId;
            var isManager = CurrentUser.IsManager;
            object[] spaces = null;
            using (BoxDataEntities db = NewDB)
            {
                #region 我的空间和我管理的空间数据获取
                // Unlike GetSpaceSize, Used here is the stored column on the space row, not a sum
                // of file sizes.
                var my = from o in db.UserSpace where o.UserId == userId select new { Type = "user", OwnerId = o.UserId, o.SpaceId, o.fBox_Space.Size, o.fBox_Space.Used };
                var managed = from o in db.OrgSpace where isManager && o.OrgId == orgId select new { Type = "org", OwnerId = o.OrgId, o.SpaceId, o.fBox_Space.Size, o.fBox_Space.Used };
                // Each query is materialised separately before concatenation, so personal spaces
                // come first, followed by managed ones.
                spaces = my.ToList().Concat(managed.ToList()).ToArray();
                #endregion

                // For example, one personal space and two org spaces give a total of 3.
                totalCount = spaces.ToList().Count;
            }
            // All rows are returned as a single page: the total is the number of rows.
            return new Lanrotec.Core.Ajax.PageResult(totalCount, spaces);

        }
    }
}
