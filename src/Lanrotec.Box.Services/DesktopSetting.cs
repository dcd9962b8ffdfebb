using Lanrotec.Box.Core;
using System.Collections.Generic;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// Holds three plain auto-properties with no defaults or validation, so each value stays null
    /// until a caller assigns it.
    /// </summary>
    public class DesktopSetting
    {
        /// <summary>
        /// 壁纸
        /// </summary>
        public string background
        {
            get;
            set;
        }

        /// <summary>
        /// 桌面程序
        /// </summary>
        public List<string> desktopApps
        {
            // Starts null, so a caller must assign a list before adding entries.
            get;
            set;
        }

        /// <summary>
        /// 开始菜单程序
        /// </summary>
        public List<string> startMenuApps
        {
            get;
            set;
        }
    }
}
