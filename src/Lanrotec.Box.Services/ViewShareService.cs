/*
 * Serves visitors of a share link, identified by the request's "code" value. It lists the files
 * reachable through that share and copies shared items into the visitor's own space. PageData and
 * SaveTo both pass the code and the form password through ShareServiceBase.CheckShare and go on
 * with the fetch code it returns. IsInShare walks up an item's parent chain to decide whether the
 * item falls under the share. SaveTo checks every requested id before one transaction copies the
 * items and writes a log entry.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
using System.Web;
using Lanrotec.Box.Core;

namespace Lanrotec.Box.Services
{
    public class ViewShareService : ServiceBase
    {
        /// <summary>
        /// 获取查询密钥(与分享对应)
        /// </summary>
        public static string FetchCode
        {
            get
            {
                // This is null when the request has no code; PageData still hands it to
                // CheckShare, while SaveTo returns Faild first.
                return ServiceBase.Request["code"];
            }
        }

        #region 文件列表

        /// <summary>
        /// Builds a filtered query, counts it, then pages it; the total therefore covers every
        /// filtered row, not just the current page.
        /// </summary>
        public static Lanrotec.Core.Ajax.PageResult PageData()
        {
            string parentId = ServiceBase.RForm["parentId"];
            string FetchCode = ViewShareService.FetchCode;
            using (Lanrotec.Box.Data.BoxDataEntities db = ServiceBase.NewDB)
            {
                //检查分享：状态、过期、密码、登录、指定的人
                FetchCode = ShareServiceBase.CheckShare(db, FetchCode, ServiceBase.RForm["password"]).FetchCode;
                IQueryable<Lanrotec.Box.Data.SpaceFile> query = (from m in db.SpaceFile select m);
                //如果是根目录,查询根目录下所有分享的文件和文件夹
                if (string.IsNullOrEmpty(parentId))
                {
                    // At the root, only items registered in ShareFile under this code are listed,
                    // wherever their real parent is.
                    query = query.Where(m => db.ShareFile.Any(s => s.FetchCode == FetchCode && s.SpaceFileId == m.Id));
                }
                else if (IsInShare(db, parentId, FetchCode))
                {
                    // A subfolder is listed only if IsInShare finds it or one of its ancestors
                    // shared under this code.
                    query = query.Where(m => m.ParentId == parentId);
                }
                else
                {
                    // Any other folder yields an empty page rather than an error, so it is not
                    // revealed whether the folder exists.
                    query = query.Where(m => false);
                }
                if (ServiceBase.RForm["__showRecovery"] == "1")
                {
                    // State is treated as bit flags; with __showRecovery=1 only items with the
                    // Deleted bit set are shown.
                    query = query.Where(m => ((int)Lanrotec.Box.Core.FileState.Deleted & m.State) != 0);
                }
                else  //不显示已删除文件
                {
                    query = query.Where(m => ((int)Lanrotec.Box.Core.FileState.Deleted & m.State) == 0);
                }

                string ftype = ServiceBase.Request["ftype"];
                if (!string.IsNullOrEmpty(ftype) && ftype != "all")
                {
                    try
                    {
                        // Parsing ignores case, so "folder" matches Folder; an unknown name
                        // throws, and the empty catch leaves the type filter off.
                        Lanrotec.Box.Core.FileTypes fileTypes = (Lanrotec.Box.Core.FileTypes)Enum.Parse(typeof(Lanrotec.Box.Core.FileTypes), ftype, true);
                        int iTypeValue = (int)fileTypes;
                        query = query.Where(m => m.Type == iTypeValue);
                    }
                    catch
                    {
                    }
                }
                if (ServiceBase.Request["__showStar"] == "1")
                {
                    query = query.Where(m => m.Star > 0);
                }
                if (ServiceBase.Request["__showShare"] == "1")
                {
                    query = query.Where(m => m.ShareCount > 0);
                }
                string key = ServiceBase.RForm["key"];
                if (!string.IsNullOrEmpty(key))
                {
                    // The key matches the name, the remark, or any Tags or Categories value in
                    // SpaceFileEx.
                    query = query.Where(m => m.Name.Contains(key) || m.Remark.Contains(key) || db.SpaceFileEx.Any(s => s.SpaceFileId == m.Id && (s.Type == "Tags" || s.Type == "Categories") && (s.Value.Contains(key))));
                }

                // Counted before the folder-first ordering and paging are applied.
                int count = query.Count();

                if (ServiceBase.Paging.SortExpression != "__sort") //文件排序
                {
                    // OrderBy on a bool puts false first, so folders come before files unless the
                    // sort expression is "__sort".
                    query = query.OrderBy(m => m.Type != (int)Lanrotec.Box.Core.FileTypes.Folder);
                }

                // The row carries the item id twice, as id and as fileId.
                var rows = ServiceBase.Paging.Paged(query).Select(m => new { id = m.Id, fileId = m.Id, name = m.Name, type = m.Type, size = m.Size, time = m.Time, star = m.Star }).ToArray();

                return new Lanrotec.Core.Ajax.PageResult(count, rows);
            }
        }

        /// <summary>
        /// Checks the folder itself, then each parent in turn. Example: C under B under A, with A
        /// shared, tests C, then B, then A, and returns true at A. It returns false when fetchCode
        /// is empty, when the chain ends at an empty ParentId, or when an id is not found.
        /// </summary>
        internal static bool IsInShare(Lanrotec.Box.Data.BoxDataEntities db, string folderId, string fetchCode)
        {
            if (string.IsNullOrEmpty(fetchCode))
                return false;
            HashSet<string> visited = new HashSet<string>();
            string current = folderId;
            // visited stops the loop if a parent chain ever leads back to an id already checked.
            while (!string.IsNullOrEmpty(current) && visited.Add(current))
            {
                // Each query captures this per-pass copy instead of the changing loop variable.
                string id = current;
                if (db.ShareFile.Any(s => s.FetchCode == fetchCode && s.SpaceFileId == id))
                    return true;
                current = db.SpaceFile.Where(m => m.Id == id).Select(m => m.ParentId).FirstOrDefault();
            }
            return false;
        }

        #endregion

        #region 保存到

        /// <summary>
        ///  保存到
        /// </summary>
        public static Lanrotec.Core.Ajax.ActionResult SaveTo()
        {
            string FetchCode = ViewShareService.FetchCode;
            // Without a code nothing is checked or copied.
            if (string.IsNullOrEmpty(FetchCode))
                return Lanrotec.Core.Ajax.ActionResult.Faild();
            // This context is used only for CheckShare; later steps open their own.
            using (Lanrotec.Box.Data.BoxDataEntities db = ServiceBase.NewDB)
                FetchCode = ShareServiceBase.CheckShare(db, FetchCode, ServiceBase.RForm["password"]).FetchCode;

            // Ids are comma-separated and empty entries are dropped, so "a,,b" gives a and b.
            string[] ids = (ServiceBase.RForm["ids"] ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            string folderId = ServiceBase.RForm["folderId"];
            // "fs_space" and empty both mean the visitor's root folder.
            if (string.IsNullOrEmpty(folderId) || folderId == "fs_space")
                folderId = SpaceCenter.CurrentSpace.RootDirId;

            // With no ids given, every item registered directly under the code is copied.
            if (ids.Length == 0)  //全部分享文件
            {
                using (Lanrotec.Box.Data.BoxDataEntities db = ServiceBase.NewDB)
                {
                    ids = (from m in db.SpaceFile
                           where db.ShareFile.Any(s=> s.FetchCode == FetchCode && s.SpaceFileId == m.Id)
                           select m.Id).ToArray();
                }
            }

            //校验权限：保存到自己空间的文件夹，只保存分享中的文件
            SpaceFileService.CheckAuth(folderId);
            using (Lanrotec.Box.Data.BoxDataEntities db = ServiceBase.NewDB)
            {
                // Every requested id must lie inside the share. If any fails, the message lists
                // all failing ids and nothing is copied.
                var errs = ids.Where(id => !IsInShare(db, id, FetchCode)).ToArray();
                if (errs.Length > 0)
                    throw new Lanrotec.Core.MessageException($"【{string.Join(",", errs)}】没有权限或不存在，操作无效。");
            }

            // The copies and the log entry are committed together, or not at all.
            using (Lanrotec.Box.Data.BoxDataEntities db = ServiceBase.NewDB)
            using (Lanrotec.Core.ITransaction<EntityConnection> transaction = BoxTransaction.CreateTransaction(db))
            {
                // Each item is copied as a new record owned by the current user, with a fresh id
                // and ShareCount reset to 0. The stored FileId is reused, not duplicated; a folder's
                // items that are not deleted (and not copied here) are copied into the new folder.
                var copied = new HashSet<string>();
                // Copies one item under folderId and, for a folder, recurses with the new folder
                // as the target.
                void Copy(string id, string folderId)
                    {
                        var file = (from m in db.SpaceFile
                                    where m.Id == id
                                    select m).FirstOrDefault();

                        // A missing source throws before SaveChanges, so the whole save is
                        // abandoned.
                        if (file == null)
                            throw new Exception("");

                        Lanrotec.Box.Data.SpaceFile newFile = new Lanrotec.Box.Data.SpaceFile()
                        {
                            Id = file.Type == (int)Lanrotec.Box.Core.FileTypes.Folder ? Lanrotec.Box.Core.IdManager.FolderId() : Lanrotec.Box.Core.IdManager.FileId(),
                            FileId = file.FileId,
                            Name = file.Name,
                            Extension = file.Extension,
                            Remark = file.Remark,
                            Size = file.Size,
                            Star = file.Star,
                            State = (int)Lanrotec.Box.Core.FileState.Normal,
                            Time = DateTime.Now,
                            ShareCount = 0,
                            Type = file.Type,
                            UserId = ServiceBase.CurrentUserId
                        };
                        Lanrotec.Box.Core.SpaceCenter.Upload(folderId, newFile);
                        // Recording each new id lets the child filter skip copies made during this
                        // request, so they are not copied again.
                        copied.Add(newFile.Id);
                        if (file.Type == (int)Lanrotec.Box.Core.FileTypes.Folder)
                            db.SpaceFile.Where(m => m.ParentId == id && ((int)Lanrotec.Box.Core.FileState.Deleted & m.State) == 0).Select(m => m.Id).ToArray().Where(child => !copied.Contains(child)).ForEach(child => Copy(child, newFile.Id));
                    }
                // Top-level items go into the target folder in the order they were requested.
                ids.ForEach(id => Copy(id, folderId));
                // The visit log records one SaveTo entry per request, whatever the number of
                // items.
                db.Log.AddObject(new Data.Log()
                {
                    Id = Lanrotec.Box.Core.IdManager.GeneralId(),
                    InfoType = Lanrotec.Box.Core.DataTypes.Share, InfoId = FetchCode,
                    Time = DateTime.Now,
                    Action = Lanrotec.Box.Core.ActionTypes.SaveTo,
                    UserId = ServiceBase.CurrentUserId,
                    IsValid = true,
                    Referer = ServiceBase.Request.UrlReferrer != null ? ServiceBase.Request.UrlReferrer.ToString() : "",
                    IP = Lanrotec.Core.WebUtils.RequestIP
                }
                );
                // Changes are saved before Commit, so a save failure leaves the transaction
                // uncommitted.
                db.SaveChanges();
                transaction.Commit();
            }
            return Lanrotec.Core.Ajax.ActionResult.Success();
        }

        #endregion
    }
}
