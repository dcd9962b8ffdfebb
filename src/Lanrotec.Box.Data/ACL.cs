using System.ComponentModel;

#region ACL定义

namespace Lanrotec.Box.Data
{
    /// <summary>
    /// Access-right identifiers. Each right under Common shares the common prefix and differs only
    /// in its final group.
    /// </summary>
    public static class ACL 
    {
        /// <summary>
        /// 插件ID
        /// </summary>
        public const string PluginID = "00000000-CB00-0000-0000-000000000000";
        public const string common = "00000000-CB00-0000-1000-000000000000";

        [Description("常规")]
        public struct Common
        {
            public const string share = "00000000-CB00-0000-1000-000000000010";
            public const string commentShare = "00000000-CB00-0000-1000-000000000020";
            public const string commentFile = "00000000-CB00-0000-1000-000000000030";
            public const string scoreShare = "00000000-CB00-0000-1000-000000000040";
            public const string scoreFile = "00000000-CB00-0000-1000-000000000050";
            public const string praiseShare = "00000000-CB00-0000-1000-000000000060";
            public const string praiseFile = "00000000-CB00-0000-1000-000000000070";
        }
    }
}

#endregion
