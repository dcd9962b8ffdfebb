/*
 * Static request handlers for a space's files. They read ids from the posted form or the request,
 * change SpaceFile rows with set-based updates, and return ActionResult values. Delete and Move
 * gather the affected parent folder ids and pass them to FolderCenter.UpdateSize so folder sizes
 * are recomputed after the rows change. ToggleStar flips a flag and reads it back. Open turns a
 * single file id into a fetch code and redirects the response. GetUndones lists the current user's
 * incomplete uploads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Data;
using EntityFramework.Extensions;
using System.IO;
using Lanrotec.Box.Core;

namespace Lanrotec.Box.Services
{
    public partial class SpaceFileService : ServiceBase
    {
        public static List<Lanrotec.Box.Data.File> GetUndones()
        {
            List<Lanrotec.Box.Data.File> files;
            using (var db = NewDB)
            {

                // A file counts as unfinished while its declared Size exceeds the bytes received
                // so far in UploadSize.
                var q = from a in db.File
                        where a.UserId == CurrentUserId && a.Size > a.UploadSize
                        select a;
                // ToList runs the query before the context is disposed at the end of the using
                // block.
                files = q.ToList();
            }
            return files;
        }
        public static ActionResult Delete()
        {
            // Empty entries are dropped, so a form value like "a,,b," yields two ids and a missing
            // value yields none.
            var ids = (RForm["ids"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (ids.Length == 0)
            {
                return ActionResult.Faild("未选择文件。");
            }
            using (var db = NewDB)
            {
                // Parents are read before the update so that the sizes of the folders that held
                // the files get recomputed.
                var folders = db.SpaceFile.Where(m => ids.Contains(m.Id)).Select(m => m.ParentId).Distinct().ToArray();
                // The OR sets only the Deleted bit and keeps the other state flags, so deleting a
                // row twice leaves it unchanged.
                db.SpaceFile.Where(m => ids.Contains(m.Id) && m.SpaceID == SpaceCenter.CurrentSpaceId).Update(m => new SpaceFile
                {
                    State = m.State | (int)FileState.Deleted
                });

                FolderCenter.UpdateSize(folders);

                return ActionResult.Success();
            }
        }
        #region Move
        public static ActionResult Move()
        {
            var ids = (RForm["ids"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (ids.Length == 0)
            {
                return ActionResult.Faild();
            }
            string parentId = RForm["ParentId"];
            // An empty ParentId and the root id both become null, which stores the items at top
            // level.
            if (string.IsNullOrEmpty(parentId) || parentId == RootId)
            {
                parentId = null;
            }

            CheckAuth(ids);
            using (var db = NewDB)
            {
                // 文件夹不能移到它自己或它的子文件夹中
                if (parentId != null && DBFuns.GetFileParentIds(db, parentId, true, true).Any(p => ids.Contains(p)))
                {
                    return ActionResult.Faild("不能把文件夹移到它自己或它的子文件夹中");
                }
                // 原来的上级在移动前取出
                var folders = db.SpaceFile.Where(m => ids.Contains(m.Id)).Select(m => m.ParentId).ToList();
                db.SpaceFile.Where(m => ids.Contains(m.Id)).Update(m => new SpaceFile
                {
                    ParentId = parentId,
                });

                // The destination, possibly null, is added so its size includes the moved items.
                folders.Add(parentId);
                FolderCenter.UpdateSize(folders.ToArray());

            }
            return ActionResult.Success();
        }
        #endregion
        #region ToggleStar
        public static ActionResult<int> ToggleStar()
        {
            var id = RForm["id"];
            CheckAuth();
            if (string.IsNullOrEmpty(id))
            {
                return ActionResult<int>.Faild();
            }
            CheckAuth(new[] { id });
            using (var db = NewDB)
            {
                // A value of 1 becomes 0 and any other value becomes 1; the value is then read
                // back to report the stored state.
                db.SpaceFile.Where(m => m.Id == id).Update(m => new SpaceFile
                {
                    Star = m.Star == 1 ? 0 : 1,
                });
                int result = db.SpaceFile.Where(m => m.Id == id).Select(m => m.Star).FirstOrDefault();
                return ActionResult<int>.Success(result);
            }
        }
        #endregion
        #region Open
        public static void Open(string[] ids)
        {
            // 经 ajax 调用时没有参数，取请求的 id（同 Download）
            if (ids == null)
            {
                ids = string.IsNullOrEmpty(Id) ? null : Id.Split(',');
            }
            if (ids == null || ids.Length == 0)
            {
                DownloadService.To404();
            }
            if (ids.Length == 0)
            {
                throw new IOException("文件未找到。");
            }
            if (ids.Length > 1)
            {
                throw new Exception("当前不支持多文件上下文。");
            }
            if (ids.Any(IdManager.IsFolderId))
            {
                throw new IOException("文件夹无法打开。");
            }
            string id = ids[0];

            // An id ending in the TargetV2 key is looked up without that suffix, and its fetch
            // code is marked by appending "~".
            bool isTargetV2 = id.EndsWith(Box.Data.Const.TargetV2FileKey);

            string fetchCode = FetchCodeService.GetCanDownloadFetchCode(new[] { isTargetV2 ? id.TrimEnd(Box.Data.Const.TargetV2FileKey) : id });
            fetchCode += isTargetV2 ? "~" : "";
            HttpContext.Current.Response.Redirect(OpenService.GetOpenUrl(false, fetchCode, id));
        }
        #endregion


    }

}
