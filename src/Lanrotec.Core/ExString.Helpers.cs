using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

/// <summary>
/// 字符串助手：分割、查找、追加与转换
/// </summary>
public static partial class ExString
{
    public static bool In(this char c, params char[] set)
    {
        // A null set matches nothing.
        return set != null && Array.IndexOf(set, c) > -1;
    }

    public static string Sub(this string str, int start)
    {
        return str.Substring(start);
    }

    /// <summary>
    /// 按分割符拆分，保留空项
    /// </summary>
    public static string[] Split(this string str, string separator)
    {
        // Empty items are kept, so "a,,b" split on "," gives three items.
        return str.ToNullStr().Split(new[] { separator }, StringSplitOptions.None);
    }

    /// <summary>
    /// 按分割符拆分，ignoreEmpty 为 true 时去掉空项，maxCount 大于 0 时最多取 maxCount 项
    /// </summary>
    public static List<string> Split(this string str, string separator, bool ignoreEmpty, int maxCount)
    {
        // str must not be null here.
        var items = new List<string>(str.Split(new[] { separator }, ignoreEmpty ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None));
        // Extra items are dropped, not merged into the last one: "a,b,c" with maxCount 2 gives "a"
        // and "b".
        if (maxCount > 0 && items.Count > maxCount) items.RemoveRange(maxCount, items.Count - maxCount);
        return items;
    }

    private static StringComparison Comparison(bool[] ignoreCase)
    {
        return ignoreCase.IfNullOrEmpty(false).val(0, 0) ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
    }

    public static bool Contains(this string str, string subString, params bool[] ignoreCase)
    {
        // The comparison is ordinal, so the current culture never affects matching.
        return str.IndexOf(subString, Comparison(ignoreCase)) > -1;
    }

    /// <summary>
    /// 用分割符包住值，以便按整项查找
    /// </summary>
    public static string InsteadSplit(this object obj, string split)
    {
        // For example, 3 with "," gives ",3,". Searching ",1,13,3," for ",3," then cannot hit the
        // "13".
        return split + obj.ToNullStr() + split;
    }

    /// <summary>
    /// 从分割的字符串中移除 items 列出的各项（items 以同一分割符分开）
    /// </summary>
    public static string Remove(this string str, object items, string split, params bool[] ignoreCase)
    {
        // Every occurrence of a listed item is removed: "a,b,a,c" minus "a" gives "b,c".
        var wipe = items.ToNullStr().Split(split);
        var kept = new List<string>();
        foreach (var item in str.Split(split))
        {
            if (!Array.Exists(wipe, w => string.Equals(w, item, Comparison(ignoreCase)))) kept.Add(item);
        }
        return string.Join(split, kept);
    }

    /// <summary>
    /// 以分割符追加一项，不检查是否已存在
    /// </summary>
    public static string AddSubStringWithoutCheck(this string str, object newItem, string split, params bool[] ignoreCase)
    {
        // When str counts as empty, the result has no leading separator.
        return str.IsEmpty() ? newItem.ToNullStr() : str + split + newItem.ToNullStr();
    }

    /// <summary>
    /// findTime&gt;0 从前往后找第 findTime 次出现的位置，findTime&lt;0 从后往前找，找不到为 -1
    /// </summary>
    public static int IndexOfBySplitRecursive(this string str, string substring, int findTime)
    {
        // Starting at -1 or Length lets the first search cover the whole string. findTime 0 skips
        // the loop and returns -1.
        int index = findTime < 0 ? str.Length : -1;
        for (int i = 0; i < Math.Abs(findTime); i++)
        {
            // Each forward search starts one past the previous hit, so overlapping hits count:
            // "aa" in "aaa" with findTime 2 gives 1.
            index = findTime > 0
                ? str.IndexOf(substring, index + 1, StringComparison.Ordinal)
                : (index == 0 ? -1 : str.LastIndexOf(substring, index - 1, StringComparison.Ordinal));
            if (index < 0) return -1;
        }
        return index;
    }

    /// <summary>
    /// 重复 count 次（不少于 minCount 次），各项间以 split 分开
    /// </summary>
    public static string Replicate(this string subString, int count, int minCount, string split)
    {
        // Negative counts give an empty string. "ab" with count 1, minCount 3 and "," gives
        // "ab,ab,ab".
        var items = new string[Math.Max(Math.Max(count, minCount), 0)];
        for (int i = 0; i < items.Length; i++) items[i] = subString;
        return string.Join(split, items);
    }

    public static string Replicate(this string subString, int count, int minCount)
    {
        return subString.Replicate(count, minCount, "");
    }

    public static int ToInt(this string str, int ifFail)
    {
        int value;
        // Parsing uses the current culture. null or non-numeric text gives ifFail.
        return int.TryParse(str, out value) ? value : ifFail;
    }

    public static double ToDouble(this string str, double ifFail)
    {
        double value;
        // Invariant culture, so "1.5" parses the same on every server. Thousands separators are
        // not accepted under Float.
        return double.TryParse(str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : ifFail;
    }

    /// <summary>
    /// 为空时取 ifEmpty；"true"、"1"、"on" 为真（不区分大小写），其它为假
    /// </summary>
    public static bool ToBool(this string str, bool ifEmpty)
    {
        if (string.IsNullOrEmpty(str)) return ifEmpty;
        // Any other text, such as "yes", is false.
        return str.Equals("true", StringComparison.OrdinalIgnoreCase) || str == "1" || str.Equals("on", StringComparison.OrdinalIgnoreCase);
    }

    public static string IntToHex(this int value)
    {
        return value.ToString("X");
    }

    /// <summary>
    /// 设置 url 中的查询参数，已有则替换其值，没有则追加（在 # 之前）
    /// </summary>
    public static string FormateUrlQuery(this string url, string name, string value)
    {
        // The name is escaped and must follow ? or &, so "xid=" never matches a name of "id". The
        // value is inserted as given, without URL encoding.
        var reg = new Regex(@"([\?&]" + Regex.Escape(name) + "=)[^&#]*", RegexOptions.IgnoreCase);
        // Only the first occurrence is replaced. The evaluator keeps a $ in value literal.
        if (reg.IsMatch(url)) return reg.Replace(url, m => m.Groups[1].Value + value, 1);
        var hash = url.IndexOf('#');
        // Inserting before # keeps the fragment last: "a.aspx#top" with id=5 gives
        // "a.aspx?id=5#top".
        var query = (url.IndexOf('?') > -1 ? "&" : "?") + name + "=" + value;
        return hash > -1 ? url.Insert(hash, query) : url + query;
    }

    /// <summary>
    /// 替换字符串数组中每项的子字符串
    /// </summary>
    public static string[] Replace(string[] input, string oldSub, string newSub, bool ignoreCase)
    {
        var result = new string[input.Length];
        for (int i = 0; i < input.Length; i++)
        {
            // Escaping makes oldSub literal, and doubling $ makes newSub literal in the
            // replacement.
            result[i] = Regex.Replace(input[i], Regex.Escape(oldSub), (newSub ?? "").Replace("$", "$$"), ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
        }
        return result;
    }
    public static bool NullOrEmpty(this string str)
    {
        return string.IsNullOrEmpty(str);
    }

    /// <summary>
    /// 非空时返回自身，否则为 null
    /// </summary>
    public static string HasValue(this string str)
    {
        return string.IsNullOrEmpty(str) ? null : str;
    }

    public static string UrlEncode(this string str)
    {
        return HttpUtility.UrlEncode(str);
    }

    /// <summary>
    /// 第一次出现 marker 之后的文字，没有时为空字符串
    /// </summary>
    public static string RightOf(this string str, string marker)
    {
        var i = str.IndexOf(marker, StringComparison.Ordinal);
        // The search is ordinal. An empty marker returns the whole string.
        return i < 0 ? "" : str.Substring(i + marker.Length);
    }

    public static string ToStr(this object obj)
    {
        return obj == null ? "" : obj.ToString();
    }

    /// <summary>
    /// 不能转换时为 0
    /// </summary>
    public static int TryToInt(this string str)
    {
        return str.ToInt(0);
    }

    /// <summary>
    /// 为 null 时取 ifNull
    /// </summary>
    public static string Check(this string str, string ifNull)
    {
        return str ?? ifNull;
    }

    /// <summary>
    /// 以 Tab 分开，各段依次交给 parts 中的方法
    /// </summary>
    public static void TabSplit(this string str, params Action<string>[] parts)
    {
        var items = str.Split('\t');
        // Surplus segments or surplus actions are ignored.
        for (int i = 0; i < parts.Length && i < items.Length; i++) parts[i](items[i]);
    }

    /// <summary>
    /// "true"、"1"、"on" 为真（不区分大小写），其它为假
    /// </summary>
    public static bool ToBool(this string str)
    {
        return str != null && (str.Equals("true", StringComparison.OrdinalIgnoreCase) || str == "1" || str.Equals("on", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// 按名称或数值取枚举值，不区分大小写
    /// </summary>
    public static T ToEnum<T>(this string str) where T : struct
    {
        // Unknown names throw. A number not defined in the enum still parses to that value.
        return (T)Enum.Parse(typeof(T), str, true);
    }
}

/// <summary>
/// 对象转换
/// </summary>
public static class ExObject
{
    /// <summary>
    /// 不能转换时为 0；枚举取其数值
    /// </summary>
    public static int ToInt(this object value)
    {
        // ifFail is 0, so Value is never null here.
        return value.ToInt(0).Value;
    }

    public static int? ToInt(this object value, int? ifFail)
    {
        if (value == null) return ifFail;
        // Enums are handled before the string parse because their ToString gives the name, not the
        // number.
        if (value is Enum) return Convert.ToInt32(value);
        int result;
        // Non-integer text such as "3.0" gives ifFail.
        return int.TryParse(Convert.ToString(value), out result) ? result : ifFail;
    }

    /// <summary>
    /// 把 source 中不为 null 的字符串与值类型属性复制到 target
    /// </summary>
    public static T Fill<T>(this T target, T source)
    {
        // Only properties of the declared T are copied, not those of a derived runtime type.
        foreach (var p in typeof(T).GetProperties())
        {
            if (!p.CanRead || !p.CanWrite || !(p.PropertyType.IsValueType || p.PropertyType == typeof(string))) continue;
            var value = p.GetValue(source, null);
            // Null strings and empty nullables in source keep target's value. Non-null value types
            // always overwrite it, even with 0.
            if (value != null) p.SetValue(target, value, null);
        }
        return target;
    }
}
