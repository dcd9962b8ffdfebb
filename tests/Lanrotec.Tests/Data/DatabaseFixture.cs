using System;
using System.IO;
using Lanrotec.BaseCenter.Data;
using Lanrotec.Box.Data;
using Xunit;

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
}
