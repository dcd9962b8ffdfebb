using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lanrotec.BaseCenter.Data;
using Lanrotec.Box.Data;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Lanrotec.Tests.Data.DatabaseFirst", "Lanrotec.Tests")]

namespace Lanrotec.Tests.Data
{
    /// <summary>
    /// Once per run: empties the database, then takes the start-up path (both models' tables, then the seed).
    /// </summary>
    public class DatabaseFixture
    {
        public const string AdminId = "b592bc0a32ca4be7bc4a6896115aa08d";
        public const string SpaceId = "s0996cd09b68474b0ca8a4628acce650ea";

        public DatabaseFixture()
        {
            using (var db = new BoxDataEntities())
                db.ExecuteStoreCommand("DROP SCHEMA public CASCADE; CREATE SCHEMA public;");
            using (var db = new BaseDataEntities())
                BoxDataEntities.InitDatabase(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Seed.sql"), db.CreateDatabaseScript());
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }

    /// <summary>
    /// Once a test fakes a request (Core/WebHelperTests), Mono reads configuration through its web
    /// configuration system and no longer sees App.config (connection strings, entityFramework), so
    /// the database tests run first.
    /// </summary>
    public class DatabaseFirst : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName == "Database" ? 0 : 1);
        }
    }
}
