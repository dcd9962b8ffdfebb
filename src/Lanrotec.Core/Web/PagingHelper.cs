/*
 * Reads paging and sorting values from the current HTTP request and applies them to a LINQ query.
 * PagingParameterNames holds the request keys to look up, and the constructor fills in defaults.
 * Each property reads HttpContext.Current again on every access, so it only works during a
 * request. Paged first sorts through Sorting, which builds an OrderBy or OrderByDescending call as
 * an expression tree, and then skips PageStart rows and takes PageLimit rows.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Web;

namespace Lanrotec.Core.Web
{
    /// <summary>
    /// 分页请求参数名
    /// </summary>
    public class PagingParameterNames
    {
        // 常用字段
        public string PageSize;
        /// <summary>
        /// Each field holds the name of a request key, not a value; PagingHelper looks that key up
        /// in the current request.
        /// </summary>
        public string PageIndex;
        public string PageStart;
        public string PageLimit;
        public string PageTime;
        public string SearchKeyword;
        public string SortExpression;
        public string SortDirection;
    }

    /// <summary>
    /// 分页配置
    /// </summary>
    public class PagingHelper : IRequiresRequestState
    {
        //自适应请求参数
        public PagingParameterNames ParameterNames;

        public PagingHelper()
        {
            // PageSize and PageLimit both default to "limit", so they read the same request value.
            ParameterNames = new PagingParameterNames
            {
                PageSize = "limit",
                PageIndex = "page",
                PageStart = "start",
                PageLimit = "limit",
                PageTime = "time",
                SearchKeyword = "key",
                SortExpression = "sort",
                SortDirection = "dir"
            };
        }

        // 常用字段
        /// <summary>
        /// 排序字段
        /// </summary>
        public virtual string SortExpression
        {
            get
            {
                // When the configured key is missing or empty, the key "sortExpression" is tried
                // as well.
                string sortExpression = HttpContext.Current.Request[this.ParameterNames.SortExpression];
                return (string.IsNullOrEmpty(sortExpression))
                    ? HttpContext.Current.Request["sortExpression"]
                    : sortExpression;
            }
        }

        /// <summary>
        /// 排序方向:值是 desc 或者 asc
        /// </summary>
        public virtual string SortDirection
        {
            get
            {
                string sortDirection = HttpContext.Current.Request[this.ParameterNames.SortDirection];
                // A value read from the configured key is returned as sent. Without one, only an
                // exact "DESC" under "dir" becomes "desc" and anything else becomes "asc"; with
                // the default names both reads use "dir", so the fallback yields "asc".
                return (string.IsNullOrEmpty(sortDirection))
                    ? (HttpContext.Current.Request["dir"] == "DESC" ? "desc" : "asc")
                    : sortDirection;
            }
        }

        /// <summary>
        /// 页索引 起始于 0
        /// </summary>
        public virtual int PageIndex
        {
            // There is no default: int.Parse throws when the key is absent or not a number.
            get { return int.Parse(HttpContext.Current.Request[this.ParameterNames.PageIndex]); }
        }

        /// <summary>
        /// 页大小
        /// </summary>
        public virtual int PageSize
        {
            get { return int.Parse(HttpContext.Current.Request[this.ParameterNames.PageSize]); }
        }

        /// <summary>
        /// 查询开始记录索引
        /// </summary>
        public virtual int PageStart
        {
            // PageStart is the row offset passed to Skip in Paged, not a page number.
            get { return int.Parse(HttpContext.Current.Request[this.ParameterNames.PageStart]); }
        }

        /// <summary>
        /// 查询记录数
        /// </summary>
        public virtual int PageLimit
        {
            get { return int.Parse(HttpContext.Current.Request[this.ParameterNames.PageLimit]); }
        }

        #region (另外) 分页查询, 简化页面的DataSourceSelect代码.

        public IQueryable<TEntity> Sorting<TEntity>(IQueryable<TEntity> source, string defaultSortExpression = null, string defaultSortDirection = null) where TEntity : class
        {
            // 请求没有排序字段时用默认的字段与方向；字段名不区分大小写，不是实体属性时不排序
            string expression = SortExpression, direction = SortDirection;
            if (string.IsNullOrEmpty(expression))
            {
                expression = defaultSortExpression;
                // The default direction replaces the request direction only when one is given.
                direction = defaultSortDirection ?? direction;
            }
            var property = string.IsNullOrEmpty(expression) ? null
                : typeof(TEntity).GetProperty(expression, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
            if (property == null) return source;
            var p = Expression.Parameter(typeof(TEntity), "p");
            // Builds the key selector p => p.Property as an expression tree so that a query
            // provider can translate it.
            var key = Expression.Lambda(Expression.Property(p, property), p);
            // Any direction other than "desc", compared case-insensitively, sorts ascending.
            var method = string.Equals(direction, "desc", StringComparison.OrdinalIgnoreCase) ? "OrderByDescending" : "OrderBy";
            // Calls Queryable.OrderBy or OrderByDescending with TEntity and the property type as
            // generic arguments. For example, sort=createTime and dir=DESC give
            // source.OrderByDescending(p => p.CreateTime).
            return source.Provider.CreateQuery<TEntity>(Expression.Call(typeof(Queryable), method,
                new[] { typeof(TEntity), property.PropertyType }, source.Expression, Expression.Quote(key)));
        }

        /// <summary>
        /// （分页查询）根据传来的Linq对象返回IQueryable集合
        /// </summary>
        /// <typeparam name="TEntity">查询的表类型</typeparam>
        /// <param name="source">Linq IQueryable对象</param>
        /// <param name="defaultSortExpression">需要排序的字段</param>
        /// <param name="defaultSortDirection">排序方向</param>
        /// <returns>返回一个IQueryable集合</returns>
        public IQueryable<TEntity> Paged<TEntity>(IQueryable<TEntity> source, string defaultSortExpression = null, string defaultSortDirection = null) where TEntity : class
        {
            // Sorting runs before Skip and Take, so with start=20 and limit=10 the result is rows
            // 21 to 30 of the sorted query. When no property matches, the unsorted query is paged.
            return Sorting(source, defaultSortExpression, defaultSortDirection).Skip(this.PageStart).Take(this.PageLimit);
        }
        #endregion

    }
}
