using Lanrotec.Box.Core;

namespace Lanrotec.Box.FileConverters
{
    /// <summary>
    /// Returns a JSON description with one unnamed sheet and no sizes. The file bytes and
    /// configured width and height are read but not put into the result.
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
            // This throws if SavePath cannot be read as a file.
            byte[] image = ReadAllByte(this.SavePath);
            var defaultWidth = Config.GetInt("Image.Width");
            var defaultHeight = Config.GetInt("Image.Height");

            result.Sheets = new string[] { "" };
            result.SheetSizes = null;
            result.ContentEncoding = "binary";
            result.ContentType = "application/json; charset=utf-8";
            return ResultHelper.ToJson(this.result);
        }
    }
}
