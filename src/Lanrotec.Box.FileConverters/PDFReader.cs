/*
 * Renders PDF pages to PNG files under SavePath and returns JSON describing them. ReadPage picks a
 * page range from pageIndex and pageSize and draws each page at 96 DPI into memory. It writes each
 * page to a file with a zero-padded name, then fills the result with the page count, names and
 * index URL.
 */
using System;
using System.Linq;
using Lanrotec.Box.Core;
using Logger = Lanrotec.Core.Logger;
using Lanrotec.Extensions;
using System.IO;
using Aspose.Pdf;
using Aspose.Pdf.Devices;
using System.Diagnostics;

namespace Lanrotec.Box.FileConverters
{
    public class PDFReader : BaseReader,IFileReander
    {
        string cmdPdf2Html;

        public override string ContentType
        {
            get
            {
                return FileType.GetFileMime(".png");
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
            Document document = new Document(this.PhysicFilePath);

            int beginIndex = 0;
            int endIndex = document.Pages.Count;
            // Both arguments must be non-zero to select a range; otherwise every page renders.
            // With pageIndex 2, pageSize 5 and 12 pages, indices 5 to 9 render as 006.png to
            // 010.png. The end is clamped to the page count.
            if (pageIndex != 0 && pageSize != 0)
            {
                beginIndex = (pageIndex - 1) * pageSize;
                endIndex = beginIndex + pageSize > document.Pages.Count ? document.Pages.Count : beginIndex + pageSize;
            }
            for (var i = beginIndex; i < endIndex; i++)
            {
                Logger.Info("make image");
                Resolution resolution = new Resolution(96, 96);
                PngDevice pngDevice = new PngDevice(resolution);
                // Convert a particular page and save the image to stream
                var ms = new System.IO.MemoryStream();
                // Aspose.Pdf page collections count from 1, hence i+1.
                pngDevice.Process(document.Pages[i+1], ms);
                ms.Close();

                // MemoryStream.ToArray still returns the buffer after Close.
                var bytes = ms.ToArray();
                var iname = string.Empty;
                lock (this.SavePath)
                {
                    // Three-digit padding keeps names in order up to 999 pages; larger numbers get
                    // more digits.
                    var indexToEndName = (i + 1).ToString().PadLeft(3, '0');
                    iname = this.SavePath + "/" + indexToEndName;
                    WriteAllByte(iname + ".png", bytes);
                }
                
                Logger.Info("#pg " + (i) + ":" + endIndex + " save " + iname);
            }
            this.result.ContentType = "application/json";
            this.result.ContentEncoding = "utf-8";
            this.result.TotalPage = document.Pages.Count;
            // Sheets names every page, 001 to Count, as the files are named, whichever range was rendered.
            this.result.Sheets = Enumerable.Range(1, document.Pages.Count).Select(m => m.ToString().PadLeft(3, '0')).ToArray();
            // A single fixed 800x600 size is reported, whatever the real page dimensions are.
            this.result.SheetSizes = new LanrotecFile.SheetSize[] { new LanrotecFile.SheetSize() {
                Width=800,Height=600
            } };
            this.result.IndexUrl = this.TempUrl;
            return Lanrotec.Core.Parser.ToJson(this.result);
        }
    }
}
