using System.Linq;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Core.Ajax;
using Lanrotec.Core;
using System.Data.Entity;
using Lanrotec.Core.IO;
using System.Data.Entity.Core.Objects;
using Lanrotec.Box.FileConverters;
using EntityFramework.Extensions;
using System.IO.Compression;
using System.Runtime.CompilerServices;

namespace Lanrotec.Box.Services
{
    public partial class SpaceFileService : ServiceBase
    {
        /// <summary>
        /// 获取音乐列表
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionResult GetAudioList()
        {
            var id = IdNoEmpty;
            using (var db = NewDB)
            {
                var file = db.SpaceFile.First(n => n.Id == id);
                var q = db.SpaceFile.Where(n => n.SpaceID == file.SpaceID && (n.ParentId == file.ParentId || (file.ParentId == null && n.ParentId == null)) && n.Extension == ".mp3");
                if (!string.IsNullOrEmpty(Paging.SortDirection))
                {
                    q = Paging.Sorting(q);
                }

                var files = q.Select(n => new { id = n.Id, name = n.Name }).ToArray();
                return ActionResult.Success(files);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CheckAuth(params string[] fileIds)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpaceFileService()
        { }
    }
}
