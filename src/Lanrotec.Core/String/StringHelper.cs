/*
 * Holds shared string constants, such as a comma, in a nested class.
 */
namespace Lanrotec.Core.String
{
    public static class StringHelper
    {
        /// <summary>
        /// 字符串资源
        /// </summary>
        public static class res
        {
            public const string Comma = ",";
        }
    }
}
