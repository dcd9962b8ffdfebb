/*
 * Copies the file bytes unchanged into the output folder and reports a single page; the paging
 * arguments are ignored.
 */
using Lanrotec.Box.Core;

namespace Lanrotec.Box.FileConverters
{
    /// <summary>
    /// Copies the movie to SavePath/001.swf and returns JSON naming that page, with no sizes.
    /// </summary>
    public class SwfReader : BaseReader, IFileReander
    {
        public override string ContentType
        {
            get
            {
                return "application/x-shockwave-flash";
            }
        }
        


        public override string ReadPage(int pageIndex, int pageSize)
        {
            byte[] movie = ReadAllByte(this.PhysicFilePath);
            // The name is appended straight to SavePath, so SavePath needs a trailing separator.
            WriteAllByte(this.SavePath + "001.swf", movie);
            result.Sheets = new string[] { "001" };
            // No size is measured for the movie, so sizes are left null.
            result.SheetSizes = null;
            result.ContentEncoding = "binary";
            result.ContentType = "application/json; charset=utf-8";
            return Lanrotec.Core.Parser.ToJson(this.result);
        }
    }

    
}
