/*
 * Extends the BoxDataEntities context with constructors that pass straight to its base, and a
 * Dispose that skips disposal while an unfinished ambient transaction still uses this context's
 * connection.
 */
using Lanrotec.Core;
using System.Data.Entity.Core.EntityClient;

namespace Lanrotec.Box.Data
{
    public class BoxEntities : BoxDataEntities
    {
        public BoxEntities() : base()
        {
        }
        public BoxEntities(string connectionString)
            : base(connectionString)
        {
        }

        public BoxEntities(System.Data.Entity.Core.EntityClient.EntityConnection connection)
            : base(connection)
        {
        }

        protected override void Dispose(bool disposing)
        {
            RealDataTransaction<EntityConnection> dt = DataTransaction<EntityConnection>.Transaction;
            // The ambient DataTransaction must have the same connection and not be completed; then
            // a using block ending inside it leaves the context undisposed, and otherwise disposal
            // proceeds normally.
            if (dt != null && dt.DBConnection == this.Connection && !dt.Completed)
            {
                return;
            }
            base.Dispose(disposing);
        }
    }
}
