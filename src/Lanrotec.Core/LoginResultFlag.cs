namespace Lanrotec.Core
{
    public enum LoginResultFlag
    {
        /// <summary>
        /// Faild is 0, so any flag test against it is always false. Compare for equality instead.
        /// </summary>
        Faild = 0,
        Success = 1,
        MailNotActive = 2,
        AccountDelete = 4,
        AccountSealUp = 8,
        AccountNotHave = 16,
        PasswordError = 32,
        AccountWaitAudit = 64,
        AccountNotAuditPass = 128,
    }
}
