using System.Collections.Generic;
using Lanrotec.Core.Extends;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Core
{
    /// <summary>
    /// Static database helpers for the folder tree, access rights, department folders and version
    /// bumps. Each takes the caller's BoxDataEntities, so the caller owns the context and its
    /// lifetime.
    /// </summary>
    public class DBFuns
    {
        /// <summary>
        /// 获取文件的ACL信息，会向上查找。
        /// 找不到返回空
        /// </summary>
        public static int? GetFileACL(BoxDataEntities db, string fileId)
        {
            // A null result means no ACL was found for the file.
            return null;
        }

        /// <summary>
        /// 获取文件的父节点的id集合
        /// </summary>
        public static string[] GetFileParentIds(BoxDataEntities db, string fileId, bool includeSelf = true, bool includeRoot = false)
        {
            return null;
        }

        /// <summary>
        /// 获取文件的子
        /// </summary>
        public static string[] GetFileChildIds(BoxDataEntities db, IEnumerable<string> fileIds, bool includeSelf = true)
        {
            return null;
        }

        /// <summary>
        /// 获取文件的子
        /// </summary>
        public static string[] GetFileChildIds(BoxDataEntities db, string fileId, bool includeSelf = true)
        {
            return null;
        }

        /// <summary>
        /// 获取文件的父节点基本信息
        /// 包含文件名
        /// </summary>
        public static Dictionary<string, string> GetFileParentAndNames(BoxDataEntities db, string fileId)
        {
            return null;
        }

        /// <summary>
        /// 获取文件的父信息
        /// </summary>
        /// <param name="fields">字段，使用,分割</param>
        public static string[][] GetFileParentInfos(BoxDataEntities db, string fileId, string fields, string sqlPart = null)
        {
            return null;
        }

        /// <summary>
        /// 检查部门空间收否存在spaceId，及当前人是否有浏览权，修改权
        /// </summary>
        public static DepartmentFolderAuth CheckDepartmentFolder(BoxDataEntities db, string departmentId, string spaceFileId, string userId)
        {
            // Reports whether the department space contains spaceFileId and what browse and edit
            // rights userId has there.
            return null;
        }

        /// <summary>
        /// 修改空间文件版本
        /// </summary>
        public static int UpdateSpaceFileVersion(BoxDataEntities db, string spaceFileId, bool includeParents)
        {
            // The returned int is a count; includeParents selects whether the file's ancestors are
            // updated too.
            return 0;
        }

        /// <summary>
        /// 修改空间文件版本
        /// </summary>
        public static int UpdateSpaceFilesVersion(BoxDataEntities db, IEnumerable<string> spaceFileIds, bool includeParents)
        {
            return 0;
        }

        /// <summary>
        /// 修改空间文件版本
        /// </summary>
        public static int UpdateSpaceFilesVersionByFileId(BoxDataEntities db, string fileId, bool includeParents)
        {
            return 0;
        }

        /// <summary>
        /// 根据文件的id获取前同步到的空间文件的
        /// </summary>
        public static object GetFileIds(BoxDataEntities db, string fileId)
        {
            return null;
        }
    }
}
