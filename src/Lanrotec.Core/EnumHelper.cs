using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanrotec.Core
{
    /// <summary>
    /// 枚举的值与名称
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// items 中各值（为 null 时为全部值）的名称与数值
        /// </summary>
        public static List<KeyValuePair<string, int>> ToItems<T>(params T[] items) where T : struct
        {
            // Calling with no arguments passes an empty array, not null, so the result is empty.
            // All values are listed only when null is passed explicitly.
            return (items ?? Enum.GetValues(typeof(T)).Cast<T>().ToArray())
                .Select(v => new KeyValuePair<string, int>(v.ToString(), Convert.ToInt32(v))).ToList();
        }
    }
}
