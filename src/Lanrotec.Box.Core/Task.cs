/*
 * Runs keyed polling jobs on one background thread. AddTask stores a job and starts the thread on
 * the first call. Run then loops forever over the jobs and drops any job that returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Lanrotec.Box.Core
{
    /// <summary>
    /// 任务
    /// </summary>
    public class Task
    {
        private static Dictionary<string, Func<bool>> tasks = new Dictionary<string, Func<bool>>();
        /// <summary>
        /// 设置任务
        /// </summary>
        /// <param name="key">ID名称</param>
        /// <param name="task">任务方法，返回值决定任务是否继续执行</param>
        public static void AddTask(string key, Func<bool> task)
        {
            if (tasks == null)
                tasks = new Dictionary<string, Func<bool>>();
            // A job added under an existing key replaces the old one instead of running beside it.
            tasks[key] = task;
            // 第一个任务加入时启动执行线程
            if (proc == null)
            {
                proc = new Thread(Run) { IsBackground = true };
                proc.Start();
            }
        }

        private static Thread proc = null;
        private static void Run()
        {
            while (true)
            {
                // The keys are copied to an array so that jobs can be removed while the loop walks
                // them.
                string[] keys = tasks.Keys.ToArray();
                foreach (string key in keys)
                {
                    var t = tasks[key];
                    // Every job waits 1 s before it runs. With three jobs, one pass takes about 4
                    // s, counting the extra second below.
                    Thread.Sleep(1000);
                    bool c = t();
                    if (c == false)
                        tasks.Remove(key);
                }
                Thread.Sleep(1000);
            }
        }
    }
}
