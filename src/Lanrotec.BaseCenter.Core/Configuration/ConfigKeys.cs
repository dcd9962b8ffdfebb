/*
 * String constants that name configuration settings along three axes: the scope a setting belongs
 * to, the area within that scope, and the setting itself. Stored keys are matched by the constant
 * values, not by the member names, so a value must not change without migrating existing entries.
 */
using Lanrotec.BaseCenter.Core;

namespace Lanrotec.BaseCenter.Core.Configuration
{
    /// <summary>
    /// Values naming the scope a setting belongs to, from system-wide down to a single user.
    /// </summary>
    public static class ConfigFor
    {
        public const string Sys = "SYS";
        public const string Plugin = "Plugin";
        public const string Template = "Template";
        public const string Languate = "Languate";

        public const string User = "User";
    }

    /// <summary>
    /// Values naming the area a setting belongs to; the UserUI value contains a dot.
    /// </summary>
    public static class ConfigType
    {
        public const string Root = "Root";
        public const string Mail = "Mail";
        public const string Account = "Account";
        public const string IO = "IO";
        public const string UserUI = "User.UI";
        public const string UserSpace = "UserSpace";
        public const string OrgSpace = "OrgSpace";
        public const string Base = "Base";
    }

    /// <summary>
    /// Names of individual settings covering registration, password-reset and activation mail,
    /// uploads, folders and default sizing.
    /// </summary>
    public static class ConfigName
    {
        public const string CanRegistUser = "CanRegistUser";
        public const string RegistUserNeedAudit = "RegistUserNeedAudit";
        public const string ModifyUserMainInfoBySelf = "ModifyUserMainInfoBySelf";

        public const string ResetPasswordMailSubject = "ResetPasswordMailSubject";
        public const string ResetPasswordMailBody = "ResetPasswordMailBody";
        public const string ResetPasswordMailExpirationHours = "ResetPasswordMailExpirationDays";

        public const string ActiveMailSubject = "ActiveMailSubject";
        public const string ActiveMailBody = "ActiveMailBody";

        public const string StaticHostUrl = "StaticHostUrl";
        public const string ForbidExtensions = "ForbidExtensions";
        public const string FileMaxSize = "FileMaxSize";
        public const string UploadRootPath = "UploadRootPath";

        public const string FolderInMenu = "FolderInMenu";
        public const string DefaultFolders = "DefaultFolder";

        public const string DefaultSize = "DefaultSize";
    }
}
