/*
 * Sends text messages through an external SMS gateway and keeps each message as a row tied to the
 * current account. Save resolves the posted targets to phone numbers, stores the row, posts it to
 * the gateway through Proxy, and records the reply with SendEnd. SendFromServer stamps SubmitTime
 * before posting, and SendEnd stamps SendTime and the spent count only on an "OK:" reply. Each
 * account's gateway keys are kept as a JSON dictionary in a user setting, which GetSMSKey creates
 * on first access and the key actions read and rewrite.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Configuration;
using Lanrotec.Box.Core;
using Lanrotec.Box.Core.Configuration;
using Lanrotec.Box.Data;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;

namespace Lanrotec.Box.Services
{
    public class SMSService : ServiceBase
    {
        /// <summary>
        /// 短信网关的地址(appSettings SMSApiUrl)
        /// </summary>
        public static string ApiUrl { get; } = WebConfigurationManager.AppSettings["SMSApiUrl"];

        /// <summary>
        /// Reads id, targets and content from the form. The row is written in one context and sent
        /// afterwards, so the gateway is only called for a saved message.
        /// </summary>
        public static ActionResult Save()
        {
            var id = RForm["id"];
            var sms = default(SMS);
            using (var db = NewDB)
            {
                string source;
                // When no target resolves to a number, this returns before any row is created or
                // changed.
                var to = GetTargets(db, RForm["targets"], out source);
                if (to.Length == 0)
                    return ActionResult.Faild("请输入接收号码");

                // An empty Id means a new message. Otherwise the saved row is updated, but only if
                // it belongs to the current account.
                if (id.NullOrEmpty())
                {
                    sms = new SMS()
                    {
                        Id = IdManager.GeneralId(),
                        UserId = CurrentUserId,
                        CreateTime = DateTime.Now,
                        Ip = Request.UserHostAddress,
                        Referer = Request.UrlReferrer == null ? null : Request.UrlReferrer.ToString()
                    };
                    db.SMS.AddObject(sms);
                }
                else
                {
                    // First throws when the message does not exist or belongs to another account.
                    var userId = CurrentUserId;
                    sms = (from m in db.SMS where m.Id == id && m.UserId == userId select m).First();
                }
                sms.Content = RForm["content"];
                sms.ToNumbers = string.Join(",", to);
                sms.NumbersDesc = source;
                // Counts distinct numbers only, so "+8613800000000,+8613800000000" gives 1 here
                // while NumbersDesc still lists the number twice.
                sms.UseMsgCount = to.Count();
                // Clearing the send fields makes a re-saved message look unsent until the new
                // gateway reply is recorded.
                sms.SubmitTime = sms.SendTime = null;
                sms.Result = null;
                sms.ActualSpendMsgCount = null;
                // Saving first lets SendFromServer and SendEnd find the row by Id in their own
                // contexts.
                db.SaveChanges();
            }

            // 提交到短信网关，记下网关的答复
            Proxy proxy;
            // The public Key, not SecretKey, is what goes to the gateway.
            var result = SendFromServer(GetAccountKey("KEY"), sms.Id, out proxy);
            SendEnd(sms.Id, result);
            using (var db = NewDB)
            {
                // Reloaded in a fresh context to pick up the SubmitTime, SendTime and Result
                // written by the other contexts.
                sms = db.SMS.Single(m => m.Id == sms.Id);
            }
            // On failure the gateway's reply text itself becomes the error message.
            return IsSendSuccess(result) ? new ActionResult(sms) : ActionResult.Faild(result);
        }

        /// <summary>
        /// targets 以逗号或分号分开，每项为用户(Id 或登录名，取其手机号)或手机号；source 为各号码的说明
        /// </summary>
        private static string[] GetTargets(BoxDataEntities db, string targets, out string source)
        {
            var numbers = new List<string>();
            var desc = new List<string>();
            // After normalizing, items that are blank or whitespace-only are dropped.
            foreach (var item in NormalizeSeparators(targets).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).Where(t => t.Length > 0))
            {
                // An item can match a user by Id or by LoginName; the first match wins.
                var user = db.User.FirstOrDefault(u => u.Id == item || u.LoginName == item);
                if (user != null && !string.IsNullOrEmpty(user.MobilePhone))
                {
                    numbers.Add(user.MobilePhone);
                    desc.Add((user.NickName ?? user.LoginName) + "<" + user.MobilePhone + ">");
                }
                else if (user == null && item.TrimStart('+').Length > 0 && item.TrimStart('+').All(char.IsDigit))
                {
                    numbers.Add(item);
                    desc.Add(item);
                }
            }
            source = string.Join(",", desc);
            // Duplicates are removed from the numbers but not from the descriptions.
            return numbers.Distinct().ToArray();
        }

        /// <summary>
        /// Full-width and ASCII commas and semicolons all count as separators: all become ','.
        /// </summary>
        private static string NormalizeSeparators(string value)
        {
            // Null becomes an empty string, so a missing field yields no targets instead of an
            // exception.
            return (value ?? "").Replace('，', ',').Replace(';', ',').Replace('；', ',');
        }

        public static ActionResult GetById()
        {
            using (var db = NewDB)
            {
                var id = RForm["messageId"];
                var userId = CurrentUserId;
                // The payload is null when the message does not exist or belongs to another
                // account.
                var sms = (from m in db.SMS where m.Id == id && m.UserId == userId select m).FirstOrDefault();

                return new ActionResult(sms);
            }
        }

        /// <summary>
        /// 网关的充值页，ret 为充值后返回的地址
        /// </summary>
        public static string GetOpenUrl(string ret)
        {
            // ApiUrl is joined by plain concatenation, so it needs its trailing separator for
            // "recharge" to form the path.
            return ApiUrl + "recharge?key=" + HttpUtility.UrlEncode(GetAccountKey("KEY")) + "&ret=" + HttpUtility.UrlEncode(ret);
        }

        public static ActionResult GoRecharge()
        {
            return new ActionResult(GetOpenUrl(Request["ret"]));
        }

        public static ActionResult GetKey()
        {
            // An empty "by" selects the public key. Any other value except "KEY" returns the
            // secret.
            var by = RForm["by"];
            by = string.IsNullOrEmpty(by) ? "KEY" : by;

            return new ActionResult(GetAccountKey(by));
        }

        public static string GetAccountKey(string by)
        {
            var key = GetSMSKey();
            // The comparison is case-sensitive, so "key" returns the secret.
            return by == "KEY" ? key["Key"] : key["SecretKey"];
        }

        /// <summary>
        /// 当前用户的网关密钥 (Id, Key, SecretKey, LocalId)，存在配置 (User, SMSKey, 用户Id) 中。
        /// Each account gets a key row on first request. The row's Key and SecretKey stay unset
        /// until set elsewhere.
        /// </summary>
        private static Dictionary<string, string> GetSMSKey()
        {
            // A stored setting without an "Id" entry is treated as missing and replaced with a
            // fresh record.
            var key = Parser.ParseDictionary<string>(GetSettingValue(ConfigFor.User, "SMSKey", CurrentUserId));
            if (!key.ContainsKey("Id"))
            {
                key = new Dictionary<string, string>() { { "Id", IdManager.GeneralId() }, { "Key", null }, { "SecretKey", null }, { "LocalId", null } };
                SaveSettingValue(ConfigFor.User, "SMSKey", CurrentUserId, Parser.ToJson(key));
            }
            return key;
        }

        public static ActionResult GetSMSKeyModel()
        {
            return new ActionResult(GetSMSKey());
        }

        public static ActionResult SetSMSKey()
        {
            var id = RForm["id"];
            var secretKey = RForm["secretKey"];
            // The row must match both the posted id and the current account, so one account cannot
            // change another's secret.
            var key = GetSMSKey();
            // A mismatched or empty id throws MessageException before anything is saved.
            if (id.NullOrEmpty() || key["Id"] != id) throw new MessageException("序列化主键ID无效");
            // The setting is saved only when the secret actually changes.
            if (key["SecretKey"] != secretKey)
            {
                key["SecretKey"] = secretKey;
                SaveSettingValue(ConfigFor.User, "SMSKey", CurrentUserId, Parser.ToJson(key));
            }

            return new ActionResult();
        }

        public static void BindKey()
        {
            var id = RForm["id"];
            var key = GetSMSKey();
            if (key["Key"] == null)
            {
                // Unlike GetKey, this path fills Key and SecretKey with fresh GUIDs so the bound
                // key is usable at once.
                key["Key"] = Guid.NewGuid().ToString();
                key["SecretKey"] = Guid.NewGuid().ToString();
            }

            // Binding again replaces the previous LocalId, leaving one local identifier per
            // account.
            key["LocalId"] = id;
            // The record is saved on every call, even when nothing changed.
            SaveSettingValue(ConfigFor.User, "SMSKey", CurrentUserId, Parser.ToJson(key));
        }

        /// <summary>
        /// 网关答复 OK:实际用掉的条数 为成功，ERR:原因 为失败
        /// </summary>
        public static bool IsSendSuccess(string result)
        {
            // A null reply, or any reply not starting with "OK:", counts as a failure.
            return result != null && result.StartsWith("OK:");
        }

        /// <summary>
        /// 记下网关的答复；成功时记发送时间与实际用掉的条数
        /// </summary>
        public static void SendEnd(string smsId, string result)
        {
            using (var db = NewDB)
            {
                var sms = db.SMS.Single(m => m.Id == smsId);
                sms.Result = result;
                if (IsSendSuccess(result))
                {
                    sms.SendTime = DateTime.Now;
                    // Substring(3) skips the "OK:" prefix, so "OK:2" stores 2 spent messages.
                    sms.ActualSpendMsgCount = Parser.ToInt(result.Substring(3));
                }
                db.SaveChanges();
            }
        }

        public static string SendFromServer(string key, string smsId, out Proxy proxy)
        {
            proxy = new Proxy(ApiUrl);
            using (var db = NewDB)
            {
                var sms = db.SMS.Single(m => m.Id == smsId);
                // SubmitTime is saved before the POST. A row with SubmitTime set but no Result
                // therefore marks a request that never returned a reply.
                sms.SubmitTime = DateTime.Now;
                db.SaveChanges();
                return proxy.Send(new NameValueCollection() { { "key", key }, { "id", sms.Id }, { "numbers", sms.ToNumbers }, { "content", sms.Content } });
            }
        }

        /// <summary>
        /// Previews how the posted targets resolve without saving anything.
        /// </summary>
        public static ActionResult GetTargets()
        {
            using (var db = NewDB)
            {
                string source;
                var numbers = GetTargets(db, RForm["targets"], out source);
                return new ActionResult(new { numbers = numbers, desc = source });
            }
        }

        /// <summary>
        /// 发件箱：当前用户发的短信，新的在前
        /// </summary>
        public static PageResult OutboxList()
        {
            using (var db = NewDB)
            {
                var userId = CurrentUserId;
                var query = from m in db.SMS where m.UserId == userId select m;
                // The total is counted on the unpaged query so the pager knows the full size.
                var count = query.Count();
                // Newest first by CreateTime, projected so only the listed columns are sent.
                var rows = Paging.Paged(query, "CreateTime", "desc")
                    .Select(m => new { m.Id, m.ToNumbers, m.NumbersDesc, m.Content, m.UseMsgCount, m.ActualSpendMsgCount, m.CreateTime, m.SubmitTime, m.SendTime, m.Result })
                    .ToArray();
                return new PageResult(count, rows);
            }
        }
    }

    /// <summary>
    /// 短信网关的客户端：把表单 POST 到网关的 send，返回网关的答复
    /// </summary>
    public class Proxy
    {
        public string Url { get; private set; }

        public Proxy(string url)
        {
            Url = url;
        }

        public string Send(NameValueCollection data)
        {
            using (var client = new WebClient())
            {
                // The form is POSTed to Url plus "send", and the raw response bytes are decoded as
                // UTF-8.
                return Encoding.UTF8.GetString(client.UploadValues(Url + "send", data));
            }
        }
    }
}
