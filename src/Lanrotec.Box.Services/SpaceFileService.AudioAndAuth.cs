/*
 * Lists the .mp3 files that share a folder with a given file, and checks that every requested file
 * id belongs to the current space, throwing a MessageException naming any that do not.
 */
using System.Linq;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Core.Ajax;
using Lanrotec.Core;
using System.Data.Entity;
using Lanrotec.Core.IO;
using System.Data.Entity.Core.Objects;
using EntityFramework.Extensions;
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
                // First throws when no file has this id, so an unknown id fails before any list is
                // built.
                var file = db.SpaceFile.First(n => n.Id == id);
                // The extra null clause matches root-level files, where both parent ids are null.
                // The extension must equal ".mp3" exactly.
                var q = db.SpaceFile.Where(n => n.SpaceID == file.SpaceID && (n.ParentId == file.ParentId || (file.ParentId == null && n.ParentId == null)) && n.Extension == ".mp3");
                // Sorting applies only when a sort direction is given; otherwise rows come back
                // unsorted.
                if (!string.IsNullOrEmpty(Paging.SortDirection))
                {
                    q = Paging.Sorting(q);
                }

                var files = q.Select(n => new { id = n.Id, name = n.Name }).ToArray();
                return ActionResult.Success(files);
            }
        }

        /// <summary>
        /// 检查当前用户能否操作这些文件：都须在当前空间中，否则抛出异常；没有给出文件时不检查
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CheckAuth(params string[] fileIds)
        {
            if (fileIds == null || fileIds.Length == 0)
                return;
            var spaceId = SpaceCenter.CurrentSpaceId;
            using (var db = NewDB)
            {
                var found = db.SpaceFile.Where(f => fileIds.Contains(f.Id) && f.SpaceID == spaceId).Select(f => f.Id).ToArray();
                // Except also drops duplicates. For ids a, b, b where only a is in the space, errs
                // is [b].
                var errs = fileIds.Except(found).ToArray();
                if (errs.Length > 0)
                    throw new MessageException($"【{string.Join(",", errs)}】没有权限或不存在，操作无效。");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpaceFileService()
        { }
    }
}
