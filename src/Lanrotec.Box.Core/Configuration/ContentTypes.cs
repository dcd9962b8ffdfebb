/*
 * Holds the content-type key used for mail share notifications.
 */
namespace Lanrotec.Box.Core.Configuration
{
    public static class ContentTypes
    {
        /// <summary>
        /// 共享通知邮件
        /// </summary>
        public const string ShareNotifyByMail = "ShareNotifyByMail";
    }
}
