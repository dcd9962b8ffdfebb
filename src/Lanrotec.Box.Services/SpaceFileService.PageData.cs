/*
 * Builds one page of the current space's files for a listing request. The query starts scoped to
 * SpaceCenter.CurrentSpaceId and goes through GetSourceQuery, flagged by whether a key or tag was
 * sent. It is then narrowed by type, star and share, and by key and tag text only when no action
 * is given. The total is counted before ordering and paging, so it covers every match, not just
 * the returned page.
 */
using System;
using System.Linq;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;
using Lanrotec.Core.Ajax;
using System.Runtime.CompilerServices;
using System.Web.Security;
using Lanrotec.Core;

namespace Lanrotec.Box.Services
{
    public partial class SpaceFileService : ServiceBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PageResult PageData()
        {
            using (BoxDataEntities db = NewDB)
            {
                IQueryable<SpaceFile> data = db.SpaceFile.Where(it => it.SpaceID == SpaceCenter.CurrentSpaceId);
                string action = Request["action"];
                // Only the ends are trimmed, commas and semicolons first and then whitespace, so
                // ",report; " becomes "report;" because the trailing space stops the first trim.
                var key = (RForm["key"] ?? "").Trim(new char[] { ',', ';' }).Trim();
                var tag = (RForm["tag"] ?? "").Trim(new char[] { ',', ';' }).Trim();
                data = GetSourceQuery(data, !string.IsNullOrEmpty(key) || !string.IsNullOrEmpty(tag));
                string type = Request["type"];
                if (!string.IsNullOrEmpty(type) && type != "all")
                {
                    try
                    {
                        // Matching ignores case, and an unknown name throws into the empty catch,
                        // which leaves the query without a type filter.
                        FileTypes ft = (FileTypes)Enum.Parse(typeof(FileTypes), type, true);
                        var typeValue = (int)ft;
                        data = data.Where(it => it.Type == typeValue);
                    }
                    catch
                    {
                    }
                }
                if (Request["star"] == "true")
                {
                    data = data.Where(it => it.Star > 0);
                }
                if (Request["share"] == "true")
                {
                    data = data.Where(it => it.ShareCount > 0);
                }
                // Key and tag filter only when no action is given, yet GetSourceQuery already saw them
                // above.
                if (string.IsNullOrEmpty(action))//search
                {
                    if (!string.IsNullOrEmpty(key))
                    {
                        data = data.Where(it => it.Name.Contains(key) || it.Remark.Contains(key) || db.SpaceFileEx.Any(ex => ex.SpaceFileId == it.Id && (ex.Type == "Image" || ex.Type == "WordDoc") && ex.Value.Contains(key)));
                    }
                    if (!string.IsNullOrEmpty(tag))
                    {
                        // Wrapping both sides in commas matches whole tags only: the stored value
                        // "a,ab" contains ",a," for tag "a", but tag "b" finds no match.
                        data = data.Where(it => db.SpaceFileEx.Any(ex => ex.SpaceFileId == it.Id && ex.Type == FileExKey.Tags && ("," + ex.Value + ",").Contains("," + tag + ",")));
                    }
                }
                int total = data.Count();
                if (Paging.SortExpression != "Type")
                {
                    // False orders before true, so folders come ahead of other types.
                    data = data.OrderBy(it => it.Type != (int)FileTypes.Folder);
                }
                // uploaded takes the UploadSize of the linked File row, or the default value when
                // no row exists.
                var arr = Paging.Paged(data, null, null).Select(it => new
                {
                    id = it.Id,
                    name = it.Name,
                    type = it.Type,
                    size = it.Size,
                    time = it.Time,
                    star = it.Star,
                    uploaded = db.File.Where(f => f.Id == it.FileId).Select(f => f.UploadSize).FirstOrDefault(),
                    share = it.ShareCount
                }).ToArray();
                return new PageResult(total, arr);
            }
        }
    }
}
