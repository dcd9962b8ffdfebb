// Stand-in for Aspose.Pdf: Document, its pages and the PNG device the PDF reader calls, done by pdfinfo and pdftoppm.
using System.IO;

namespace Aspose.Pdf
{
    public class Document
    {
        internal readonly string File;

        public Document(string file)
        {
            File = file;
            Pages = new PageCollection(this, Tools.PageCount(file));
        }

        public PageCollection Pages { get; private set; }
    }

    public class PageCollection
    {
        readonly Document document;

        internal PageCollection(Document document, int count)
        {
            this.document = document;
            Count = count;
        }

        public int Count { get; private set; }

        /// <summary>Pages are numbered from 1.</summary>
        public Page this[int number]
        {
            // No range check: any number gives a Page, where Aspose.Pdf throws for a number
            // outside 1..Count.
            get { return new Page(document, number); }
        }
    }

    public class Page
    {
        internal readonly Document Document;
        internal readonly int Number;

        internal Page(Document document, int number)
        {
            Document = document;
            Number = number;
        }
    }
}

namespace Aspose.Pdf.Devices
{
    public class Resolution
    {
        internal readonly int X, Y;

        public Resolution(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    public class PngDevice
    {
        readonly Resolution resolution;

        public PngDevice(Resolution resolution)
        {
            this.resolution = resolution;
        }

        /// <summary>Writes the page as PNG at the device's resolution.</summary>
        public void Process(Page page, Stream output)
        {
            var dir = Tools.WorkDir();
            try
            {
                var png = Tools.PageToPng(page.Document.File, page.Number, Path.Combine(dir, "page"), "-rx " + resolution.X + " -ry " + resolution.Y);
                var bytes = File.ReadAllBytes(png);
                output.Write(bytes, 0, bytes.Length);
            }
            finally
            {
                Tools.Remove(dir);
            }
        }
    }
}
