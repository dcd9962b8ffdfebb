/*
 * String helpers for URLs: setting or removing a query parameter by regex rewrite and reading a
 * URL's host.
 */
using System;
using System.Text.RegularExpressions;

namespace Lanrotec.Core.Url
{
    public class UrlHelper
    {
        public static string[] Domains
        {
            // A new array is built on every read, so changes to it by a caller are not kept.
            get { return new[] { "com", "cn", "org", "net" }; }
        }

        public static string SetQueryValue(string url, string parameterName, object value)
        {
            var isNull = false;

            if (value == null)
            {
                value = parameterName;
                isNull = true;
            }

            // The name is put into the pattern as is. The match covers a leading ? or &, the name
            // and an optional =, then any run of word, digit, %, - and . characters.
            var reg = new Regex(@"([\?\&]" + parameterName + "=?)([%\\d\\w\\-\\_\\.]*)", RegexOptions.IgnoreCase);

            // With value 5, "a.aspx?id=3" becomes "a.aspx?id=5". With a null value, only the
            // leading ? or & is kept, so "a.aspx?id=3&x=1" becomes "a.aspx?&x=1".
            var newUrl = reg.Replace(url, o =>
            {
                if (isNull == false)
                    return o.Groups[1].Value + value;

                var prefix = o.Groups[1].Value[0].ToString();

                return prefix;
            });

            // The parameter is appended only when it was not found and a value was given.
            if (reg.IsMatch(url) || isNull)
                return newUrl;

            var separator = newUrl.IndexOf("?") > -1 ? "&" : "?";

            // The pair goes before the fragment, so "p#top" with id=5 becomes "p?id=5#top".
            // Replace acts on every '#'.
            if (newUrl.IndexOf("#") > 0)
                return newUrl.Replace("#", separator + parameterName + "=" + value + "#");

            return newUrl + separator + parameterName + "=" + value;
        }

        public static string GetUrlHost(string url)
        {
            // A null url becomes "", which Uri rejects with UriFormatException.
            return new Uri(url ?? ""
                ).Host;
        }

        public UrlHelper()
        {
        }

        static UrlHelper()
        {
            queryRegex = new Regex($$"""U@3L#YAh!L>dqH!w{uTgt+\UovO%$9N=3WInDlP/]qmi*U2k-#kB#m./>zte~&b3;""", RegexOptions.IgnoreCase);
            urlSeparators = new char[] { '/', '\'', '?', '&', '#' };
        }

        private static string[] domainList;

        private static Regex queryRegex;

        private static char[] urlSeparators;
    }
}
