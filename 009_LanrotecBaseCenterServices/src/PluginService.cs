using System.Collections.Generic;
using System.Text;
using Lanrotec.BaseCenter.Core;

namespace Lanrotec.BaseCenter.Services
{
    public class PluginService
    {
        public static string Load() { return null; }

        private sealed class PluginScriptWriter
        {
            /// <summary>
            /// Each AppendPluginScript call receives one plugin entry, keyed by string, and the
            /// collected script text lives in this builder.
            /// </summary>
            public StringBuilder scripts;

            public void AppendPluginScript(KeyValuePair<string, ILanrotecBaseCenterPlugin> plugin)
            {
            }
        }
    }
}
