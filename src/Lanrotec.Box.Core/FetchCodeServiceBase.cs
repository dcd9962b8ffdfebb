/*
 * Creates share fetch codes and passwords that no existing Share row already uses, sorts codes by
 * their second character, and builds share URLs. The second character marks a code as private
 * ('S'), temporary ('T') or public (anything else). Generation forces that character, and
 * IsPrivate, IsTemp and IsPublic read it back. Share URLs come from a format string cached in a
 * static field on first use.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Data.Entity.Core.Objects;
using System.Linq.Expressions;
using Lanrotec.Box.Data;
using Lanrotec.Core;
using Lanrotec.Core.IO;

namespace Lanrotec.Box.Core
{
    public class FetchCodeServiceBase : ServiceBase
    {
        /// <summary>
        /// Filled once by ShareUrlFormat and reused for the life of the process.
        /// </summary>
        static string shareUrlFormat;

        public static string NewFetchCode(bool isPrivate,bool isTemp, int len = 6)
        {
            using (BoxDataEntities db = NewDB)
            {
                string code;
                while (true)
                {
                    // The loop keeps drawing until no share has this FetchCode, and len must be at
                    // least 2 or the Substring calls throw.
                    code = MyRandom.RandomStr(len, 36).ToUpper();

                    if (isPrivate)
                    {
                        code = code.Substring(0, 1) + 'S' + code.Substring(2);
                    }

                    else if(isTemp)
                    {
                        code = code.Substring(0, 1) + 'T' + code.Substring(2);
                    }
                    else if(code[1]=='S'||code[1]=='T')
                    {
                        // A public code must not read as private or temporary, so a random 'S' or
                        // 'T' at index 1 becomes 'N', e.g. "AS3K9Z" becomes "AN3K9Z".
                        code = code.Substring(0, 1) + 'N' + code.Substring(2);
                    }
                        

                    if (!db.Share.Any(x => x.FetchCode == code))
                    {
                        break;
                    }
                }
                return code;
            }
        }

        public static string NewFetchPassword()
        {
            using (BoxDataEntities db = NewDB)
            {
                string code;
                while (true)
                {
                    // Passwords are four lowercase characters and are unique across all shares.
                    code = MyRandom.RandomStr(4, 36).ToLower();

                    if (!db.Share.Any(x => x.FetchPassword == code))
                    {
                        break;
                    }
                }
                return code;
            }
        }

        public static bool IsPrivate(string code)
        {
            // Throws for codes shorter than two characters.
            return code[1] == 'S';
        }

        public static bool IsTemp(string code)
        {
            return code[1] == 'T';
        }

        public static bool NeedLogin(string code)
        {
            using (BoxDataEntities db = NewDB)
            {
                return db.Share.Any(x => x.FetchCode == code && x.NeedLogin);
            }
        }

        public static bool IsPublic(string code)
        {
            return !IsPrivate(code) && !IsTemp(code);
        }

        public static string GetPublicCode(string code)
        {
            if (IsPublic(code))
                return code;
            if (IsPrivate(code))
                return code.Substring(0, 8);
            return null;
        }
        public static string GetShareUrl(string code)
        {
            return ExString.format(ShareUrlFormat, code);
        }

        public static string GetSharePublicUrl(string code)
        {
            return ExString.format(ShareUrlFormat, GetPublicCode(code));
        }

        public static string ShareUrlFormat
        {
            get
            {
                if (shareUrlFormat == null)
                {
                    shareUrlFormat = ConfigurationManager.AppSettings["ShareUrlFormat"];
                    if (string.IsNullOrEmpty(shareUrlFormat))
                    {
                        // With no setting, the URL points at share.aspx under the application
                        // root, with the code in place of {0}.
                        shareUrlFormat = WebUtils.ResolveClientUrl("~/share.aspx?c={0}");
                    }
                    else
                    {
                        shareUrlFormat = WebUtils.ResolveClientUrl(shareUrlFormat);
                    }
                }
                return shareUrlFormat;
            }
        }
    }
}
