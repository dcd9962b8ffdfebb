/*
 * Defines string ids for roles, an action type and data types, plus the AuditState values that
 * Login compares with User.Status.
 */
namespace Lanrotec.BaseCenter.Core
{
	public static class ConstantBase
	{

        /// <summary>
        /// 注册用户
        /// </summary>
        public static string RegistUser = "role-regist-user";

        /// <summary>
        /// 普通用户
        /// </summary>
        public static string NormalUser = "role-normal-user";

    }

    /// <summary>
    /// 用户的审核状态，数值同 User.Status（Box 的 AccountStatus）
    /// </summary>
    public enum AuditState
    {
        /// <summary>
        /// Pass shares value 1 with a normal account, which Login sends on to the password check;
        /// Wait and NotPass map to their own login flags.
        /// </summary>
        Pass = 1,
        Wait = 16,
        NotPass = 32
    }

    public class ActionTypes
    {
        public const string UserAudit = "UserAudit";
    }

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

        public const string RoleSpaceSize = "RoleSpaceSize";
        public const string OrgSpaceSize = "OrgSpaceSize";
	}
}
