/*
 * Binds a BaseDataEntities context to the calling thread and opens a data transaction over it
 * through an extension method.
 */
using System;
using Lanrotec.BaseCenter.Data;

public static class BoxTransaction
{
    /// <summary>
    /// Each thread has its own value, which stays null on a thread until CreateTransaction runs
    /// there.
    /// </summary>
    [ThreadStatic]
    public static BaseDataEntities DBContext;
    //
    // 摘要:
    //     在事务中创建当前数据上下文
    //
    // 参数:
    //   db:
    //     数据上下文
    //
    // 返回结果:
    //     事务
    public static Lanrotec.Core.ITransaction<System.Data.Entity.Core.EntityClient.EntityConnection> CreateTransaction(this BaseDataEntities db)
    {
        BoxTransaction.DBContext = db;
        return Lanrotec.Core.DataTransaction<System.Data.Entity.Core.EntityClient.EntityConnection>.Create(db);
    }


}
