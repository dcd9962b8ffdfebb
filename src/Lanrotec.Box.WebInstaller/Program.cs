using System;
using System.Windows.Forms;

namespace Lanrotec.Box.WebInstaller
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for its windows and message boxes.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }

    /// <summary>
    /// 提示框；Answer 不为空时由它回答（测试中没有屏幕）
    /// </summary>
    static class Prompt
    {
        internal static Func<string, DialogResult> Answer;

        public static DialogResult Show(string text, string caption = "提示", MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            // When Answer is set, caption and buttons are ignored and its return value is used as
            // the answer.
            return Answer != null ? Answer(text) : System.Windows.Forms.MessageBox.Show(text, caption, buttons);
        }
    }
}
