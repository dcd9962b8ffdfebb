// Stand-in for Aspose.Slides: Presentation and its slides as images, done by LibreOffice Impress (to PDF) and pdftoppm.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Aspose.Slides
{
    public class Presentation
    {
        readonly string work = Tools.WorkDir();

        public Presentation(string file)
        {
            var pdf = Tools.Convert(file, "pdf", work);
            Slides = Enumerable.Range(1, Tools.PageCount(pdf)).Select(n => new Slide(pdf, n)).ToList();
        }

        ~Presentation()
        {
            Tools.Remove(work);
        }

        public List<Slide> Slides { get; private set; }
    }

    public class Slide
    {
        readonly string pdf;
        readonly int number;

        internal Slide(string pdf, int number)
        {
            this.pdf = pdf;
            this.number = number;
        }

        /// <summary>The slide drawn at the given size.</summary>
        public Image GetImage(Size size)
        {
            var png = Tools.PageToPng(pdf, number, Path.Combine(Path.GetDirectoryName(pdf), "slide" + number), "-scale-to-x " + size.Width + " -scale-to-y " + size.Height);
            return Image.FromStream(new MemoryStream(File.ReadAllBytes(png)));
        }
    }
}
