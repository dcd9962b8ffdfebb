using Lanrotec.Box;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Core
{
    /// <summary>
    /// Key names for extra file data; renaming one would stop values stored under the old name from
    /// being found.
    /// </summary>
    public static class FileExKey
    {
        public const string Tags = "Tags";
        public const string Summary = "Summary";
        public const string OpenMessage = "OpenMessage";
        public const string DirUploadMessage = "DirUploadMessage";
    }
}
