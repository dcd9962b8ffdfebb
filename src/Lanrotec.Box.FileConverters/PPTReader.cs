/*
 * Renders presentation slides as 160x120 PNG thumbnails under SavePath and returns JSON listing
 * them. ReadPage creates the folder if needed and picks a slide range as PDFReader does. For each
 * slide it saves an image named by the three-digit slide number and records that name and the
 * image's pixel size for the result.
 */
using System.Collections.Generic;
using System.Linq;
using Lanrotec.Box.Core;
using Aspose.Slides;
using Lanrotec.Extensions;
using System.IO;

namespace Lanrotec.Box.FileConverters
{
    public class PPTReader : BaseReader,IFileReander
    {

        public override string ContentType
        {
            get
            {
                return "image/png";
            }
        }
        public override string TempUrl
        {
            get
            {
                return base.TempUrl;
            }
        }
        public override void CheckTempFile()
        {
            
        }
        public override string ReadPage(int pageIndex, int pageSize)
        {
            Presentation pptFile = new Presentation(this.PhysicFilePath);
            var savePath = SavePath;
            if (!Directory.Exists(savePath)) {
                Directory.CreateDirectory(savePath);
            }
            int beginIndex = 0;
            int endIndex = pptFile.Slides.Count;
            // With pageIndex 3 and pageSize 10 on 25 slides, begin is 20 and end is min(30, 25) =
            // 25, giving 021.png to 025.png. A pageIndex past the end yields an empty range.
            if (pageIndex != 0 && pageSize != 0)
            {
                beginIndex = (pageIndex - 1) * pageSize;
                endIndex = beginIndex + pageSize > pptFile.Slides.Count ? pptFile.Slides.Count : beginIndex + pageSize;
            }
            var names = new List<string>();
            var sizes = new List<LanrotecFile.SheetSize>();
            {
                for (int i = beginIndex; i < endIndex; i++)
                {
                    try
                    {
                        System.Drawing.Image image = pptFile.Slides[i].GetImage(new System.Drawing.Size(160, 120));
                        var sname = (i + 1).ToString().PadLeft(3, '0');
                        var fname = savePath + "/" + sname + ".png";
                        lock (this.SavePath) {
                            names.AddLocked(sname);
                            sizes.AddLocked(new LanrotecFile.SheetSize()
                            {
                                Width = image.Width,
                                Height = image.Height
                            });
                        }
                        image.Save(fname);
                    }
                    finally { }
                }
            }
            // Names are sorted as strings, which matches slide order while every name has three
            // digits. Sizes stay in loop order, which is the same order because the loop is
            // sequential.
            this.result.Sheets = names.OrderBy(m => m).ToArray();
            this.result.SheetSizes = sizes.ToArray();
            // TotalPage counts all slides, not just the rendered range.
            this.result.TotalPage = pptFile.Slides.Count;
            this.result.ContentEncoding = "binary";
            this.result.ContentType = "application/json";
            return Lanrotec.Core.Parser.ToJson(this.result);
        }
    }
}
