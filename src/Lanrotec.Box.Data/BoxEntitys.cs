/*
 * Extends the Entities object context with the same three constructors and changes disposal: while
 * the current DataTransaction<EntityConnection>.Transaction is uncompleted and uses this context's
 * own connection, Dispose does nothing.
 */
using System.Data.Entity.Core.EntityClient;
using Lanrotec.Core;

namespace Lanrotec.Box.Data
{
    // Entities 如果公开什么构造函数也要公开，一样的参数。
    // BoxEntitys同Entities
    
    public class BoxEntitys : Entities
    {
        #region  构造函数
        public BoxEntitys()
        { 
        }

        public BoxEntitys(string connectionString)
            : base(connectionString)
        { 
        }
        
        public BoxEntitys(EntityConnection connection)
            : base(connection)
        { 
        }
        #endregion
            
        #region 事务控制

        protected override void Dispose(bool disposing)
        {
            // Only an uncompleted transaction on this exact connection holds the context open.
            var rdTran = DataTransaction<EntityConnection>.Transaction;
            
            // 同一连接上有未完成的事务时不释放。
            if(rdTran != null && rdTran.DBConnection == this.Connection && !rdTran.Completed)
            {
                // Skipping base.Dispose keeps the connection open for that transaction; a later
                // Dispose call, made once Completed is true, does reach the base disposal.
                return;
            }
            
            base.Dispose(disposing);
        }  

        #endregion
    }
}
