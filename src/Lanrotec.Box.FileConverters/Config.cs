/*
 * Reads an appSettings value as an int; a missing or non-numeric value makes int.Parse throw.
 */
using System.Configuration;

namespace Lanrotec.Box.FileConverters
{
    /// <summary>
    /// 阅读器的设置，取自 appSettings
    /// </summary>
    internal static class Config
    {
        public static int GetInt(string key)
        {
            return int.Parse(ConfigurationManager.AppSettings[key]);
        }
    }
}
