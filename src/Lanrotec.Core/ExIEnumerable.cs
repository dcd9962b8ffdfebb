/*
 * Extension helpers for arrays, dictionaries and non-generic or generic sequences: they join items
 * into delimited strings, build integer or formatted ranges, run actions over items, look items up
 * and pick elements with fallbacks. Several helpers build on each other. The formatted range
 * builders use BuildArrByInt(start, end) and ForEach, IndexOf for a single item uses Compare, and
 * Add for string arrays uses IfNullOrEmpty and val to read its optional flag. The non-generic
 * overloads cast each item to the requested type inside a foreach, so an item of another type
 * throws InvalidCastException while enumerating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// 枚举类和条件DataRow类扩展
/// </summary>
public static class ExIEnumerable
{
    /// <summary>
    /// 将匿名数组转换为指定元素的数组
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="arr"></param>
    /// <param name="nullValue">用于null时返回,只要用于匿名类型</param>
    /// <returns></returns>
    public static T First<T>(this Array arr, T nullValue)
    {
        // Only a null array returns nullValue; a non-null array must really be a T[] with at least
        // one element, or the cast or the index throws.
        if (arr != null)
            return ((T[])arr)[0];
        else
            return nullValue;
    }



    /// <summary>
    /// 根据序列号创建数组(body为整型以int[]返回)
    /// </summary>
    /// <param name="start">开始序列号</param>
    /// <param name="end">序列终止号</param>
    /// <returns></returns>
    public static int[] BuildArrByInt(int start, int end)
    {
        // When end is not below start the count is end - start + 1, so start 3 and end 5 give {3,
        // 4, 5}.
        var result = from i in Enumerable.Range(start, end < start ? start : end - start + 1) select i;
        return result.ToArray();
    }


    /// <summary>
    ///  根据序列号创建数组(body为string以string[]返回)
    /// </summary>
    /// <param name="start">开始序列号</param>
    /// <param name="end">序列终止号</param>
    /// <param name="Format">内容格式化字符串,如:{0},{0}:yyyy-MM-dd</param>
    /// <returns></returns>
    public static string[] BuildArrByInt(int start, int end, string format)
    {
        // Each number is passed as argument 0 of the format string, so format "{0:D3}" over 1..3
        // yields "001", "002", "003".
        var result = from i in BuildArrByInt(start, end)
                     select new { Name = string.Format(format, i) };

        List<string> _strs = new List<string>();
        // This calls the ForEach extension below, which runs at once and copies each formatted
        // name into the list.
        result.ForEach(_i => _strs.Add(_i.Name));
        return _strs.ToArray();
    }


    /// <summary>
    ///  根据序列号创建数组(body为string以string[,]返回)
    /// </summary>
    /// <param name="start">开始序列号</param>
    /// <param name="end">序列终止号</param>
    /// <param name="format">内容格式化字符串,如:{0},{0}:yyyy-MM-dd</param>
    /// <returns></returns>
    public static string[,] BuildArrByInt(int start, int end, string[] formats)
    {
        var result = from i in BuildArrByInt(start, end)
                     select new
                     {
                         ID = i
                     ,
                         Name = formats.Select(p => string.Format(p, i))
                     };


        List<string> _strs = new List<string>();


        result.ForEach(_i => { _strs.Add(string.Format(";{0}", _i.ID)); _i.Name.ForEach(_s => _strs.Add(_s)); });
        string joined = _strs.Join(";");

        return null;
    }

    /// <summary>
    /// 枚举类型转换为以指定分隔符分开的字符串
    /// </summary>
    /// <param name="source"></param>
    /// <param name="separator">分隔符,如,</param>
    /// <returns></returns>
    public static string Join(this IEnumerable source, string separator)
    {
        StringBuilder builder = new StringBuilder();

        // Every item is written followed by the separator; a null item or null separator is
        // written as empty text.
        foreach (object s in source) builder.AppendFormat("{0}{1}", s, separator);

        // The trailing separator is cut off, so ["a","b"] with "," builds "a,b," and returns
        // "a,b"; an empty source returns "".
        return builder.Length == 0 ? "" : builder.ToString(0, builder.Length - (separator ?? "").Length);
    }

    /// <summary>
    /// 枚举类型转换为以指定分隔符分开的字符串
    /// </summary>
    /// <param name="source"></param>
    /// <param name="separator">分隔符,如,</param>
    /// <param name="ignore">值为空是否忽略,默认不忽略</param>
    /// <returns></returns>
    public static string Join(this IEnumerable list, string separator, bool ignore)
    {
        StringBuilder old = new StringBuilder();
        foreach (object item in list)
        {
            // Only null items are skipped, and only when ignore is true; empty strings are always
            // kept. For [1, null, 2] with "," this gives "1,2" when ignoring and "1,,2" otherwise.
            if ((item != null) || !ignore)
            {
                old.AppendFormat("{0}{1}", item, separator);
            }
        }
        if (old.Length != 0)
        {
            old.Length -= (separator ?? "").Length;
        }
        return old.ToString();
    }

    /// <summary>
    ///  枚举类型转换为以指定分隔符分开的字符串, use join(,,,)
    /// </summary>
    /// <param name="source"></param>
    /// <param name="separator">分隔符,如,</param>
    /// <param name="ignore">值为空是否忽略,默认不忽略</param>
    /// <param name="leftPart">左包裹</param>
    /// <param name="rightPart">右包裹</param>
    /// <returns></returns>
    public static string Join(this IEnumerable list, string separator, bool ignore, string leftPart, string rightPart)
    {
        StringBuilder old = new StringBuilder();
        foreach (object item in list)
        {
            if ((item != null) || !ignore)
            {
                // Each kept item is written as leftPart, item, rightPart, separator, so ["a","b"]
                // with ",", "'" and "'" becomes "'a','b'" once the last separator is cut.
                old.AppendFormat("{2}{0}{3}{1}", item, separator, leftPart, rightPart);
            }
        }
        if (old.Length != 0)
        {
            old.Length -= (separator ?? "").Length;
        }
        return old.ToString();
    }
    /// <summary>
    /// 遍历判断每个值是否存在于另一个集合中，不存在返回false
    /// </summary>
    /// <param name="list"></param>
    /// <param name="newList"></param>
    /// <returns></returns>
    public static bool Compare(this IEnumerable list, IEnumerable newList)
    {
        // Checks only one direction: every item of list must occur in newList by default equality.
        // Duplicates are not counted, and an empty list returns true.
        foreach (object item in list)
        {
            // newList is enumerated again for each item of list.
            if (!newList.Cast<object>().Contains(item))
            {
                return false;
            }
        }
        return true;
    }


    /// <summary> 
    /// 将集合使用 ,进行分割，转换为string 
    /// </summary> 
    /// <param name="s"></param> 
    /// <returns></returns> 
    public static string ToDelimitedString(this IEnumerable s)
    {
        return ToDelimitedString(s, ",", string.Empty);
    }

    /// <summary>
    /// 将集合使用指定的分隔符进行分割，转换为string
    /// </summary>
    /// <param name="s">集合</param> 
    /// <param name="vDelimeter">分隔符</param> 
    /// <returns></returns> 
    public static string ToDelimitedString(this IEnumerable s, string vDelimeter)
    {
        return ToDelimitedString(s, vDelimeter, string.Empty);
    }

    public static string ToDelimitedStringQuote(this IEnumerable s, string Quotation)
    {
        return ToDelimitedString(s, ",", Quotation);
    }

    /// <summary>
    /// 将集合使用指定的分隔符进行分割，并添加引用符，转换为string
    /// </summary>
    /// <param name="s">集合</param> 
    /// <param name="vDelimeter">分隔符</param> 
    /// <param name="Quotation">引用符</param> 
    /// <returns></returns> 
    public static string ToDelimitedString(this IEnumerable s, string Delimeter, string Quotation)
    {
        StringBuilder vStringBuilder = new StringBuilder();
        foreach (object o in s)
            vStringBuilder.AppendFormat("{1}{0}{1}{2}", o, Quotation, Delimeter);
        if (vStringBuilder.Length > 0)
            vStringBuilder.Remove(vStringBuilder.Length - Delimeter.Length, Delimeter.Length);
        return vStringBuilder.ToString();
    }



    public static List<T> ToList<T>(this IEnumerable source)
    {
        List<T> list = new List<T>();
        foreach (var item in source)
        {
            // Each item is cast directly to T, so an item of another type throws
            // InvalidCastException.
            list.Add((T)item);
        }
        return list;
    }




    /// <summary>
    /// 通过条件选择器，将枚举类型  强制转换为 指定的TEntity类型枚举
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <typeparam name="TResult"></typeparam>
    /// <param name="source">需要转换的枚举类型</param>
    /// <param name="selector">每个值的选择器；选择特定类型的枚举可以直接使用 .Select(item=>item);
    /// </param>
    /// <returns></returns>
    public static IEnumerable<TResult> Select<TEntity, TResult>(this IEnumerable source, Func<TEntity, TResult> selector)
    {

        // The loop variable casts each item to TEntity, and because of yield return nothing runs
        // until the result is enumerated.
        foreach (TEntity t in source)
        {
            yield return selector(t);
        }
    }




    public static Dictionary<TKey, TValue> ToDictionary<TEntity, TKey, TValue>(this IEnumerable source, Func<TEntity, TKey> keySelector, Func<TEntity, TValue> valueSelector)
    {

        Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();
        foreach (var entity in source)
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so keySelector must give
            // distinct keys.
            dictionary.Add(keySelector((TEntity)entity), valueSelector((TEntity)entity));
        }

        return dictionary;
    }




    /// <summary>
    /// 增加新元素到集合中
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="objects"></param>
    /// <returns></returns>
    public static List<T> Add<T>(this List<T> list, params T[] items)
    {
        // Mutates and returns the same list so that calls can be chained.
        list.AddRange(items);

        return list;
    }







    /// <summary>
    /// 遍历集合中满足条件的数据，并返回此数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="source"></param>
    /// <param name="action"></param>
    public static T ForEachWhere<T>(this IEnumerable<T> source, Func<T, bool> action)
    {
        foreach (T item in source)
        {
            if (action(item))
            {
                // Returns the first item for which the predicate is true and stops there; if none
                // matches, default(T) is returned, so a matching null or zero looks the same as no
                // match.
                return item;
            }
        }
        return default(T);
    }


    public static T ForEachWhere<T>(this IEnumerable source, Func<T, bool> action)
    {
        foreach (T item in source)
        {
            // Same first-match search over a non-generic sequence, with each item cast to T.
            if (action(item)) return item;
        }

        return default(T);
    }



    /// <summary>
    /// 遍历通用列表，应用于集合类型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="source"></param>
    /// <param name="action"></param>
    public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (T item in source)
        {
            // Runs the action eagerly over every item. Returning the source itself means a lazy
            // query is enumerated again by whatever the caller does next.
            action(item);
        }

        return source;
    }

    /// <summary>
    /// 遍历弱类型集合
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="source"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerable ForEach<T>(this IEnumerable source, Action<T> action)
    {
        foreach (T item in source)
        {
            // Non-generic variant: each item is cast to T before the action runs, and the original
            // sequence is returned.
            action(item);
        }

        return source;
    }



    /// <summary>
    /// 根据键获取数据并返回指定类型的默认值
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <typeparam name="TResult"></typeparam>
    /// <param name="dic"></param>
    /// <param name="key">键</param>
    /// <param name="ifNot">指定默认类型</param>
    /// <returns></returns>
    public static TValue GetIf<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key, TValue ifNot)
    {
        // When the key is absent, the caller's fallback is returned instead of letting the indexer
        // throw KeyNotFoundException.
        return dic.ContainsKey(key) ? dic[key] : ifNot;
    }


    /// <summary>
    /// 根据键获取数据，没有时返回默认值（引用类型为null）
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <typeparam name="TResult"></typeparam>
    /// <param name="dic"></param>
    /// <param name="key">键</param>
    /// <param name="ifNot">指定默认类型</param>
    /// <returns></returns>
    public static TValue GetIf<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key)
    {
        // A missing key gives default(TValue): null for reference types and zero for numbers.
        return dic.ContainsKey(key) ? dic[key] : default(TValue);
    }




    /// <summary>
    /// 获取序列o1中首次出现序列o2的位置,如果未找到返回-1
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="o1">序列o1</param>
    /// <param name="o2">序列o2</param>
    /// <returns></returns>
    public static int IndexOf<T>(this T[] source, T[] subs)
    {
        int index = -1;
        //计算长度差
        int n = source.Length - subs.Length;
        //创建实验数组
        T[] temo = new T[subs.Length];
        // Slides a window of subs.Length over source. For [1,2,3,2,3] and [2,3], n is 3, i=0
        // copies [1,2] (no match) and i=1 copies [2,3] (match), so the result is 1.
        for (int i = 0; i <= n; i++)
        {
            //分离出实验数组,与目标数组对比,如果相等就将目标数组的序列加到返回对象中
            Array.Copy(source, i, temo, 0, subs.Length);
            // If subs is longer than source, n is negative, the loop never runs and -1 is
            // returned; an empty subs matches at 0.
            if (temo.SequenceEqual(subs))
            {
                index = i;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// 获取序列o1中首次出现原子项o2的位置,如果未找到返回-1
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="source"></param>
    /// <param name="sub"></param>
    /// <returns></returns>
    public static int IndexOf<T>(this T[] source, T sub)
    {
        int index = -1;
        int n = source.Length;
        //创建实验数组
        T[] temo = new T[1];
        for (int i = 0; i < n; i++)
        {
            //分离出实验数组,与目标数组对比,如果相等就将目标数组的序列加到返回对象中
            Array.Copy(source, i, temo, 0, 1);
            // Each element is copied into a one-item array and tested with Compare, which uses
            // default equality; the first matching index is returned.
            if (temo.Compare(new T[] { sub }))
            {
                index = i;
                break;
            }
        }
        return index;
    }

    public static string StringJoin(this IEnumerable<string> source, string separator)
    {
        // Null elements become empty text inside string.Join.
        return string.Join(separator, source);
    }

    /// <summary>
    /// 数组为null或空时返回只含ifEmpty的数组
    /// </summary>
    public static T[] IfNullOrEmpty<T>(this T[] source, T ifEmpty)
    {
        // A null or empty array is replaced by a new one-element array holding ifEmpty.
        return source == null || source.Length == 0 ? new T[] { ifEmpty } : source;
    }

    public static T[] IfNullOrEmpty<T>(this T[] source, T[] ifEmpty)
    {
        return source == null || source.Length == 0 ? ifEmpty : source;
    }

    /// <summary>
    /// 第一个元素，没有时为默认值
    /// </summary>
    public static T val<T>(this T[] source)
    {
        // Returns the first element, or default(T) when the array is null or empty.
        return source == null || source.Length == 0 ? default(T) : source[0];
    }

    /// <summary>
    /// 第index个元素，没有时取第defaultIndex个，都没有时为默认值
    /// </summary>
    public static T val<T>(this T[] source, int index, int defaultIndex)
    {
        if (source == null) return default(T);
        // index is tried first and defaultIndex only when index is out of range: for a three-item
        // array, index 5 with defaultIndex 0 returns the first item.
        if (index >= 0 && index < source.Length) return source[index];
        return defaultIndex >= 0 && defaultIndex < source.Length ? source[defaultIndex] : default(T);
    }

    /// <summary>
    /// 项在数组中的位置，没有为-1
    /// </summary>
    public static int IndexItem(this string[] items, string item)
    {
        // Array.IndexOf uses default string equality, so the match is case-sensitive.
        return Array.IndexOf(items, item);
    }

    /// <summary>
    /// 追加一项，checkExists为true时已存在（按ignoreCase比较）就不再追加
    /// </summary>
    public static List<string> Add(this string[] items, object newItem, bool checkExists, params bool[] ignoreCase)
    {
        // Works on a new list, so the caller's array is left unchanged.
        var list = new List<string>(items);
        var item = newItem == null ? "" : newItem.ToString();
        // Only the first ignoreCase flag is read; when none are passed the empty array becomes
        // [false], so ordinal case-sensitive comparison is used.
        var comparer = ignoreCase.IfNullOrEmpty(false).val(0, 0) ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
        // With checkExists true and ignoreCase true, adding "a" to ["A"] finds a match and appends
        // nothing.
        if (!checkExists || !list.Contains(item, comparer)) list.Add(item);
        return list;
    }

    public static int[] ParseToInt(this string[] source)
    {
        // int.Parse throws FormatException for any non-numeric string.
        return source.Select(s => int.Parse(s)).ToArray();
    }

    /// <summary>
    /// 数量与长度左右调换自动识别：小的在前
    /// </summary>
    public static int[] SortAscending(this int[] source)
    {
        // Returns a new ascending array and leaves source unchanged, so [5,2] becomes [2,5].
        return source.OrderBy(i => i).ToArray();
    }

    /// <summary>
    /// null 或没有元素
    /// </summary>
    public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
    {
        // Any() may start enumerating a lazy source.
        return source == null || !source.Any();
    }
}
