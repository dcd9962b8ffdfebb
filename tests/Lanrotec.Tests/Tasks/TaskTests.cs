using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.SessionState;
using ICSharpCode.SharpZipLib.Zip;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Box.Services;
using Lanrotec.Tests.Data;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lanrotec.Tests.Tasks
{
    /// <summary>
    /// Tasks, SMS and zip download/extract between two users (admin and bob), through the Box handlers.
    /// </summary>
    [Collection("Database")]
    public class TaskTests
    {
        static HttpSessionStateContainer admin, bob;
        static string bobId;

        /// <summary>
        /// bob (password admin, a mobile number) is a test-data row: no service that adds users is in the build.
        /// </summary>
        static void TwoUsers()
        {
            using (var db = new BoxDataEntities())
            {
                // The bob row is reused when present, so every test shares it and his id.
                var user = db.User.FirstOrDefault(u => u.LoginName == "bob");
                if (user == null)
                {
                    db.User.AddObject(user = new User { Id = IdManager.GeneralId(), OrgId = "4efe2454ba184aa983c146295e6a2545", LoginName = "bob", NickName = "Bob",
                        Password = "0F732F25EBF77D81", MobilePhone = "13800000002", Status = 1 });
                    db.SaveChanges();
                }
                bobId = user.Id;
            }
            admin = Login("admin");
            bob = Login("bob");
        }

        static HttpSessionStateContainer Login(string name)
        {
            // Cleared first so the login starts a fresh session instead of running inside the last
            // user's one; the session the login leaves behind is the one returned.
            Site.Session = null;
            Site.Call(new AjaxService(), "Ajax.ashx", "service=SysService&method=Login", "loginName=" + name + "&password=admin");
            return Site.Session;
        }

        static JObject Call(HttpSessionStateContainer who, string service, string method, string form = "")
        {
            // Site.Session is shared static state, so every call sets the caller's session
            // explicitly rather than relying on whichever call ran before.
            Site.Session = who;
            return JObject.Parse(Site.Call(new AjaxService(), "Ajax.ashx", "service=" + service + "&method=" + method, form));
        }

        static string NewTask(string targets = null)
        {
            // The default target list is a JSON array holding bob's id, escaped because it travels
            // in a form body; limitDate is the date the MessageRemind windows below are built
            // around.
            var r = Call(admin, "WorkService", "SaveWork", "subject=report&content=write+it&limitDate=2030-01-02&recTarId=" + Uri.EscapeDataString(targets ?? "[\"" + bobId + "\"]"));
            Assert.True((bool)r["success"], (string)r["msg"]);
            return (string)r["data"]["id"];
        }

        static JToken Row(JObject list, string workId)
        {
            // The whole response goes into the exception, so a refused list shows its message
            // instead of a null reference; Single also fails if a work id appears twice.
            return (list["rows"] ?? throw new Exception(list.ToString())).Single(o => (string)o["workid"] == workId);
        }

        [Fact]
        public void TaskIsHandledCompletedAndShowsInTheOutbox() { Site.Run(TaskIsHandledCompletedAndShowsInTheOutboxInSite); }
        static void TaskIsHandledCompletedAndShowsInTheOutboxInSite()
        {
            TwoUsers();
            // The flow number is read before the task is saved, so the task takes the next one: if
            // this returns today's yyyyMMdd followed by 0007, the task's flowno is that date
            // followed by 0008.
            var first = WorkService.NewFlowNO(new BoxDataEntities());
            Assert.Matches("^" + DateTime.Now.ToString("yyyyMMdd") + "\\d{4}$", first);
            var id = NewTask();
            var mine = Row(Call(bob, "WorkService", "Inbox"), id);
            Assert.Equal("report", (string)mine["title"]);
            Assert.Equal(long.Parse(first) + 1, (long)mine["flowno"]);
            var target = (string)mine["workprocessid"];
            Assert.Contains(Call(bob, "WorkService", "GetAssignToMeWork")["data"], o => (string)o["workid"] == id);
            // A task cannot be deleted from the inbox until it reaches state 4.
            Assert.Equal("工作状态未完成,不能删除", (string)Call(bob, "WorkService", "InboxDelete", "id=" + target)["msg"]);
            Assert.Equal("处理成功", (string)Call(bob, "WorkService", "ProcessWork", "id=" + target + "&state=2")["msg"]);
            // Processing with state 2 sets the receive time.
            Assert.NotNull(Row(Call(bob, "WorkService", "Inbox"), id)["receivetime"]);
            Call(bob, "WorkService", "ProcessWork", "id=" + target + "&state=4");
            var sent = Row(Call(admin, "WorkService", "Outbox"), id);
            Assert.Equal("Bob", (string)sent["name"]);
            Assert.True((bool)sent["read"]);
            Assert.NotNull(sent["completetime"]);
            Assert.DoesNotContain(Call(bob, "WorkService", "GetAssignToMeWork")["data"], o => (string)o["workid"] == id);
            Assert.Equal("没有权限操作", (string)Call(admin, "WorkService", "InboxDelete", "id=" + target)["msg"]);
            Assert.Equal("删除成功", (string)Call(bob, "WorkService", "InboxDelete", "id=" + target)["msg"]);
            Assert.DoesNotContain(Call(bob, "WorkService", "Inbox")["rows"], o => (string)o["workid"] == id);
            Assert.Equal("没有权限删除工作", (string)Call(bob, "WorkService", "OutboxDelete", "id=" + id)["msg"]);
            Assert.Equal("删除成功", (string)Call(admin, "WorkService", "OutboxDelete", "id=" + id)["msg"]);
            Assert.Equal("工作不存在", (string)Call(admin, "WorkService", "OutboxDelete", "id=" + id)["msg"]);
        }

        [Fact]
        public void TaskWithoutTargetIsRefused() { Site.Run(TaskWithoutTargetIsRefusedInSite); }
        static void TaskWithoutTargetIsRefusedInSite()
        {
            TwoUsers();
            Assert.Equal("请选择办理人", (string)Call(admin, "WorkService", "SaveWork", "subject=x")["msg"]);
            // A target list that matches no user is refused the same way as an empty one.
            Assert.Equal("请选择办理人", (string)Call(admin, "WorkService", "SaveWork", "subject=x&recTarId=%5B%22nobody%22%5D")["msg"]);
        }

        [Fact]
        public void TaskIsSavedWithAttachmentsReadNotedForwardedAndGivenAMainHandler() { Site.Run(TaskIsSavedWithAttachmentsReadNotedForwardedAndGivenAMainHandlerInSite); }
        static void TaskIsSavedWithAttachmentsReadNotedForwardedAndGivenAMainHandlerInSite()
        {
            TwoUsers();
            var id = NewTask();
            // Saving with an id edits the existing task; no recTarId is sent, and bob's row must
            // still exist afterwards.
            var r = Call(admin, "WorkService", "SaveWork", "id=" + id + "&subject=report2&attachments=" + Uri.EscapeDataString("[\"" + DatabaseFixture.SpaceId.Replace("s0", "d0") + "\"]"));
            Assert.True((bool)r["success"]);
            var target = (string)Row(Call(bob, "WorkService", "Inbox"), id)["workprocessid"];
            Call(bob, "WorkService", "WorkProcessDetail", "workProcessId=" + target + "&notes=on+it");
            var work = Call(bob, "WorkService", "GetById", "fId=" + id + "&pId=" + target);
            Assert.Equal("report2", (string)work["data"]["title"]);
            Assert.Equal("我的文件", (string)work["attachments"].Single()["name"]);
            var withFile = (string)Call(admin, "WorkService", "SaveWork", "subject=new&recTarId=" + Uri.EscapeDataString("[\"" + bobId + "\"]") + "&attachments=" + Uri.EscapeDataString("[\"" + DatabaseFixture.SpaceId.Replace("s0", "d0") + "\"]"))["data"]["id"];
            Assert.Equal("我的文件", (string)Call(bob, "WorkService", "GetById", "fId=" + withFile)["attachments"].Single()["name"]);
            Assert.Equal("on it", (string)work["notes"].Single()["content"]);
            var toAdmin = "&targets=" + Uri.EscapeDataString("[\"" + DatabaseFixture.AdminId + "\"]");
            // Only the holder of a pending row can forward it, so admin gets "not found" for bob's
            // row.
            Assert.Equal("待办工作不存在", (string)Call(admin, "WorkService", "ReplyTarget", "id=" + target + toAdmin)["msg"]);
            Assert.Equal("待办工作不存在", (string)Call(bob, "WorkService", "ReplyTarget", "id=none" + toAdmin)["msg"]);
            Assert.Equal("转交完成", (string)Call(bob, "WorkService", "ReplyTarget", "id=" + target + toAdmin)["msg"]);
            Assert.Null(Row(Call(admin, "WorkService", "Inbox"), id)["completetime"]);
            Assert.Equal(2, Call(bob, "WorkService", "AllTargetSummary", "workProcessId=" + target)["data"].Count());
            // Only the task's creator may name the main handler.
            Assert.Equal("设置失败", (string)Call(bob, "WorkService", "AssignWork", "id=" + id + "&tid=" + target)["msg"]);
            Assert.Equal("成功指定办理主体", (string)Call(admin, "WorkService", "AssignWork", "id=" + id + "&tid=" + target)["msg"]);
            Assert.True((bool)Call(admin, "WorkService", "Outbox")["rows"].Single(o => (string)o["workprocessid"] == target)["main"]);
        }

        [Fact]
        public void RemindersSummariesAndNotices() { Site.Run(RemindersSummariesAndNoticesInSite); }
        static void RemindersSummariesAndNoticesInSite()
        {
            TwoUsers();
            var id = NewTask();
            var target = (string)Row(Call(bob, "WorkService", "Inbox"), id)["workprocessid"];
            // The window 2030-01-01 to 2030-01-03 covers the task's limit date, while the
            // following window starts after it and must not list the task.
            Assert.Single(Call(bob, "WorkService", "MessageRemind", "start=2030-01-01&end=2030-01-03")["data"], o => (string)o["id"] == target);
            Assert.DoesNotContain(Call(bob, "WorkService", "MessageRemind", "start=2030-01-03&end=2030-01-04")["data"], o => (string)o["title"] == "report");
            var summary = Call(bob, "WorkService", "GetByTargets", "json=" + Uri.EscapeDataString("{\"a\":\"" + DatabaseFixture.AdminId + "\"}"));
            Assert.Contains(summary["data"].Single()["data"], o => (string)o["id"] == id);
            Assert.Equal("没有可以转交的工作,请先设置交换处置信息", (string)Call(bob, "WorkService", "GetByTargets", "json=%7B%7D")["msg"]);
            // a share notice reaches bob once unless sent again, and opening the share completes it
            Site.Session = admin;
            Site.Request("Ajax.ashx");
            WorkService.SendNotify("code1.Share", "shared", "/s.aspx/code1", false, new[] { bobId });
            // The same notice code is sent twice on purpose; bob must still end up with a single
            // inbox row for it.
            WorkService.SendNotify("code1.Share", "shared", "/s.aspx/code1", false, new[] { bobId });
            Assert.Single(Call(bob, "WorkService", "Inbox")["rows"], o => (string)o["title"] == "shared");
            Site.Session = bob;
            Site.Request("Ajax.ashx");
            using (var db = new BoxDataEntities())
                WorkServiceBase.SetWorkReceiveReaded(db, "code1.Share", bobId, true);
            Assert.NotNull(Call(bob, "WorkService", "Inbox")["rows"].Single(o => (string)o["title"] == "shared")["completetime"]);
        }

        const string SentSms = "/var/lib/lanrotec/sms/messages.txt";
        static System.Net.HttpListener gateway;

        /// <summary>
        /// The gateway stand-in at the site's setting, unless ./start.sh already runs it (same record file).
        /// </summary>
        static void Gateway()
        {
            // Started at most once per process; a listener or socket error means the address is
            // already taken, and any other exception propagates.
            try { gateway = gateway ?? SmsGateway.Program.Start(SMSService.ApiUrl, SentSms); }
            catch (Exception e) when (e is System.Net.HttpListenerException || e is System.Net.Sockets.SocketException) { }
        }

        [Fact]
        public void SmsToAUserReachesTheGatewayAndTheSentBox() { Site.Run(SmsToAUserReachesTheGatewayAndTheSentBoxInSite); }
        static void SmsToAUserReachesTheGatewayAndTheSentBoxInSite()
        {
            TwoUsers();
            Gateway();
            var text = "meeting at " + Guid.NewGuid().ToString("N");
            // Targets are separated by a full-width comma and mix a login name with a raw number;
            // bob resolves to his mobile, so the gateway reports two recipients.
            var r = Call(admin, "SMSService", "Save", "targets=bob%EF%BC%8C13900000009&content=" + Uri.EscapeDataString(text));
            Assert.True((bool)r["success"], (string)r["msg"]);
            Assert.Equal("OK:2", (string)r["data"]["result"]);
            // The record file is shared and keeps earlier runs, so only lines ending in this run's
            // unique text count; the number is the fourth tab-separated field, and lines must
            // appear in target order.
            var lines = System.IO.File.ReadAllLines(SentSms).Where(l => l.EndsWith("\t" + text)).Select(l => l.Split('\t')[3]);
            Assert.Equal(new[] { "13800000002", "13900000009" }, lines);
            var sent = Call(admin, "SMSService", "OutboxList", "start=0&limit=5")["rows"].First();
            Assert.Equal(text, (string)sent["content"]);
            Assert.Equal("Bob<13800000002>,13900000009", (string)sent["numbersdesc"]);
            Assert.Equal(text, (string)Call(admin, "SMSService", "GetById", "messageId=" + (string)sent["id"])["data"]["content"]);
            // bob cannot read admin's message, so data comes back null rather than as an error.
            Assert.Equal(JTokenType.Null, Call(bob, "SMSService", "GetById", "messageId=" + (string)sent["id"])["data"].Type);
        }

        [Fact]
        public void SmsWithoutNumberIsRefusedAndGatewayKeysAreKept() { Site.Run(SmsWithoutNumberIsRefusedAndGatewayKeysAreKeptInSite); }
        static void SmsWithoutNumberIsRefusedAndGatewayKeysAreKeptInSite()
        {
            TwoUsers();
            // Only full-width semicolon and comma separators are given, so there is no number to
            // send to.
            Assert.Equal("请输入接收号码", (string)Call(admin, "SMSService", "Save", "targets=%EF%BC%9B,&content=x")["msg"]);
            // admin has no mobile number
            Assert.Equal("请输入接收号码", (string)Call(bob, "SMSService", "Save", "targets=admin&content=x")["msg"]);
            Assert.Equal("13800000002", (string)Call(admin, "SMSService", "GetTargets", "targets=" + bobId)["data"]["numbers"].Single());
            Assert.Null((string)Call(bob, "SMSService", "GetKey")["data"]);
            // Site.Session is still bob's from the GetKey call just above, so this BindKey runs as
            // bob and the key it creates belongs to him.
            Site.Call(new AjaxService(), "Ajax.ashx", "service=SMSService&method=BindKey", "id=local1");
            var key = Call(bob, "SMSService", "GetSMSKeyModel")["data"];
            Assert.Equal("local1", (string)key["localid"]);
            Assert.Equal((string)key["key"], (string)Call(bob, "SMSService", "GetKey")["data"]);
            Assert.Equal("序列化主键ID无效", (string)Call(bob, "SMSService", "SetSMSKey", "id=other&secretKey=s")["msg"]);
            Call(bob, "SMSService", "SetSMSKey", "id=" + (string)key["id"] + "&secretKey=s2");
            // by=SECRET returns the secret key instead of the key.
            Assert.Equal("s2", (string)Call(bob, "SMSService", "GetKey", "by=SECRET")["data"]);
            Assert.StartsWith(SMSService.ApiUrl + "recharge?key=" + (string)key["key"], (string)Call(bob, "SMSService", "GoRecharge", "ret=x")["data"]);
        }

        static SpaceFile Add(BoxDataEntities db, string name, string parentId, string path = null, string text = null)
        {
            // Entries without a path keep type -1 and are used as folders here.
            var f = new SpaceFile { Id = IdManager.FolderId(), Name = name, ParentId = parentId, SpaceID = DatabaseFixture.SpaceId, Type = -1, State = 1,
                Time = DateTime.Now, Version = DateTime.Now, ContentVersion = DateTime.Now, UserId = DatabaseFixture.AdminId };
            if (path != null)
            {
                // When text is null the file at path must already exist; the stored size is always
                // read from disk.
                if (text != null) System.IO.File.WriteAllText(path, text);
                var stored = new Lanrotec.Box.Data.File { Id = IdManager.GeneralId(), Path = path, Size = new FileInfo(path).Length };
                db.File.AddObject(stored);
                f.FileId = stored.Id;
                f.Size = stored.Size;
                f.Type = 1;
            }
            // Rows are only added; the caller must call SaveChanges.
            db.SpaceFile.AddObject(f);
            return f;
        }

        static JObject Sys(string fn, string query, string form = null)
        {
            // The query is appended directly after fn, so it must be empty or start with "&".
            return JObject.Parse(Site.Call(new AjaxSysService(), "AjaxSys.ashx", "fn=" + fn + query, form));
        }

        [Fact]
        public void FolderDownloadsAsOneZipWithTheSameFiles() { Site.Run(FolderDownloadsAsOneZipWithTheSameFilesInSite); }
        static void FolderDownloadsAsOneZipWithTheSameFilesInSite()
        {
            TwoUsers();
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string folderId, fileId;
            using (var db = new BoxDataEntities())
            {
                var folder = Add(db, "plans", DatabaseFixture.SpaceId.Replace("s0", "d0"));
                Add(db, "a.txt", Add(db, "sub", folder.Id).Id, Path.Combine(dir, "a"), "alpha");
                fileId = Add(db, "b.txt", DatabaseFixture.SpaceId.Replace("s0", "d0"), Path.Combine(dir, "b"), "beta").Id;
                db.SaveChanges();
                folderId = folder.Id;
            }
            // Sys does not set a session itself.
            Site.Session = admin;
            var info = Sys("CompressionService.GetInfo", "", "ids=" + folderId + "," + fileId);
            var compId = (string)info["data"]["id"];
            // Compression runs in the background; this polls up to 100 times at 100 ms, about ten
            // seconds, before checking the download.
            for (int i = 0; i < 100 && (int)Sys("CompressionService.GetInfo", "&compId=" + compId)["data"]["progress"] < 100; i++) Thread.Sleep(100);
            // A zip archive starts with the local file header signature PK followed by bytes 3 and
            // 4.
            Assert.StartsWith("PK\u0003\u0004", Site.Call(new AjaxSysService(), "AjaxSys.ashx", "fn=CompressionService.Download&compId=" + compId));
            using (var db = new BoxDataEntities())
            using (var zip = new ZipFile(db.Compression.Single(c => c.Id == compId).Path))
            {
                // Sorted ordinally so the order entries were written in does not matter; selected
                // items sit at the archive root and folders appear as entries ending in a slash.
                Assert.Equal(new[] { "b.txt", "plans/", "plans/sub/", "plans/sub/a.txt" }, zip.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal));
                Assert.Equal("alpha", new StreamReader(zip.GetInputStream(zip.GetEntry("plans/sub/a.txt"))).ReadToEnd());
            }
            Assert.Equal("记录不存在", (string)Sys("CompressionService.Download", "&compId=none")["msg"]);
        }

        [Fact]
        public void UploadedZipExtractsIntoAFolderWithItsTree() { Site.Run(UploadedZipExtractsIntoAFolderWithItsTreeInSite); }
        static void UploadedZipExtractsIntoAFolderWithItsTreeInSite()
        {
            TwoUsers();
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
            // The using block disposes the zip stream before Add registers the file, so the size
            // Add reads from disk is the finished archive's.
            using (var zip = new ZipOutputStream(System.IO.File.Create(path)))
                foreach (var entry in new[] { "top.txt", "docs/", "docs/inner/deep.txt" })
                {
                    zip.PutNextEntry(new ZipEntry(entry));
                    if (!entry.EndsWith("/")) { var bytes = System.Text.Encoding.UTF8.GetBytes("text of " + entry); zip.Write(bytes, 0, bytes.Length); }
                }
            string zipId, toId;
            using (var db = new BoxDataEntities())
            {
                zipId = Add(db, "pack.zip", DatabaseFixture.SpaceId.Replace("s0", "d0"), path).Id;
                toId = Add(db, "unpacked", DatabaseFixture.SpaceId.Replace("s0", "d0")).Id;
                db.SaveChanges();
            }
            Assert.True((bool)Call(admin, "UnCompressionService", "UnCompression", "id=" + zipId + "&toId=" + toId)["success"]);
            JToken info = null;
            // info keeps the last response, so the next assert fails if polling ran out before
            // reaching 100.
            for (int i = 0; i < 100 && (int)(info = Call(admin, "UnCompressionService", "GetUnCompressionInfo", "id=" + zipId)["data"])["progress"] < 100; i++) Thread.Sleep(100);
            Assert.Equal(100, (int)info["progress"]);
            using (var db = new BoxDataEntities())
            {
                Func<string, string, SpaceFile> child = (parent, name) => db.SpaceFile.Single(f => f.ParentId == parent && f.Name == name);
                var deep = child(child(child(toId, "docs").Id, "inner").Id, "deep.txt");
                Assert.Equal("text of docs/inner/deep.txt", System.IO.File.ReadAllText(db.File.Single(f => f.Id == deep.FileId).Path));
                // Only docs and top.txt sit directly under the target, so the docs/ entry and the
                // docs/inner/ path share one folder rather than creating two.
                Assert.Equal(2, db.SpaceFile.Count(f => f.ParentId == toId));
                // Length in characters equals size in bytes because the text is ASCII.
                Assert.Equal("text of top.txt".Length, child(toId, "top.txt").Size);
            }
            Assert.Equal("记录不存在", (string)Call(admin, "UnCompressionService", "UnCompression", "id=" + zipId + "&toId=none")["msg"]);
        }
    }
}
