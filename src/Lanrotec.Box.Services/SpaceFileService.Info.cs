/*
 * Returns the details of one space file by id: one query reads its time, size and type and takes
 * the first Tags and Summary values from SpaceFileEx. These go into a dynamic reply object, and
 * folders get a second query that counts direct children, split into non-folders and folders. An
 * unknown id returns a failure result.
 */
using System;
using System.Linq;
using System.Dynamic;
using Lanrotec.Box.Core;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Data;
using System.Runtime.CompilerServices;

namespace Lanrotec.Box.Services
{
    public partial class SpaceFileService : ServiceBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult GetInfo()
        {
            var id = IdNoEmpty;

            using (var db = NewDB)
            {
                // Tags and Summary are subqueries in the same projection, so a missing extension
                // row leaves that value null without dropping the item.
                var item = db.SpaceFile.Where(m => m.Id == id)
                    .Select(m => new { m.Time, m.Size, m.Type, Tags = db.SpaceFileEx.Where(x => x.SpaceFileId == m.Id && x.Type == FileExKey.Tags).Select(x => x.Value).FirstOrDefault(), Summary = db.SpaceFileEx.Where(x => x.SpaceFileId == m.Id && x.Type == FileExKey.Summary).Select(x => x.Value).FirstOrDefault() })
                    .FirstOrDefault();

                if (item == null)
                    return ActionResult.Faild(Res.ID_DOES_NOT_EXIST);

                dynamic result = new ExpandoObject();
                result.time = item.Time;
                result.size = item.Size;
                result.type = item.Type;
                result.tags = item.Tags;
                result.summary = item.Summary;

                // Only folders (FileTypes.Folder) get the two child counts; every other item omits
                // fileCount and folderCount from the reply.
                if (result.type == ExObject.ToInt(FileTypes.Folder))
                {
                    var folderType = ExObject.ToInt(FileTypes.Folder);

                    // Only direct children match the ParentId test; for example, a folder holding
                    // two files and a subfolder of five files reports fileCount 2 and folderCount
                    // 1.
                    var folder = db.SpaceFile.Where(m => m.Id == id)
                        .Select(m => new { fileCount = db.SpaceFile.Count(x => x.ParentId == m.Id && x.Type != folderType), folderCount = db.SpaceFile.Count(x => x.ParentId == m.Id && x.Type == folderType) })
                        .FirstOrDefault();

                    result.fileCount = folder.fileCount;
                    result.folderCount = folder.folderCount;
                }

                return ActionResult.Success(result);
            }
        }
    }
}
