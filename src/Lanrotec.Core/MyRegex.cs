/*
 * Checks strings against regular expressions, most of them taken from RegexSample, and offers
 * replace, tag-stripping and file-name helpers. A validator with an allowNull flag returns true at
 * once for a null or empty string when the flag is set, and otherwise tests the string against its
 * pattern. Each test builds a new Regex and reports whether any part of the input matches, so
 * whole-string matching depends on anchors inside each pattern.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Lanrotec.Core
{
    public class MyRegex
    {
        // 检测HTML中的无效字符
        public static Regex ReplaceInvalidHTML = new Regex(@"[\s\n?]", RegexOptions.Multiline | RegexOptions.Compiled);
        // 简单判断E-mail
        public static Regex EMail = new Regex(@"\w{1,}@\w{1,}\.\w{1,}", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public static bool IsMatch(string input, string pattern)
        {
            // Defaults to RegexOptions.Compiled; the three-argument form creates the Regex from
            // pattern and options on every call.
            return IsMatch(input, pattern, RegexOptions.Compiled);
        }
        public static bool IsMatch(string input, string pattern, RegexOptions options)
        {
            return new Regex(pattern, options).IsMatch(input);
        }
        public static bool IsMail(string mail, bool allowNull)
        {
            // With allowNull false, an empty string is still tested against the pattern, and a
            // null one reaches Regex.IsMatch, which throws ArgumentNullException; every validator
            // below that takes allowNull follows the same rule.
            if (allowNull && string.IsNullOrEmpty(mail))
                return true;
            return IsMatch(mail, RegexSample.MailPattern);
        }

        public static bool IsPhoneNumber(string number, bool allowNull)
        {
            if (allowNull && string.IsNullOrEmpty(number))
                return true;
            return IsMatch(number, RegexSample.TelephonePattern);
        }
        public static bool IsIDCard(string idCard, bool allowNull)
        {
            if (allowNull && string.IsNullOrEmpty(idCard))
                return true;
            return IsMatch(idCard, RegexSample.IDCardPattern);

        }
        public static bool IsPostalcode(string postalcode, bool allowNull)
        {
            if (allowNull && string.IsNullOrEmpty(postalcode))
                return true;
            return IsMatch(postalcode, RegexSample.PostalcodePattern);

        }
        public static bool IsChinese(string loginName, bool allowNull)
        {
            if (allowNull && string.IsNullOrEmpty(loginName))
                return true;
            return IsMatch(loginName, RegexSample.ChinesePattern);
        }
        public static bool IsDateTime(string dateTime, bool allowNull)
        {
            if (allowNull && string.IsNullOrEmpty(dateTime))
                return true;
            return IsMatch(dateTime, RegexSample.DateTimePattern);
        }
        public static bool IsNumber(string str, IntType intType, bool allowNull)
        {
            if (allowNull && string.IsNullOrEmpty(str))
                return true;
            // Starts from NumberPattern, so any IntType value the switch does not list is tested
            // the same way as IntType.Int.
            string pattern = RegexSample.NumberPattern;
            switch (intType)
            {
                case IntType.Int:
                    pattern = RegexSample.NumberPattern;
                    break;
                case IntType.Positive:
                    pattern = RegexSample.PositiveIntNumberPattern;
                    break;
                case IntType.PositiveAndZero:
                    pattern = RegexSample.PositiveIntNumberAndZeroPattern;
                    break;
                case IntType.Negative:
                    pattern = RegexSample.NegativeIntNumberPattern;
                    break;
            }
            return IsMatch(str, pattern);
        }
        public static string Replace(string input, string pattern, string replacement, params RegexOptions[] option)
        {
            // Only option[0] is applied; further options are ignored, and passing none means
            // RegexOptions.None.
            return Regex.Replace(input, pattern, replacement, option.Length == 0 ? RegexOptions.None : option[0]);
        }

        public static string[] Replace(string[] inputArr, string pattern, string replacement, params RegexOptions[] option)
        {
            // Fills a new array of equal length with one replaced string per input element,
            // leaving inputArr unchanged.
            string[] strResult = new string[inputArr.Length];
            for (int i = 0; i < inputArr.Length; i++)
            {
                strResult[i] = Regex.Replace(inputArr[i], pattern, replacement, option.Length == 0 ? RegexOptions.None : option[0]);
            }
            return strResult;
        }

        public static string GetInnerText(string html)
        {
            // Lazily matches from each '>' to the next '<', which is the text between tags. For
            // "<b>Hi</b> there<br>" the matches are ">Hi<" and "> there<", giving "Hi there". Text
            // before the first '>' or after the last '<' is never included.
            Regex regex = new Regex(@">[\s\S]*?<", RegexOptions.Compiled);
            StringBuilder sb = new StringBuilder();
            foreach (Match item in regex.Matches(html))
            {
                string result = item.Result("$0");
                // Substring(1, Length - 2) drops the two delimiters, and the pieces are joined
                // with nothing between them.
                sb = sb.Append(result.Substring(1, result.Length - 2));
            }
            return sb.ToString().Trim();
        }
        public static bool IsIP(string ip)
        {
            // Takes no allowNull flag, so a null ip throws from Regex.IsMatch and an empty one is
            // matched against IPPattern.
            return IsMatch(ip, RegexSample.IPPattern);
        }
        public static bool IsChinaTelecomNumber(string number, bool allowNull)
        {
            if (allowNull && string.IsNullOrEmpty(number))
                return true;
            return IsMatch(number, RegexSample.ChinaTelecomTelephonePattern);
        }
        public static bool IsChinaMobileNumber(string number, bool allowNull)
        {
            if (allowNull && string.IsNullOrEmpty(number))
                return true;
            return IsMatch(number, RegexSample.ChinaMobileTelephonePattern);
        }
        public static bool IsChinaunicomNumber(string number, bool allowNull)
        {
            if (allowNull && string.IsNullOrEmpty(number))
                return true;
            return IsMatch(number, RegexSample.ChinaunicomTelephonePattern);
        }

        public static bool IsNumber(string str, int mode, bool allowNull)
        {
            if (allowNull && string.IsNullOrEmpty(str))
                return true;
            // Modes 1 to 4 pick the same patterns as IntType Int, Positive, PositiveAndZero and
            // Negative, and any other mode keeps NumberPattern. The Regex is built without
            // RegexOptions.Compiled.
            string pattern = RegexSample.NumberPattern;
            switch (mode)
            {
                case 1:
                    pattern = RegexSample.NumberPattern;
                    break;
                case 2:
                    pattern = RegexSample.PositiveIntNumberPattern;
                    break;
                case 3:
                    pattern = RegexSample.PositiveIntNumberAndZeroPattern;
                    break;
                case 4:
                    pattern = RegexSample.NegativeIntNumberPattern;
                    break;
            }
            return new Regex(pattern).IsMatch(str);
        }
        public static bool IsDomain(bool containsHTTP, string url)
        {
            // Unlike the allowNull validators, a null or empty url is always rejected;
            // containsHTTP selects HttpDomain or SimpleDomain.
            if (!string.IsNullOrEmpty(url))
            {
                string pattern = containsHTTP ? RegexSample.HttpDomain : RegexSample.SimpleDomain;
                Regex regex = new Regex(pattern);
                return regex.IsMatch(url);
            }
            return false;
        }

        public static bool IsDomain(string url)
        {
            return IsDomain(false, url);
        }

        public static bool IsFileName(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                // Matches a backslash, slash, colon, asterisk, question mark, double quote
                // (written "" in the verbatim string) or angle bracket. A name passes only if none
                // of these appears.
                Regex regex = new Regex(@"[\\/:\*\?""<>]");
                return !regex.IsMatch(name);
            }
            return false;
        }
    }
}
