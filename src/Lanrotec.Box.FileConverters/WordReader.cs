/*
 * Converts a Word document to HTML and per-page PNG images under SavePath and returns JSON
 * carrying the HTML. ReadPage saves the whole document as index.html, reads it back, runs it
 * through regStyledParagraph and creates the css, img and js folders. It then renders each page to
 * a numbered PNG, also saving the document as 001.html on the first page. The result gets the HTML
 * as Content, the page count and a single "index" sheet name.
 */
using System;
using System.Text;
using Lanrotec.Box.Core;
using Aspose.Words;
using System.Text.RegularExpressions;
using Lanrotec.Extensions;
using System.IO;
using LanrotecFile = Lanrotec.Box.Core.LanrotecFile;
using Aspose.Words.Rendering;
using System.Drawing.Imaging;

namespace Lanrotec.Box.FileConverters
{
    public class WordReader : BaseReader, IFileReander
    {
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
        /// <summary>
        /// Matches a paragraph opening tag with a style attribute; the replacement writes it back
        /// as it was.
        /// </summary>
        static Regex regStyledParagraph = new Regex(@"(<p style=""[\w-:;]+"")((\s)|(<span.*>)|(.*<img)|(>))");
        /// <summary>
        /// Prepends a style block that sets paragraph and span text to 14px, with the span rule
        /// marked !important.
        /// </summary>
        protected string AppendStyle(string content)
        {
            return "<style>p{font-size:14px} span{font-size:14px!important} </style>" + content;
        }

        public override string ReadPage(int pageIndex, int pageSize)
        {
            Document doc = new Document(this.PhysicFilePath);
            HtmlSaveOptions htmlOptions = new HtmlSaveOptions(Aspose.Words.SaveFormat.Html);
            HtmlSaveOptions imgOptions = new HtmlSaveOptions(Aspose.Words.SaveFormat.Html);
            var savePath = this.SavePath;
            htmlOptions.CssStyleSheetType = CssStyleSheetType.Inline;
            htmlOptions.CssStyleSheetFileName = "index.css";
            htmlOptions.CssStyleSheetType = CssStyleSheetType.Inline;
            htmlOptions.SaveFormat = SaveFormat.Html;

            // Images extracted during the HTML save are written into SavePath.
            htmlOptions.ImagesFolderName = "/";
            htmlOptions.ImagesFolder = savePath + "/";

            // The later assignment below replaces External, so imgOptions also writes inline CSS.
            imgOptions.CssStyleSheetType = CssStyleSheetType.External;
            imgOptions.CssStyleSheetFileName = "css/index.css";
            imgOptions.CssStyleSheetType = CssStyleSheetType.Inline;
            imgOptions.SaveFormat = SaveFormat.Html;

            imgOptions.ExportImagesAsBase64 = true;
            imgOptions.ImagesFolderName = "/";
            imgOptions.ImagesFolder = savePath + "/";

            doc.Save(Path.Combine(this.SavePath, "index.html"), htmlOptions);
            string content = File.ReadAllText(Path.Combine(this.SavePath , "index.html"), Encoding.UTF8);
            var html = regStyledParagraph.Replace(content, o => o.Groups[1].Value + o.Groups[2].Value);

            // The folder names are appended without a separator, so they fall inside SavePath only
            // when it ends with one.
            if (!Directory.Exists(this.SavePath + "css"))
                Directory.CreateDirectory(this.SavePath + "css");
            if (!Directory.Exists(this.SavePath + "img"))
                Directory.CreateDirectory(this.SavePath + "img");
            if (!Directory.Exists(this.SavePath + "js"))
                Directory.CreateDirectory(this.SavePath + "js");

            // Each page is handled on its own: an exception is printed to the console and the loop
            // continues, so a failing page leaves only its own files missing. Page i becomes i+1
            // with three-digit padding, so page 0 gives 001.png.
            for (int i=0;i< doc.PageCount; i++) {
                try
                {
                    PdfConverter converter = new PdfConverter(doc);
                    converter.Convert(i, i);

                    var wname = (i+1).ToString().PadLeft(3, '0');
                    var filePath = Path.Combine(this.SavePath, wname);

                    ImageSaveOptions iops = new ImageSaveOptions(SaveFormat.Png);
                    converter.Save(filePath + ".png", iops);
                    // Only on the first page is the whole document also saved as 001.html with the
                    // inline-CSS options.
                    if(i==0)
                        doc.Save(filePath + ".html", htmlOptions);

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }


            result.Content = html;
            result.TotalPage = doc.PageCount;

            // RemoveTempFile runs after every save, once the HTML is already held in memory.
            this.RemoveTempFile();
            result.ContentType = "application/json";
            result.ContentEncoding = "utf-8";
            result.Sheets = new[] { "index" };
            // No sizes are reported for Word output.
            result.SheetSizes = null;
            return Lanrotec.Core.Parser.ToJson(this.result);
        }

    }
}
