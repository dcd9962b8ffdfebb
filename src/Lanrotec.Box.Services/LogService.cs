/*
 * Serves paged log queries. Each public entry point passes a filter to Query. Query adds optional
 * time-range and remark filters read from the current request, counts the matches, and returns one
 * page, newest first. Each returned row carries the user's nickname. The fileId, startTime,
 * endTime and filePath parameters are read from Request each time their properties are accessed.
 */
using System;
using System.Linq;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;
using Lanrotec.Core.Ajax;

namespace Lanrotec.Box.Services
{
    public class LogService : LogServiceBase
    {
        private static string FileId
        {
            get
            {
                return Request["fileId"];
            }
        }

        private static DateTime? StartTime
        {
            get
            {
                DateTime time;
                // An absent or unparsable startTime yields null, so Query skips the lower bound
                // instead of failing.
                return DateTime.TryParse(Request["startTime"], out time) ? time : (DateTime?)null;
            }
        }

        private static DateTime? EndTime
        {
            get
            {
                DateTime time;
                return DateTime.TryParse(Request["endTime"], out time) ? time : (DateTime?)null;
            }
        }

        private static string FilePath
        {
            get
            {
                return Request["filePath"];
            }
        }

        public static PageResult Upload()
        {
            return Query(l => l.Action == ActionTypes.FileUpload);
        }

        public static PageResult FileAction()
        {
            // Read once into a local so the expression holds the value rather than a call to the
            // FileId property.
            var fileId = FileId;
            return Query(l => l.InfoType == DataTypes.SpaceFile && l.InfoId == fileId);
        }

        public static PageResult AllAction()
        {
            // A constant-true filter, so only the request's time and path parameters narrow the
            // result.
            return Query(l => true);
        }

        /// <summary>
        /// 按条件与请求中的时间段、路径（备注中含有）查日志，新的在前，分页
        /// </summary>
        private static PageResult Query(System.Linq.Expressions.Expression<Func<Log, bool>> where)
        {
            using (var db = NewDB)
            {
                IQueryable<Log> logs = db.Log.Where(where);
                var start = StartTime;
                var end = EndTime;
                var path = FilePath;
                // Both bounds are inclusive, so a row stamped exactly at startTime or endTime is
                // kept.
                if (start != null) logs = logs.Where(l => l.Time >= start);
                if (end != null) logs = logs.Where(l => l.Time <= end);
                // This is a substring match on Remark; a missing or empty filePath adds no filter.
                if (!string.IsNullOrEmpty(path)) logs = logs.Where(l => l.Remark.Contains(path));
                // Counted before paging, so the total covers every matching row, not just the
                // returned page.
                var count = logs.Count();
                // Paging orders by Time descending, and UserName comes from a per-row lookup of
                // User by UserId.
                var rows = Paging.Paged(logs, "Time", "desc").Select(l => new
                {
                    l.Id,
                    l.Time,
                    l.UserId,
                    UserName = db.User.FirstOrDefault(u => u.Id == l.UserId).NickName,
                    l.InfoType,
                    l.InfoId,
                    l.Action,
                    l.Value,
                    l.Remark,
                    l.IP
                }).ToArray();
                return new PageResult(count, rows);
            }
        }
    }
}
