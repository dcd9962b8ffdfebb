/*
 * Reads the whole source into memory, builds a proportionally shrunk PNG preview, and fills the
 * shared result with a single page; pageIndex and pageSize are not used.
 */
using Lanrotec.Box.Core;

namespace Lanrotec.Box.FileConverters
{
    /// <summary>
    /// Writes the image, scaled down to fit the configured width and height, as SavePath/001.png
    /// and returns JSON naming that page and its size.
    /// </summary>
    public class ImageReader : BaseReader, IFileReander
    {
        public override string ContentType
        {
            get
            {
                return "image/png";
            }
        }

        public override string ReadPage(int pageIndex, int pageSize)
        {
            byte[] image = ReadAllByte(this.PhysicFilePath);
            var defaultWidth = Config.GetInt("Image.Width");
            var defaultHeight = Config.GetInt("Image.Height");

            using (var source = System.Drawing.Image.FromStream(new System.IO.MemoryStream(image)))
            {
                // Scale is the smaller of the two fit ratios, capped at 1 so small images are
                // never enlarged: a 2000 by 1000 image with limits 800 and 600 gives min(0.4, 0.6)
                // = 0.4, so 800 by 400.
                var scale = System.Math.Min(1.0, System.Math.Min((double)defaultWidth / source.Width, (double)defaultHeight / source.Height));
                using (var preview = new System.Drawing.Bitmap(source, (int)(source.Width * scale), (int)(source.Height * scale)))
                {
                    // The file name is appended to SavePath without a separator, so SavePath must
                    // end with one.
                    preview.Save(this.SavePath + "001.png", System.Drawing.Imaging.ImageFormat.Png);
                    result.SheetSizes = new[] { new LanrotecFile.SheetSize(preview.Width, preview.Height) };
                }
            }
            result.Sheets = new string[] { "001" };
            result.ContentEncoding = "binary";
            result.ContentType = "application/json; charset=utf-8";
            return Lanrotec.Core.Parser.ToJson(this.result);
        }
    }
}
