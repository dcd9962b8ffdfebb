using System;
using System.Collections;

namespace Lanrotec.Core.Ajax
{
    /// <summary>
    /// 列表结果：total 为总数，rows 为当前页的数据
    /// </summary>
    public class PageResult : ActionResult
    {
        public PageResult()
        {
            // Results start as successful.
            success = true;
        }

        public PageResult(int total, IEnumerable rows) : this()
        {
            this["total"] = total;
            this["rows"] = rows;
        }

        /// <summary>
        /// Total equals rows.Count, so the whole list counts as one page.
        /// </summary>
        public PageResult(IList rows) : this(rows.Count, rows)
        {
        }

        /// <summary>
        /// 执行填充结果的方法，出错时返回失败的结果
        /// </summary>
        public static PageResult Invoke(Action<PageResult> action)
        {
            // Starts from an empty successful result.
            return Invoke(new PageResult(), action);
        }
    }
}
