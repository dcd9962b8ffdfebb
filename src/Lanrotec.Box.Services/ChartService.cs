/*
 * Serves chart data from the database. Statistics gathers file and download counts, the
 * most-downloaded files and the top uploaders in one call. Upload, Download and Interactive each
 * read an "action" request value and hand it to Log, which counts log rows per day, hour or month.
 * Every entry point runs its work through InvokeTableProcedure, which opens one data context, runs
 * the lambda, and either wraps a plain object as a success result or passes an ActionResult
 * through. Files and Downloads supply shared base filters, and Count does the group, count, sort
 * and format step for Log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Entity;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 图表服务
    /// </summary>
	public class ChartService : ServiceBase
	{
        /// <summary>
        /// Each read takes the clock again, so every query below builds its cut-off from its own
        /// moment rather than from one shared instant.
        /// </summary>
        private static DateTime Time
        {
            get { return DateTime.Now; }
        }

        /// <summary>
        /// 统计
        /// </summary>
        public static ActionResult Statistics()
        {
            // Every list is materialised with ToList inside the lambda, because the context is
            // disposed as soon as InvokeTableProcedure returns.
            return InvokeTableProcedure(db =>
            {
                // 查询中不能算日期，时间点先算好
                DateTime week = Time.AddDays(-7), halfYear = Time.AddDays(-180), first = new DateTime(Time.Ticks - 999999999999999L);
                // The day groups are keyed on day of month and the month groups on month number
                // alone, so their keys run 1–31 and 1–12 with no year. The cut-off first is the
                // current tick count minus a fixed tick count. topFiles and mostActiveUsers count
                // matching Log rows per file id or user id inside the query, sort descending and
                // keep at most 20.
                return new
                {
                    fileDayCounts = Files(db)
                        .Where(o => o.Time > week)
                        .GroupBy(o => o.Time.Day)
                        .Select(o =>
                            new
                            {
                                day = o.Key,
                                count = o.Count(),
                            })
                        .ToList(),
                    fileMonthCounts = Files(db)
                        .Where(o => o.Time > first)
                        .GroupBy(o => o.Time.Month)
                        .Select(o =>
                            new
                            {
                                month = o.Key,
                                count = o.Count(),
                            })
                        .ToList(),
                    downloadDayCounts = Downloads(db)
                        .Where(o => o.Time > week)
                        .GroupBy(o => o.Time.Day)
                        .Select(o =>
                            new
                            {
                                day = o.Key,
                                count = o.Count(),
                            })
                        .ToList(),
                    downloadMonthCounts = Downloads(db)
                        .Where(o => o.Time > first)
                        .GroupBy(o => o.Time.Month)
                        .Select(o =>
                            new
                            {
                                month = o.Key,
                                count = o.Count(),
                            })
                        .ToList(),
                    topFiles = Files(db)
                        .Where(o => o.Time > halfYear)
                        .Select(o => new { o.Id, o.Name, o.Size, o.Time, DownloadCount = db.Log.Count(d => d.Action == ActionTypes.FileDownload && d.InfoId == o.Id) })
                        .OrderByDescending(o => o.DownloadCount)
                        .Take(20)
                        .ToList(),
                    mostActiveUsers = db.User
                        .Select(o => new { o.Id, o.LoginName, o.NickName, UploadCount = db.Log.Count(l => l.Action == ActionTypes.FileUpload && l.UserId == o.Id) })
                        .OrderByDescending(o => o.UploadCount)
                        .Take(20)
                        .ToList(),
                    users = db.User
                        .Select(o => new { o.Id, o.LoginName, o.NickName })
                        .ToList(),
                };
            });
        }

        /// <summary>
        /// 上传
        /// </summary>
        public static ActionResult Upload()
        {
            // The action is read from the request before the procedure runs and is then passed
            // into the lambda.
            string action = Request["action"];

            // Log returns an ActionResult, so InvokeTableProcedure passes it through rather than
            // wrapping it in Success.
            return InvokeTableProcedure(db =>
            {
                return Log(db, action);
            });
        }

        /// <summary>
        /// 下载
        /// </summary>
        public static ActionResult Download()
        {
            string action = Request["action"];
            // This follows the same path as Upload: only the period decides the result, and Log
            // counts all log rows whatever their action type.
            return InvokeTableProcedure(db =>
            {
                return Log(db, action);
            });
        }

        /// <summary>
        /// 交互
        /// </summary>
        public static ActionResult Interactive()
        {
            string action = Request["action"];
            return InvokeTableProcedure(db =>
            {
                return Log(db, action);
            });
        }

        /// <summary>
        /// 记录
        /// </summary>
        public static ActionResult Log(BoxDataEntities db, string action)
        {
            List<KeyValuePair<string, int>> Logs;

            // Each branch, including the default, assigns Logs, so it is always set when the
            // result is built. Any unrecognised or missing action goes to the default branch.
            switch (action)
            {
                // Matching on the request value is case-sensitive, so a value such as "Day" falls
                // to the default, which returns the same 30-day daily series.
                case ActionNameHelper.Day:
                    {
                        var since = Time.AddDays(-30);
                        Logs = Count(db.Log.Where(l => l.Time > since).GroupBy(l => DbFunctions.TruncateTime(l.Time)), k => k.Value.ToString("yyyy-MM-dd"));
                    }
                    break;

                case ActionNameHelper.Hour:
                    {
                        var since = Time.AddHours(-24);
                        // Keys are hours 0–23 with no date. Count orders them from 0 upward, so a
                        // window that spans midnight lists the early-morning hours before the
                        // previous evening's.
                        Logs = Count(db.Log.Where(l => l.Time > since).GroupBy(l => l.Time.Hour), k => k.ToString());
                    }
                    break;

                case ActionNameHelper.Month:
                    {
                        var since = Time.AddMonths(-12);
                        // Year and month are packed as Year*100+Month so that integer order is
                        // chronological. For month 3, k / 100 gives the year back, and k % 100
                        // formatted with "00" gives "03".
                        Logs = Count(db.Log.Where(l => l.Time > since).GroupBy(l => l.Time.Year * 100 + l.Time.Month), k => (k / 100) + "-" + (k % 100).ToString("00"));
                    }
                    break;


                default:
                    {
                        var since = Time.AddDays(-30);
                        Logs = Count(db.Log.Where(l => l.Time > since).GroupBy(l => DbFunctions.TruncateTime(l.Time)), k => k.Value.ToString("yyyy-MM-dd"));
                    }
                    break;
            }

            // The list goes out under the key "logs", whichever action was chosen.
            return new ActionResult(new
            {
                logs = Logs,
            });
        }

        /// <summary>
        /// 图表的时间段：按天、按小时、按月
        /// </summary>
        private static class ActionNameHelper
        {
            public const string Day = "day";
            public const string Hour = "hour";
            public const string Month = "month";
        }

        /// <summary>
        /// 各组的记录数，按组的键排序，键以 name 转成文字
        /// </summary>
        private static List<KeyValuePair<string, int>> Count<TKey>(IQueryable<IGrouping<TKey, Log>> groups, Func<TKey, string> name)
        {
            // Grouping and counting run in the database. ToList then brings the key/count pairs
            // into memory, where the keys are sorted and the name delegate turns each key into
            // text.
            return groups.Select(g => new { g.Key, Count = g.Count() }).ToList()
                .OrderBy(g => g.Key).Select(g => new KeyValuePair<string, int>(name(g.Key), g.Count)).ToList();
        }

        /// <summary>
        /// 在新的数据上下文中执行查询，查询的结果作为成功的数据返回
        /// </summary>
        private static ActionResult InvokeTableProcedure(Func<BoxDataEntities, object> procedure)
        {
            using (var db = NewDB)
            {
                var result = procedure(db);
                // A procedure that already returns an ActionResult, as Log does, passes through
                // unchanged; anything else, null included, is wrapped by ActionResult.Success.
                return result as ActionResult ?? ActionResult.Success(result);
            }
        }

        /// <summary>
        /// 文件：空间中不是文件夹的项
        /// </summary>
        private static IQueryable<SpaceFile> Files(BoxDataEntities db)
        {
            // Folders are the only type excluded, so every other type counts as a file.
            return db.SpaceFile.Where(o => o.Type != (int)FileTypes.Folder);
        }

        /// <summary>
        /// 下载：下载文件的日志
        /// </summary>
        private static IQueryable<Log> Downloads(BoxDataEntities db)
        {
            // Only FileDownload rows are kept; topFiles counts the same action separately for each
            // file id.
            return db.Log.Where(o => o.Action == ActionTypes.FileDownload);
        }
    }
}
