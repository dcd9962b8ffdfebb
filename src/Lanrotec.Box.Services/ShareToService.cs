/*
 * Serves the current user's list of shares and the batch edits on them, reading every input from
 * form fields of the current request. PageData filters the user's normal-status shares by file ids
 * and search text, counts them, sorts and pages them, and returns the rows plus the share URL
 * format. GetFileData builds a similar filtered, counted and paged listing of the user's files in
 * one folder. Delete and Rename act only on shares whose fetch codes are listed and whose
 * ShareUserId is the current user, and Delete then has share counts recomputed.
 */
using System;
using System.Linq;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using System.Web;
using Lanrotec.Box.Core;
using EntityFramework.Extensions;

namespace Lanrotec.Box.Services
{
    public class ShareToService : ServiceBase
    {
        /// <summary>
        /// Returns one page of the current user's shares; each filter below narrows the same query,
        /// which runs only at Count and ToArray.
        /// </summary>
        public static PageResult PageData()
        {
            using (var db = NewDB)
            {
                var shareUserId = SpaceCenter.CurrentUserSpace.Id;
                var normalStatus = ((int)InfoStatus.Normal).ToInt(null);
                var selectList = db.Share.Where(m => m.ShareUserId == CurrentUserId
                    && m.Status == normalStatus
                    );

                // The field holds comma-separated file ids, so "a,b" keeps shares whose fetch code
                // has a ShareFile row for file a or file b.
                var formFileIds = RForm[FormKey.FileId];
                if (!string.IsNullOrEmpty(formFileIds))
                {
                    var fileIds = formFileIds.Split(',');
                    selectList = selectList.Where(m => db.ShareFile.Any(p => p.FetchCode == m.FetchCode && fileIds.Contains(p.SpaceFileId)));
                }

                var key = RForm[FormKey.SearchText];
                if (!string.IsNullOrEmpty(key))
                    selectList = selectList.Where(m => m.Title.Contains(key) || m.Summary.Contains(key));

                // The count is taken after filtering but before sorting and paging, so the total
                // covers every match, not just this page.
                var totalCount = selectList.Count();

                // Only "ASC" in any letter case sorts ascending: "asc" gives ascending, while
                // "desc" or any other text gives descending.
                var fileSortDes = Paging.SortDirection.ToUpper() != "ASC";

                switch (Paging.SortExpression)
                {
                    case "Summary":
                        selectList = fileSortDes ? selectList.OrderByDescending(m => m.Time) : selectList.OrderBy(m => m.Time);
                        break;
                    case "FetchCode":
                        selectList = fileSortDes ? selectList.OrderByDescending(m => m.Title) : selectList.OrderBy(m => m.Title);
                        break;
                    case "Size":
                        selectList = fileSortDes ? selectList.OrderByDescending(m => m.Size) : selectList.OrderBy(m => m.Size);
                        break;
                    // An unknown or empty sort expression falls back to newest first and ignores
                    // the direction.
                    default:
                        selectList = selectList.OrderByDescending(m => m.Time);
                        break;
                };

                // The type is that of the first shared file found for the fetch code, or the
                // default when none is found; the access password is appended to the name only
                // when one is set.
                var list = selectList.Skip(Paging.PageStart).Take(Paging.PageSize).Select(m => new
                {
                    id = m.FetchCode,
                    name = m.Title + (m.FetchPassword == null ? "" : "／访问密码：" + m.FetchPassword),
                    type = db.ShareFile.Where(p => p.FetchCode == m.FetchCode)
                        .SelectMany(p => db.SpaceFile.Where(k => k.Id == p.SpaceFileId).Select(k => k.Type)).FirstOrDefault(),
                    size = m.Size,
                    time = m.Time,
                    fetchFode = m.FetchCode
                }).ToArray();

                // The extra shareUrlFormat entry travels with the rows so the caller can build a
                // share link from each fetch code.
                return new PageResult(totalCount, list)
                {
                    {"shareUrlFormat",FetchCodeServiceBase.ShareUrlFormat }
                };
            }
        }

        /// <summary>
        /// Lists the current user's files under one parent folder, showing either the recycle-bin
        /// view or live files.
        /// </summary>
        private static PageResult GetFileData(string parentId)
        {
            using (var db = NewDB)
            {
                var selectList = db.SpaceFile.Where(m => m.UserId == CurrentUserId && m.ParentId == parentId);

                // State is a bit set, and a file counts as in the recycle bin when its Deleted bit
                // is set, whatever other bits it has.
                if (RForm[FormKey.RecycleStatus] == "is_deleted")
                {
                    selectList = selectList.Where(m => ((int)FileState.Deleted & m.State) != 0);
                }
                else
                {
                    selectList = selectList.Where(m => ((int)FileState.Deleted & m.State) == 0);
                }

                var sFileType = Request[FormKey.FileType];
                if (!string.IsNullOrEmpty(sFileType) && sFileType != "null")
                {
                    // Type names match ignoring case, and text that cannot be parsed as a
                    // FileTypes value leaves the list unfiltered by type.
                    try
                    {
                        var fileType = (FileTypes)Enum.Parse(typeof(FileTypes), sFileType, true);
                        var iTypeValue = (int)fileType;

                        selectList = selectList.Where(m => m.Type == iTypeValue);
                    }
                    catch { }
                }

                if (Request[FormKey.isStar] == "true")
                    selectList = selectList.Where(m => m.Star > 0);

                if (Request[FormKey.IsShare] == "true")
                    selectList = selectList.Where(m => m.ShareCount > 0);

                var key = RForm[FormKey.SearchText];
                // A file matches when the text is in its name or remark, or in a Tags or Summary
                // extension value.
                if (!string.IsNullOrEmpty(key))
                    selectList = selectList.Where(m => m.Name.Contains(key) || m.Remark.Contains(key) || db.SpaceFileEx.Any(e => e.SpaceFileId == m.Id && (e.Type == FileExKey.Tags || e.Type == FileExKey.Summary) && e.Value.Contains(key)));

                var totalCount = selectList.Count();

                // False sorts before true, so folders (Type == Folder gives false) come ahead of
                // other files, unless sorting by file type.
                if (Paging.SortExpression != "FileType")
                    selectList = selectList.OrderBy(m => m.Type != (int)(FileTypes.Folder));


                var list = Paging.Paged(selectList)
                    .Select(m => new
                    {
                        id = m.Id,
                        fileId = m.Id,
                        name = m.Name,
                        type = m.Type,
                        size = m.Size,
                        time = m.Time
                    })
                    .ToArray();

                return new PageResult(totalCount, list);
            }
        }

        /// <summary>
        /// Soft-deletes shares: the rows stay with Status set to Deleted, so PageData's
        /// normal-status filter hides them.
        /// </summary>
        public static ActionResult Delete()
        {
            var ids = RForm[FormKey.Ids].Split(',');

            using (var db = NewDB)
            {
                // The batch Update runs as one UPDATE in the database without loading rows; codes
                // that belong to another user or don't exist match nothing.
                db.Share.Where(m => m.ShareUserId == CurrentUserId && ids.Contains(m.FetchCode)).Update(m => new Data.Share { Status = (int)InfoStatus.Deleted });
                // The files' share counts are recounted only after the status change, so they no
                // longer count these codes.
                ShareService.UpdateShareCountByShares(db, ids);
                return ActionResult.Success();
            }
        }

        /// <summary>
        /// Every selected share gets the same new title.
        /// </summary>
        public static ActionResult Rename()
        {
            var ids = (RForm[FormKey.Ids] ?? "").Split(',');
            if (ids.Length == 0)
                return ActionResult.Faild("未选择文件");


            var name = (RForm[FormKey.Name] ?? "").Trim();
            if (string.IsNullOrEmpty(name))
                return ActionResult.Faild("名称不能为空");

            // The name is checked before the database is opened, so a rejected name changes
            // nothing.
            if (!MyRegex.IsFileName(name))
                return ActionResult.Faild("{0}名称不正确，不能包含以下特殊字符：\\ / : * ? \" < > |".format(name));

            using (var db = NewDB)
            {
                db.Share.Where(m => m.ShareUserId == CurrentUserId && ids.Contains(m.FetchCode)).Update(m => new Data.Share { Title = name });
                return ActionResult.Success();
            }
        }
    }
}
