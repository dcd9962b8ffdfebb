/*
 * Holds string constants naming request parameter keys, plus an OK value used as a success flag.
 */
namespace Lanrotec.Box.Uploader
{
    public class RequestParameter
    {
        public const string pos = "pos";
        public const string dataLength = "dataLength";
        public const string blockSize = "blockSize";
        public const string dir = "dir";
        public const string path = "path";
        public const string cmd = "cmd";
        /// <summary>
        /// Unlike the other constants, this holds a flag value rather than a parameter key name.
        /// </summary>
        public const string SuccessFlag = "OK";
        public const string code = "code";
        public const string pCode = "pCode";
        public const string size = "size";
        public const string name = "name";
        public const string fetchCode = "fetchCode";
        public const string byPartCode = "byPartCode";
        /// <summary>
        /// The key text is sFileId, not the constant's own name.
        /// </summary>
        public const string spaceFileId = "sFileId";

    }

}
