/*
 * Builds one script line per loaded plugin that records the plugin's configured name under its
 * key. Load sets up the writer's StringBuilder before feeding it the plugins.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lanrotec.BaseCenter.Core;
using Lanrotec.Core;

namespace Lanrotec.BaseCenter.Services
{
    public class PluginService
    {
        /// <summary>
        /// 载入的各插件在客户端登记的脚本
        /// </summary>
        public static string Load()
        {
            var writer = new PluginScriptWriter { scripts = new StringBuilder() };
            // ToDictionary throws on a repeated key, so two plugins sharing a key fail the whole
            // load.
            foreach (var plugin in MyContext.PluginManager.Plugins.ToDictionary(p => p.Key))
                writer.AppendPluginScript(plugin);
            return writer.scripts.ToString();
        }

        private sealed class PluginScriptWriter
        {
            public StringBuilder scripts;

            /// <summary>
            /// Key and name both pass through JsonHelper.ToString to be written as script values.
            /// </summary>
            public void AppendPluginScript(KeyValuePair<string, ILanrotecBaseCenterPlugin> plugin)
            {
                // 以插件的 Key 登记其名称（MyContext.Init 中配置的 name）
                scripts.AppendFormat("plugins[{0}] = {1};\n", JsonHelper.ToString(plugin.Key), JsonHelper.ToString(MyContext.PluginManager.GetConfigure("name", plugin.Value)));
            }
        }
    }
}
