/*
 * Folder endpoints read request parameters, scope most lookups to the current space from
 * SpaceCenter, and open a fresh NewDB context per call to query or change SpaceFile rows. Create
 * either inserts a folder or renames one, after rejecting a name already used by a normal sibling
 * folder. BaseInfo and GetFullPath only read. The menu pair keeps pin state in FolderCenter and
 * turns pinned ids into names; ToggleFixToMenu returns the refreshed lists by calling GetFixToMenu
 * after the toggle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Lanrotec.Core;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using System.Data;
using EntityFramework.Extensions;
using Lanrotec.Core.Ajax;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 文件夹相关服务
    /// </summary>
    public class FolderService : ServiceBase
    {


        /// <summary>
        /// 新建文件夹
        /// </summary>
        /// <returns></returns>
        public static ActionResult Create()
        {
            var id = Request["id"];
            var isNew = string.IsNullOrEmpty(id);
            // An empty id means a new folder, so an id is taken from IdManager before the
            // duplicate check, which compares against it.
            if (isNew) { id = IdManager.FolderId(); }
            var name = (RForm["name"] ?? "").Trim();
            if (string.IsNullOrEmpty(name)) { return ActionResult.Faild("请输入名称"); }
            var parentId = Request["parentId"];
            // A blank parentId becomes null so the folder is placed at the root and the query
            // below compares ParentId with null rather than with an empty string.
            if (string.IsNullOrEmpty(parentId)) { parentId = null; }
            var currentSpaceId = SpaceCenter.CurrentSpaceId;
            var normalState = (int)FileState.Normal;
            using (var db = NewDB)
            {
                // The folder's own row is skipped (Id != id), so saving an unchanged name
                // succeeds; only Normal folders in the same space and parent count. Example:
                // renaming A to "Docs" fails while sibling B is named "Docs", but saving A as
                // "Docs" again passes.
                if (db.SpaceFile.Any(d => d.Id != id && d.State == normalState && d.Type == (int)FileTypes.Folder
                    && d.SpaceID == currentSpaceId && (parentId == null ? d.ParentId == null : d.ParentId == parentId) && d.Name == name))
                {
                    return ActionResult.Faild($"{ name}已存在");
                }
                if (isNew)
                {
                    SpaceFile file = new SpaceFile()
                    {
                        Id = id,
                        Name = name,
                        ParentId = parentId,
                        Type = (int)FileTypes.Folder,
                        Time = DateTime.Now,
                        UserId = CurrentUserId,
                        SpaceID = currentSpaceId,
                        State = (int)FileState.Normal,
                    };
                    db.SpaceFile.AddObject(file);
                    db.SaveChanges();
                }
                else
                {
                    // This bulk update runs straight against the database without SaveChanges;
                    // matching SpaceID keeps it to the current space, and when no row matches
                    // nothing changes yet Success is still returned.
                    db.SpaceFile.Where(d => d.Id == id && d.SpaceID == currentSpaceId).Update(d => new SpaceFile() { Name = name });
                }
            }
            return ActionResult.Success();
        }

        /// <summary>
        /// 获取文件夹的基本信息
        /// </summary>
        /// <returns></returns>
        public static ActionResult BaseInfo()
        {
            var id = Request["id"];
            if (string.IsNullOrEmpty(id))
            {
                return ActionResult.Faild();
            }
            var currentSpaceId = SpaceCenter.CurrentSpaceId;
            using (var db = NewDB)
            {
                var returnValue = db.SpaceFile.Where(d => d.Id == id && d.SpaceID == currentSpaceId).Select(d => new
                {
                    id = d.Id,
                    name = d.Name,
                    remark = d.Remark
                }).FirstOrDefault();

                // When no folder matches, returnValue is null and is still wrapped in Success.
                return ActionResult<object>.Success(returnValue);
            }
        }

        /// <summary>
        /// 切换固定到菜单
        /// </summary>
        /// <returns></returns>
        public static ActionResult<object> ToggleFixToMenu()
        {
            var id = Request["id"];
            if (string.IsNullOrEmpty(id))
            {
                return ActionResult<object>.Faild();
            }

            FolderCenter.ToggleFixToMenu(id, SpaceCenter.CurrentSpaceId);

            // Re-reading both lists after the toggle gives the caller the updated menu in one
            // response.
            return ActionResult<object>.Success(GetFixToMenu().Data);
        }

        public static ActionResult<object> GetFixToMenu()
        {
            object org = null;
            object my = null;
            var ids = FolderCenter.GetFixToMenu(SpaceCenter.CurrentOrgSpace.Id);
            if (ids.Count > 0)
            {
                using (var db = NewDB)
                {
                    // State is read as bit flags: a row with the Deleted bit set is dropped, so a
                    // pinned folder deleted later vanishes from the menu.
                    org = db.SpaceFile.Where(d => ((int)FileState.Deleted & d.State) == 0 && ids.Contains(d.Id)).Select(d => new { id = d.Id, name = d.Name }).ToArray();
                }
            }
            // Personal pins are read only outside an organisation context; otherwise my stays
            // null.
            if (!SpaceCenter.IsWithOrg)
            {
                ids = FolderCenter.GetFixToMenu(SpaceCenter.CurrentUserSpaceId);
                if (ids.Count > 0)
                {
                    using (var db = NewDB)
                    {
                        my = db.SpaceFile.Where(d => ((int)FileState.Deleted & d.State) == 0 && ids.Contains(d.Id)).Select(d => new { id = d.Id, name = d.Name }).ToArray();
                    }
                }
            }
            return ActionResult<object>.Success(new { org, my });
        }
        /// <summary>
        /// 获取指定目录的所有父级
        /// </summary>
        /// <returns></returns>
        public static ActionResult<object> GetFullPath()
        {
            var id = Request["id"];
            if (string.IsNullOrEmpty(id))
            {
                return ActionResult<object>.Faild();
            }
            List<string[]> paths = new List<string[]>();
            var currentSpaceId = SpaceCenter.CurrentSpaceId;
            using (var db = NewDB)
            {
                // Walks upward from the requested folder, one query per level, until a root is
                // reached or a row is not found in the current space.
                while (true)
                {
                    var current = db.SpaceFile.Where(d => d.Id == id && d.SpaceID == currentSpaceId)
                        .Select(d => new
                        {
                            id = d.Id,
                            name = d.Name,
                            parentId = d.ParentId
                        })
                        .FirstOrDefault();
                    // An id not found at the start leaves paths empty.
                    if (current == null)
                    {
                        break;
                    }
                    // Inserting at the front orders the result root first; each entry is [id,
                    // name]. Example: C under B under root A gives [A, B, C].
                    paths.Insert(0, new string[] { current.id, current.name });
                    if (current.parentId == null)
                    {
                        break;
                    }
                    else id = current.parentId;
                }
            }
            return ActionResult<object>.Success(paths);
        }
    }
}
