using System;
using System.IO;
using System.Linq;
using System.Threading;
using Lanrotec.Box.Core;
using Lanrotec.Box.Core.Configuration;
using Lanrotec.Box.Data;
using Lanrotec.Core;
using Lanrotec.Core.IO;
using Lanrotec.Tests.Data;
using Xunit;

namespace Lanrotec.Tests.Core
{
    /// <summary>
    /// The rules the Box core (Lanrotec.Box.Core) and BaseCenter core (Lanrotec.BaseCenter.Core) helpers carry, in the site.
    /// </summary>
    [Collection("Database")]
    public class BoxCoreTests
    {
        /// <summary>
        /// Type -1 is used here for folders; files pass 1 and a FileId. Nothing is saved until the
        /// caller calls SaveChanges.
        /// </summary>
        static SpaceFile Add(BoxDataEntities db, string name, string parentId, int type = -1, string fileId = null, int? acl = null)
        {
            var f = new SpaceFile { Id = IdManager.FolderId(), Name = name, ParentId = parentId, SpaceID = DatabaseFixture.SpaceId, Type = type, FileId = fileId,
                State = 1, ACL = acl, Time = DateTime.Now, Version = DateTime.Now, ContentVersion = DateTime.Now, UserId = DatabaseFixture.AdminId };
            db.SpaceFile.AddObject(f);
            return f;
        }

        [Fact]
        public void LoginChecksThePasswordAndTheAccountState() { Site.Run(LoginChecksThePasswordAndTheAccountStateInSite); }
        static void LoginChecksThePasswordAndTheAccountStateInSite()
        {
            Site.Request("Ajax.ashx");
            Assert.Equal(LoginResultFlag.PasswordError, AccountState.Login("admin", "wrong").Flag);
            Assert.Equal(LoginResultFlag.AccountNotHave, AccountState.Login("nobody", "admin").Flag);
            Assert.False(AccountState.Logined);
            Assert.Equal(LoginResultFlag.Success, AccountState.Login("admin", "admin").Flag);
            Assert.Equal(DatabaseFixture.AdminId, ServiceBase.CurrentUserId);
            Assert.Equal("默认组织", AccountState.CurrentUserInfo.Org.Name);
            // another visitor is not logged in, and the BaseCenter login takes the same password
            Site.Session = null;
            Site.Request("Ajax.ashx");
            Assert.False(AccountState.Logined);
            Assert.Equal(LoginResultFlag.Success, Lanrotec.BaseCenter.Core.AccountState.Login("admin", "admin").Flag);
            using (var db = new BoxDataEntities())
            {
                // "x" is not an encrypted password, yet the result is AccountSealUp, so the
                // account state is checked before the password.
                db.User.AddObject(new User { Id = IdManager.GeneralId(), LoginName = "sealed", Password = "x", Status = (int)AccountStatus.SealUp });
                db.SaveChanges();
            }
            Assert.Equal(LoginResultFlag.AccountSealUp, AccountState.Login("sealed", "admin").Flag);
            Assert.Equal(LoginResultFlag.PasswordError, Lanrotec.BaseCenter.Core.AccountState.Login("admin", "wrong").Flag);
            // management needs a manager
            using (var db = new BoxDataEntities())
            {
                // The password is stored in the same encrypted form that the login compares
                // against.
                db.User.AddObject(new User { Id = IdManager.GeneralId(), LoginName = "plain", Password = Lanrotec.Box.Core.Security.MD5_Box.UserPassword.Encrypt("pw"), Status = (int)AccountStatus.Normal });
                db.SaveChanges();
            }
            Assert.Equal(LoginResultFlag.Success, AccountState.Login("plain", "pw").Flag);
            // A user who is not a manager makes CheckManage throw MessageException.
            Assert.Throws<MessageException>(() => AccountState.CheckManage());
            AccountState.Login("admin", "admin");
            AccountState.CheckManage();
            AccountState.Logout();
            Assert.False(AccountState.Logined);
        }

        [Fact]
        public void FolderTreeGivesParentsChildrenAndInheritedAcl() { Site.Run(FolderTreeGivesParentsChildrenAndInheritedAclInSite); }
        static void FolderTreeGivesParentsChildrenAndInheritedAclInSite()
        {
            // The space's root folder id is the space id with its first two characters replaced by
            // "d0".
            var root = "d0" + DatabaseFixture.SpaceId.Substring(2);
            using (var db = new BoxDataEntities())
            {
                var a = Add(db, "a", root, acl: 5);
                var b = Add(db, "b", a.Id);
                var c = Add(db, "c", b.Id, 1);
                var d = Add(db, "d", a.Id, 1, acl: 1);
                db.SaveChanges();
                // By default the list starts with the file itself and stops below the root. The
                // flags drop the file and add the root.
                Assert.Equal(new[] { c.Id, b.Id, a.Id }, DBFuns.GetFileParentIds(db, c.Id));
                Assert.Equal(new[] { b.Id, a.Id, root }, DBFuns.GetFileParentIds(db, c.Id, false, true));
                // All descendants are returned, not only direct children, in no fixed order.
                Assert.Equal(new[] { b.Id, d.Id, c.Id }.OrderBy(i => i), DBFuns.GetFileChildIds(db, a.Id, false).OrderBy(i => i));
                // Reversed, the names run from the root down; Skip(1) drops the root's entry.
                Assert.Equal(new[] { "a", "b", "c" }, DBFuns.GetFileParentAndNames(db, c.Id).Values.Reverse().Skip(1));
                // c has no ACL of its own and inherits a's 5 through b; d's own value wins, and
                // the root has none.
                Assert.Equal(5, DBFuns.GetFileACL(db, c.Id));
                Assert.Equal(1, DBFuns.GetFileACL(db, d.Id));
                Assert.Null(DBFuns.GetFileACL(db, root));
                Assert.Equal(3, DBFuns.UpdateSpaceFileVersion(db, b.Id, true));
            }
        }

        [Fact]
        public void StoreWithMostRoomIsPickedAndItsSizeIsKept() { Site.Run(StoreWithMostRoomIsPickedAndItsSizeIsKeptInSite); }
        static void StoreWithMostRoomIsPickedAndItsSizeIsKeptInSite()
        {
            using (var db = new BoxDataEntities())
            using (BoxTransaction.CreateTransaction(db))
            {
                // Existing stores are disabled so that only the two added below compete.
                foreach (var s in db.Store) s.IsDisabled = true;
                db.Store.AddObject(new Store { Id = "small", Path = "/tmp/s1", Size = 100, Used = 0 });
                db.Store.AddObject(new Store { Id = "big", Path = "/tmp/s2", Size = 150, Used = 20 });
                db.SaveChanges();
                var file = new Lanrotec.Box.Data.File { Id = IdManager.FileId(), Size = 120 };
                // Room is 100 in "small" and 150 - 20 = 130 in "big", so the 120-size file goes to
                // "big" and Used becomes 140.
                StoreCenter.SaveFile(db, file);
                Assert.Equal("big", file.StoreId);
                Assert.StartsWith("/tmp/s2/", file.Path);
                Assert.Equal(140, db.Store.Single(s => s.Id == "big").Used);
                var tooBig = new Lanrotec.Box.Data.File { Id = IdManager.FileId(), Size = 11, StoreId = "big" };
                // 140 + 11 = 151 exceeds the size of 150.
                Assert.Equal("超出存储限制", Assert.Throws<Exception>(() => StoreCenter.SaveFile(db, tooBig)).Message);
                db.Store.Single(s => s.Id == "big").Used = 0;
                // Used is recomputed from the files in the store: the single 120 file.
                StoreCenter.UpdateStoreUsed(db, "big");
                Assert.Equal(120, db.Store.Single(s => s.Id == "big").Used);
            }
        }

        [Fact]
        public void ConfigRoundTripsThroughTheTable() { Site.Run(ConfigRoundTripsThroughTheTableInSite); }
        static void ConfigRoundTripsThroughTheTableInSite()
        {
            ConfigHelper.Set("test", "IO", "key", "v1");
            // Clearing the cache makes the next Get read from the table instead of memory.
            ConfigHelper.Configs = null;
            Assert.Equal("v1", ConfigHelper.Get("test", "IO", "key"));
            Assert.Equal("none", ConfigHelper.Get("test", "IO", "other", "none"));
            SettingServiceBase.DelInStore = true;
            ConfigHelper.Configs = null;
            Assert.True(SettingServiceBase.DelInStore);
            // The BaseCenter settings need a request service set before they are read.
            Lanrotec.BaseCenter.Core.ServiceBase.Req = new Lanrotec.BaseCenter.Core.RealAjaxService();
            Lanrotec.BaseCenter.Core.SettingServiceBase.CanRegistUser = false;
            Lanrotec.BaseCenter.Core.Configuration.ConfigHelper.Configs = null;
            Assert.False(Lanrotec.BaseCenter.Core.SettingServiceBase.CanRegistUser);
            // a value read once is read anew after it is set
            Lanrotec.BaseCenter.Core.SettingServiceBase.CanRegistUser = true;
            Assert.True(Lanrotec.BaseCenter.Core.SettingServiceBase.CanRegistUser);
        }

        [Fact]
        public void FetchCodesMarkPrivateSharesAndHaveAPublicPart() { Site.Run(FetchCodesMarkPrivateSharesAndHaveAPublicPartInSite); }
        static void FetchCodesMarkPrivateSharesAndHaveAPublicPartInSite()
        {
            var code = FetchCodeServiceBase.NewFetchCode(true, false, 20);
            // Private codes have "S" as their second character and take the asked length, here 20.
            Assert.Matches("^[0-9A-Z]S[0-9A-Z]{18}$", code);
            Assert.True(FetchCodeServiceBase.IsPrivate(code));
            // The public part of a private code is its first 8 characters.
            Assert.Equal(code.Substring(0, 8), FetchCodeServiceBase.GetPublicCode(code));
            var open = FetchCodeServiceBase.NewFetchCode(false, false);
            Assert.True(FetchCodeServiceBase.IsPublic(open) && open.Length == 6);
            // A code made with the second flag set has no public part.
            Assert.Null(FetchCodeServiceBase.GetPublicCode(FetchCodeServiceBase.NewFetchCode(false, true)));
            Assert.Matches("^[0-9a-z]{4}$", FetchCodeServiceBase.NewFetchPassword());
            Assert.Equal("/s.aspx/" + open, FetchCodeServiceBase.GetShareUrl(open));
        }

        [Fact]
        public void FolderIsZippedWithItsTree() { Site.Run(FolderIsZippedWithItsTreeInSite); }
        static void FolderIsZippedWithItsTreeInSite()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            MyContext.MyIOHelper = new IOHelper(dir);
            string folderId;
            using (var db = new BoxDataEntities())
            {
                var folder = Add(db, "docs", "d0" + DatabaseFixture.SpaceId.Substring(2));
                var sub = Add(db, "sub", folder.Id);
                foreach (var item in new[] { Tuple.Create(folder, "a.txt", "hello"), Tuple.Create(sub, "b.txt", "world!") })
                {
                    var path = Path.Combine(dir, item.Item2);
                    System.IO.File.WriteAllText(path, item.Item3);
                    // ASCII text, so Size equals the byte count: 5 + 6 = 11, the total the
                    // compression reports.
                    var stored = new Lanrotec.Box.Data.File { Id = IdManager.GeneralId(), Path = path, Size = item.Item3.Length };
                    db.File.AddObject(stored);
                    var f = Add(db, item.Item2, item.Item1.Id, 1, stored.Id);
                    f.Size = stored.Size;
                }
                db.SaveChanges();
                folderId = folder.Id;
            }
            var comp = CompressionServiceBase.Compression(new[] { folderId });
            Assert.Equal(11, comp.Size);
            // Compression runs in the background; polling allows up to 100 × 100 ms.
            for (int i = 0; i < 100 && Progress(comp.Id) < 100; i++) Thread.Sleep(100);
            Assert.Equal(100, Progress(comp.Id));
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(comp.Path))
                Assert.Equal(new[] { "docs/", "docs/a.txt", "docs/sub/", "docs/sub/b.txt" }, zip.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().Select(e => e.Name).OrderBy(n => n));
        }

        static int Progress(string compId)
        {
            using (var db = new BoxDataEntities()) return db.Compression.Single(c => c.Id == compId).CompProgress;
        }
    }
}
