namespace Lanrotec.Box.Services
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Static entry point that returns the plugin script text as a string.
    /// </summary>
    public class PluginService
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Load()
        {
            return null;
        }
    }
}
