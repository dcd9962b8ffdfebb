/*
 * Backs the recycle bin: it filters which rows are listed, deletes entries for good, empties the
 * bin and restores entries. Permanent deletion walks a folder tree depth-first inside one
 * transaction. While it does so it gathers the parent folders it touched and the storage file ids
 * the removed rows pointed to. After the commit it recalculates folder sizes and space usage, then
 * removes storage files that no space entry references any more. Restore clears the Deleted flag
 * on the current user's trashed rows and recalculates sizes the same way.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Linq;
using System.Linq.Expressions;

using EntityFramework.Extensions;

using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;

using BoxDataEntities = Lanrotec.Box.Data.BoxDataEntities;
using SpaceFile = Lanrotec.Box.Data.SpaceFile;

using System.Runtime.CompilerServices;
namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 回收站服务
    /// </summary>
    public class RecycleService : ServiceBase
    {
        /// <summary>
        /// 构建获取查询条件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IQueryable<SpaceFile> GetQuery(IQueryable<SpaceFile> query)
        {
            // With no parentId, every row whose State has the Deleted bit is returned, at any
            // depth. With a parentId, the only filter is the parent, not the Deleted state.
            var parentId = Request["parentId"];
            if (String.IsNullOrEmpty(parentId))
            {
                query = query.Where(q => ((int)FileState.Deleted & q.State) != 0);
            }
            else
            {
                query = query.Where(q => q.ParentId == parentId);
            }
            return query;
        }

        #region 删
        /// <summary>
        /// 彻底删除
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SubmitLog(Description = "彻底删除文件或文件夹")]
        public static ActionResult Delete()
        {
            // Ids arrive comma-separated with empty parts dropped, so "a,,b," becomes two ids and
            // a missing field becomes none.
            var ids = (RForm["ids"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (ids.Length == 0)
            {
                return ActionResult.Faild("彻底删除文件需要指定文件id");
            }

            DoDelete(ids);

            return ActionResult.Success();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DoDelete(params string[] spaceFileIds)
        {
            // An empty call, such as Clear on an empty bin, returns before the auth check or any
            // database work.
            if (spaceFileIds.Length == 0)
            {
                return;
            }

            // Rights are checked once for the ids passed in, before anything is deleted.
            SpaceFileService.CheckAuth(spaceFileIds);

            var spaceId = SpaceCenter.CurrentSpaceId;
            var parents = new List<string>();
            var fileIds = new List<string>();
            using (var db = NewDB)
            using (var trans = BoxTransaction.CreateTransaction(db))
            {
                // The delegate is declared as null first so the lambda can call itself.
                Action<string[]> deleteFolder = null;
                deleteFolder = (ids) =>
                {
                    if (ids.Length == 0) return;
                    // This selects every child row whose parent is in the current batch, files as
                    // well as folders.
                    var folderIds = db.SpaceFile.Where(p => ids.Contains(p.ParentId)).Select(p => p.Id).ToArray();
                    if (folderIds.Length > 0)
                    {
                        // Recursion goes depth-first, so the deepest level is deleted first.
                        deleteFolder(folderIds);
                    }

                    // 组织空间中只删当前用户的文件，别人的文件连同其附属信息与获取码都留下
                    if (SpaceCenter.IsWithOrg == true)
                        ids = db.SpaceFile.Where(q => ids.Contains(q.Id) && q.UserId == CurrentUserId).Select(q => q.Id).ToArray();

                    // 清除标记为删除状态的文件获取码
                    FetchCodeService.DeleteBySpaceFileId(ids);

                    // Extension rows go before their space file rows, which are removed further
                    // down.
                    db.SpaceFileEx.Delete(p => ids.Contains(p.SpaceFileId));

                    // Parent and storage ids are read while the rows still exist, because the
                    // batch delete below removes them.
                    var parentIds = db.SpaceFile.Where(p => ids.Contains(p.Id) && p.ParentId != null).Select(p => p.ParentId).Distinct().ToArray();
                    fileIds.AddRange(db.SpaceFile.Where(p => ids.Contains(p.Id) && p.FileId != null).Select(p => p.FileId).ToArray());

                    // 删除所有文件     
                    if (SpaceCenter.IsWithOrg == true)
                    {
                        // In an organization space the filter is the owner, not the space id.
                        db.SpaceFile.Delete(q => ids.Contains(q.Id) && q.UserId == CurrentUserId);
                    }
                    else
                    {
                        db.SpaceFile.Delete(q => ids.Contains(q.Id) && q.SpaceID == spaceId);
                    }

                    parents.AddRange(parentIds);
                };

                // The recursion starts from the requested ids, and each level is handled after all
                // levels below it.
                deleteFolder(spaceFileIds);

                // Nothing is committed until the whole tree has been processed.
                trans.Commit();
            }
            // Folder sizes and space usage are recalculated once, after the whole tree is gone and
            // committed (they are read through other contexts).
            FolderCenter.UpdateSize(parents.ToArray());
            SpaceCenter.UpdateSpaceUsed(new[] { spaceId });
            // 不再有空间文件引用的存储文件随之删除
            using (var db = NewDB)
            {
                // A storage file is deleted only if no space file still refers to it; one shared
                // with another entry stays.
                foreach (var fileId in fileIds.Distinct().Where(id => !db.SpaceFile.Any(p => p.FileId == id)).ToArray())
                {
                    FileService.Delete(fileId);
                }
            }
        }

        /// <summary>
        /// 清空
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SubmitLog(Description = "清空回收站")]
        public static ActionResult Clear()
        {
            using (var db = NewDB)
            using (var trans = BoxTransaction.CreateTransaction(db))
            {
                var spaceId = SpaceCenter.CurrentSpace.Id;
                // This gathers every trashed row in the current space, nested rows included, so
                // DoDelete may reach some of them again through their parents.
                var ids = db.SpaceFile.Where(q => q.SpaceID == spaceId && ((int)FileState.Deleted & q.State) != 0).Select(q => q.Id).ToArray();

                // If the bin is empty, DoDelete returns at once and Success is still returned.
                RecycleService.DoDelete(ids);

                trans.Commit();

                return ActionResult.Success();
            }
        }
        #endregion

        #region 改
        /// <summary>
        /// 恢复
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SubmitLog(Description = "从回收站还原")]
        public static ActionResult Restore()
        {
            // The ids are parsed the same way as in Delete.
            var ids = (RForm["ids"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (ids.Length == 0)
            {
                return ActionResult.Faild("恢复文件需要指定文件id");
            }

            using (var db = NewDB)
            {
                // Only trashed ids are changed, so XOR clears bit 2 and never sets it.
                db.SpaceFile.Update(
                    q => ids.Contains(q.Id) && q.UserId == ServiceBase.CurrentUserId && ((int)FileState.Deleted & q.State) != 0,
                    q => new SpaceFile
                    {
                        State = q.State ^ (int)FileState.Deleted
                    }
                );

                //修改空间使用大小
                FolderCenter.UpdateSize(db.SpaceFile.Where(q => ids.Contains(q.Id)).Select(q => q.ParentId).Distinct().ToArray());
                // Space usage is recalculated for the current space after the folder sizes.
                SpaceCenter.UpdateSpaceUsed(new[] { SpaceCenter.CurrentSpaceId });

                // Success is returned even when no row matched, for example ids owned by someone
                // else or not in the bin.
                return ActionResult.Success();
            }
        }
        #endregion
    }
}
