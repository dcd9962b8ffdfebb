using System;
using System.Linq;
using System.Web;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Box.Services;
using Lanrotec.Box.Uploader;
using Lanrotec.Core;
using Lanrotec.Tests.Data;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lanrotec.Tests.Uploads
{
    /// <summary>
    /// HTTP upload (Lanrotec.Box.Uploader Upload.ashx) into a folder of admin's space, and the temporary download codes.
    /// </summary>
    [Collection("Database")]
    public class UploadTests
    {
        /// <summary>
        /// Root folder of admin's space; the folders made by Folder are created under it.
        /// </summary>
        const string Root = "d0996cd09b68474b0ca8a4628acce650ea";

        internal static string Up(string query, string body = null)
        {
            return Site.Call(new UploadHandler(), "Upload.ashx", query, body);
        }

        /// <summary>
        /// Lowercase hex MD5 of the UTF-8 bytes, in the same form as the codes the upload handler
        /// compares.
        /// </summary>
        internal static string Md5(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return string.Concat(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Logs in first because creating a folder needs admin's session. Single fails if the name
        /// already exists, so each test uses a name of its own.
        /// </summary>
        internal static string Folder(string name)
        {
            Site.Call(new AjaxService(), "Ajax.ashx", "service=SysService&method=Login", "loginName=admin&password=admin");
            Site.Call(new AjaxService(), "Ajax.ashx", "service=FolderService&method=Create&parentId=" + Root, "name=" + name);
            using (var db = new BoxDataEntities())
                return db.SpaceFile.Single(f => f.ParentId == Root && f.Name == name).Id;
        }

        /// <summary>
        /// cmd=2 registers the code and answers the size already uploaded, "OK" when the content is
        /// already stored, or an error.
        /// </summary>
        internal static string Check(string code, int size, string name, string dir)
        {
            return Up("cmd=2&code=" + code + "&size=" + size + "&name=" + name + "&dir=" + dir);
        }

        [Fact]
        public void ChunksGoOnFromTheUploadedSizeAndCompleteIntoTheFolder() { Site.Run(ChunksInSite); }
        static void ChunksInSite()
        {
            var dir = Folder("上传块");
            var code = Md5("0123456789");
            long used;
            // Store usage before the upload, to check that it grows by exactly 10.
            using (var db = new BoxDataEntities()) used = db.Store.Sum(s => s.Used);
            Assert.Equal("0", Check(code, 10, "a.txt", dir));
            Assert.Equal("分块校验失败，请重新上传这一块", Up("cmd=4&pos=0&byPartCode=true&pCode=00&code=" + code, "0"));
            Assert.Equal("5", Up("cmd=4&pos=0&byPartCode=true&pCode=" + Md5("01234") + "&code=" + code, "01234"));
            // a chunk past the uploaded size is not written; an overlapping one is
            Assert.Equal("5", Up("cmd=4&pos=8&code=" + code, "89"));
            // pos 3 overlaps the 5 bytes already there, so 3 + 5 = 8.
            Assert.Equal("8", Up("cmd=4&pos=3&code=" + code, "34567"));
            Assert.Equal(8, (int)JObject.Parse(Up("cmd=0&code=" + code))["uploaded"]);
            // Checking again resumes from the 8 bytes kept instead of starting over.
            Assert.Equal("8", Check(code, 10, "a.txt", dir));
            // 8 + 2 = 10 reaches the declared size and completes the file.
            Assert.Equal("OK", Up("cmd=4&pos=8&code=" + code, "89"));
            using (var db = new BoxDataEntities())
            {
                var file = db.File.Single(f => f.MD5 == code);
                Assert.Equal("0123456789", System.IO.File.ReadAllText(file.Path));
                Assert.Equal(10, db.SpaceFile.Single(f => f.ParentId == dir && f.Name == "a.txt" && f.FileId == file.Id).Size);
                Assert.Equal(10, db.SpaceFile.Single(f => f.Id == dir).Size);
                Assert.Equal(used + 10, db.Store.Sum(s => s.Used));
            }
            // an unknown command is refused, and nothing goes on for an unchecked code
            Assert.Equal("不支持的命令：3", Up("cmd=3&code=" + code));
            Assert.Equal("请先检查文件", Up("cmd=4&pos=0&code=" + Md5("x"), "x"));
        }

        [Fact]
        public void BytesThatDoNotMatchTheCodeAreDroppedAndAnUnfinishedUploadCanBeDeleted() { Site.Run(MismatchInSite); }
        static void MismatchInSite()
        {
            var dir = Folder("上传错");
            var code = Md5("abc");
            Assert.Equal("0", Check(code, 3, "b.txt", dir));
            // "abd" reaches the full size but not the MD5 of "abc", so it is dropped and the next
            // check answers 0.
            Assert.Equal("文件校验失败，请重新上传", Up("cmd=4&pos=0&code=" + code, "abd"));
            Assert.Equal("0", Check(code, 3, "b.txt", dir));
            Assert.Equal("1", Up("cmd=4&pos=0&code=" + code, "a"));
            // cmd=128 lists unfinished uploads and cmd=8 deletes one.
            Assert.Contains(code, JArray.Parse(Up("cmd=128")).Select(f => (string)f["code"]));
            Assert.Equal("OK", Up("cmd=8&code=" + code));
            using (var db = new BoxDataEntities())
                Assert.False(db.File.Any(f => f.MD5 == code));
            // a full store refuses the upload
            using (var db = new BoxDataEntities())
                db.ExecuteStoreCommand("UPDATE \"Store\" SET \"Size\" = \"Used\"");
            Assert.Equal("超出存储限制", Check(code, 3, "b.txt", dir));
            using (var db = new BoxDataEntities())
                db.ExecuteStoreCommand("UPDATE \"Store\" SET \"Size\" = 107374182400");
        }

        [Fact]
        public void TheSameContentCompletesAtOnceFromItsMD5() { Site.Run(SameInSite); }
        static void SameInSite()
        {
            var dir = Folder("上传同");
            var code = Md5("same");
            Check(code, 4, "c.txt", dir);
            Assert.Equal("OK", Up("cmd=4&pos=0&code=" + code, "same"));
            // Content with a known MD5 completes on the check alone; both names share one stored
            // File.
            Assert.Equal("OK", Check(code, 4, "d.mp3", dir));
            using (var db = new BoxDataEntities())
            {
                Assert.Equal(1, db.File.Count(f => f.MD5 == code));
                Assert.Equal(new[] { "c.txt", "d.mp3" }, db.SpaceFile.Where(f => f.ParentId == dir).Select(f => f.Name).OrderBy(n => n).ToArray());
            }
            // the kind comes from the extension
            Assert.Equal(new[] { "d.mp3" }, Files.FileServiceTests.Names(Files.FileServiceTests.Call("SpaceFileService", "PageData", "&parentId=" + dir + "&start=0&limit=10&type=audio")));
        }

        static string DownloadLocation(string id)
        {
            Site.Call(new AjaxService(), "Ajax.ashx", "service=SpaceFileService&method=Download", "id=" + id);
            return HttpContext.Current.Response.RedirectLocation;
        }

        static string Download(string cm)
        {
            var output = Site.Call(new DownloadService(), "Download.ashx", "cm=" + cm);
            var location = HttpContext.Current.Response.RedirectLocation;
            return location != null ? location : output;
        }

        [Fact]
        public void DownloadTakesATemporaryCodeThatGrantsOnlyItsFileUntilItExpires() { Site.Run(CodesInSite); }
        static void CodesInSite()
        {
            var dir = Folder("上传下");
            var code = Md5("download me");
            Check(code, 11, "e.txt", dir);
            Up("cmd=4&pos=0&code=" + code, "download me");
            string id, other;
            using (var db = new BoxDataEntities())
                id = db.SpaceFile.Single(f => f.ParentId == dir).Id;
            // A code has three comma-separated parts: the fetch code, the encrypted file id and
            // the encrypted name.
            var cm = DownloadLocation(id).Split('=')[1];
            Assert.Equal("download me", Download(cm));
            Assert.Equal("e.txt", ApplicationContext.Encryption.DecryptFromUnicode(cm.Split(',')[2]));
            // the code is kept for the same file; it does not grant another file
            Assert.Equal(cm.Split(',')[0], DownloadLocation(id).Split('=')[1].Split(',')[0]);
            Check(Md5("other"), 5, "f.txt", dir);
            Up("cmd=4&pos=0&code=" + Md5("other"), "other");
            using (var db = new BoxDataEntities())
                other = db.SpaceFile.Single(f => f.ParentId == dir && f.Name == "f.txt").Id;
            // A valid fetch code with another file's id is refused.
            Assert.Equal("/404.html", Download(cm.Split(',')[0] + "," + ApplicationContext.Encryption.EncryptToUnicode(other) + "," + cm.Split(',')[2]));
            using (var db = new BoxDataEntities())
            {
                var fetch = cm.Split(',')[0];
                // Backdating the share's end time expires the code.
                db.Share.Single(s => s.FetchCode == fetch).EndTime = DateTime.Now.AddMinutes(-1);
                db.SaveChanges();
            }
            Assert.Equal("/404.html", Download(cm));
            // a file in another user's space gets no code
            var space = SpaceCenter.CreateUserSpace(IdManager.GeneralId(), false, 1000);
            var theirs = new SpaceFile { Id = IdManager.FileId(), Name = "g.txt", Size = 11, Type = (int)FileTypes.Doc, UserId = "someone" };
            using (var db = new BoxDataEntities())
                theirs.FileId = db.SpaceFile.Single(f => f.Id == id).FileId;
            SpaceCenter.Upload(space.RootDirId, theirs);
            Assert.Contains("没有权限或不存在", Site.Call(new AjaxService(), "Ajax.ashx", "service=SpaceFileService&method=Download", "id=" + theirs.Id));
            Assert.Null(HttpContext.Current.Response.RedirectLocation);
        }
    }
}
