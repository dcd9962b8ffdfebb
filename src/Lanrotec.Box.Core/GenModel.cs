/*
 * Defines status, permission, sharing and organisation enums plus template placeholder strings; it
 * holds no state or logic. Most members take distinct powers of two, so values can be combined and
 * tested with bitwise operators. InfoStatus gives Temporary the value -1, and SharePower gives All
 * the value -1.
 */
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Data.Entity.Core.EntityClient;

namespace Lanrotec.Box.Core
{
    public enum InfoStatus
    {
        Temporary = -1,
        Normal = 1,
        Deleted = 2,
        Forbid = 4,
    }
    /// <summary>
    /// 权限，只是用来分组显示的，没有实际存在
    /// </summary>
    public enum FileACL
    {
        /// <summary>
        /// 管理
        /// </summary>
        Manage = 1,
        /// <summary>
        /// 创建文件夹
        /// </summary>
        CreateDir = 4,
        /// <summary>
        /// 上传
        /// </summary>
        Upload = 16,
        /// <summary>
        /// 下载
        /// </summary>
        Download = 32,
        /// <summary>
        /// 评论
        /// </summary>
        Comment = 64,

        Score = 256,
    }


    public enum AccountStatus
    {
        Normal = 1,
        /// <summary>
        /// The shifts evaluate to 4, 8, 16 and 32, so no member has the value 2 and each status
        /// still owns a single bit.
        /// </summary>
        Delete = 2 << 1,
        SealUp = 2 << 2,
        WaitAudit = 2 << 3,
        AuditNotPass = 2 << 4,
    }

    public enum WorkStateFilter
    {
        /// <summary>
        /// All is 0, which carries no bit, unlike SharePower.All, which is -1.
        /// </summary>
        All = 0,
        NoReceive = 1,
        Processing = 2,
        Completed = 4
    }

    public enum FileCheckResult
    {
        Exists = 1,
        NotExists = 2,
        ExistsAndSame = 4,
    }

    /// <summary>
    /// Each named permission is a single bit, so several can be joined with | into one value. All
    /// is -1, which in two's complement has every bit set, so an &amp; test against any member is
    /// non-zero.
    /// </summary>
    public enum SharePower
    {
        Download = 1,
        /// <summary>
        /// 评论
        /// </summary>
        Comment = 2,
        Upload = 4,
        IsPublic = 16,
        ByLogin = 64,
        ByPassword = 256,
        ToPerson = 1024,
        NoDir = 4096,
        CanDir = 8192,
        MustDir = 16384,
        /// <summary>
        /// 所有权限
        /// </summary>
        All = -1,
    }

    public enum ShareCheckResult
    {
        Success = 1,
        NoLogin = 2,
        NeedPassword = 4,
        NoAllow = 8,
        /// <summary>
        /// 分享不存在、已失效或已过期
        /// </summary>
        NoPower = 16,
    }



    /// <summary>
    /// 部门里，非部门文件，我的部门文件，部门管理员文件夹
    /// </summary>
    public enum DepartmentFolderAuth
    {
        NotDepartmentFolder = 1,
        NotMyDepartment = 2,
        MyDepartment = 4,
        IsDepartmentManager = 8,
    }
    public enum OrgType
    {
        UnKnown = 0,
        User = 1,
        Org = 2,
        Department = 4,
        /// <summary>
        /// This continues the shift pattern: 2 &lt;&lt; 2 is 8, 2 &lt;&lt; 3 is 16 and 2 &lt;&lt; 4
        /// is 32, following Department = 4 with no gaps.
        /// </summary>
        Group = 2 << 2,
        GroupMember = 2 << 3,
        Role = 2 << 4,
    }

    public struct TemplateBodyFormatDefine
    {
        /// <summary>
        /// Each constant is the literal token with its braces, so template text must contain
        /// exactly this spelling to match.
        /// </summary>
        public const string UserName = "{UserName}";
        public const string Site = "{Site}";
        public const string SiteUrl = "{SiteUrl}";
        public const string Link = "{Link}";
    }

}
