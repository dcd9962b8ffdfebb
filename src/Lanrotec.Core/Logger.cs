using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Lanrotec.Core
{
    /// <summary>
    /// 运行日志：写到跟踪输出，并保留最近的错误
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// 最近的错误日志，最多 100 条
        /// </summary>
        public static List<string> LastLogs = new List<string>();

        public static void Add(string message)
        {
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message);
        }

        public static void Info(string message)
        {
            Add(message);
        }

        public static void Error(string message)
        {
            Add(message);
            // Error may be called from concurrent requests. Code that reads LastLogs needs the
            // same lock.
            lock (LastLogs)
            {
                LastLogs.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message);
                // The oldest entry is dropped, so the list never holds more than 100. Info
                // messages are not kept.
                if (LastLogs.Count > 100) LastLogs.RemoveAt(0);
            }
        }
    }
}
