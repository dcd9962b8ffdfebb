using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace Lanrotec.Core.Drawing
{
    public enum ResizeType
    {
        /// <summary>
        /// 按比例缩放到宽高之内
        /// </summary>
        Max
    }

    /// <summary>
    /// 图片缩放
    /// </summary>
    public class Cutter
    {
        public string SourceFile { get; set; }
        public string TargetFile { get; set; }
        public ResizeType ResizeType { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public Cutter Clone()
        {
            return (Cutter)MemberwiseClone();
        }

        /// <summary>
        /// 缩放 SourceFile 写到 TargetFile，格式由 TargetFile 的扩展名决定；比目标小的图片不放大
        /// </summary>
        public void Cut()
        {
            using (var source = Image.FromFile(SourceFile))
            {
                // The scale is capped at 1, so smaller images are never enlarged. For example,
                // 1600x1200 into a 400x400 box gives min(0.25, 0.333) = 0.25, which is 400x300.
                var scale = Math.Min(1d, Math.Min((double)Width / source.Width, (double)Height / source.Height));
                // Truncation can give 0 for a very thin image. Max keeps each side at 1 pixel or
                // more, because Bitmap rejects a zero size.
                int width = Math.Max(1, (int)(source.Width * scale));
                int height = Math.Max(1, (int)(source.Height * scale));
                using (var target = new Bitmap(width, height))
                {
                    using (var g = Graphics.FromImage(target))
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.DrawImage(source, 0, 0, width, height);
                    }
                    // GetFullPath makes sure a bare file name still has a directory to create.
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(TargetFile)));
                    var ext = Path.GetExtension(TargetFile).ToLower();
                    // Every extension other than .png or .gif, including none, is saved as JPEG.
                    target.Save(TargetFile, ext == ".png" ? System.Drawing.Imaging.ImageFormat.Png
                        : ext == ".gif" ? System.Drawing.Imaging.ImageFormat.Gif : System.Drawing.Imaging.ImageFormat.Jpeg);
                }
            }
        }
    }
}
