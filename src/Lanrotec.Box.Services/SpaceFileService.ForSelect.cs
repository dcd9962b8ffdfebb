/*
 * Builds a filtered, sorted list of the current space's files for a selection view. It starts from
 * all SpaceFile rows in the current space, then narrows the query step by step from request
 * values: deleted or live state, excluded ids, file type, star, share, a search key and the parent
 * folder. The result is projected to a light shape with a leaf flag and turned into an array
 * before the database context is disposed.
 */
using System;
using System.Linq;
using System.Web;
using System.Runtime.CompilerServices;
using Lanrotec.Core;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Core.Ajax;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 文件系统服务类
    /// </summary>
    public partial class SpaceFileService : ServiceBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PageResult ForSelect()
        {

            // The context is disposed in the finally block, so every query built over it must run
            // before the method returns.
            var db = NewDB;
            try
            {
                var q = from store in db.SpaceFile
                        where store.SpaceID == SpaceCenter.CurrentSpaceId
                        select store;

                // Split always returns at least one element, so the exclusion filter below is
                // applied even when no without value is sent.
                var withouts = (Request["without"] ?? "").Split(',');


                switch (RForm["mode"]??"")
                {
                    // Deleted is tested as a bit flag, so a state holding Deleted together with
                    // other flags still counts as in the recycle bin.
                    case _recycle:
                        q = from store in q
                            where ((int)FileState.Deleted & store.State) != 0
                            select store;
                        break;
                    default:
                        q = from store in q
                            where ((int)FileState.Deleted & store.State) == 0
                            select store;
                        break;
                }
                // 排除键值列表  
                if (withouts.Length > 0)
                {
                    q = from store in q
                        where !withouts.Contains(store.Id)
                        select store;
                }

                int iTypeValue = -100;  //文件类型为 -100 意味将取消类型筛选
                var type = Request["type"];
                if (!string.IsNullOrEmpty(type) && type != _all)
                {
                    try
                    {
                        // Parsing ignores case; an unknown name throws, the empty catch swallows
                        // it and the query keeps no type filter.
                        var typeValue = (FileTypes)Enum.Parse(typeof(FileTypes), type, true);
                        iTypeValue = (int)typeValue;
                        q = from store in q
                            where store.Type == iTypeValue
                            select store;
                    }
                    catch
                    {
                    }
                }
                if (Request["star"] == _true)
                {
                    q = from store in q
                        where store.Star > 0
                        select store;
                }
                if (Request["share"] == _true)
                {
                    q = from store in q
                        where store.ShareCount > 0
                        select store;
                }
                var key = RForm["key"];
                if (!string.IsNullOrEmpty(key))
                {
                    // A file also matches when one of its SpaceFileEx entries of the SpacePath or
                    // ShareLink kind contains the key in its Value.
                    q = from store in q
                        where store.Name.Contains(key) || store.Remark.Contains(key)
                                    || db.SpaceFileEx.Any(x => x.SpaceFileId == store.Id
                                        && (x.Type == LinkableTypes.SpacePath || x.Type == LinkableTypes.ShareLink) && x.Value.Contains(key))
                        select store;


                }
                // The parent filter goes on items, not q, so q stays free of it for the leaf check
                // in the projection.
                var items = q;
                var parentId = Request["parentId"];
                // An empty parentId lists the top level, where ParentId is null.
                if (string.IsNullOrEmpty(parentId))
                {
                    items = from store in items
                            where store.ParentId == null
                            select store;
                }
                else
                {

                    items = from store in items
                            where store.ParentId == parentId
                            select store;
                }
                items = from store in items
                        orderby store.Type != (int)FileTypes.Folder
                        select store;
                
                if (string.IsNullOrEmpty(Paging.SortExpression))
                {
                    items = from store in items
                            orderby store.Name
                            select store;
                }
                else{
                    // Paging.Sorting takes over the ordering whenever a sort expression is
                    // present.
                    items = Paging.Sorting(items);
                }


                var p = from v in items
                             select new
                             {
                                 id = v.Id,
                                 name = v.Name,
                                 type = v.Type,
                                 size = v.Size,
                                 star = v.Star,
                                 share = v.ShareCount,
                                 leaf = !q.Any(x => x.ParentId == v.Id)
                             };
                // ToArray runs the query here, while db is still open.
                return new PageResult(0, p.ToArray());
                }
                finally
                {
                    if (db != null)
                        db.Dispose();
		        }
        }
    }
}
