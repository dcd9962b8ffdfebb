using System;
using System.Linq;
using Lanrotec.BaseCenter.Data;
using Xunit;

namespace Lanrotec.Tests.Data
{
    /// <summary>
    /// Tests in the Database collection run one at a time against the same seeded database.
    /// </summary>
    [Collection("Database")]
    public class BaseDataTests
    {
        [Fact]
        public void UsersAndRolesRoundTripAndRollBack()
        {
            var role = new Role { Id = Guid.NewGuid().ToString("N"), Name = "网盘管理员", IsManager = true };
            using (var db = new BaseDataEntities())
            using (var t = BaseTransaction.CreateTransaction(db))
            {
                var admin = db.User.Single(u => u.LoginName == "admin" && u.Status == 1);
                // These are the values the seed gives the admin user and its organisation.
                Assert.Equal(new object[] { "0F732F25EBF77D81", true, "默认组织" }, new object[] { admin.Password, admin.IsManager, db.Org.Single(o => o.Id == admin.OrgId).Name });
                role.OrgId = admin.OrgId;
                db.Role.AddObject(role);
                db.UserRole.AddObject(new UserRole { Id = Guid.NewGuid().ToString("N"), UserId = admin.Id, RoleId = role.Id });
                db.SaveChanges();
                // Committed, so the new rows are visible from the separate context below.
                t.Commit();
            }
            using (var db = new BaseEntities())
            {
                var names = (from ur in db.UserRole
                             join r in db.Role on ur.RoleId equals r.Id
                             join u in db.User on ur.UserId equals u.Id
                             where u.LoginName == "admin" && r.IsManager
                             select r.Name).ToArray();
                Assert.Equal(new[] { "网盘管理员" }, names);
                // Exactly one organisation holds roles, and it holds only the one added above.
                Assert.Equal(1, db.Role.Where(r => r.OrgId != null).GroupBy(r => r.OrgId).Select(g => g.Count()).Single());
                using (var t = BaseTransaction.CreateTransaction(db))
                using (var other = new TransactionBaseEntities())
                {
                    // A context opened on the same thread during a transaction reuses its
                    // connection, so db sees the delete at once.
                    Assert.Same(db.Connection, other.Connection);
                    other.DeleteObject(other.UserRole.Single(ur => ur.RoleId == role.Id));
                    other.SaveChanges();
                    Assert.False(db.UserRole.Any(ur => ur.RoleId == role.Id));
                }
                // Disposed without Commit, the transaction rolls back and the link is back.
                Assert.True(db.UserRole.Any(ur => ur.RoleId == role.Id));
            }
        }
    }
}
