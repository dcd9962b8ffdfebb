namespace Lanrotec.BaseCenter.Data
{
    /// <summary>
    /// 访问控制
    /// </summary>
    public static class ACL
    {
        /// <summary>
        /// 本插件模块ID
        /// </summary>
        public const string PluginID = "00000000-BA00-0000-0000-000000000000";

        /// <summary>
        /// 基础信息
        /// </summary>
        public const string baseInfo = "00000000-BA00-0000-1000-000000000000";

        /// <summary>
        /// 组织信息
        /// </summary>
        public const string orgInfo = "00000000-BA00-0000-2000-000000000000";
        /// <summary>
        /// 组织
        /// </summary>
        public const string org = "00000000-BA00-0000-3000-000000000000";
        /// <summary>
        /// 部门
        /// </summary>
        public const string department = "00000000-BA00-0000-4000-000000000000";

        /// <summary>
        /// 用户信息
        /// </summary>
        public const string userInfo = "00000000-BA00-0000-5000-000000000000";
        /// <summary>
        /// 用户
        /// </summary>
        public const string user = "00000000-BA00-0000-6000-000000000000";

        /// <summary>
        /// 角色
        /// </summary>
        public const string role = "00000000-BA00-0000-7000-000000000000";
    }
}
