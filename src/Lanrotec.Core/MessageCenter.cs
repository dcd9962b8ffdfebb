using System.Collections.Generic;

namespace Lanrotec.Core
{
    /// <summary>
    /// 以 # 开头的消息键对应的提示文字
    /// </summary>
    public static class MessageCenter
    {
        public static readonly Dictionary<string, string> Messages = new Dictionary<string, string>
        {
            { "#NoPass", "您没有权限访问该功能" },
            { "#UserNotLogin", "您未登录或者登录超时，请重新登录" },
            { "#record not find", "记录不存在" },
            { "#follow not find", "没有找到您的任务记录" }
        };

        /// <summary>
        /// 没有对应文字时返回去掉 # 的键
        /// </summary>
        public static string GetMessage(string key)
        {
            string text;
            // Unknown keys return the key with all leading '#' removed. A null key throws.
            return Messages.TryGetValue(key, out text) ? text : key.TrimStart('#');
        }
    }
}
