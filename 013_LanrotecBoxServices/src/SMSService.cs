using System;
using System.Linq;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Core.Ajax;

namespace Lanrotec.Box.Services
{
    public class SMSService : ServiceBase
    {
        public static string ApiUrl { get; }

        public static ActionResult Save()
        {
            var model = Form.TryGetValue<SMSModel>();
            var db = CreateContext();
            var account = AccountManager.GetById(db, Account.Id);
            // Full-width and ASCII commas and semicolons all count as separators. An empty entry
            // still counts, so "a,,b" gives three targets and a trailing comma adds one.
            var to = model.Targets.Replace('，', ',').Replace(';', ',').Replace('；', ',').Split(',');

            using (var trans = db.BeginTransaction())
            {
                // An empty Id means a new message. Otherwise the saved row is updated, but only if
                // it belongs to the current account.
                if (model.Id.IsNullOrEmpty())
                {
                    model.Id = Guid.NewGuid().ToString();
                    model.AccountId = Account.Id;
                    // The price is copied from the profile when the message is first created.
                    // Later edits keep the price it was saved with.
                    model.Price = account.Profile.SMSPrice;
                    model.Status = "none";
                    model.SMSCount = to.Count();
                    db.SMSMessages.Add(model);
                }
                else
                {
                    // First throws when the message does not exist or belongs to another account,
                    // so the transaction is never committed.
                    var sms = (from m in db.SMSMessages where m.Id == model.Id && m.AccountId == Account.Id select m).First();
                    sms.Content = model.Content;
                    sms.Subject = model.Subject;
                    sms.Targets = model.Targets;
                    sms.Status = "none";
                    sms.SMSCount = to.Count();
                    // The tracked entity is returned, so the caller sees the stored AccountId and
                    // Price rather than the posted ones.
                    model = sms;
                }

                db.SaveChanges();
                db.CommitTransaction(trans);
            }

            return new ActionResult(model);
        }

        private static string[] GetTargets(BoxDataEntities db, string targets, out string source)
        {
            source = null;
            return null;
        }

        private static string ToString(string value)
        {
            return null;
        }

        public static ActionResult GetById()
        {
            var db = CreateContext();
            var id = Form.Get<string>("messageId");
            var sms = (from m in db.SMSMessages where m.Id == id && m.AccountId == Account.Id select m).FirstOrDefault();

            return new ActionResult(sms);
        }

        public static string GetOpenUrl(string ret)
        {
            return null;
        }

        public static ActionResult GoRecharge()
        {
            return new ActionResult();
        }

        public static ActionResult GetKey()
        {
            // An empty "by" selects the public key. Any other value except "KEY" returns the
            // secret.
            var by = Form.Get<string>("by");
            var db = CreateContext();
            var key = (from k in db.SMSAPIKeys where k.Account.Id == Account.Id select k).FirstOrDefault();
            // Each account gets a key row on first request. The row's Key and SecretKey stay unset
            // until set elsewhere.
            if (key == null)
            {
                key = new SMSAPIKey { Id = Guid.NewGuid().ToString(), AccountId = Account.Id };
                db.SMSAPIKeys.Add(key);
                db.SaveChanges();
            }

            by = by.IfEmptyThen("KEY");

            return new ActionResult(by == "KEY" ? key.Key : key.SecretKey);
        }

        public static string GetAccountKey(string by)
        {
            return null;
        }

        public static ActionResult GetSMSKeyModel()
        {
            var db = CreateContext();
            var key = (from k in db.SMSAPIKeys where k.Account.Id == Account.Id select k).FirstOrDefault();
            if (key == null)
            {
                key = new SMSAPIKey { Id = Guid.NewGuid().ToString(), AccountId = Account.Id };
                db.SMSAPIKeys.Add(key);
                db.SaveChanges();
            }

            return new ActionResult(key);
        }

        public static ActionResult SetSMSKey()
        {
            var id = Form.Get<string>("id", true);
            var secretKey = Form.Get<string>("secretKey", true);
            var db = CreateContext();
            // The row must match both the posted id and the current account, so one account cannot
            // change another's secret.
            var key = (from k in db.SMSAPIKeys where k.Id == id && k.Account.Id == Account.Id select k).FirstOrDefault();
            if (key == null) throw Errors.Required(id, "序列化主键ID");
            // The context is saved only when the secret actually changes.
            if (key.SecretKey != secretKey)
            {
                key.SecretKey = secretKey;
                db.SaveChanges();
            }

            return new ActionResult();
        }

        public static void BindKey()
        {
            var id = Form.Get<string>("id", true);
            var db = CreateContext();
            var key = (from k in db.SMSAPIKeys where k.Account.Id == Account.Id select k).FirstOrDefault();
            if (key == null)
            {
                // Unlike GetKey, this path fills Key and SecretKey with fresh GUIDs so the bound
                // row is usable at once.
                key = new SMSAPIKey
                {
                    Id = Guid.NewGuid().ToString(),
                    AccountId = Account.Id,
                    Key = Guid.NewGuid().ToString(),
                    SecretKey = Guid.NewGuid().ToString()
                };
                db.SMSAPIKeys.Add(key);
            }

            // Binding again replaces the previous LocalId, leaving one local identifier per
            // account.
            key.LocalId = id;
            db.SaveChanges();
        }

        public static bool IsSendSuccess(string result)
        {
            return true;
        }

        public static void SendEnd(string smsId, string result)
        {
        }

        public static string SendFromServer(string key, string smsId, out Proxy proxy)
        {
            proxy = null;
            return null;
        }

        public static ActionResult GetTargets()
        {
            return new ActionResult();
        }

        public static PageResult OutboxList()
        {
            return new PageResult();
        }
    }
}
