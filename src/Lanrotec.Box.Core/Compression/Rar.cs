/*
 * Runs an external command-line archiver as a hidden child process, either to pack a path into an
 * archive or to extract an archive into a folder. Both methods first check the archiver path, then
 * build a command line from quoted arguments. They block until the process exits and then return
 * true.
 */
using System;
using System.Diagnostics;


namespace Lanrotec.Box.Core.Compression
{
    public class Rar
    {
        static string WinRarPath = null;

        public static string WinRarFile
        {
            get
            {
                return WinRarPath;
            }
        }

        /// <summary>
        /// Embedded double quotes are dropped and the result is wrapped in quotes, so a"b becomes
        /// "ab" and null becomes an empty quoted argument.
        /// </summary>
        static string Quote(string value)
        {
            return "\"" + (value ?? String.Empty).Replace("\"", String.Empty) + "\"";
        }

        public static bool RAR(string path, string rarPath, string rarName)
        {
            if (string.IsNullOrEmpty(WinRarPath))
            {
                throw new Exception("未安装WinRAR!");
            }

            // The archive path is rarPath + rarName with no separator added, so rarPath must end
            // with one for the archive to land inside that folder.
            Process p = new Process();
            //设置要启动的应用程序
            p.StartInfo.FileName = WinRarPath;
            //rar a -ep1 -o+ -inul 压缩文件 被压缩文件
            p.StartInfo.Arguments = "a -ep1 -o+ -inul " + Quote(rarPath + rarName) + " " + Quote(path);
            //是否使用操作系统shell启动
            p.StartInfo.UseShellExecute = false;
            //接受来自调用程序的输入信息
            p.StartInfo.RedirectStandardInput = true;
            //输出信息
            p.StartInfo.RedirectStandardOutput = true;
            //输出错误
            p.StartInfo.RedirectStandardError = true;
            //不显示程序窗口
            p.StartInfo.CreateNoWindow = true;
            //启动程序
            p.Start();

            p.WaitForExit();//等待程序执行完退出进程
            p.Close();

            // The exit code is not read; any process that started and exited leads to true.
            return true;
        }

        public static bool UnRAR(string toPath, string rarPath, Action<long, string> onProgress)
        {
            if (string.IsNullOrEmpty(WinRarPath))
            {
                throw new Exception("未安装WinRAR!");
            }

            // Extraction writes into toPath, and the call blocks until the child process exits.
            Process p = new Process();
            //设置要启动的应用程序
            p.StartInfo.FileName = WinRarPath;
            //rar x 解压文件 被压缩文件
            p.StartInfo.Arguments = "x -y -inul " + Quote(rarPath) + " " + Quote(toPath);
            //是否使用操作系统shell启动
            p.StartInfo.UseShellExecute = false;
            //接受来自调用程序的输入信息
            p.StartInfo.RedirectStandardInput = true;
            //输出信息
            p.StartInfo.RedirectStandardOutput = true;
            //输出错误
            p.StartInfo.RedirectStandardError = true;
            //不显示程序窗口
            p.StartInfo.CreateNoWindow = true;
            //启动程序
            p.Start();
            p.WaitForExit();//等待程序执行完退出进程
            p.Close();

            return true;
        }
    }
}
