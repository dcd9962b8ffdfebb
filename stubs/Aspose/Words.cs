// Stand-in for Aspose.Words: Document (page count, HTML), its save options and the page renderer the Word reader calls, done by LibreOffice Writer and pdftoppm.
using System.IO;
using System.Linq;

namespace Aspose.Words
{
    public enum SaveFormat { Html, Png }

    public enum CssStyleSheetType { Inline, External }

    public class HtmlSaveOptions
    {
        public HtmlSaveOptions(SaveFormat saveFormat)
        {
            SaveFormat = saveFormat;
        }

        public SaveFormat SaveFormat { get; set; }
        public CssStyleSheetType CssStyleSheetType { get; set; }
        public string CssStyleSheetFileName { get; set; }
        public string ImagesFolderName { get; set; }
        public string ImagesFolder { get; set; }
        public bool ExportImagesAsBase64 { get; set; }
    }

    public class ImageSaveOptions
    {
        public ImageSaveOptions(SaveFormat saveFormat)
        {
            SaveFormat = saveFormat;
        }

        public SaveFormat SaveFormat { get; set; }
    }

    public class Document
    {
        readonly string file;
        readonly string work = Tools.WorkDir();
        string pdf;

        public Document(string file)
        {
            this.file = file;
        }

        ~Document()
        {
            Tools.Remove(work);
        }

        internal string Pdf
        {
            get { return pdf ?? (pdf = Tools.Convert(file, "pdf", work)); }
        }

        public int PageCount
        {
            get { return Tools.PageCount(Pdf); }
        }

        /// <summary>Writes the document as HTML; its pictures go to ImagesFolder (else next to the file), or into the HTML with ExportImagesAsBase64.</summary>
        public void Save(string fileName, HtmlSaveOptions options)
        {
            var dir = Path.Combine(work, options.ExportImagesAsBase64 ? "html64" : "html");
            var html = Path.Combine(dir, Path.GetFileNameWithoutExtension(file) + ".html");
            if (!File.Exists(html))
                Tools.Convert(file, options.ExportImagesAsBase64 ? "html:HTML (StarWriter):EmbedImages" : "html", dir);
            File.Copy(html, fileName, true);
            foreach (var image in Directory.GetFiles(dir).Where(f => f != html))
                File.Copy(image, Path.Combine(options.ImagesFolder ?? Path.GetDirectoryName(fileName), Path.GetFileName(image)), true);
        }
    }
}

namespace Aspose.Words.Rendering
{
    /// <summary>Draws pages of a Document as images.</summary>
    public class PdfConverter
    {
        readonly Document document;
        int page;

        public PdfConverter(Document document)
        {
            this.document = document;
        }

        /// <summary>Picks the pages (from 0) to draw; Save writes the first of them.</summary>
        public void Convert(int from, int to)
        {
            page = from + 1;
        }

        public void Save(string fileName, ImageSaveOptions options)
        {
            var png = Tools.PageToPng(document.Pdf, page, Path.ChangeExtension(fileName, null), "-r 96");
            if (png != fileName)
                File.Move(png, fileName);
        }
    }
}
