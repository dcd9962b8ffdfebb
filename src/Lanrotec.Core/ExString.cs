using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using System.Web;

/// <summary>
/// 字符串助手
/// </summary>
public static partial class ExString
{

    #region 空值处理

    /// <summary>
    /// 如果是Null或Empty就转换为其它对象值，否则,还保持原样
    /// </summary>
    /// <param name="str"></param>
    /// <param name="ifNullOrEmpty"></param>
    /// <returns></returns>
    public static string IfNullOrEmpty(this string str, object ifNullOrEmpty)
    {
        // A null or empty str yields ifNullOrEmpty as text. A null ifNullOrEmpty goes through
        // ToNullStr, so the result is a string in either case.
        return str.IsEmpty() ? ifNullOrEmpty.ToNullStr() : str;
    }

    #endregion

    #region 拆分截取追加删除

    /// <summary>
    /// 支持使用ignoreEmpty选项
    /// </summary>
    /// <param name="str"></param>
    /// <param name="separator"></param>
    /// <param name="ignoreEmpty"></param>
    /// <returns></returns>
    public static List<string> Split(this string str, string separator, bool ignoreEmpty)
    {
        return str.Split(separator, ignoreEmpty, 0);
    }

    /// <summary>
    /// Each item is written after a copy of the separator, and the leading copy is removed at the
    /// end. For example, ("-", 1, null, "x") gives "1--x", because a null item becomes an empty
    /// string.
    /// </summary>
    public static string Join(string separator, params object[] args)
    {
        StringBuilder sb = new StringBuilder();
        foreach (var o in args)
        {
            sb.Append(separator).Append(o.ToNullStr());
        }
        // With no args the builder stays empty and nothing is removed, so the result is "".
        if (sb.Length != 0) sb.Remove(0, separator.Length);
        return sb.ToNullStr();
    }

    /// <summary> 按字节数从左截取 譬如 abc啊 (3)--> abc。str为 123@abc，用left(3)就会出错 [中文用双字节计算长度]</summary>
    ///<param name="str">从右计数</param>
    /// <param name="byteCount"></param>
    /// <param name="ellipsis">截取后显示的文本内容，默认为空</param>
    /// <returns></returns>
    public static string LeftByte(this string str, int byteCount, params string[] ellipsis)
    {
        string retStr = "";
        // A null or empty str, or a byteCount of zero or less, returns "" with no ellipsis.
        if (str == null || str.Length == 0 || byteCount <= 0) return "";
        UnicodeEncoding unicode = new System.Text.UnicodeEncoding();

        byte[] tempStr = unicode.GetBytes(str);
        // Converting from UTF-16 to Encoding.Default decides byte widths, so a character takes as
        // many bytes as the current code page gives it.
        byte[] tempStr1 = System.Text.Encoding.Convert(unicode, System.Text.Encoding.Default, tempStr);

        // Copies the bytes of the longest run of whole characters that fits in byteCount, so a
        // character is never cut in half. A byteCount larger than the text keeps it whole.
        int count = 0;
        for (int n = 1, bytes; n <= str.Length && (bytes = System.Text.Encoding.Default.GetByteCount(str.Substring(0, n))) <= byteCount; n++)
            if (!char.IsHighSurrogate(str[n - 1])) count = bytes;
        byte[] tempStr2 = new byte[count];
        Array.Copy(tempStr1, 0, tempStr2, 0, count);
        for (int i = 0; i < tempStr2.Length; i++)
        {
            // Byte 63 is '?', the marker the conversion leaves for an unmappable character, unless
            // str itself has a '?' there.
            if (tempStr2[i] == 63 && str[System.Text.Encoding.Default.GetCharCount(tempStr2, 0, i)] != '?')
            {
                retStr = System.Text.Encoding.Default.GetString(tempStr2, 0, i);
                break;
            }
            else
            {
                retStr = System.Text.Encoding.Default.GetString(tempStr2, 0, tempStr2.Length);
            }
        }
        // The ellipsis is added only when the cut text differs in length from str.
        // ellipsis.val().IsEmpty("") turns an empty params array into "".
        if(str.Length!=retStr.Length) retStr+= ellipsis.val().IsEmpty("");
        return retStr;
    }

    /// <summary> 按Unicode编码截取 譬如 abc啊 (3)--> abc啊 </summary>
    /// <param name="str">从右计数</param>
    /// <param name="length"></param>
    /// <param name="ellipsis">截取后显示的文本内容，默认为空</param>
    /// <returns></returns>
    public static string Left(this string str, int length ,params string[] ellipsis)
    {
        // Length counts UTF-16 chars, so "abc啊".Left(3) gives "abc". If length is not below
        // str.Length, str comes back with no ellipsis.
        return str.Length <= length ? str : str.Substring(0, length) + ellipsis.val().IsEmpty("");
    }

    /// <summary> 从右截取 </summary>
    /// <param name="str">从右计数</param>
    /// <param name="length"></param>
    /// <returns></returns>
    public static string Right(this string str, int length)
    {
        // Keeps the last length chars. A length equal to or above str.Length returns str
        // unchanged.
        return str.Length <= length ? str : str.Sub(str.Length - length);
    }
    /// <summary>
    /// 使用set的开头 超过部分将会被修剪掉
    /// </summary>
    /// <param name="str"></param>
    /// <param name="wipeStr"></param>
    /// <returns></returns>
    public static string TrimStart(this string str, string wipeStr)
    {
        // wipeStr is treated as a set of characters, not as a prefix. Any run of those characters
        // is removed, in any order.
        return str.TrimStart(wipeStr.ToCharArray());
    }
    /// <summary>
    /// 使用set的刹尾 超过部分将会被修剪掉
    /// </summary>
    /// <param name="str"></param>
    /// <param name="wipeStr"></param>
    /// <returns></returns>
    public static string TrimEnd(this string str, string wipeStr)
    {
        // wipeStr is treated as a character set, as in TrimStart.
        return str.TrimEnd(wipeStr.ToCharArray());
    }

    public static string format(this string format, params object[] args)
    {
        return string.Format(format, args);
    }
    #endregion

    #region 判断

    /// <summary>
    ///  判断字符串或对象为非空(string.Empty,"",null)
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static bool NotEmpty(this object obj, params bool[] trim)
    {
        return !obj.IsEmpty(trim);
    }

    /// <summary>
    /// 判断字符串或对象为空(string.Empty,"",null)
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="trim">是否区分处理空格
    /// true：取Trim以后的字符串再判断
    /// false:直接判断字符串，默认为false
    ///</param>
    /// <returns></returns>
    public static bool IsEmpty(this object obj, params bool[] trim)
    {
        var str = obj.ToNullStr();
        return (trim.IfNullOrEmpty(false).val(0,0) ? str.Trim() : str)
            .Equals(string.Empty, StringComparison.Ordinal);
    }

        /// <summary>
    /// 判断字符串为空(string.Empty,"",null)
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="trim">是否区分处理空格
    /// true：取Trim以后的字符串再判断
    /// false:直接判断字符串，默认为false
    ///</param>
    /// <returns></returns>
    public static string IsEmpty(this object obj, string strOnEmpty, params bool[] trim)
    {
        // A non-empty value comes back through Convert.ToString. Otherwise strOnEmpty comes back,
        // even when obj is null.
        return obj.IsEmpty(trim) ? strOnEmpty : Convert.ToString(obj);
    }
    #endregion

    #region 替换

    #region 替换空

    public static string ReplaceNullToEmpty(object obj)
    {
        return ReplaceNullToStr(obj, string.Empty);
    }


    /// <summary>
    /// 替换字符串的空值为指定字符串
    /// </summary>
    /// <param name="value"></param>
    /// <param name="replacement"></param>
    /// <returns></returns>
    public static string ReplaceNullToStr(object value, string replacement)
    {
        // A non-null value comes back as its ToString, so DBNull gives its own text and not the
        // replacement.
        return value == null ? replacement : value.ToString();
    }

    #endregion

    #region 替换html

    /// <summary>
    /// 替换字符串的html关键字。
    /// 注意：如果对象已经是Html输出被编码过，则无需再编码，
    /// 编码扩起来只是按原样显示，速度慢
    /// </summary>
    /// <param name="str"></param>
    /// <param name="turnEsc">通过空格指定转义的字符，范围从 A 到 Z 与 0 到 9 的字母数字字符，
    /// 以及以 ASCII 和 Unicode 字符集通过数字指定的其他所有字符
    /// 遇到的格式：
    /// 'I want to escape control character (anything outside the range A to Z, a to z, 0 to 9) ASCII ! Unicode
    /// </param>
    /// <returns></returns>
    public static string ToHtml(this string str, params char[] turnEsc)
    {
        // Starts with twice the input length as capacity. Entities make most escaped characters
        // longer than that.
        StringBuilder sb = new StringBuilder(str.Length * 2);
        foreach (var c in str.ToCharArray())
        {
            if ((!c.In(turnEsc) && !c.In('<', '>', '&', '"', '\'') && c >= 0x20 && c <= 0x7e) || c.In(' ', '\t', '\n'))
            {
                sb.Append(c.ToString());
                continue;
            }
            sb.AppendFormat("&#{0};",(int)c);
        }
        return sb.ToString();
    }

    #endregion

    #endregion

    #region 字符串运算

    #region remove

    /// <summary>
    /// 移除子字符串
    /// </summary>
    /// <param name="str"></param>
    /// <param name="wipeSubStrings">要替换的子字符串，这里可以是一个，也可以是用"||"分割的多个子字符串</param>
    /// <param name="split">所有字符串中间的分割符</param>
    /// <param name="ignoreCase">是否忽略大小写查找</param>
    /// <returns></returns>
    public static string RemoveSubString(this string str,
        object wipeSubStrings, string split, params bool[] ignoreCase)
    {
        // After the items are removed, separators left at either end are trimmed.
        return str.Remove(wipeSubStrings, split, ignoreCase)
            .WipeSpilthSplit(split);
    }

    /// <summary>
    /// 移除尾头的分隔符
    /// </summary>
    /// <param name="str"></param>
    /// <param name="split"></param>
    /// <returns></returns>
    public static string WipeSpilthSplit(this string str, string split)
    {
        // split is trimmed as a character set, so with a split of "||" every leading and trailing
        // '|' goes.
        return str.TrimEnd(split).TrimStart(split);
    }

    #endregion

    #region add

    /// <summary>  添加子字符串 </summary>
    /// <param name="str">父字符串</param>
    /// <param name="newItem">待添加的字符串项</param>
    /// <param name="split">父字符串项的分割符</param>
    /// <param name="checkExists">是否检查已存在</param>
    /// <param name="ignoreCase">忽略大小写</param>
    public static string AddSubString(this string str,
        object newItem, string split, bool checkExists, params bool[] ignoreCase)
    {
        var strClear = str.AddSubStringWithoutCheck(newItem, split, ignoreCase);
        var items = str.Split(split);
        // Returns the new string when newItem is added to the items (with checkExists, only when it
        // is not among them yet). Otherwise str is returned unchanged.
        return items.Add(newItem, checkExists, ignoreCase).Count > items.Length
            ? strClear
            : str;
    }

    public static string AddSubString(this string str,
        object newItem, string split, params bool[] ignoreCase)
    {
        return str.AddSubStringWithoutCheck(newItem, split, ignoreCase);
    }
    #endregion
    #endregion

    #region 包含


    /// <summary>
    /// 判断原字符串是否包含子字符串
    /// </summary>
    /// <param name="subString">子字符串</param>
    /// <param name="str">原字符串</param>
    /// <param name="split">分割符</param>
    /// <param name="ignoreCase">忽略大小写</param>
    /// <returns></returns>
    public static bool InStr(this object subString, object str,
        string split, params bool[] ignoreCase)
    {
        var instr = str.InsteadSplit(split);
        var sub = subString.InsteadSplit(split);
        return instr.Contains(sub, ignoreCase);
    }

    /// <summary>
    /// 判断一个子字符串是否属于指定字符串的数组（使用指定分割符分割）中
    /// </summary>
    /// <param name="subString">子字符串</param>
    /// <param name="str">包含子字符串的原字符串</param>
    /// <param name="split">切割符</param>
    /// <param name="ignoreCase">忽略大小写</param>
    /// <returns></returns>
    public static bool InStr(this string subString, string str, string split, params bool[] ignoreCase)
    {
        return str.IndexOfBySplit(subString, split, ignoreCase.val() ) > -1;

    }
    /// <summary>
    /// 找到一个切片（原字符串被分割成的某段字符片断）的位置
    /// 如果该子字符串在切片中不存在，那么返回-1
    /// </summary>
    /// <param name="str">原字符串</param>
    /// <param name="subString">原字符串中的子数据单位字符串</param>
    /// <param name="split">切割符</param>
    /// <param name="ignoreCase">忽略大小写</param>
    /// <returns></returns>
    public static int IndexOfBySplit(this string str, string subString, 
        string split, params bool[] ignoreCase)
    {
        // The split into items happens only after a plain substring test passes. Text that appears
        // nowhere returns -1 early.
        return str.Contains(subString, ignoreCase) ? str.Split(split).IndexItem(subString)
            :-1;

    }
    /// <summary>
    /// 从源字符串中查找子字符串，并返回子字符串所在源字符串中的位置
    /// </summary>
    /// <param name="str">源字符串</param>
    /// <param name="substring">待查子字符串</param>
    /// <param name="findTime">当findTime不为1的时候，进行子字符串的递归查找
    /// ,findTime>0是从前往后查找第findTime次
    /// ,findTime<0是从后往前查找第findTime次 </param>
    /// <returns></returns>
    public static int IndexOfBySplit(this string str, string substring, int findTime)
    {
        return str.IndexOfBySplitRecursive(substring, findTime);
    }




    #endregion

    #region 秘术

    /// <summary>
    /// 产生随机数
    /// 当设置为(1,10)时，可给出长度与数量，左右调换会自动识别，
    /// 少于两个参数自动给出默认验证码长度与数量
    /// </summary>
    /// <param name="length">数量与长度</param>
    /// <returns></returns>
    public static string RandomStr(params int[] length)
    {
        // "1,10" is the default count and range used when no lengths are given. Its second number
        // also fixes how many leading characters use the narrow range.
        string maxStr = "1,10";
        string fulltext = "";
        length = length.IfNullOrEmpty(maxStr.Split(',').ParseToInt());
        if (length.Length < 2)
        {
            length = new int[]{length[0], length[0]}.SortAscending();
        }
        int listCount, maxID, maxLength, minMaxID;
        Random random = new Random();

        listCount = length[0];
        // Random.Next excludes its upper bound, so the +1 makes length[1] itself reachable.
        maxID = length[1]+1;
        minMaxID = 60;
        // maxLength is 10 here. The first 10 characters draw from 1..length[1], and later ones
        // draw from 0..59.
        maxLength = maxStr.Split(',')[1].ToInt(5);

        string[][] myary = new string[][]{
			new string[]{"0", "1", "2", "3", "4", "5", "6", "7", "8", "9"},
			new string[]{"A", "B", "C", "D", "E", "F", "G", "H", "I", "J","K", "L", "M", "N", "O", "P",
				"Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z"},
			new string[]{"a", "b", "c", "d", "e", "f", "g", "h", "i", "j","k", "l", "m", "n", "o", "p",
				"q", "r", "s", "t", "u", "v", "w", "x", "y", "z"}
		};
        int repNum, repMaxID, repMinID, typeID;
        for (int i = 0; i < listCount; i++)
        {
            if (i < maxLength)
            {
                repMaxID = maxID;
                repMinID = 1;
            }
            else
            {
                repMaxID = minMaxID;
                repMinID = 0;
            }
            // Draws map as follows: 0–19 to digits, 20–39 to upper case and 40–59 to lower case.
            // Each index is taken modulo the table size, so 0–19 over ten digits gives each digit
            // twice.
            int newDataInt = random.Next(repMinID, repMaxID);
            if (newDataInt > 39)
            {
                typeID = 2;
                repNum = newDataInt - 40;
            }
            else
                if (newDataInt > 19)
                {
                    typeID = 1;
                    repNum = newDataInt - 20;
                }
                else
                {
                    typeID = 0;
                    repNum = newDataInt;
                }
            // Example: RandomStr(16,16) draws its first 10 values from 1..16, which can only give
            // digits. Its last 6 values span the whole 0..59 range.
            fulltext += myary[typeID][repNum % myary[typeID].Length];
        }

        return fulltext;

    }

    /// <summary>
    /// 字符串原样分割挤压
    /// </summary>
    /// <param name="subString">分割单元</param>
    /// <param name="count">最少分割数量</param>
    /// <param name="split">分割符</param>
    /// <returns>示例:"aa".Replicate(3,","),得到aa,aa,aa</returns>
    public static string Replicate(this string subString, int count, string split)
    {
        return subString.Replicate(count, 0, split);
    }

    /// <summary>
    /// 字符串原样分割挤压
    /// </summary>
    /// <param name="subString">分割单元</param>
    /// <param name="count">最少分割数量</param>
    /// <returns>示例:"aa".Replicate(3),得到aaaaaa</returns>
    public static string Replicate(this string subString, int count)
    {
        return subString.Replicate(count, 0);
    }

    /// <summary>
    /// 产生带有随机数的请求字符串
    /// 如： http://localhost:8889/t12.aspx
    /// ?handler=h56.ashx
    /// &deep=5665454545454554
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static string BuildRandomUrl(this string url)
    {
        // Puts a 16-character random value in the "deep" query parameter, so each call yields a
        // different URL.
        return url.FormateUrlQuery("deep", ExString.RandomStr(16, 16));
    }

    /// <summary>
    /// 转换.NET友好错误信息为用户友好信息
    /// </summary>
    /// <param name="msg">错误信息</param>
    /// <returns></returns>
    public static string ConvertErrorMessage(this string msg)
    {
        const string ERROR_MESSAGE = "转换.NET错误信息为用户友好信息出现错误!";
        try
        {
            if (msg == null)
            {
                msg = "";
            }
            // A period followed by whitespace becomes ").", and the text is then cut at the first
            // 。，！!:; mark. For example, "Failed: bad id" gives "Failed". Regex.Split always
            // returns at least one element, so [0] exists even for "".
            return Regex.Split(Regex.Replace(msg, @"\.(\s)+", ").", RegexOptions.IgnoreCase), @"[。，！!:;]",
                               RegexOptions.IgnoreCase)[0];
        }
        catch (Exception ex)
        {
            // Any exception from the regex work returns this fixed message, not the input.
            return ERROR_MESSAGE;
        }
    }
    #endregion
}
