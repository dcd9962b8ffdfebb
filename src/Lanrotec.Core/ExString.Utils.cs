/*
 * Gives ExString its joining, null and empty checks, delimited-list lookup, JS escaping, zero
 * padding and string-array splitting, padding and de-duplication helpers. Most overloads only fill
 * in defaults and pass on to one worker. The Join overloads end in Join(s, Delimeter, Quotation),
 * the string-list InArray overloads split through SplitString and then scan with InArray(string,
 * string[], bool), and the SplitString overloads build on SplitString(string, string) before
 * PadStringArray or DistinctStringArray. The only shared state is the set of static Type fields in
 * Utils, which its static constructor fills once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using Lanrotec.Core;
using Lanrotec.Core.String;

/// <summary>
/// 字符串助手
/// </summary>
public static partial class ExString
{
    #region 链接

    /// <summary>
    /// 将集合用vDelimeter做间隔符并连接起来
    /// </summary>
    public static string Join(IEnumerable s)
    {
        // The delimiter is StringHelper.res.Comma, and the items are not quoted because Quotation
        // is string.Empty.
        return Join(s, StringHelper.res.Comma);
    }

    /// <summary>
    /// 将集合用delimeter做间隔符并连接起来
    /// </summary>
    public static string Join(IEnumerable s, string vDelimeter)
    {
        return Join(s, vDelimeter, string.Empty);
    }

    /// <summary>
    /// 将集合用vDelimeter做间隔符并连接起来，并加quot做引号
    /// </summary>
    public static string JoinQuot(IEnumerable s, string Quotation)
    {
        return Join(s, StringHelper.res.Comma, Quotation);
    }

    /// <summary>
    /// 将集合用vDelimeter做间隔符并连接起来，并加quot做引号
    /// </summary>
    public static string Join(IEnumerable s, string Delimeter, string Quotation)
    {
        // A null collection gives an empty string rather than throwing. An empty collection also
        // gives an empty string, because nothing is ever appended.
        if (s == null) return string.Empty;
        StringBuilder builder = new StringBuilder();
        IEnumerator enumerator = s.GetEnumerator();
        // A null first item adds nothing, not even quotes, but the delimiter is still written
        // before the second item; later null items become Quotation + "" + Quotation. Example:
        // ["a","b"] with "," and "'" gives 'a','b'.
        if (enumerator.MoveNext() && enumerator.Current != null)
            builder.Append(Quotation + ToNullStr(enumerator.Current) + Quotation);
        while (enumerator.MoveNext())
        {
            builder.Append(Delimeter);
            builder.Append(Quotation + ToNullStr(enumerator.Current) + Quotation);
        }
        return builder.ToString();
    }

    #endregion
    #region 值类型转换操作

    /// <summary>
    /// Null becomes "". Any other value, DBNull.Value included, goes through its own ToString.
    /// </summary>
    public static string ToNullStr(this object value)
    {
        return value == null ? string.Empty : value.ToString();
    }

    public static bool NotNull(object value)
    {
        return !IsNull(value);
    }

    public static bool IsNull(object value)
    {
        // DBNull.Value counts as null, so database nulls pass the same test as C# nulls.
        return value == null || value == System.DBNull.Value;
    }
    #endregion
    #region 验证函数

    /// <summary>
    /// 验证非空
    /// 可以验证Trim
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static bool NotEmpty(string str, params bool[] trim)
    {
        // The bool[] argument does not fit IsEmpty(string, bool), so this binds to the object
        // overload IsEmpty(this object, params bool[]), which turns null into "". A null str
        // therefore gives false.
        return !IsEmpty(str, trim);
    }

    public static bool IsEmpty(string str, bool trim)
    {
        // Unlike IsEmpty(string), this overload needs a non-null str, because Trim and Equals are
        // called on it directly. With trim true, a string of only whitespace counts as empty.
        return (trim ? str.Trim() : str).Equals(string.Empty, StringComparison.Ordinal);
    }

    public static bool IsEmpty(string str)
    {
        // Only null and "" count as empty here; whitespace is not trimmed.
        return str == null || str.Equals(string.Empty);
    }

    #endregion
    #region 替换函数

    /// <summary>
    /// 替换字符串的空值为空字符串
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string ReplaceNullToEmpty(string str)
    {
        return ReplaceNullToStr(str, string.Empty);
    }

    /// <summary>
    /// 替换字符串的空值为指定字符串
    /// </summary>
    /// <param name="str"></param>
    /// <param name="replacement"></param>
    /// <returns></returns>
    public static string ReplaceNullToStr(string str, string replacement)
    {
        return str == null ? replacement : str.ToString();
    }


    /// <summary>
    /// 返回数据在分割的字符串中的位置，如没有找到返回-1
    /// </summary>
    public static int IndexOfWithSplit(string strWithSplit, string subString, string split)
    {
        // A null or empty list returns -1 before any concatenation happens.
        if (IsEmpty(strWithSplit)) return -1;
        // Both ends are wrapped in split so that only whole items match. Example: "a,bc,d" with
        // "bc" becomes ",a,bc,d," and ",bc," is found at 2, while "b" finds no match. The result
        // is a character index in the wrapped string, not an item number.
        if (!strWithSplit.EndsWith(split)) strWithSplit = strWithSplit + split;
        if (!strWithSplit.StartsWith(split)) strWithSplit = split + strWithSplit;
        return strWithSplit.IndexOf(split + subString + split);
    }

    #region Utils（部分转出并改自CommonHelper.Utils)

    /// <summary>JS字符串加转义符(解决前后的单引号问题)</summary>
    public static string ToJS(string str,params char[] turnEsc)
    {
        // The capacity str.Length * 2 is only a size hint; escaped chars take more room than that.
        // A null str throws here.
        System.Text.StringBuilder sb = new System.Text.StringBuilder(str.Length * 2);
        foreach (var c in str.ToCharArray())
        {
            // Printable ASCII (0x20 to 0x7e) is copied as-is unless it is listed in turnEsc; pass
            // '\'' or '"' to have quotes escaped. Space, tab and newline are always copied, even
            // when listed in turnEsc.
            if ((!c.In(turnEsc) && c >= 0x20 && c <= 0x7e) || c.In(' ', '\t', '\n'))
            {
                sb.Append(c.ToString());
                continue;
            }
            var t = "u" + ((int)c).IntToHex().ToLower().PadLeft(4, '0');
            // "\\{0}".format(t) already gives the finished text. AppendFormat then sees no braces
            // in it and appends it literally.
            sb.AppendFormat("\\{0}".format(t));
        }

        return sb.ToString();
    }

    



    /// <summary>
    /// 在源字符串(分割的字符串)数组中查找目标字符串
    /// </summary>
    /// <param name="substring">要查找的目标字符串</param>
    /// <param name="str">源字符串数组</param>
    /// <param name="split">分割符</param>
    /// <param name="ignoreCase">忽略大小写</param>
    /// <returns></returns>
    public static bool InStr(string substring, string str, string split, bool ignoreCase)
    {
        return IndexOf(substring, str, split, ignoreCase) > -1;
    }

    /// <summary>
    /// 在源字符串(分割的字符串)数组中查找目标字符串的位置编号
    /// </summary>
    /// <param name="substring">要查找的目标字符串</param>
    /// <param name="str">源字符串数组</param>
    /// <param name="split">分割符</param>
    /// <param name="ignoreCase">忽略大小写</param>
    /// <returns></returns>
    public static int IndexOf(string substring, string str, string split, bool ignoreCase)
    {
        // This returns the item number, not a character position. string.Compare with ignoreCase
        // makes "B" match "b", so "B" in "a,b,c" split by "," gives 1. A null str throws.
        string[] strarray = str.Split(split);
        for (int i = 0; i < strarray.Length; i++)
        {
            if (0 == string.Compare(strarray[i], substring, ignoreCase)) return i;
        }
        return -1;
    }

    /// <summary>
    /// 替换字符串数组
    /// </summary>
    /// <param name="input">要处理的字符串数组</param>
    /// <param name="oldSub">老子字符串</param>
    /// <param name="newSub">新子字符串</param>
    public static string[] Replace(string[] input, string oldSub, string newSub)
    {
        return Replace(input, oldSub, newSub, false);
    }

    /// <summary>
    /// 将字符串左补0到6位
    /// </summary>
    public static string ToHex(string val)
    {
        // Left-pads with "0" to six characters, so "ff" becomes "0000ff". A val longer than six
        // gets a negative repeat count, and RepeatString then returns "", which leaves val
        // unchanged.
        return ExString.RepeatString("0", 6 - val.Length) + val;
    }



    /// <summary>
    /// 根据重复次数得到重复后的字符串
    /// </summary>
    public static string RepeatString(string str, int repeatTime)
    {
        string s = str;
        str = string.Empty;
        // A repeatTime of zero or less skips the loop and returns "". Each pass concatenates,
        // which copies the whole string so far.
        for (int i = 0; i < repeatTime; i++)
        {
            str += s;
        }
        return str;
    }

    /// <summary>
    /// 得到字符串长度，一个汉字长度为2
    /// </summary>
    public static int GetStringLength(string str)
    {
        if (IsEmpty(str)) return 0;
        // ASCIIEncoding turns every non-ASCII char into '?' (byte 63), so each such char counts 2.
        // Example: "ab中" gives 1 + 1 + 2 = 4. A literal '?' in str also counts 2.
        System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
        int tempLen = 0;
        byte[] s = ascii.GetBytes(str);
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] == 63)
            {
                tempLen += 2;
            }
            else
            {
                tempLen += 1;
            }
        }
        return tempLen;
    }

    /// <summary>
    /// 测试strsearch是否在字符串数组stringarray中
    /// </summary>
    public static bool IsCompriseStr(string str, string stringarray, string strsplit)
    {
        return InArray(str, stringarray, strsplit);
    }

    /// <summary>
    /// 检查 字符串中某字符串的位置
    /// </summary>
    public static int GetInArrayID(string strSearch, string[] stringArray, bool caseInsensetive)
    {
        // Returns the first matching index, so for duplicates only the earliest position is
        // reported.
        for (int i = 0; i < stringArray.Length; i++)
        {
            if (string.Compare(strSearch, stringArray[i], caseInsensetive) == 0)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// 检查 字符串中某字符串的位置,区分大小写
    /// </summary>
    public static int GetInArrayID(string strSearch, string[] stringArray)
    {
        return GetInArrayID(strSearch, stringArray, false);
    }

    /// <summary>
    /// 检查 字符串是在数组中
    /// </summary>
    public static bool InArray(string strSearch, string[] stringArray, bool caseInsensetive)
    {
        for (int i = 0; i < stringArray.Length; i++)
        {
            if (string.Compare(strSearch, stringArray[i], caseInsensetive) == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 返回key是否在array中，区分大小写
    /// </summary>
    /// <param name="str">Request.QueryString["DomainID"]</param>
    /// <param name="stringarray">上一页所传过来的KeyList</param>
    /// <returns></returns>
    public static bool InArray(string str, string[] stringarray)
    {
        return InArray(str, stringarray, false);
    }

    /// <summary>
    /// 返回key是否在str中，区分大小写
    /// </summary>
    /// <param name="str">Request.QueryString["DomainID"]</param>
    /// <param name="stringarray">上一页所传过来的KeyList</param>
    /// <returns></returns>
    public static bool InArray(string str, string stringarray)
    {
        return InArray(str, stringarray, StringHelper.res.Comma);
    }

    /// <summary>
    /// 判断str是否在以strsplit分割的stringarray中，区分大小写
    /// </summary>
    /// <param name="str"></param>
    /// <param name="stringarray"></param>
    /// <param name="strsplit"></param>
    /// <returns></returns>
    public static bool InArray(string str, string stringarray, string strsplit)
    {
        return InArray(str, stringarray, strsplit, false);
    }

    /// <summary>
    /// 判断str是否在以strsplit分割的stringarray中
    /// </summary>
    /// <param name="str"></param>
    /// <param name="stringarray"></param>
    /// <param name="strsplit"></param>
    /// <param name="caseInsensetive">忽略大小写</param>
    /// <returns></returns>
    public static bool InArray(string str, string stringarray, string strsplit, bool caseInsensetive)
    {
        // The list is split with SplitString, so a null or empty stringarray gives an empty array
        // and the result is false. Example: "b" in "a,b" split by "," is true, and "B" is false
        // unless caseInsensetive is set.
        return InArray(str, SplitString(stringarray, strsplit), caseInsensetive);
    }




    /// <summary>
    /// 去掉字符串右边的空格
    /// </summary>
    public static string RTrim(string str)
    {
        // Only the space character is removed; tabs and other whitespace stay.
        return str.TrimEnd(" ".ToCharArray());
    }

    /// <summary>
    /// 判断字符串是否为null或空字符串
    /// </summary>
    public static bool StrIsNullOrEmpty(string str)
    {
        return str == null || str.Equals(string.Empty);
    }

    /// <summary>
    /// 用分割符把以分割符分割的字符串分割成字符串数组
    /// </summary>
    /// <param name="strContent"></param>
    /// <param name="strSplit"></param>
    public static string[] SplitString(string strContent, string strSplit)
    {
        // Null or "" gives a zero-length array instead of [""]. StringSplitOptions.None keeps
        // empty items, so "a,,b" gives ["a","","b"].
        return StrIsNullOrEmpty(strContent)
            ? new string[0]
            : strContent.Split(new string[] { strSplit }, StringSplitOptions.None);
    }

    /// <summary>
    /// 用分割符把以分割符分割的字符串重新分割成<paramref name="count"/>个数组
    /// 如果小于<paramref name="count"/>个则补足，超过<paramref name="count"/>个则去掉最后<paramref name="count"/>个以后的项
    /// </summary>
    /// <param name="strContent"></param>
    /// <param name="strSplit"></param>
    /// <param name="count"></param>
    public static string[] SplitString(string strContent, string strSplit, int count)
    {
        // Passing count as both the minimum and the maximum fixes the length exactly. Example:
        // "a,b" with count 3 gives ["a","b",null], and "a,b,c,d" with count 2 gives ["a","b"].
        return PadStringArray(SplitString(strContent, strSplit), count, count);
    }

    /// <summary>
    /// 以最小数量将字符串数组扩容到指定长度
    /// </summary>
    public static string[] PadStringArray(string[] strArray, int minLength, int maxLength)
    {
        // The length is clamped to [minLength, maxLength], and the maximum is checked last, so it
        // wins if minLength > maxLength. Example: 5 items, min 2, max 3 gives the first 3 items.
        int maxArray = strArray.Length;

        if (maxArray < minLength)
        {
            maxArray = minLength;
        }

        if (maxArray > maxLength)
        {
            maxArray = maxLength;
        }

        // Slots beyond the source items stay null; they are not filled with empty strings.
        string[] newArray = new string[maxArray];
        for (int i = 0; i < strArray.Length; i++)
        {
            if (i >= maxArray)
            {
                break;
            }
            newArray[i] = strArray[i];
        }
        return newArray;
    }

    /// <summary>
    /// 用分割符把以分割符分割的字符串分割成字符串数组
    /// 当<paramref name="ignoreRepeatItem"/>为false时，空字符串会被当成数组中的一个项留下 
    /// </summary>
    /// <param name="strContent"></param>
    /// <param name="strSplit"></param>
    /// <param name="maxElementLength">分割的数组元素最大数</param>
    /// <param name="ignoreRepeatItem">为true时，重复项会被删除不留</param>
    public static string[] SplitString(string strContent, string strSplit, bool ignoreRepeatItem, int maxElementLength)
    {
        // A minimum of 0 means the result is never padded, only capped at maxElementLength.
        return SplitString(strContent, strSplit, ignoreRepeatItem, 0, maxElementLength);
    }

    /// <summary>
    /// 用分割符把以分割符分割的字符串分割成字符串数组
    /// 如果得到的数组比minElementLength小，那么加好空字符串项到minElementLength 
    /// </summary>
    /// <param name="strContent"></param>
    /// <param name="strSplit"></param>
    /// <param name="ignoreRepeatItem"></param>
    /// <param name="minElementLength">分割的数组元素最小数</param>
    /// <param name="maxElementLength">分割的数组元素最大数</param>
    public static string[] SplitString(string strContent, string strSplit, bool ignoreRepeatItem, int minElementLength, int maxElementLength)
    {
        // Duplicates are removed before padding, so the padding counts only the distinct items.
        return PadStringArray(SplitString(strContent, strSplit, ignoreRepeatItem), minElementLength, maxElementLength);
    }

    /// <summary>
    /// 用分割符把以分割符分割的字符串重新分割成字符串数组，并去掉重复项
    /// </summary>
    /// <param name="strContent"></param>
    /// <param name="strSplit"></param>
    /// <param name="ignoreRepeatItem"></param>
    public static string[] SplitString(string strContent, string strSplit, bool ignoreRepeatItem)
    {
        // With ignoreRepeatItem, duplicates are removed with no length cut, because
        // DistinctStringArray(string[]) passes 0.
        return ignoreRepeatItem
            ? DistinctStringArray(SplitString(strContent, strSplit))
            : SplitString(strContent, strSplit);
    }

    /// <summary>
    /// 去掉字符串数组中重复项
    /// </summary>
    /// <param name="strArray"></param>
    /// <param name="maxElementLength">分割的数组元素最大数</param>
    public static string[] DistinctStringArray(string[] strArray, int maxElementLength)
    {
        string tmpString;
        if (strArray == null)
        {
            return null;
        }
        // StringCollection keeps the first-seen order, and its IndexOf compares case-sensitively
        // by linear scan, so the work grows with the square of the item count.
        StringCollection ht = new StringCollection();
        for (int i = 0; i < strArray.Length; i++)
        {
            tmpString = strArray[i];
            // A maxElementLength of 0 means no cut. The test measures length with GetStringLength,
            // so non-ASCII chars count 2, while the cut uses Substring, which counts chars and
            // keeps an item shorter than maxElementLength chars whole.
            if (maxElementLength != 0 && GetStringLength(tmpString) > maxElementLength)
            {
                tmpString = tmpString.Substring(0, Math.Min(maxElementLength, tmpString.Length));
            }
            // Duplicates are checked after the cut, so items that share a prefix can merge.
            // Example: ["abcd","abce"] with maxElementLength 3 gives ["abc"].
            if (ht.IndexOf(tmpString) == -1)
            {
                ht.Add(tmpString);
            }
        }
        string[] retVal = new string[ht.Count];
        for (int i = 0; i < retVal.Length; i++)
        {
            retVal[i] = ht[i];
        }
        return retVal;
    }

    /// <summary>
    /// 去掉字符串数组中重复项
    /// </summary>
    /// <param name="strArray"></param>
    public static string[] DistinctStringArray(string[] strArray)
    {
        return DistinctStringArray(strArray, 0);
    }
    #endregion
    #endregion
}
namespace Newtonsoft.Json.Utilities
{
    /// <summary>
    /// Holds Type objects for Guid, DateTime and their Nullable forms in public static fields, so
    /// callers can compare types against them.
    /// </summary>
    public static class Utils
    {

        public static Type GuidType;
        public static Type GuidNullableType;
        public static Type DateTimeType;
        public static Type DateTimeNullableType;

        /// <summary>
        /// The static constructor runs once before the first access to Utils, so the fields are set
        /// before any caller reads them.
        /// </summary>
        static Utils()
        {
            GuidType = typeof(Guid);
            GuidNullableType = typeof(Nullable<Guid>);
            DateTimeType = typeof(DateTime);
            DateTimeNullableType = typeof(Nullable<DateTime>);
        }
    }
}
