/*
 * Walks the SpaceFile tree stored as ParentId links: upward from a file to its root, or downward
 * level by level to all descendants. The upward walk, GetFileParentIds, issues one query per
 * ancestor. It feeds the ACL lookup, ancestor names and reflected property rows, the
 * department-folder permission check and version stamping. Every method takes the caller's
 * BoxDataEntities; only UpdateSpaceFilesVersion writes, calling SaveChanges itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Core
{
    public class DBFuns
    {
        /// <summary>
        /// 获取文件的ACL信息，会向上查找。
        /// 找不到返回空
        /// </summary>
        public static int? GetFileACL(BoxDataEntities db, string fileId)
        {
            // A null result means no ACL was found for the file or any of its parents.
            foreach (var id in GetFileParentIds(db, fileId, true, true))
            {
                // Ids arrive self first and root last, so the closest file with a non-null ACL
                // decides; e.g. for C under B under root A, with only A and B set, B's value is
                // returned.
                var acl = db.SpaceFile.Where(f => f.Id == id).Select(f => f.ACL).FirstOrDefault();
                if (acl != null) return acl;
            }
            return null;
        }

        /// <summary>
        /// 获取文件的父节点的id集合
        /// </summary>
        public static string[] GetFileParentIds(BoxDataEntities db, string fileId, bool includeSelf = true, bool includeRoot = false)
        {
            // 由自身向上到根，根是没有父节点的文件夹
            var ids = new List<string>();
            // A fileId with no matching row leaves node null, so the result is an empty array.
            var node = db.SpaceFile.Where(f => f.Id == fileId).Select(f => new { f.Id, f.ParentId }).FirstOrDefault();
            while (node != null)
            {
                // The starting file is kept only when includeSelf is true, and the root (the node
                // whose ParentId is null) only when includeRoot is true; for C under B under root
                // A, the defaults give [C, B].
                if ((node.Id != fileId || includeSelf) && (node.ParentId != null || includeRoot)) ids.Add(node.Id);
                var parentId = node.ParentId;
                // The walk ends at the root or once more than 1000 ids are collected, which bounds
                // the loop if ParentId links form a cycle.
                node = parentId == null || ids.Count > 1000 ? null : db.SpaceFile.Where(f => f.Id == parentId).Select(f => new { f.Id, f.ParentId }).FirstOrDefault();
            }
            return ids.ToArray();
        }

        /// <summary>
        /// 获取文件的子
        /// </summary>
        public static string[] GetFileChildIds(BoxDataEntities db, IEnumerable<string> fileIds, bool includeSelf = true)
        {
            // 逐层向下取子节点
            var ids = new List<string>(includeSelf ? fileIds : new string[0]);
            // Each pass replaces level with the children of the previous level, so results come
            // out one generation at a time.
            var level = fileIds.ToArray();
            while (level.Length > 0)
            {
                // Children are fetched into memory and ids already collected are then removed, so
                // a node reached twice is added once; the loop ends when a pass finds no new ids.
                level = db.SpaceFile.Where(f => level.Contains(f.ParentId)).Select(f => f.Id).ToArray().Except(ids).ToArray();
                ids.AddRange(level);
            }
            return ids.ToArray();
        }

        /// <summary>
        /// 获取文件的子
        /// </summary>
        public static string[] GetFileChildIds(BoxDataEntities db, string fileId, bool includeSelf = true)
        {
            return GetFileChildIds(db, new[] { fileId }, includeSelf);
        }

        /// <summary>
        /// 获取文件的父节点基本信息
        /// 包含文件名
        /// </summary>
        public static Dictionary<string, string> GetFileParentAndNames(BoxDataEntities db, string fileId)
        {
            var ids = GetFileParentIds(db, fileId, true, true);
            var names = db.SpaceFile.Where(f => ids.Contains(f.Id)).Select(f => new { f.Id, f.Name }).ToDictionary(f => f.Id, f => f.Name);
            // Entries are added in ids order, self first and root last, and each id must have a
            // name from the query above.
            return ids.ToDictionary(id => id, id => names[id]);
        }

        /// <summary>
        /// 获取文件的父信息
        /// </summary>
        /// <param name="fields">字段，使用,分割</param>
        public static string[][] GetFileParentInfos(BoxDataEntities db, string fileId, string fields, string sqlPart = null)
        {
            // 每个父节点一行，各列为 fields 所列属性的值
            var ids = GetFileParentIds(db, fileId, true, true);
            // Loads the whole entities in one query; the select below then reorders them into walk
            // order rather than query order.
            var files = db.SpaceFile.Where(f => ids.Contains(f.Id)).ToList();
            // Each trimmed name must match a public SpaceFile property exactly; for fields "Id,
            // Name" each row is [Id, Name], and a null value becomes an empty string through
            // Convert.ToString.
            var props = fields.Split(',').Select(n => typeof(SpaceFile).GetProperty(n.Trim())).ToArray();
            return ids.Select(id => files.First(f => f.Id == id))
                .Select(f => props.Select(p => Convert.ToString(p.GetValue(f, null))).ToArray()).ToArray();
        }

        /// <summary>
        /// 检查部门空间收否存在spaceId，及当前人是否有浏览权，修改权
        /// </summary>
        public static DepartmentFolderAuth CheckDepartmentFolder(BoxDataEntities db, string departmentId, string spaceFileId, string userId)
        {
            var ids = GetFileParentIds(db, spaceFileId, true, true);
            // The file counts as a department folder if it, or any ancestor up to and including
            // the root, is registered as that department's folder.
            if (!db.DepartmentFolder.Any(d => d.DepartmentId == departmentId && ids.Contains(d.FolderId)))
                return DepartmentFolderAuth.NotDepartmentFolder;
            // The manager check runs before the membership check, so a manager whose own
            // DepartmentId differs still gets IsDepartmentManager.
            if (db.Department.Any(d => d.Id == departmentId && d.ManagerUserId == userId))
                return DepartmentFolderAuth.IsDepartmentManager;
            if (!db.User.Any(u => u.Id == userId && u.DepartmentId == departmentId))
                return DepartmentFolderAuth.NotMyDepartment;
            return DepartmentFolderAuth.MyDepartment;
        }

        /// <summary>
        /// 修改空间文件版本
        /// </summary>
        public static int UpdateSpaceFileVersion(BoxDataEntities db, string spaceFileId, bool includeParents)
        {
            return UpdateSpaceFilesVersion(db, new[] { spaceFileId }, includeParents);
        }

        /// <summary>
        /// 修改空间文件版本
        /// </summary>
        public static int UpdateSpaceFilesVersion(BoxDataEntities db, IEnumerable<string> spaceFileIds, bool includeParents)
        {
            // With includeParents, each id expands to its whole chain up to the root, and Distinct
            // stamps shared ancestors once; e.g. siblings x and y under B under root A give [x, B,
            // A, y].
            var ids = spaceFileIds.SelectMany(id => includeParents ? GetFileParentIds(db, id, true, true) : new[] { id }).Distinct().ToArray();
            // One timestamp is taken, so every row updated in this call gets the same Version.
            var now = DateTime.Now;
            var files = db.SpaceFile.Where(f => ids.Contains(f.Id)).ToList();
            files.ForEach(f => f.Version = now);
            db.SaveChanges();
            // The count is of rows actually found, so ids with no SpaceFile row are not counted.
            return files.Count;
        }

        /// <summary>
        /// 修改空间文件版本
        /// </summary>
        public static int UpdateSpaceFilesVersionByFileId(BoxDataEntities db, string fileId, bool includeParents)
        {
            // GetFileIds is declared as object but returns a string array, which this cast
            // recovers.
            return UpdateSpaceFilesVersion(db, (string[])GetFileIds(db, fileId), includeParents);
        }

        /// <summary>
        /// 根据文件的id获取前同步到的空间文件的
        /// </summary>
        public static object GetFileIds(BoxDataEntities db, string fileId)
        {
            // Several space files can point at the same FileId, so every match is returned.
            return db.SpaceFile.Where(f => f.FileId == fileId).Select(f => f.Id).ToArray();
        }
    }
}
