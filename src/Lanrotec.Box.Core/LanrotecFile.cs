namespace Lanrotec.Box.Core
{
    /// <summary>
    /// 预览结果：阅读器填写后写成 JSON 返回
    /// </summary>
    public class LanrotecFile
    {
        public string Filename;
        public string indexUrl;
        public string IndexUrl;
        public string ContentType;
        public string ContentEncoding;
        public string ErrorCode;
        public string ErrorMessage;
        public int TotalPage;
        public int StatusCode;
        public string[] Sheets;
        public SheetSize[] SheetSizes;
        public object Content;

        /// <summary>
        /// 页面的宽高（像素），宽高相同即相等
        /// </summary>
        public class SheetSize
        {
            public int Width;
            public int Height;

            public SheetSize()
            {
            }

            public SheetSize(int w, int h)
            {
                Width = w;
                Height = h;
            }

            /// <summary>
            /// Value equality: the same width and height are equal, while null or another type is
            /// not.
            /// </summary>
            public override bool Equals(object obj)
            {
                var o = obj as SheetSize;
                return o != null && o.Width == Width && o.Height == Height;
            }

            public override int GetHashCode()
            {
                // Equal sizes give equal hashes, e.g. 800x600 → 800*31+600 = 25400. The
                // multiplication can wrap in an unchecked context, which is harmless for a hash.
                return Width * 31 + Height;
            }
        }
    }
}
