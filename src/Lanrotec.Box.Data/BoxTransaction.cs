/*
 * Extension method that stores the given context in a per-thread static field, then returns a
 * transaction that DataTransaction creates over that context.
 */
using System;
using System.Data.Entity.Core.EntityClient;
using Lanrotec.Box.Data;

public static class BoxTransaction
{
    [ThreadStatic]
    public static BoxDataEntities DBContext;
    public static Lanrotec.Core.ITransaction<EntityConnection> CreateTransaction(this BoxDataEntities db)
    {
        DBContext = db;
        return Lanrotec.Core.DataTransaction<EntityConnection>.Create(db);
    }
}
