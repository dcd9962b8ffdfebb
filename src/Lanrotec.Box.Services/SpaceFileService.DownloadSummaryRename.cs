/*
 * Handles single-file download by redirecting to a generated download URL, and handles storing a
 * file's summary, renaming one or more files, and checking for name clashes within a folder. All
 * three request handlers read their input from request fields, and SetSummary and Rename call
 * CheckAuth on the ids before changing data. Rename and HasSameName both treat two items as
 * clashing when they are in the current space, share a parent and have the same Name.
 */
namespace Lanrotec.Box.Services
{
    using EntityFramework.Extensions;
    using Lanrotec.Box.Core;
    using Lanrotec.Box.Data;
    using Lanrotec.Core;
    using Lanrotec.Core.Ajax;
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Web;

    public partial class SpaceFileService : ServiceBase
    {
        /// <summary>
        /// 下载接口/api/download/{id}
        /// </summary>
        /// <param name="ids"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Download(string[] ids)
        {
            if (ids == null)
            {
                // When no ids are passed, the comma-separated Id value is used instead, so "5,7"
                // becomes two ids.
                ids = string.IsNullOrEmpty(Id) ? null : Id.Split(',');
            }

            if (ids == null || ids.Length == 0)
            {
                DownloadService.To404();
            }

            if (ids.Length == 0)
            {
                throw new IOException("请选择一个要下载的文件");
            }

            // Only one file can be downloaded per call.
            if (ids.Length > 1)
            {
                throw new IOException("不能同时下载多个文件");
            }

            if (ids.Any(IdManager.IsFolderId))
                throw new IOException("文件夹不能下载");

            var id = ids[0];

            string fetchCode = null;
            // The space-file suffix is stripped from the id before the fetch-code lookup, and the
            // call may assign fetchCode through the ref parameter. The resulting fetch code and
            // serial number are then used to build the URL.
            var serialNumber = FetchCodeService.GetCanDownloadFetchCode(new[] { ExString.TrimEnd(id, IdSuffix.SpaceFile) }, ref fetchCode);

            var downloadUrl = DownloadService.GetDownloadUrl(serialNumber, id, fetchCode);

            HttpContext.Current.Response.Redirect(downloadUrl);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult SetSummary()
        {
            var id = Request["id"];

            // A general auth check runs before the id is validated. A second check is scoped to
            // this id once it is known to be present.
            CheckAuth();

            if (string.IsNullOrEmpty(id))
                return ActionResult.Faild();

            CheckAuth(new[] { id });

            var summary = RForm["summary"];

            using (var db = NewDB)
            {
                // Summaries live in SpaceFileEx as one row per file with Type Summary. The
                // existing row is updated, otherwise a new one is inserted. A missing form field
                // stores null.
                var file = db.SpaceFileEx.FirstOrDefault(exFile => exFile.SpaceFileId == id && exFile.Type == FileExKey.Summary);

                if (file != null)
                {
                    file.Value = summary;
                    db.SaveChanges();
                }
                else
                {
                    db.SpaceFileEx.AddObject(new SpaceFileEx { SpaceFileId = id, Type = FileExKey.Summary, Value = summary });
                    db.SaveChanges();
                }

                return ActionResult.Success();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult Rename()
        {
            // Empty entries are dropped, so "a,,b" gives two ids.
            var ids = (RForm["ids"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            if (ids.Length == 0)
                return ActionResult.Faild("请给要改名的文件提供ID");

            var name = (RForm["name"] ?? "").Trim();

            if (string.IsNullOrEmpty(name))
                return ActionResult.Faild("请给文件提供新名称");

            if (!MyRegex.IsFileName(name))
                return ActionResult.Faild($"不允许 \"{name}\" 作为文件名");

            CheckAuth(ids);
            using (var db = NewDB)
            using (var trans = BoxTransaction.CreateTransaction(db))
            {
                var files = db.SpaceFile.Where(f => ids.Contains(f.Id));

                var rows = files.Select(f => new { f.Id, f.Name, f.Extension, f.Type, f.ParentId }).ToArray();

                var fs = rows.ToDictionary(f => f.Id, f => f);

                Action<string, string> save = (id, fileName) => db.SpaceFile.Where(file => file.Id == id).Update(file => new SpaceFile() { Name = fileName });

                // With a single id the name is saved as given, with no duplicate check.
                if (ids.Length == 1)
                {
                    // 如果只有一个，直接替换名称，不需要不停请求数据库
                    var id = ids[0];
                    save(id, name);
                }
                else
                {
                    // 重名文件自动添加[1],[2]...后缀
                    var ex = Path.GetExtension(name);
                    var nameWithoutEx = Path.GetFileNameWithoutExtension(name);
                    var number = 1;

                    // The counter is shared across all ids, so suffix numbers keep rising from
                    // file to file rather than restarting. An id with no loaded row makes the
                    // dictionary lookup throw.
                    ids.ForEach(id =>
                    {
                        var f = fs[id];
                        var nameCurrent = f.Name;
                        var exCurrent = f.Extension;

                        // A file whose current Name equals the new name plus its own Extension
                        // gets the new name's extension appended. Folders and other files start
                        // from the plain new name.
                        var v = f.Type == (int)FileTypes.Folder ? name : nameCurrent == name + exCurrent ? name + ex : name; // 如果文件名相同

                        // Each save updates the database straight away, so this check also sees
                        // names given earlier in the loop. For example, with "a.txt" and two
                        // ordinary files, the first is saved as "a.txt" and the second becomes
                        // "a.txt[1]".
                        while (db.SpaceFile.Any(file => file.SpaceID == SpaceCenter.CurrentSpaceId && file.Id != id && file.ParentId == f.ParentId && file.Name == v))
                        {
                            v = f.Type == (int)FileTypes.Folder ? $"{name}" + (number++).ToString() : nameCurrent == name + exCurrent ? $"{nameWithoutEx}(" + (number++).ToString() + $"){ex}" : $"{name}[" + (number++).ToString() + "]";
                        }

                        save(id, v);
                    });
                }

                // If any step throws, Commit is skipped.
                trans.Commit();

                return ActionResult.Success();
            }
        }

        /// <summary>
        /// 检查文件是否已存在
        /// </summary>
        /// <param name="fileId">文件ID可以不提供，当且仅当检查新文件是否重名才不能提供</param>
        /// <param name="fileName">文件名</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasSameName(string fileId, string fileName)
        {
            using (var db = NewDB)
            {
                // A sibling is an item whose parent equals the parent of fileId's item, with two
                // null parents counting as equal. The item fileId itself is excluded.
                return db.SpaceFile.Any(_f => _f.SpaceID == SpaceCenter.CurrentSpaceId && _f.Id != fileId
                    && ((_f.ParentId == null && db.SpaceFile.FirstOrDefault(_file => _file.Id == fileId).ParentId == null)
                        || _f.ParentId == db.SpaceFile.FirstOrDefault(_file => _file.Id == fileId).ParentId)
                    && _f.Name == fileName);
            }
        }
    }
}
