/*
 * Extends the entity context so that disposing it is skipped while
 * DataTransaction<EntityConnection>.Transaction is set, not completed, and holds this same
 * connection, letting the context survive using blocks inside that transaction.
 */
using System.Security.Cryptography;
using System.Data.Entity.Core.EntityClient;

using System.Data.Entity.Core.Objects;
using System.Data.Common;
using Core = System.Data.Entity.Core.Objects;


namespace Lanrotec.BaseCenter.Data
{
    public class TransactionBaseEntities : BaseDataEntities
    {
        public TransactionBaseEntities() : base() { }
        public TransactionBaseEntities(string connectionString) : base(connectionString) { }
        public TransactionBaseEntities(EntityConnection connection) : base(connection) { }

        protected override void Dispose(bool disposing)
        {
            var dt = Lanrotec.Core.DataTransaction<EntityConnection>.Transaction;
            // The == test compares object references, so only the exact same EntityConnection
            // matches. With no transaction, or once it is completed, normal disposal runs.
            if (dt != null && dt.DBConnection == Connection && !dt.Completed)
                return;
            base.Dispose(disposing);
        }
    }

}
