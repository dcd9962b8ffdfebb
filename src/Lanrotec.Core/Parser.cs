using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanrotec.Core
{
    /// <summary>
    /// 值与 JSON 的转换
    /// </summary>
    public static class Parser
    {
        /// <summary>
        /// 不能转换时为 0
        /// </summary>
        public static int ToInt(object value)
        {
            int result;
            // Only IConvertible values are parsed. "12.5", out-of-range numbers and other types
            // all give 0.
            return value == null ? 0 : value is IConvertible && int.TryParse(Convert.ToString(value), out result) ? result : 0;
        }

        public static string ToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static Dictionary<string, T> ParseDictionary<T>(string json)
        {
            // null or empty json gives an empty dictionary, but the text "null" gives null.
            return string.IsNullOrEmpty(json) ? new Dictionary<string, T>() : JsonConvert.DeserializeObject<Dictionary<string, T>>(json);
        }
    }

    /// <summary>
    /// 随机字符串
    /// </summary>
    public static class MyRandom
    {
        /// <summary>
        /// One shared generator is used, always under the lock.
        /// </summary>
        private static readonly System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create();

        /// <summary>
        /// len 个字符，每个字符取 radix 进制(最大 36)的一位
        /// </summary>
        public static string RandomStr(int len, int radix)
        {
            const string digits = "0123456789abcdefghijklmnopqrstuvwxyz";
            var chars = new char[len];
            var bytes = new byte[4];
            lock (random)
            {
                // radix must be 1 or more and is capped at 36. For example, radix 16 yields
                // lowercase hex digits.
                for (int i = 0; i < len; i++) { random.GetBytes(bytes); chars[i] = digits[(int)(BitConverter.ToUInt32(bytes, 0) % (uint)Math.Min(radix, digits.Length))]; }
            }
            return new string(chars);
        }
    }

    /// <summary>
    /// 应用程序启动时要执行的操作
    /// </summary>
    public static class ApplicationModule
    {
        private static readonly List<Action> actions = new List<Action>();
        private static bool started;

        /// <summary>
        /// 登记启动时执行的操作；已经启动时立即执行
        /// </summary>
        public static void OnApplicationStart(Action action)
        {
            lock (actions)
            {
                // A late registration runs at once, on the caller's thread and inside the lock.
                if (started) action();
                else actions.Add(action);
            }
        }

        /// <summary>
        /// 依次执行登记的操作，只执行一次
        /// </summary>
        public static void Start()
        {
            lock (actions)
            {
                if (started) return;
                // The flag is set before running, so an action that registers another runs it at
                // once. Otherwise the list would be changed during the foreach.
                started = true;
                foreach (var action in actions) action();
                // The list is cleared so the actions are not kept alive.
                actions.Clear();
            }
        }
    }
}
