using Lanrotec.Box.Core;

namespace Lanrotec.Box.FileConverters
{
    /// <summary>
    /// Returns a JSON description with one unnamed sheet and no sizes. The file bytes are read but
    /// not put into the result.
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
            byte[] image = ReadAllByte(this.SavePath);
            result.Sheets = new string[] { "" };
            result.SheetSizes = null;
            result.ContentEncoding = "binary";
            result.ContentType = "application/json; charset=utf-8";
            return ResultHelper.ToJson(this.result);
        }
    }

    
}
