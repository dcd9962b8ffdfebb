using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Entity.SqlServer;
using System.Data.Entity;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.BaseCenter.Core;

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
            return InvokeTableProcedure(query =>
            {
                return new
                {
                    fileDayCounts = query.Set<File>()
                        .Where(o => o.CreateTimeTicks > Time.AddDays(-7).Ticks)
                        .GroupBy(o => SqlFunctions.DateName("dw", o.CreateTime).Trim())
                        .Select(o =>
                            new
                            {
                                day = o.Key,
                                count = o.Count(),
                            })
                        .ToList(),
                    fileMonthCounts = query.Set<File>()
                        .Where(o => o.CreateTimeTicks > Time.Ticks - 999999999999999L)
                        .GroupBy(o => SqlFunctions.DateName("month", o.CreateTime).Trim())
                        .Select(o =>
                            new
                            {
                                month = o.Key,
                                count = o.Count(),
                            })
                        .ToList(),
                    downloadDayCounts = query.Set<Download>()
                        .Where(o => o.CreateTimeTicks > Time.AddDays(-7).Ticks)
                        .GroupBy(o => SqlFunctions.DateName("dw", o.CreateTime).Trim())
                        .Select(o =>
                            new
                            {
                                day = o.Key,
                                count = o.Count(),
                            })
                        .ToList(),
                    downloadMonthCounts = query.Set<Download>()
                        .Where(o => o.CreateTimeTicks > Time.Ticks - 999999999999999L)
                        .GroupBy(o => SqlFunctions.DateName("month", o.CreateTime).Trim())
                        .Select(o =>
                            new
                            {
                                month = o.Key,
                                count = o.Count(),
                            })
                        .ToList(),
                    topFiles = query.Set<File>()
                        .Where(o => o.CreateTimeTicks > Time.AddDays(-180).Ticks)
                        .OrderByDescending(o => o.DownloadCount)
                        .Take(20)
                        .ToList(),
                    mostActiveUsers = query.Set<User>()
                        .OrderByDescending(o => o.UploadCount)
                        .Take(20)
                        .ToList(),
                    statuses = query
                        .Set<AppEntry>()
                        .ToList(),
                    users = query
                        .Set<User>()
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
            string Action = WebRequestHelper.GetItem("action");

            return InvokeTableProcedure(query =>
            {
                return Log(query, Action);
            });
        }

        /// <summary>
        /// 下载
        /// </summary>
        public static ActionResult Download()
        {
            string Action = WebRequestHelper.GetItem("action");
            return InvokeTableProcedure(query =>
            {
                return Log(query, Action);
            });
        }

        /// <summary>
        /// 交互
        /// </summary>
        public static ActionResult Interactive()
        {
            string Action = WebRequestHelper.GetItem("action");
            return InvokeTableProcedure(query =>
            {
                return Log(query, Action);
            });
        }

        /// <summary>
        /// 记录
        /// </summary>
        public static ActionResult Log(BoxDataEntities db, string action)
        {
            List<mo<string, int>> Logs;

            // Each branch, including the default, assigns Logs, so it is always set when the
            // result is built. Any unrecognised or missing action goes to the default branch.
            switch (action)
            {
                case ActionNameHelper.Day:
                    {
                        Logs = db.CreateInstance.GetLogChartDays();
                    }
                    break;

                case ActionNameHelper.Hour:
                    {
                        Logs = db.CreateInstance.GetLogChartDays();
                    }
                    break;

                case ActionNameHelper.Month:
                    {
                        Logs = db.CreateInstance.GetLogChartDays();
                    }
                    break;


                default:
                    {
                        Logs = db.CreateInstance.GetLogChartDays();
                    }
                    break;
            }

            // The list goes out under the key "logs", whichever action was chosen.
            return new ActionResult(new
            {
                logs = Logs,
            });
        }
    }
}
