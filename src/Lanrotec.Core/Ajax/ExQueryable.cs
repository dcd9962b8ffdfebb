using System;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using Lanrotec.Core.Web;

namespace Lanrotec.Core.Ajax
{
    /// <summary>
    /// 查询结果的分页
    /// </summary>
    public static class ExQueryable
    {
        /// <summary>
        /// 总数与当前页（请求参数 start、limit，没有时为全部）的数据，每行由 select 得出
        /// </summary>
        public static PageResult QueryPage<T, TR>(this IQueryable<T> query, Expression<Func<T, TR>> select)
        {
            var names = new PagingHelper().ParameterNames;
            var request = HttpContext.Current.Request;
            // After AsEnumerable, Skip and Take run in memory over every selected row. The total
            // comes from a separate Count on the unprojected query.
            var rows = query.Select(select).AsEnumerable();
            int start, limit;
            // A missing or non-numeric start or limit means no paging. For example, start=20 and
            // limit=10 give rows 21 to 30.
            if (int.TryParse(request[names.PageStart], out start)) rows = rows.Skip(start);
            if (int.TryParse(request[names.PageLimit], out limit)) rows = rows.Take(limit);
            return new PageResult(query.Count(), rows.ToList());
        }
    }

    /// <summary>
    /// 客户端调用的参数约定
    /// </summary>
    public static class ClientCallParams
    {
        /// <summary>
        /// "*" 表示类名前加上处理程序默认的命名空间
        /// </summary>
        public static string NamespaceTag = "*";
    }
}
