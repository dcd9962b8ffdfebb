/*
 * Converts a spreadsheet into one HTML page per sheet under SavePath and returns a JSON
 * description of the result. ReadPage opens the workbook and makes a parallel pass that fixes page
 * setup and collects picture sizes. It then calls SaveSheetHtml for each sheet in turn; each call
 * saves the workbook as HTML with that sheet active to <index>.html and writes the file back. The
 * result object inherited from BaseReader gets the sheet names, sizes and count, and is
 * serialized; pageIndex and pageSize are not read, so every sheet is written on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lanrotec.Box.Core;
using Aspose.Cells;
using System.IO;
using System.Text.RegularExpressions;
using Lanrotec.Extensions;
using System.Threading.Tasks;
namespace Lanrotec.Box.FileConverters
{
    public class ExcelReader : BaseReader,IFileReander
    {
        /// <summary>
        /// Property-name fragments kept by styleReplace. Matching is by substring, so "border" also
        /// keeps "border-top" and "font" keeps "font-size".
        /// </summary>
        static string[] KeepStyles = "border|alignment|font|fill".Split('|');
        /// <summary>
        /// Matches one font declaration ending in a semicolon, such as "font-size:12pt;". A value
        /// containing spaces or dots does not match.
        /// </summary>
        static Regex fontRemove = new Regex(@"font[-]?[\w]+:[\w-]+;{1}", RegexOptions.IgnoreCase);
        /// <summary>
        /// Captures the number in a width declaration: "width:120pt" yields 120. The "p" is
        /// required and the "t" is optional.
        /// </summary>
        static Regex regWidth = new Regex(@"width:([\d]+)pt?", RegexOptions.IgnoreCase);

        /// <summary>
        /// When non-empty, ReadPage sets both index URL fields to SavePath's mapped URL plus a
        /// trailing slash.
        /// </summary>
        public string IndexFormat;

        public override string ContentType
        {
            get
            {
                return "application/json";
            }
        }

        public override void CheckTempFile()
        {
            //不需要转换
        }

        void CreatePathAvailable(string path) {
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }
        /// <summary>
        /// Downloads the resource at the given URL and writes it to the local path that
        /// WebUtils.MapPath maps it to, overwriting any existing file.
        /// </summary>
        static Action<string> SaveImage = o => {
            var fname = Lanrotec.Core.WebUtils.MapPath(o);
            var data = new System.Net.WebClient().DownloadData(o);
            File.WriteAllBytes(fname, data);
        };
        /// <summary>
        /// Splits group 1 on ';' and keeps the declarations whose property name contains a
        /// KeepStyles entry, returning them as a class attribute. For "border-top:1px
        /// solid;color:red" the result is class="border-top:1px solid;". Pieces without a colon are
        /// dropped.
        /// </summary>
        static MatchEvaluator styleReplace = m => {
            string css = m.Groups[1].Value;
            var fcss = css.Split(';');
            StringBuilder sb = new StringBuilder();
            foreach (var s in fcss)
            {
                var fpos = s.IndexOf(':');
                if (fpos < 0) continue;
                var label = s.Substring(0, fpos);
                if (KeepStyles.Any(k => label.Contains(k)))
                {
                    sb.Append(s);
                    sb.Append(';');
                }
            }
            return "class=\"" + sb.ToString() + "\"";
        };
        public override string ReadPage(int pageIndex,int pageSize)
        {
            if (!string.IsNullOrWhiteSpace(IndexFormat))
            {
                this.result.indexUrl = FileConvertHelper.getMapUrl(SavePath) + "/";
                this.result.IndexUrl = FileConvertHelper.getMapUrl(SavePath) + "/";
            }
            
            Workbook book = new Aspose.Cells.Workbook(this.PhysicFilePath);

            HtmlSaveOptions htmlOptions = new HtmlSaveOptions(Aspose.Cells.SaveFormat.Html);
            htmlOptions.ExcludeUnusedStyles = true;
            htmlOptions.MergeAreas = true;
            htmlOptions.ShowAllSheets = true;
            htmlOptions.ExportImagesAsBase64 = false;

            Aspose.Cells.Rendering.ImageOrPrintOptions imageOptions = new Aspose.Cells.Rendering.ImageOrPrintOptions();
            imageOptions.ImageFormat = System.Drawing.Imaging.ImageFormat.Png;

            htmlOptions.ImageOptions = imageOptions;
            var names = new List<string>();
            var urls = new List<string>();
            var sizes = new List<LanrotecFile.SheetSize>();
            try
            {
                // In this parallel pass, a sheet with no paper size gets A4 portrait, and its view
                // is scrolled back to the first row and column.
                Parallel.For(0, book.Worksheets.Count, i =>
                {
                    var worksheet = book.Worksheets[i];
                    if (worksheet.PageSetup.PaperSize == PaperSizeType.PaperUndefined)
                    {
                        worksheet.PageSetup.PaperSize = PaperSizeType.PaperA4;
                        worksheet.PageSetup.Orientation = PageOrientationType.Portrait;
                    }
                    worksheet.FirstVisibleColumn = 0;
                    worksheet.FirstVisibleRow = 0;
                    // Only a sheet's first picture is measured, and sheets without pictures add
                    // nothing, so SheetSizes can hold fewer entries than Sheets.
                    if (worksheet.Pictures.Count > 0)
                    {
                        var pic = worksheet.Pictures[0];
                        int width = 1, height = 1;
                        // Centimetres become pixels at 96 per inch, so 5.08 cm gives 5.08 / 2.54 *
                        // 96 = 192. A side that is not positive stays 1.
                        if (pic.WidthInCentimeters > 0)
                            width = (int)(pic.WidthInCentimeters / 2.54 * 96);
                        if (pic.HeightInCentimeters > 0)
                            height = (int)(pic.HeightInCentimeters / 2.54 * 96);
                        // The loop runs in parallel, so the size list is added to through
                        // AddLocked, and the order of entries can differ between runs.
                        sizes.AddLocked(new LanrotecFile.SheetSize( width,height ));
                    }
                });
                // These calls run one at a time because SaveSheetHtml changes the shared
                // workbook's active sheet and then saves the whole workbook. Images are embedded
                // as base64, and tables get the class "table".
                for (int i = 0; i < book.Worksheets.Count; i++)
                {
                    var worksheet = book.Worksheets[i];
                    var sheetname = worksheet.Name;
                    names.AddLocked(sheetname);
                    HtmlSaveOptions tableHtml = new HtmlSaveOptions();
                    tableHtml.ExportImagesAsBase64 = true;
                    tableHtml.TableCssClass = "table";
                    SaveSheetHtml(sheetname, book, i.ToString(), null, tableHtml);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // TotalPage equals the number of files written, 0.html onward.
            this.result.TotalPage = book.Worksheets.Count;
            
            
            this.result.ContentType = "application/json";
            this.result.ContentEncoding = "utf-8";
            this.result.Sheets = names.ToArray();
            this.result.SheetSizes = sizes.Distinct().ToArray();
            return Lanrotec.Core.Parser.ToJson(this.result);
        }



        /// <summary>
        /// Writes the workbook as HTML to SavePath/&lt;sheetIndex&gt;.html, with the sheet at
        /// sheetIndex active and that sheet's margins, headings and gridlines turned off.
        /// sheetIndex must parse as an int within the sheet count. A null options value builds
        /// defaults with image resolution capped at 100.
        /// </summary>
        void SaveSheetHtml(string sheetName, Workbook excel, string sheetIndex, Encoding beforeHeadEncoding, HtmlSaveOptions options = null)
        {
            Aspose.Cells.HtmlSaveOptions htmlOptions = options;
            if (htmlOptions == null)
            {

                htmlOptions = new Aspose.Cells.HtmlSaveOptions(Aspose.Cells.SaveFormat.Html);
                htmlOptions.ExcludeUnusedStyles = true;
                htmlOptions.MergeAreas = true;
                htmlOptions.ShowAllSheets = true;
                htmlOptions.ExportImagesAsBase64 = false;

                Aspose.Cells.Rendering.ImageOrPrintOptions imageOptions = new Aspose.Cells.Rendering.ImageOrPrintOptions();
                imageOptions.ImageFormat = System.Drawing.Imaging.ImageFormat.Png;
                if (imageOptions.HorizontalResolution > 100) imageOptions.HorizontalResolution = 100;
                if (imageOptions.VerticalResolution > 100) imageOptions.VerticalResolution = 100;

                htmlOptions.ImageOptions = imageOptions;
            }
            // These settings also overwrite the matching values in caller-supplied options.
            htmlOptions.CreateDirectory = true;
            htmlOptions.SaveFormat = SaveFormat.Html;
            htmlOptions.StyleOptions = Aspose.Cells.Rendering.HtmlDocumentStyle.NormalizeCascadingStyles | Aspose.Cells.Rendering.HtmlDocumentStyle.OptimizeCells | Aspose.Cells.Rendering.HtmlDocumentStyle.PrettyFormatPropertyValues;
            excel.Worksheets.SetActiveSheet(int.Parse(sheetIndex));
            excel.Worksheets[int.Parse(sheetIndex)].PageSetup.HeaderMargin = 0;
            excel.Worksheets[int.Parse(sheetIndex)].PageSetup.LeftMargin = 0;
            excel.Worksheets[int.Parse(sheetIndex)].PageSetup.RightMargin = 0;
            excel.Worksheets[int.Parse(sheetIndex)].PageSetup.PrintHeadings = false;
            excel.Worksheets[int.Parse(sheetIndex)].PageSetup.PrintGridlines = false;

            excel.Save(Path.Combine(this.SavePath, sheetIndex + ".html"), htmlOptions);

            // The saved file is read and written back as UTF-8 unless beforeHeadEncoding is given.
            string content = File.ReadAllText(Path.Combine(this.SavePath, sheetIndex + ".html"), Encoding.UTF8);
            // The folder names are appended to SavePath without a separator, so they land inside
            // it only if SavePath ends with one.
            CreatePathAvailable(this.SavePath + "js");
            CreatePathAvailable(this.SavePath + "css");
            CreatePathAvailable(this.SavePath + "img");
            File.WriteAllText(Path.Combine(this.SavePath, sheetIndex + ".html"), content, beforeHeadEncoding == null ? Encoding.UTF8 : beforeHeadEncoding);
        }


    }
}
