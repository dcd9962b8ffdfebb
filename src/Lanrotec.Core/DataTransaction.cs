using System;
using System.Data.Common;
using System.Data.Entity.Core.Objects;

namespace Lanrotec.Core
{
    /// <summary>
    /// 线程内共享的事务：第一个 Create 打开真实事务，完成前的 Create 都加入它。
    /// 加入的事务 Commit 不提交，由真实事务提交；任何一层回滚或未提交就释放，整个事务回滚。
    /// </summary>
    public class DataTransaction<TConnection> : ITransaction<TConnection> where TConnection : DbConnection
    {
        /// <summary>
        /// ThreadStatic, and separate for each TConnection type. Other threads, including async
        /// continuations, do not see this thread's transaction.
        /// </summary>
        [ThreadStatic]
        private static RealDataTransaction<TConnection> current;

        /// <summary>
        /// 当前线程未完成的真实事务，没有时为 null
        /// </summary>
        public static RealDataTransaction<TConnection> Transaction
        {
            get
            {
                // A finished transaction is dropped on read, so the next Create opens a new one.
                if (current != null && current.Completed) current = null;
                return current;
            }
        }

        public static ITransaction<TConnection> Create(ObjectContext db)
        {
            var real = Transaction;
            if (real != null) return new DataTransaction<TConnection>(real);
            // db.Connection must be a TConnection. It is opened here if closed.
            return current = new RealDataTransaction<TConnection>((TConnection)db.Connection);
        }

        protected bool finished;

        protected DataTransaction(RealDataTransaction<TConnection> real)
        {
            RealTransaction = real;
        }

        public RealDataTransaction<TConnection> RealTransaction { get; protected set; }

        public TConnection DBConnection
        {
            get { return RealTransaction.DBConnection; }
        }

        public virtual void Commit()
        {
            // A nested commit only marks this level finished. The database commit happens only in
            // the real transaction.
            finished = true;
        }

        public virtual void Rollback()
        {
            finished = true;
            // A nested rollback ends the whole transaction. The outer Commit then returns without
            // doing anything, because the transaction is already Completed.
            RealTransaction.Rollback();
        }

        public void Dispose()
        {
            // Disposing without Commit or Rollback rolls back everything.
            if (!finished) Rollback();
        }
    }

    /// <summary>
    /// 拥有连接与数据库事务的最外层事务
    /// </summary>
    public class RealDataTransaction<TConnection> : DataTransaction<TConnection>, ITransactionStatus where TConnection : DbConnection
    {
        private readonly TConnection connection;
        private readonly DbTransaction transaction;
        private readonly bool opened;

        public event Action<ITransactionStatus> OnBeforeCommit;
        public event Action<ITransactionStatus> OnAfterCommit;
        public event Action<ITransactionStatus> OnBeforeRollback;
        public event Action<ITransactionStatus> OnAfterRollback;

        public bool Completed { get; private set; }
        public bool Completing { get { return Commiting || Rollbacking; } }
        public bool Commiting { get; private set; }
        public bool Rollbacking { get; private set; }

        internal RealDataTransaction(TConnection connection) : base(null)
        {
            // The base constructor cannot receive this, so the link to itself is set here.
            RealTransaction = this;
            this.connection = connection;
            // A connection opened here is closed in End. One that was already open stays open.
            if (connection.State != System.Data.ConnectionState.Open)
            {
                connection.Open();
                opened = true;
            }
            transaction = connection.BeginTransaction();
        }

        public new TConnection DBConnection
        {
            get { return connection; }
        }

        public override void Commit()
        {
            // A second Commit is ignored.
            if (Completed) return;
            Commiting = true;
            // If a handler throws, nothing is committed and finished stays false, so Dispose rolls
            // back.
            OnBeforeCommit?.Invoke(this);
            transaction.Commit();
            // End runs first, so OnAfterCommit handlers see Completed true and Transaction returns
            // null.
            End();
            OnAfterCommit?.Invoke(this);
        }

        public override void Rollback()
        {
            // Rollbacking stops a handler's repeated Rollback call from running twice.
            if (Completed || Rollbacking) return;
            Rollbacking = true;
            OnBeforeRollback?.Invoke(this);
            transaction.Rollback();
            End();
            OnAfterRollback?.Invoke(this);
        }

        private void End()
        {
            // Setting finished keeps Dispose from rolling back after completion.
            finished = Completed = true;
            Commiting = Rollbacking = false;
            transaction.Dispose();
            if (opened) connection.Close();
        }
    }
}
