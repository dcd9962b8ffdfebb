/*
 * Derives the context that callers use and keeps it open while an unfinished ambient transaction
 * runs on its connection.
 */
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.EntityClient;
using Lanrotec.Core;

namespace Lanrotec.BaseCenter.Data
{
    public class BaseEntities : BaseDataEntities
    {
        #region 构造函数
        public BaseEntities() : base(ConnectionString) { }
        public BaseEntities(string connectionString) : base(connectionString) { }
        public BaseEntities(EntityConnection connection) : base(connection) { }

        #endregion
        #region 分部方法

        /// <summary>
        /// 由 Dispose 方法调用，以实现派生类 实体库的 IDisposable模式。
        /// </summary>
        /// <param name="disposing">表示方法是从 Dispose 调用运-且为 true，还是从终结器调用运行且为 false</param>
        protected override void Dispose(bool disposing)
        {
            // When the current DataTransaction is on this same connection and not completed,
            // disposal is skipped entirely, so a using block that ends inside the transaction
            // leaves the context undisposed.
            var tran = DataTransaction<EntityConnection>.Transaction;
            if (tran != null && tran.DBConnection == this.Connection && tran.Completed == false) return;

            base.Dispose(disposing);
        }

        #endregion


    }

}
