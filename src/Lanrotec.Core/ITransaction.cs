/*
 * Transaction bound to a DbConnection subtype; it exposes that connection and a
 * RealDataTransaction, offers Commit and Rollback, and is IDisposable, so it fits a using block.
 */
using System;
using System.Data.Common;

namespace Lanrotec.Core
{
    public interface ITransaction<TConnection> : IDisposable where TConnection : DbConnection
	{
        RealDataTransaction<TConnection> RealTransaction { get; }

        void Commit();

        void Rollback();

        TConnection DBConnection { get; }
    }
}
