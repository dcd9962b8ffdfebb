using System;

namespace Lanrotec.BaseCenter.Services
{
    /// <summary>
    /// 用户自己的账号信息
    /// </summary>
    public class AccountShow
    {
        /// <summary>
        /// GetAccount fills these from LoginName, NickName, IconUri, MobilePhone and Email.
        /// SaveAccount writes back only Name, UserTel and UserMail.
        /// </summary>
        public string Account { get; set; }
        public string Name { get; set; }
        public string IconUri { get; set; }
        public string UserTel { get; set; }
        public string UserMail { get; set; }
    }

    /// <summary>
    /// 修改密码：原密码与新密码
    /// </summary>
    public class LoginShow
    {
        /// <summary>
        /// Both are plain text. ResetPassword encrypts them before comparing and storing.
        /// </summary>
        public string Password { get; set; }
        public string NewPassword { get; set; }
    }
}

namespace Lanrotec.BaseCenter.Services.Show
{
    /// <summary>
    /// 用户信息，DataRight 为用户的角色编号（逗号分开）
    /// </summary>
    public class UserShow
    {
        public string Id { get; set; }
        public string LoginName { get; set; }
        public string NickName { get; set; }
        public string OrgId { get; set; }
        public string DepartmentId { get; set; }
        public string Email { get; set; }
        public string MobilePhone { get; set; }
        public string Sex { get; set; }
        public int Status { get; set; }
        public bool IsManager { get; set; }
        public DateTime? RegisterTime { get; set; }
        /// <summary>
        /// Filled after the query, because it comes from UserRole rows rather than a User column.
        /// </summary>
        public string DataRight { get; set; }
    }
}
