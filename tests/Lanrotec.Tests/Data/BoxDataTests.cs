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
        [Fact]
        public void SeedHasRootFolderOfAdminSpace()
        {
            using (var db = new BoxDataEntities())
            {
                var space = db.Space.Single(s => db.UserSpace.Any(u => u.UserId == DatabaseFixture.AdminId && u.SpaceId == s.Id));
                var root = db.SpaceFile.Single(f => f.Id == space.RootDirId);
                Assert.Equal(-1, root.Type);
                Assert.Null(root.ParentId);
                Assert.Equal(space.Id, root.SpaceID);
            }
        }
    }
}
