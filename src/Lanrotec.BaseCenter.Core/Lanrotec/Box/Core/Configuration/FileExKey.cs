/*
 * Defines two string key constants whose values match their field names.
 */
namespace Lanrotec.Box.Core.Configuration
{
    public static class FileExKey
    {
        public const string Tags = "Tags";     //标签
        public const string Summary = "Summary"; //文档摘要
    }
}
