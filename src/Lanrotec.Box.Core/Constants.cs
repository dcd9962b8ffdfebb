/*
 * Holds the string and number constants shared by the box module: action names, default space
 * quotas, role and message texts, data and work type names, a status key, a placeholder token and
 * request form keys. Every member is a compile-time constant, so its value is copied into each
 * assembly that uses it. Changing a value therefore needs those assemblies rebuilt.
 */
using Lanrotec.Core.Security;
using Lanrotec.Core;

namespace Lanrotec.Box.Core
{
    /// <summary>
    /// Every value matches its member name. Renaming a member leaves the stored string unchanged
    /// unless the value is edited too.
    /// </summary>
    public class ActionTypes
    {
        public const string Login = "Login";
        public const string ResetPassword = "ResetPassword";
        public const string UserAudit = "UserAudit";

        public const string Edit = "Edit";
        public const string Delete = "Delete";
        public const string DeleteInRecycle = "DeleteInRecycle";
        public const string Restore = "Restore";

        public const string Share = "Share";
        public const string ShareBrowse = "ShareBrowse";

        public const string FileUpload = "FileUpload";
        public const string FileOpen = "FileOpen";
        public const string FileDownload = "FileDownload";

        public const string SaveTo = "SaveTo";
        public const string Move = "Move";
        public const string Rename = "Rename";

        public const string Praise = "Praise";
        public const string Comment = "Comment";
        public const string Fav = "Fav";
        public const string Score = "Score";

        public const string SetACL = "SetACL";
        public const string UnCompression = "UnCompression";
        public const string MoidfyFileEx = "MoidfyFileEx";
    }

    /// <summary>
    /// Both default quotas are 1024L * 1024L * 1024L * 5 = 5,368,709,120 bytes (5 GiB). The L
    /// suffixes keep the product in long, since it exceeds the int range.
    /// </summary>
    public class Constants
    {
        //设置默认的个人可用空间大小
        public const long DefaultUserSpaceSize = 1024L * 1024L * 1024L * 5;
        //设置默认的部门可用空间大小
        public const long DefaultOrgSpaceSize = 1024L * 1024L * 1024L * 5;
        public const string BoxAdminRoleName="网盘管理员";
        public const string NoPromission = "没有权限";

    }

    /// <summary>
    /// 返回给客户端的消息
    /// </summary>
    public static class Res
    {
        public const string ID_DOES_NOT_EXIST = "ID不存在";
    }

    /// <summary>
    /// As in ActionTypes, each value equals its member name.
    /// </summary>
    public static class DataTypes
    {
        public const string Share = "Share";
        public const string Work = "Work";
        public const string WorkTarget = "WorkTarget";
        public const string Comment = "Comment";

        public const string SpaceFile = "SpaceFile";


        public const string Store = "Store";


        public const string User = "User";
        public const string Setting = "Setting";

        public const string Compression = "Compression";

        /// <summary>
        /// 角色分配的空间大小的属性
        /// </summary>
        public const string RoleSpaceSize = "RoleSpaceSize";
        /// <summary>
        /// 部门分配空间大小的属性
        /// </summary>
        public const string OrgSpaceSize = "OrgSpaceSize";
    }

    /// <summary>
    /// Unlike DataTypes, these values are display texts rather than the member names.
    /// </summary>
    public class WorkTypes
    {
        public const string Work = "事务";
        public const string Share = "分享";
    }

    public class SpaceFileExTypes
    {
        /// <summary>
        /// 解压文件的状态
        /// </summary>
        public const string UnCompressionProgress = "UnCompressionProgress";

    }
    public class FileExtensions
    {
        public const string Department = "{department}";
    }

    /// <summary>
    /// 请求中的表单键
    /// </summary>
    public static class FormKey
    {
        /// <summary>
        /// Member names differ from the keys: SearchText reads "key", FileType reads "type" and
        /// isStar reads "star". Requests must use the string values.
        /// </summary>
        public const string FileId = "fileId";
        public const string SearchText = "key";
        public const string RecycleStatus = "recycleStatus";
        public const string FileType = "type";
        public const string isStar = "star";
        public const string IsShare = "share";
        public const string Ids = "ids";
        public const string Name = "name";
    }
}
