/*
 * Base page offering a new data context per call, helpers that read path segments following a page
 * marker in the request URL, and a settings link routed through to.aspx.
 */
using System.Data.Entity.Core.Objects;

namespace Lanrotec.Box.Portal.Services
{
	using Microsoft.Win32;
	using System;
	using System.Web;
	using System.Web.Configuration;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Data;
	using Core;
	using Core.Configuration;
	using Lanrotec.Core;
    using System.Text.RegularExpressions;

	public class PageBase : System.Web.UI.Page
	{
        /// <summary>
        /// 始终返回一个新数据对象
        /// </summary>
        public virtual BoxDataEntities NewDB
        {
            get
            {
                return MyContext.NewDB;
            }
        }

        /// <summary>
        /// 获取URL第一个参数
        /// </summary>
        public static string GetFirstArg(string pageFlag)
        {
            // Dots are escaped so they match literally. The pattern is unanchored and takes the
            // first hit, and no hit gives an empty string.
            pageFlag = pageFlag.Replace(".", "\\.");
            Match m = Regex.Match(HttpContext.Current.Request.Url.LocalPath, pageFlag + @"(?<code>[\w\d_-]+)");
            return m.Groups["code"].Value.Trim();
        }

        /// <summary>
        /// 获取URL的指定索引位置上的参数（从0开始）
        /// </summary>
        public static string GetArg(string pageFlag, int index)
        {
            pageFlag = pageFlag.Replace(".", "\\.");
            // Each added [^/]+/ skips one segment: with index 1 and "/u-share.aspx/" on path
            // "/u-share.aspx/alice/3", the capture is "3".
            pageFlag += ExString.Replicate(@"[^/]+/", index);
            Match m = Regex.Match(HttpContext.Current.Request.Url.LocalPath, pageFlag + @"(?<code>[\w\d_-]+)");
            return m.Groups["code"].Value.Trim();
        }

        /// <summary>
        /// 用户设置页面URL
        /// </summary>
        public virtual string UserSettingUrl
        {
            get
            {
                // The encoded target travels as the whole query string; To.ToUrl strips the
                // question mark and decodes it back.
                return WebUtils.ResolveUrl("~/to.aspx?") + Server.UrlEncode(WebUtils.ResolveUrl(
                    "~/lanrotec.box/setting/personal.htm?no-skin"));
            }
        }
	}
}
