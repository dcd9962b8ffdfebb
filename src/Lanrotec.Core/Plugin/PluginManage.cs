using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Lanrotec.Core.Plugin
{
    /// <summary>
    /// 插件管理：由程序集路径载入实现 TPlugin 的类型并各建一个实例
    /// </summary>
    public class PluginManage<TPlugin> where TPlugin : class
    {
        private readonly List<string> paths = new List<string>();
        private readonly List<TPlugin> plugins = new List<TPlugin>();
        private readonly Dictionary<string, Func<TPlugin, string>> configures = new Dictionary<string, Func<TPlugin, string>>();

        public IEnumerable<TPlugin> Plugins
        {
            get { return plugins; }
        }

        /// <summary>
        /// 添加插件程序集的路径，相对路径从程序的 bin 目录起
        /// </summary>
        public void Add(string path)
        {
            // Duplicates are detected by exact, case-sensitive string comparison only.
            if (!string.IsNullOrEmpty(path) && !paths.Contains(path)) paths.Add(path);
        }

        /// <summary>
        /// 目录下的每个 dll 都作为插件程序集
        /// </summary>
        public void BindPluginDirectory(string dir)
        {
            if (Directory.Exists(dir))
                foreach (var file in Directory.GetFiles(dir, "*.dll")) Add(file);
        }

        /// <summary>
        /// 插件的一项配置由插件实例得出
        /// </summary>
        public void AddConfigure(string name, Func<TPlugin, string> configure)
        {
            configures[name] = configure;
        }

        public string GetConfigure(string name, TPlugin plugin)
        {
            Func<TPlugin, string> configure;
            return configures.TryGetValue(name, out configure) ? configure(plugin) : null;
        }

        /// <summary>
        /// 载入各路径的程序集，每个实现 TPlugin 的类型建一个实例（已载入的类型不再重复）
        /// </summary>
        public void LoadAssemblys()
        {
            // RelativeSearchPath is the bin directory in web applications and null elsewhere.
            var bin = AppDomain.CurrentDomain.RelativeSearchPath ?? AppDomain.CurrentDomain.BaseDirectory;
            foreach (var path in paths)
            {
                var file = Path.IsPathRooted(path) ? path : Path.Combine(bin, path);
                if (!File.Exists(file))
                {
                    Logger.Error("插件不存在：" + file);
                    continue;
                }
                // GetAssemblyName reads the name from the file without loading it.
                var assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                // GetTypes throws if any type in the assembly cannot load. Each matching type
                // needs a public parameterless constructor.
                foreach (var type in assembly.GetTypes().Where(t => typeof(TPlugin).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface))
                {
                    // One instance per type, so calling this again adds nothing already loaded.
                    if (!plugins.Any(p => p.GetType() == type))
                        plugins.Add((TPlugin)Activator.CreateInstance(type));
                }
            }
        }

        /// <summary>
        /// 载入并初始化所有插件
        /// </summary>
        public void RegistAllPlugins()
        {
            LoadAssemblys();
            // Only plugins that also implement IPlugin are initialized. Every call initializes all
            // of them again, including ones loaded earlier.
            foreach (var plugin in plugins.OfType<IPlugin>()) plugin.InitPlugin();
        }
    }
}
