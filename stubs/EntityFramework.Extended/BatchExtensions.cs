// Stand-in for EntityFramework.Extended: the batch Update/Delete forms the project calls.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace EntityFramework.Extensions
{
    /// <summary>
    /// Runs at once and returns the number of rows. The rows that match are read without
    /// tracking and changed through a second context of the same type on the same connection,
    /// so the work joins the connection's transaction and leaves the caller's context alone.
    /// </summary>
    public static class BatchExtensions
    {
        public static int Update<T>(this IQueryable<T> source, Expression<Func<T, T>> updateExpression) where T : class
        {
            var bindings = ((MemberInitExpression)updateExpression.Body).Bindings.Select(b => (PropertyInfo)b.Member).ToList();
            var update = updateExpression.Compile();
            return Batch(source, (set, row) =>
            {
                var values = update(row);
                foreach (var p in bindings) p.SetValue(row, p.GetValue(values));
            });
        }

        public static int Update<T>(this IQueryable<T> source, Expression<Func<T, bool>> filterExpression, Expression<Func<T, T>> updateExpression) where T : class
        {
            return source.Where(filterExpression).Update(updateExpression);
        }

        public static int Delete<T>(this IQueryable<T> source) where T : class
        {
            return Batch(source, (set, row) => set.DeleteObject(row));
        }

        public static int Delete<T>(this IQueryable<T> source, Expression<Func<T, bool>> filterExpression) where T : class
        {
            return source.Where(filterExpression).Delete();
        }

        static int Batch<T>(IQueryable<T> source, Action<ObjectSet<T>, T> change) where T : class
        {
            var query = (ObjectQuery<T>)source;
            var context = query.Context;
            List<T> rows;
            var proxies = context.ContextOptions.ProxyCreationEnabled;
            context.ContextOptions.ProxyCreationEnabled = false;
            try { rows = query.Execute(MergeOption.NoTracking).ToList(); }
            finally { context.ContextOptions.ProxyCreationEnabled = proxies; }
            if (rows.Count == 0) return 0;
            using (var db = (ObjectContext)Activator.CreateInstance(context.GetType(), context.Connection))
            {
                var set = db.CreateObjectSet<T>();
                foreach (var row in rows)
                {
                    set.Attach(row);
                    change(set, row);
                }
                db.SaveChanges();
            }
            return rows.Count;
        }
    }

    /// <summary>
    /// The query runs when the result is first enumerated.
    /// </summary>
    public class QueryFutureEnumerable<T> : IEnumerable<T>
    {
        readonly IQueryable<T> query;
        List<T> result;

        public QueryFutureEnumerable(IQueryable<T> query)
        {
            this.query = query;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return (result ?? (result = query.ToList())).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class FutureExtensions
    {
        public static QueryFutureEnumerable<T> Future<T>(this IQueryable<T> source)
        {
            return new QueryFutureEnumerable<T>(source);
        }
    }
}
