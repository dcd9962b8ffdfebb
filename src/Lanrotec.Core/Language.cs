/*
 * Represents one UI language: a name plus a key-to-translation table, with an indexer that returns
 * the translation for a key, or the key itself when none is stored.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Management;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using System.Drawing.Imaging;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace Lanrotec.Core
{
    public class Language
    {
        private SortedDictionary<string, string> strings;

        /// <summary>
        /// 语言的名称，如 zh-cn
        /// </summary>
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The getter creates an empty table on first read, so it never returns null, even after
        /// the setter assigns null. A table passed to the setter is kept by reference, not copied.
        /// </summary>
        public virtual SortedDictionary<string, string> Strings
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return strings ?? (strings = new SortedDictionary<string, string>());
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                strings = value;
            }
        }

        public virtual string this[string name]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // 没有译文时返回名称本身
                string text;
                // With no "Save" entry the result is "Save". A null name makes TryGetValue throw
                // ArgumentNullException.
                return Strings.TryGetValue(name, out text) ? text : name;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string HoursToString(int hours)
        {
            return default(string);
        }
    }
}
