/*
 * Fills the shared MyContext.ReaderTypes table at application start, mapping each dot-prefixed
 * file extension to the reader type used for preview. Indexer assignment means a later line
 * overwrites an earlier mapping for the same extension.
 */
using System.Web;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.FileConverters;

namespace Lanrotec.Box.Services
{
    public class Initializer
    {
        /// <summary>
        /// Static and parameterless, so startup code can call it without creating an instance or
        /// passing the request.
        /// </summary>
        public static void Application_Start()
        {
            // 预览：各扩展名对应的读取器
            foreach (var ext in new[] { ".doc", ".docx", ".rtf" }) MyContext.ReaderTypes[ext] = typeof(WordReader);
            foreach (var ext in new[] { ".xls", ".xlsx" }) MyContext.ReaderTypes[ext] = typeof(ExcelReader);
            foreach (var ext in new[] { ".ppt", ".pptx" }) MyContext.ReaderTypes[ext] = typeof(PPTReader);
            foreach (var ext in new[] { ".txt", ".md" }) MyContext.ReaderTypes[ext] = typeof(TextReader);
            // FileType.ImageExtensions entries are prefixed with a dot here to match the other
            // keys; empty entries are skipped so a bare "." is never registered.
            foreach (var ext in FileType.ImageExtensions) if (ext != "") MyContext.ReaderTypes["." + ext] = typeof(ImageReader);
            MyContext.ReaderTypes[".pdf"] = typeof(PDFReader);
            MyContext.ReaderTypes[".swf"] = typeof(SwfReader);
        }
    }
}
