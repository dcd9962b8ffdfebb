using System;
using System.Linq;
using EntityFramework.Extensions;
using Lanrotec.Box.Data;
using Xunit;

namespace Lanrotec.Tests.Data
{
    [Collection("Database")]
    public class BoxDataTests
    {
        const string Space = DatabaseFixture.SpaceId;
        /// <summary>
        /// Folder ids start with "d0" and file ids with "f0"; the seeded root folder of the space
        /// carries the space id after that prefix.
        /// </summary>
        static readonly string Root = "d0" + Space.Substring(2);

        /// <summary>
        /// xUnit makes a new instance for each test, so each test's rows are told apart by this
        /// owner.
        /// </summary>
        readonly string owner = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Type -1 is a folder. Nothing is stored until the caller runs SaveChanges.
        /// </summary>
        SpaceFile Add(BoxDataEntities db, string name, string parentId, int type = -1, long size = 0, int state = 1)
        {
            var f = new SpaceFile { Id = (type == -1 ? "d0" : "f0") + Guid.NewGuid().ToString("N"), Name = name, ParentId = parentId, SpaceID = Space,
                Type = type, Size = size, State = state, Time = DateTime.Now, Version = DateTime.Now, ContentVersion = DateTime.Now, UserId = owner };
            db.SpaceFile.AddObject(f);
            return f;
        }

        [Fact]
        public void SeedHasRootFolderOfAdminSpace()
        {
            using (var db = new BoxDataEntities())
            {
                var space = db.Space.Single(s => db.UserSpace.Any(u => u.UserId == DatabaseFixture.AdminId && u.SpaceId == s.Id));
                var root = db.SpaceFile.Single(f => f.Id == space.RootDirId);
                Assert.Equal(new object[] { -1, null, Space }, new object[] { root.Type, root.ParentId, root.SpaceID });
                Assert.Equal("管理员", db.User.Single(u => u.Id == DatabaseFixture.AdminId).NickName);
            }
        }

        [Fact]
        public void FolderTreeIsQueriedTheWayTheServicesDo()
        {
            string docs, pics, report;
            using (var db = new BoxDataEntities())
            {
                var d = Add(db, "文档", Root);
                var p = Add(db, "Pictures", Root);
                var r = Add(db, "Report_2024.docx", d.Id, 2, 100);
                Add(db, "100%.txt", d.Id, 1, 50);
                // State 3 sets bit 2, so every filter on (2 & State) == 0 leaves this file out,
                // while the plain sums below still count it.
                Add(db, "old.jpg", p.Id, 3, 300, 1 | 2);
                var file = new File { Id = Guid.NewGuid().ToString("N"), Size = 100, UploadSize = 60 };
                db.File.AddObject(file);
                r.FileId = file.Id;
                db.SpaceFileEx.AddObject(new SpaceFileEx { SpaceFileId = r.Id, Type = "User", Value = "work,2024" });
                db.SpaceFileEx.AddObject(new SpaceFileEx { SpaceFileId = r.Id, Type = SpaceFileEx.SummaryType, Value = "年度报告" });
                db.SaveChanges();
                docs = d.Id; pics = p.Id; report = r.Id;
            }
            using (var db = new BoxDataEntities())
            {
                // The explicit null branch is what lets a null parent match top-level rows. 文档
                // sits under Root, so the top-level check that follows finds nothing.
                string parentId = Root, name = "文档", none = null;
                Assert.True(db.SpaceFile.Any(m => m.Id != "x" && m.State == 1 && m.Type == -1 && m.SpaceID == Space
                    && (parentId == null ? m.ParentId == null : m.ParentId == parentId) && m.Name == name));
                Assert.False(db.SpaceFile.Any(m => (none == null ? m.ParentId == null : m.ParentId == none) && m.Name == name));

                // "%" must match as a literal character, not as a LIKE wildcard, so only
                // "100%.txt" is found. The "User" tags do not match the "Tags" type.
                var key = "%";
                var found = db.SpaceFile.Where(m => m.ParentId == docs && (2 & m.State) == 0)
                    .Where(m => m.Name.Contains(key) || m.Remark.Contains(key) || db.SpaceFileEx.Any(s => s.SpaceFileId == m.Id && s.Type == "Tags" && s.Value.Contains(key)));
                Assert.Equal(new[] { "100%.txt" }, found.Select(m => m.Name).ToArray());
                // The three matches are Report_2024.docx, 100%.txt, and Pictures through its
                // lower-cased name.
                Assert.Equal(3, db.SpaceFile.Count(m => m.Name.StartsWith("Report") || m.Name.EndsWith("%.txt") || m.Name.ToLower() == "pictures"));

                var tag = "2024";
                // Wrapping both sides in commas matches whole items of "work,2024", so a tag that
                // is only part of an item does not match.
                Assert.Equal(report, db.SpaceFile.Where(m => db.SpaceFileEx.Any(ex => ex.SpaceFileId == m.Id && ex.Type == "User" && ("," + ex.Value + ",").Contains("," + tag + ",")))
                    .Select(m => m.Id).Single());

                // Four rows: both folders and the two live files. old.jpg has bit 2 set.
                var mine = db.SpaceFile.Where(m => m.SpaceID == Space && m.UserId == owner && (2 & m.State) == 0 && m.Time > DateTime.Today);
                Assert.Equal(4, mine.Count());
                // False sorts before true, so folders come first, then names descending: 文档,
                // Pictures, Report_2024.docx, 100%.txt. Skipping one and taking two leaves
                // Pictures and Report_2024.docx.
                var page = mine.OrderBy(m => m.Type != -1).ThenByDescending(m => m.Name).Skip(1).Take(2).Select(m => new
                {
                    m.Name,
                    uploaded = db.File.Where(f => f.Id == m.FileId).Select(f => f.UploadSize).FirstOrDefault(),
                    summary = db.SpaceFileEx.Where(x => x.SpaceFileId == m.Id && x.Type == SpaceFileEx.SummaryType).Select(x => x.Value).FirstOrDefault()
                }).ToArray();
                Assert.Equal(new[] { "Pictures", "Report_2024.docx" }, page.Select(m => m.Name));
                // Pictures has no File row, so FirstOrDefault gives 0; the report's File has
                // UploadSize 60.
                Assert.Equal(new[] { 0L, 60L }, page.Select(m => m.uploaded));
                Assert.Equal("年度报告", page[1].summary);

                // There is no state filter here. Root holds 文档 and Pictures, Pictures holds
                // old.jpg, and 文档 holds two files of 100 + 50.
                var counts = db.SpaceFile.Where(m => m.UserId == owner && m.ParentId != null).GroupBy(m => m.ParentId)
                    .Select(g => new { g.Key, n = g.Count(), size = g.Sum(m => m.Size) }).ToDictionary(g => g.Key, g => g);
                Assert.Equal(new[] { 2, 1, 2 }, new[] { counts[Root].n, counts[pics].n, counts[docs].n });
                Assert.Equal(150, counts[docs].size);

                var ids = new[] { docs, report };
                var withParents = (from f in db.SpaceFile
                                   join p in db.SpaceFile on f.ParentId equals p.Id
                                   where ids.Contains(f.Id)
                                   orderby f.Name
                                   select p.Name + "/" + f.Name).ToArray();
                // Rows are ordered by the child's name, and Root is named 我的文件 in the seed.
                Assert.Equal(new[] { "文档/Report_2024.docx", "我的文件/文档" }, withParents);
                // 100 + 50 + 300, with the deleted file included.
                Assert.Equal(450, db.SpaceFile.Where(m => m.UserId == owner).Sum(m => m.Size));
            }
        }

        /// <summary>
        /// Update and Delete run as single statements and return the number of affected rows,
        /// without loading entities into the context.
        /// </summary>
        [Fact]
        public void BatchUpdateAndDeleteChangeRowsAtOnce()
        {
            string a, b;
            using (var db = new BoxDataEntities())
            {
                a = Add(db, "a", Root).Id;
                b = Add(db, "b", Root).Id;
                db.SpaceFileEx.AddObject(new SpaceFileEx { SpaceFileId = a, Type = SpaceFileEx.TagsType, Value = "x" });
                db.SaveChanges();
            }
            using (var db = new BoxDataEntities())
            {
                var name = "a2";
                Assert.Equal(1, db.SpaceFile.Where(m => m.Id == a && m.SpaceID == Space).Update(m => new SpaceFile { Name = name }));
                var ids = new[] { a, b };
                // 1 | 2 gives State 3 on both rows.
                Assert.Equal(2, db.SpaceFile.Update(m => ids.Contains(m.Id), m => new SpaceFile { State = m.State | 2 }));
                Assert.Equal(1, db.SpaceFileEx.Delete(x => x.SpaceFileId == a && x.Type == SpaceFileEx.TagsType));
                Assert.Equal(1, db.SpaceFile.Where(m => m.Id == b).Delete());
                // Deleting again affects no row.
                Assert.Equal(0, db.SpaceFile.Where(m => m.Id == b).Delete());
            }
            using (var db = new BoxDataEntities())
            {
                var row = db.SpaceFile.Single(m => m.Id == a);
                Assert.Equal(new object[] { "a2", 3 }, new object[] { row.Name, row.State });
                Assert.False(db.SpaceFile.Any(m => m.Id == b) || db.SpaceFileEx.Any(x => x.SpaceFileId == a));
                // Future defers the query until its results are read.
                Assert.Equal(new[] { "a2" }, db.SpaceFile.Where(m => m.Id == a).Select(m => m.Name).Future().ToArray());
            }
        }

        [Fact]
        public void ContextsOfAThreadShareOneTransactionUntilItEnds()
        {
            string folder, code = "ed" + Guid.NewGuid().ToString("N");
            using (var db = new BoxDataEntities())
            using (var t = BoxTransaction.CreateTransaction(db))
            {
                folder = Add(db, "tmp", Root).Id;
                db.SaveChanges();
                using (var db2 = new BoxEntities())
                {
                    // On the same thread, the second context joins the open transaction's
                    // connection and sees the uncommitted folder.
                    Assert.Same(db.Connection, db2.Connection);
                    Assert.True(db2.SpaceFile.Any(m => m.Id == folder));
                    db2.Share.AddObject(new Share { FetchCode = code, Time = DateTime.Now, IsPublic = true, NeedLogin = true, Status = 1 });
                    db2.ShareFile.AddObject(new ShareFile { Id = Guid.NewGuid().ToString("N"), FetchCode = code, SpaceFileId = folder });
                    db2.SaveChanges();
                    using (var inner = BoxTransaction.CreateTransaction(db2))
                    {
                        // A nested CreateTransaction reuses the outer real transaction, and its
                        // Commit does not end it: the rollback below still undoes the shares.
                        Assert.Same(t.RealTransaction, inner.RealTransaction);
                        inner.Commit();
                    }
                }
                // The batch update runs inside the same transaction.
                Assert.Equal(1, db.Share.Update(m => m.FetchCode == code, m => new Share { NeedLogin = false }));
                Assert.False(db.Share.Single(m => m.FetchCode == code && db.ShareFile.Any(f => f.FetchCode == m.FetchCode)).NeedLogin);
                // The rollback removes the folder, the share and its file row alike.
                t.Rollback();
            }
            using (var db = new BoxDataEntities())
            {
                Assert.False(db.SpaceFile.Any(m => m.Id == folder) || db.Share.Any(m => m.FetchCode == code) || db.ShareFile.Any(m => m.FetchCode == code));
                // After the rollback, a new transaction starts fresh and its commit persists.
                using (var t = BoxTransaction.CreateTransaction(db))
                {
                    Add(db, "kept", Root);
                    db.SaveChanges();
                    t.Commit();
                }
            }
            using (var db = new BoxDataEntities())
                Assert.True(db.SpaceFile.Any(m => m.UserId == owner && m.Name == "kept"));
        }
    }
}
