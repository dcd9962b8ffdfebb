using System;
using System.IO;
using System.Linq;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Box.Services;
using Lanrotec.Tests.Data;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lanrotec.Tests.Files
{
    /// <summary>
    /// Files and folders of a user's space through the Box ajax handler, logged in as admin.
    /// </summary>
    [Collection("Database")]
    public class FileServiceTests
    {
        /// <summary>
        /// The root folder of the admin's space in the seed, named 我的文件.
        /// </summary>
        const string Root = "d0996cd09b68474b0ca8a4628acce650ea";

        /// <summary>
        /// The query is appended as given, so callers start it with "&amp;"; form fields go in the
        /// request body.
        /// </summary>
        internal static JObject Call(string service, string method, string query = "", string form = null)
        {
            return JObject.Parse(Site.Call(new AjaxService(), "Ajax.ashx", "service=" + service + "&method=" + method + query, form ?? ""));
        }

        static void Login()
        {
            Site.Call(new AjaxService(), "Ajax.ashx", "service=SysService&method=Login", "loginName=admin&password=admin");
        }

        /// <summary>
        /// The id is looked up by parent and name, which is only unambiguous because sibling names
        /// must differ.
        /// </summary>
        internal static string Folder(string name, string parentId)
        {
            Assert.True((bool)Call("FolderService", "Create", "&parentId=" + parentId, "name=" + name)["success"]);
            using (var db = new BoxDataEntities())
                return db.SpaceFile.Single(f => f.ParentId == parentId && f.Name == name).Id;
        }

        /// <summary>
        /// A stored file (File row and bytes in the store) put into a folder, as an upload leaves it.
        /// </summary>
        internal static SpaceFile Upload(string folderId, string name, int size, FileTypes type = FileTypes.Doc)
        {
            // Size equal to UploadSize marks the upload as complete.
            var file = new Lanrotec.Box.Data.File { Id = IdManager.GeneralId(), UserId = DatabaseFixture.AdminId, Size = size, UploadSize = size };
            using (var db = new BoxDataEntities())
                StoreCenter.SaveFile(db, file);
            // The bytes go to file.Path, read after SaveFile; the directory may not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(file.Path));
            // Zero bytes of the given length, so the stored file matches Size.
            System.IO.File.WriteAllBytes(file.Path, new byte[size]);
            var sf = new SpaceFile { Id = IdManager.FileId(), FileId = file.Id, Name = name, Extension = Path.GetExtension(name), Size = size, Type = (int)type, UserId = DatabaseFixture.AdminId };
            SpaceCenter.Upload(folderId, sf);
            return sf;
        }

        internal static string[] Names(JObject page)
        {
            return page["rows"].Select(r => (string)r["name"]).ToArray();
        }

        [Fact]
        public void CreateFolderRefusesEmptyAndDuplicateNamesAndGivesItsPath() { Site.Run(CreateFolderInSite); }
        static void CreateFolderInSite()
        {
            Login();
            var a = Folder("建", Root);
            var b = Folder("子", a);
            // "+" decodes to a space, so a blank name counts as empty.
            Assert.Equal("请输入名称", (string)Call("FolderService", "Create", "&parentId=" + a, "name=+")["msg"]);
            // Siblings may not share a name.
            Assert.Equal("子已存在", (string)Call("FolderService", "Create", "&parentId=" + a, "name=子")["msg"]);
            // the same name under another parent, and renaming a folder by its id
            Folder("子", b);
            // With an id, the call renames that folder instead of creating one.
            Assert.True((bool)Call("FolderService", "Create", "&id=" + b + "&parentId=" + a, "name=孙")["success"]);
            Assert.Equal("孙", (string)Call("FolderService", "BaseInfo", "&id=" + b)["data"]["name"]);
            var path = Call("FolderService", "GetFullPath", "&id=" + b)["data"];
            // Each entry is [id, name], from the root down.
            Assert.Equal(new[] { "我的文件", "建", "孙" }, path.Select(p => (string)p[1]).ToArray());
            Assert.Equal(b, (string)path[2][0]);
        }

        [Fact]
        public void ListingPagesSortsSearchesAndFiltersStars() { Site.Run(ListingInSite); }
        static void ListingInSite()
        {
            Login();
            var a = Folder("列", Root);
            var sub = Folder("sub", a);
            var x = Upload(a, "x.doc", 30);
            Upload(a, "y.doc", 10);
            Upload(a, "z.mp3", 20, FileTypes.Audio);
            var page = Call("SpaceFileService", "PageData", "&parentId=" + a + "&start=0&limit=10");
            // One folder and three files.
            Assert.Equal(4, (int)page["total"]);
            // Folders come before files.
            Assert.Equal("sub", Names(page)[0]);
            // Sorted by size the order is sub, y.doc (10), z.mp3 (20), x.doc (30), so start 1 and
            // limit 2 give y.doc and z.mp3.
            Assert.Equal(new[] { "y.doc", "z.mp3" }, Names(Call("SpaceFileService", "PageData", "&parentId=" + a + "&start=1&limit=2&sort=Size")));
            Assert.Equal(new[] { "z.mp3" }, Names(Call("SpaceFileService", "PageData", "&parentId=" + a + "&start=0&limit=10&type=audio")));
            // a search key looks through every level
            Assert.Equal(new[] { "y.doc" }, Names(Call("SpaceFileService", "PageData", "&start=0&limit=10", "key=y.do")));
            // Returns 1 when the file is now starred and 0 when it is unstarred.
            Assert.Equal(1, (int)Call("SpaceFileService", "ToggleStar", "", "id=" + x.Id)["data"]);
            Assert.Equal(new[] { "x.doc" }, Names(Call("SpaceFileService", "PageData", "&parentId=" + a + "&start=0&limit=10&star=true")));
            Assert.Equal(0, (int)Call("SpaceFileService", "ToggleStar", "", "id=" + x.Id)["data"]);
            // Nothing here is shared.
            Assert.Empty(Names(Call("SpaceFileService", "PageData", "&parentId=" + a + "&start=0&limit=10&share=true")));
            // the folder picker lists folders below a parent, leaving out the ones being moved
            var pick = Call("SpaceFileService", "ForSelect", "&parentId=" + a + "&without=" + x.Id + "&type=folder");
            Assert.Equal(new[] { "sub" }, Names(pick));
            // sub has no child folders, so it is a leaf.
            Assert.True((bool)pick["rows"][0]["leaf"]);
            // 30 + 10 + 20 from the three files, since sub is empty.
            Assert.Equal(60, (long)Call("SpaceFileService", "GetInfo", "", "id=" + a)["data"]["size"]);
            Assert.Equal(new[] { 3, 1 }, new[] { "filecount", "foldercount" }.Select(k => (int)Call("SpaceFileService", "GetInfo", "", "id=" + a)["data"][k]));
        }

        [Fact]
        public void RenameOneOrSeveralKeepsSiblingNamesApart() { Site.Run(RenameInSite); }
        static void RenameInSite()
        {
            Login();
            var a = Folder("改", Root);
            var p = Upload(a, "p.txt", 1);
            var q = Upload(a, "q.txt", 1);
            Assert.Equal("请给文件提供新名称", (string)Call("SpaceFileService", "Rename", "", "ids=" + p.Id + "&name=")["msg"]);
            Assert.Equal("请给要改名的文件提供ID", (string)Call("SpaceFileService", "Rename", "", "ids=&name=n.txt")["msg"]);
            Assert.True((bool)Call("SpaceFileService", "Rename", "", "ids=" + p.Id + "&name=n.txt")["success"]);
            // several at once: a name taken by a sibling gets a number
            Assert.True((bool)Call("SpaceFileService", "Rename", "", "ids=" + p.Id + "," + q.Id + "&name=n.txt")["success"]);
            using (var db = new BoxDataEntities())
                Assert.Equal(new[] { "n.txt", "n.txt[1]" }, db.SpaceFile.Where(f => f.ParentId == a).Select(f => f.Name).OrderBy(n => n).ToArray());
            // a file of another space is refused and keeps its name
            Assert.Equal("【d0f6750f0c3685422ab559fcf1033450e7】没有权限或不存在，操作无效。", (string)Call("SpaceFileService", "Rename", "", "ids=d0f6750f0c3685422ab559fcf1033450e7&name=n.txt")["msg"]);
            using (var db = new BoxDataEntities())
                Assert.Equal("组织文件", db.SpaceFile.Single(f => f.Id == "d0f6750f0c3685422ab559fcf1033450e7").Name);
        }

        [Fact]
        public void MoveRefusesAFolderIntoItsOwnTreeAndSizesFollow() { Site.Run(MoveInSite); }
        static void MoveInSite()
        {
            Login();
            var a = Folder("移", Root);
            var b = Folder("b", a);
            var c = Folder("c", b);
            var f = Upload(b, "f.doc", 7);
            // A folder cannot go into its own subtree, nor into itself.
            Assert.Equal("不能把文件夹移到它自己或它的子文件夹中", (string)Call("SpaceFileService", "Move", "", "ids=" + b + "&ParentId=" + c)["msg"]);
            Assert.Equal("不能把文件夹移到它自己或它的子文件夹中", (string)Call("SpaceFileService", "Move", "", "ids=" + b + "&ParentId=" + b)["msg"]);
            // f and c both leave b for a.
            Assert.True((bool)Call("SpaceFileService", "Move", "", "ids=" + f.Id + "," + c + "&ParentId=" + a)["success"]);
            Assert.Equal(new[] { "b", "c", "f.doc" }, Names(Call("SpaceFileService", "PageData", "&parentId=" + a + "&start=0&limit=10&sort=Name")));
            using (var db = new BoxDataEntities())
            {
                // Folder sizes follow their files: b now holds nothing, and a holds f's 7.
                Assert.Equal(0, db.SpaceFile.Single(s => s.Id == b).Size);
                Assert.Equal(7, db.SpaceFile.Single(s => s.Id == a).Size);
            }
            // a file of another space is refused
            var org = Call("SpaceFileService", "Move", "", "ids=d0f6750f0c3685422ab559fcf1033450e7&ParentId=" + a);
            Assert.Equal("【d0f6750f0c3685422ab559fcf1033450e7】没有权限或不存在，操作无效。", (string)org["msg"]);
        }

        [Fact]
        public void TagsSummaryAndExtraAttributesOfAFile() { Site.Run(TagsInSite); }
        static void TagsInSite()
        {
            Login();
            var a = Folder("签", Root);
            var f = Upload(a, "t.doc", 5);
            var g = Upload(a, "u.doc", 5);
            // Both "," and ";" separate tags here.
            Assert.True((bool)Call("SpaceFileExService", "SetTags", "&fileId=" + f.Id, "Tags=红,蓝;绿")["success"]);
            Call("SpaceFileExService", "SetTags", "&fileId=" + g.Id, "Tags=红");
            // Resetting drops 绿 from the file, but the tag stays in the list with a count of 0.
            Call("SpaceFileExService", "SetTags", "&fileId=" + f.Id, "Tags=红,蓝");
            Call("SpaceFileExService", "SetSummary", "&fileId=" + f.Id, "summary=摘要");
            // SpaceFileService takes the file as id, while SpaceFileExService takes it as fileId.
            Call("SpaceFileService", "SetSummary", "&id=" + g.Id, "summary=二");
            var info = Call("SpaceFileService", "GetInfo", "", "id=" + f.Id)["data"];
            Assert.Equal(new[] { "红,蓝", "摘要", "二" }, new[] { (string)info["tags"], (string)info["summary"], (string)Call("SpaceFileService", "GetInfo", "", "id=" + g.Id)["data"]["summary"] });
            // a file of another space gets no summary or tags
            const string org = "d0f6750f0c3685422ab559fcf1033450e7";
            Assert.False((bool)Call("SpaceFileService", "SetSummary", "&id=" + org, "summary=三")["success"]);
            Assert.False((bool)Call("SpaceFileExService", "SetSummary", "&fileId=" + org, "summary=三")["success"]);
            Assert.False((bool)Call("SpaceFileExService", "SetTags", "&fileId=" + org, "Tags=红")["success"]);
            using (var db = new BoxDataEntities())
                Assert.False(db.SpaceFileEx.Any(x => x.SpaceFileId == org));
            var tags = Call("TagService", "PageData", "&start=0&limit=10")["rows"];
            // 红 is on both files, 蓝 on one, and 绿 on none.
            Assert.Equal(new[] { "红:2", "蓝:1", "绿:0" }, tags.Select(t => t["name"] + ":" + t["count"]).ToArray());
            // Only tags in use are recommended.
            Assert.Equal(new[] { "红", "蓝" }, Call("TagService", "GetRecommend")["data"]["used"].Select(t => (string)t).ToArray());
            Call("TagService", "Save", "", "TagName=紫&TypeName=色");
            Assert.Equal(new[] { "紫" }, Names(Call("TagService", "PageData0", "", "TypeName=色")));
            Call("TagService", "Delete", "", "TagName=紫");
            Assert.Empty(Names(Call("TagService", "PageData0", "", "TypeName=色")));
            // A tag search looks through every level.
            Assert.Equal(new[] { "t.doc" }, Names(Call("SpaceFileService", "PageData", "&start=0&limit=10", "tag=蓝")));
            // open in the browser, and the upload rule of a folder
            Assert.Equal("OpenMessage 操作成功", (string)Call("SpaceFileExService", "SetOpenMessage", "&id=" + f.Id, "msg=open")["msg"]);
            // folderType 0 is refused and 2 is accepted.
            Assert.Equal("参数错误，请重试", (string)Call("SpaceFileExService", "SetDirUploadMessage", "&id=" + a, "msg={folderType:0,fileRename:true}")["msg"]);
            Assert.Equal("操作成功！", (string)Call("SpaceFileExService", "SetDirUploadMessage", "&id=" + a, "msg={folderType:2,fileRename:true}")["msg"]);
            // Keys come back lower-cased, and OpenMessage reads back as "true", not the posted
            // "open".
            var ex = Call("SpaceFileExService", "GetFileExInfos", "&fileId=" + f.Id, "keys=OpenMessage,Summary")["data"];
            Assert.Equal(new[] { "true", "摘要" }, new[] { (string)ex["openmessage"], (string)ex["summary"] });
            // The folder rule reads back as posted.
            Assert.Equal("{folderType:2,fileRename:true}", (string)Call("SpaceFileExService", "GetFileExInfos", "&fileId=" + a, "keys=DirUploadMessage")["data"]["diruploadmessage"]);
        }

        [Fact]
        public void PlaylistPinnedFoldersAvatarAndSignature() { Site.Run(PersonalInSite); }
        static void PersonalInSite()
        {
            Login();
            var a = Folder("听", Root);
            var m = Upload(a, "1.mp3", 3, FileTypes.Audio);
            Upload(a, "2.mp3", 3, FileTypes.Audio);
            Upload(a, "3.doc", 3);
            // Audio files of m's folder come back sorted by name, and 3.doc is left out.
            Assert.Equal(new[] { "1.mp3", "2.mp3" }, Call("SpaceFileService", "GetAudioList", "&sort=Name&dir=asc", "id=" + m.Id)["data"].Select(r => (string)r["name"]).ToArray());
            var pinned = Call("FolderService", "ToggleFixToMenu", "&id=" + a)["data"];
            Assert.Equal(new[] { a }, pinned["my"].Select(r => (string)r["id"]).ToArray());
            // A second toggle unpins the folder and the list is gone.
            Assert.Null(Call("FolderService", "ToggleFixToMenu", "&id=" + a)["data"]["my"]);
            Assert.True((bool)Call("PersonalService", "SetSign", "", "sign=成")["success"]);
            Assert.Equal("成", (string)Call("PersonalService", "GetSign")["data"]["sign"]);
            // Without an uploaded avatar, the default image is given.
            Assert.EndsWith("personalbg.png", (string)Call("PersonalService", "GetIcon")["data"]["icon"]);
        }

        [Fact]
        public void BinRestoresAndDeletesForGoodWithStoredFilesAndUsage() { Site.Run(RecycleInSite); }
        static void RecycleInSite()
        {
            Login();
            var a = Folder("删", Root);
            var b = Folder("b", a);
            var f = Upload(b, "f.doc", 100);
            var g = Upload(a, "g.doc", 50);
            var h = Upload(a, "h.doc", 25);
            string path, used;
            using (var db = new BoxDataEntities())
                path = db.File.Single(x => x.Id == f.FileId).Path;
            // Deleting moves them to the bin, so they leave the folder listing.
            Assert.True((bool)Call("SpaceFileService", "Delete", "", "ids=" + b + "," + g.Id + "," + h.Id)["success"]);
            Assert.Empty(Names(Call("SpaceFileService", "PageData", "&parentId=" + a + "&start=0&limit=10")));
            var bin = Names(Call("SpaceFileService", "PageData", "&start=0&limit=100", "Cmd=recycle"));
            Assert.Contains("b", bin);
            Assert.Contains("g.doc", bin);
            // Items inside a binned folder are listed under it in the bin.
            Assert.Equal(new[] { "f.doc" }, Names(Call("SpaceFileService", "PageData", "&parentId=" + b + "&start=0&limit=10", "Cmd=recycle")));
            Assert.Equal("恢复文件需要指定文件id", (string)Call("RecycleService", "Restore", "", "ids=")["msg"]);
            Assert.True((bool)Call("RecycleService", "Restore", "", "ids=" + g.Id)["success"]);
            Assert.Equal(new[] { "g.doc" }, Names(Call("SpaceFileService", "PageData", "&parentId=" + a + "&start=0&limit=10")));
            Assert.DoesNotContain("g.doc", Names(Call("SpaceFileService", "PageData", "&start=0&limit=100", "Cmd=recycle")));
            // restoring again leaves the state as it is
            Call("RecycleService", "Restore", "", "ids=" + g.Id);
            using (var db = new BoxDataEntities())
            {
                Assert.Equal((int)FileState.Normal, db.SpaceFile.Single(x => x.Id == g.Id).State);
                // Only g is back in a; b and h, still in the bin, do not count toward its size.
                Assert.Equal(50, db.SpaceFile.Single(x => x.Id == a).Size);
                // Space usage before the permanent delete.
                used = db.Space.Single(s => s.Id == DatabaseFixture.SpaceId).Used.ToString();
            }
            Assert.True((bool)Call("RecycleService", "Delete", "", "ids=" + b)["success"]);
            using (var db = new BoxDataEntities())
            {
                Assert.False(db.SpaceFile.Any(x => x.Id == b || x.Id == f.Id));
                Assert.False(db.File.Any(x => x.Id == f.FileId));
                // Permanently deleting b frees f's 100 bytes from the space usage.
                Assert.True(long.Parse(used) - 100 == db.Space.Single(s => s.Id == DatabaseFixture.SpaceId).Used);
            }
            // The stored bytes are removed as well.
            Assert.False(System.IO.File.Exists(path));
            // Clear empties the bin, h included.
            Assert.True((bool)Call("RecycleService", "Clear")["success"]);
            Assert.Empty(Names(Call("SpaceFileService", "PageData", "&start=0&limit=100", "Cmd=recycle")));
            using (var db = new BoxDataEntities())
                Assert.False(db.SpaceFile.Any(x => x.Id == h.Id));
        }

        [Fact]
        public void DeletingInTheOrgSpaceKeepsOtherUsersFilesWithTheirExtras() { Site.Run(OrgBinInSite); }
        static void OrgBinInSite()
        {
            Login();
            const string orgRoot = "d0f6750f0c3685422ab559fcf1033450e7";
            // withOrg=true works in the organisation space under its root.
            Assert.True((bool)Call("FolderService", "Create", "&parentId=" + orgRoot + "&withOrg=true", "name=共")["success"]);
            string a;
            using (var db = new BoxDataEntities())
                a = db.SpaceFile.Single(f => f.ParentId == orgRoot && f.Name == "共").Id;
            var other = Upload(a, "o.doc", 9);
            using (var db = new BoxDataEntities())
            {
                // The file now belongs to another user.
                db.SpaceFile.Single(f => f.Id == other.Id).UserId = Admin.AdminTests.AddUser(db, "bin-other");
                db.SpaceFileEx.AddObject(new SpaceFileEx { SpaceFileId = other.Id, Type = FileExKey.Summary, Value = "留" });
                db.SaveChanges();
            }
            // Permanently deleting the folder must leave the other user's file and its summary in
            // place.
            Assert.True((bool)Call("RecycleService", "Delete", "&withOrg=true", "ids=" + a)["success"]);
            using (var db = new BoxDataEntities())
            {
                Assert.False(db.SpaceFile.Any(f => f.Id == a));
                Assert.True(db.SpaceFile.Any(f => f.Id == other.Id));
                Assert.Equal("留", db.SpaceFileEx.Single(x => x.SpaceFileId == other.Id).Value);
            }
        }

        [Fact]
        public void SyncClientListsAFolderWithItsVersion() { Site.Run(SyncClientInSite); }
        static void SyncClientInSite()
        {
            Login();
            var a = Folder("同", Root);
            Upload(a, "s.doc", 4);
            // The client handler names its class and method with $c and $m.
            var all = JObject.Parse(Site.Call(new Lanrotec.Box.ClientServices.AjaxService(), "ClientAjax.ashx", "$c=SpaceFileC&$m=GetAll&parentId=" + a));
            Assert.Equal("s.doc", (string)all["data"][0]["name"]);
            // Times come down to the millisecond.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$", (string)all["data"][0]["time"]);
            Assert.Matches(@"^\d{4}-", (string)all["parentversion"]);
        }
    }
}
