using System;
using System.Configuration;
using System.Linq;
using System.Net.Configuration;
using System.Net.Mail;

namespace Lanrotec.Core
{
    /// <summary>
    /// 发件账号
    /// </summary>
    public class MailAccount
    {
        public MailAccount(string user, string password)
        {
            User = user;
            Password = password;
        }

        public string User { get; private set; }

        public string Password { get; private set; }
    }

    /// <summary>
    /// 经 System.Net.Mail 发送邮件；服务器或投递目录取自配置文件的 system.net/mailSettings
    /// </summary>
    public class Mail
    {
        public Mail(string configFile)
        {
            ConfigFile = configFile;
        }

        public string ConfigFile { get; private set; }

        public MailAccount Account { get; set; }

        /// <summary>
        /// 发件人显示的名称
        /// </summary>
        public string SenderName { get; set; }

        /// <summary>
        /// 发送邮件，多个收件人以 , 或 ; 分开
        /// </summary>
        public void Send(string to, bool isHtml, string subject, string body, params string[] attachments)
        {
            // Disposing the message also releases the attachment files after sending.
            using (var client = new SmtpClient())
            using (var message = new MailMessage())
            {
                // Mono 不读配置中的投递方式与发件人，这里按配置设上
                var config = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                // Only the pickup-directory mode is copied from the configuration. Otherwise the
                // client keeps its own delivery settings.
                if (config != null && config.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                {
                    client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    client.PickupDirectoryLocation = config.SpecifiedPickupDirectory.PickupDirectoryLocation;
                }
                // Account.User takes precedence over the configured From. With neither, From stays
                // unset.
                var from = Account != null && !string.IsNullOrEmpty(Account.User) ? Account.User : config == null ? null : config.From;
                if (from != null) message.From = new MailAddress(from, SenderName);
                // Doubled or trailing separators add no recipient. Each address is trimmed.
                foreach (var address in to.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                    message.To.Add(address.Trim());
                message.IsBodyHtml = isHtml;
                message.Subject = subject;
                message.Body = body;
                foreach (var file in (attachments ?? new string[0]).Where(f => !string.IsNullOrEmpty(f)))
                    message.Attachments.Add(new Attachment(file));
                // Credentials are set only for network delivery and only when a password is given.
                if (Account != null && !string.IsNullOrEmpty(Account.Password) && client.DeliveryMethod == SmtpDeliveryMethod.Network)
                    client.Credentials = new System.Net.NetworkCredential(Account.User, Account.Password);
                client.Send(message);
            }
        }
    }
}
