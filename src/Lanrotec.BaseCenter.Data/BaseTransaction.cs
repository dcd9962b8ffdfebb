/*
 * Extension that records the context in a per-thread field, then starts a DataTransaction on it.
 */
using System;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.EntityClient;

using Lanrotec.Core;


public static class BaseTransaction
{
    /// <summary>
    /// Each thread sees its own value; it stays null on threads that never called
    /// CreateTransaction.
    /// </summary>
    [ThreadStatic]
    public static Lanrotec.BaseCenter.Data.BaseDataEntities DBContext;
    public static ITransaction<EntityConnection> CreateTransaction(this Lanrotec.BaseCenter.Data.BaseDataEntities db)
    {
        DBContext=db;
        return DataTransaction<EntityConnection>.Create(db);
    }
}
