using System;
using System.Diagnostics;

namespace Lanrotec.Box.WebInstaller
{
    class Utils
    {
        // 通过命令解释器（%ComSpec%，即 cmd.exe /c）隐藏窗口执行命令并等待结束；
        // 命令作为一个带引号的参数传入，其中可含 && 连接的多条命令
        public static void ExecuteCmd(string cmd)
        {
            // Falls back to "cmd.exe" when ComSpec is unset. The command is wrapped in one pair of
            // quotes as it is; quotes inside it are not escaped.
            ProcessStartInfo info = new ProcessStartInfo(Environment.GetEnvironmentVariable("ComSpec") ?? "cmd.exe", "/c \"" + cmd + "\"");
            info.WindowStyle = ProcessWindowStyle.Hidden;
            info.CreateNoWindow = true;
            // CreateNoWindow only takes effect when UseShellExecute is false.
            info.UseShellExecute = false;
            using (Process process = Process.Start(info))
            {
                // Blocks until the command ends. The exit code is not checked.
                process.WaitForExit();
            }
        }
    }

    class CheckOSBitness
    {
        public static bool Is64BitOperatingSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
