namespace Lanrotec.Box.Core.Configuration
{
    public static class ConfigName
    {
        /// <summary>
        /// These constants are the stored setting names; changing a value orphans any settings
        /// already saved under it.
        /// </summary>
        public const string CanRegistUser = "CanRegistUser";
        public const string RegistUserNeedAudit = "RegistUserNeedAudit";
        public const string ModifyUserMainInfoBySelf = "ModifyUserMainInfoBySelf";
        /// <summary>
        /// 重设密码邮件主题
        /// </summary>
        public const string ResetPasswordMailSubject = "ResetPasswordMailSubject";
        /// <summary>
        /// 重设密码任务ID
        /// </summary>
        public const string ResetPasswordTaskId = "RePwdTaskId";
        /// <summary>
        /// 重设密码邮件内容
        /// </summary>
        public const string ResetPasswordMailBody = "ResetPasswordMailBody";
        /// <summary>
        /// 重设密码邮件过期时间
        /// </summary>
        public const string ResetPasswordMailExpirationHours = "ResetPasswordMailExpirationDays";
        /// <summary>
        /// 激活账户邮件主题
        /// </summary>
        public const string ActiveMailSubject = "ActiveMailSubject";
        /// <summary>
        /// 激活账户邮件内容
        /// </summary>
        public const string ActiveMailBody = "ActiveMailBody";
        /// <summary>
        /// 静态文件服务器主机
        /// </summary>
        public const string StaticHostUrl = "StaticHostUrl";
        /// <summary>
        /// 禁止的文件类型
        /// </summary>
        public const string ForbidExtensions = "ForbidExtensions";
        /// <summary>
        /// 文件大小限制
        /// </summary>
        public const string FileMaxSize = "FileMaxSize";
        /// <summary>
        /// 上传文件存放根目录
        /// </summary>
        public const string UploadRootPath = "UploadRootPath";
        /// <summary>
        /// 用于存放缩略图的目录名
        /// </summary>
        public const string ThumbDir = "thumbs";
        /// <summary>
        /// 用于在菜单中直接打开的文件夹
        /// </summary>
        public const string FolderInMenu = "FolderInMenu";
        /// <summary>
        /// 默认打开的文件夹名称
        /// </summary>
        public const string DefaultFolders = "DefaultFolder";
        /// <summary>
        /// 界面默认大小
        /// </summary>
        public const string DefaultSize = "DefaultSize";
        /// <summary>
        /// 界面皮肤
        /// </summary>
        public const string Skin = "Skin";
        /// <summary>
        /// 界面样式
        /// </summary>
        public const string FileViewType = "FileViewType";
        /// <summary>
        /// 按角色设置空间
        /// </summary>
        public const string AllotSpaceByRole = "AllotSpaceByRole";
        /// <summary>
        /// 普通用户可以创建目录
        /// </summary>
        public const string CanCreateDirByNormal = "CanCreateDirByNormal";
        /// <summary>
        /// 普通用户可以上传文件
        /// </summary>
        public const string CanUploadFileByNormal = "CanUploadFileByNormal";
        /// <summary>
        /// 删除是否移入回收站
        /// </summary>
        public const string DelInStore = "DelInStore";

        /// <summary>
        /// Logo图片
        /// </summary>
        public const string Logo = "Logo";
        /// <summary>
        /// 图标
        /// </summary>
        public const string Icon = "Icon";
        /// <summary>
        /// 整体OA流水号
        /// </summary>
        public const string MaxFlowNO = "FlowNO";
        public const string Signature = "Signature";
        /// <summary>
        /// The license check values are single letters, to be used with ConfigType.LicCheck ("LC").
        /// </summary>
        public const string LicCheckFlag = "F";
        public const string LicCheckResult = "R";
        public const string LicCheckData = "D";
        public const string SuperExModifyTime = "SuperExModifyTime";
        /// <summary>
        /// 文件最大存储积分
        /// </summary>
        public const string FileMaxScore = "FileMaxScore";
    }
}
