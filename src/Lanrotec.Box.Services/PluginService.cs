/*
 * Builds a JavaScript snippet that adds each enabled plugin, in name order, to a global plugins
 * object keyed by plugin name.
 */
namespace Lanrotec.Box.Services
{
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using Lanrotec.Box.Core;
    using Lanrotec.Core;

    public class PluginService
    {
        /// <summary>
        /// 启用的插件（插件表中 Enable 的）写成脚本：plugins[名称] = {name, author, site, description}
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Load()
        {
            // The "plugins || {}" form keeps an already defined plugins object rather than
            // replacing it.
            var scripts = new StringBuilder("var plugins = plugins || {};\n");
            using (var db = MyContext.NewDB)
            {
                // ToList runs the query inside the using block, before the context is disposed.
                foreach (var p in db.Plugin.Where(p => p.Enable).OrderBy(p => p.Name).ToList())
                {
                    scripts.AppendFormat("plugins[{0}] = {1};\n", JsonHelper.ToString(p.Name), JsonHelper.ToString(new { p.Name, p.Author, p.Site, p.Description }));
                }
            }
            return scripts.ToString();
        }
    }
}
