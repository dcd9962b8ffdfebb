using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Lanrotec.Box.Core;
using Lanrotec.Box.FileConverters;
using Newtonsoft.Json.Linq;
using Xunit;
using TextReader = Lanrotec.Box.FileConverters.TextReader;

namespace Lanrotec.Tests.Preview
{
    /// <summary>
    /// Small office files made once with LibreOffice: a two-page .docx, an .xlsx with two sheets
    /// (a 5.08 × 2.54 cm picture on the first), a two-slide .pptx and a three-page .pdf.
    /// </summary>
    public class OfficeFiles : IDisposable
    {
        /// <summary>
        /// IClassFixture builds this once for the whole class, so every test reads the same
        /// converted files.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "lanrotec-preview-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Namespaces for the flat (single-XML) OpenDocument sources written below.
        /// </summary>
        const string Ns = "xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" xmlns:table=\"urn:oasis:names:tc:opendocument:xmlns:table:1.0\" xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\" xmlns:draw=\"urn:oasis:names:tc:opendocument:xmlns:drawing:1.0\" xmlns:svg=\"urn:oasis:names:tc:opendocument:xmlns:svg-compatible:1.0\" office:version=\"1.2\"";

        public OfficeFiles()
        {
            Directory.CreateDirectory(Dir);
            string png;
            // A 20×10 PNG embedded as base64, so the spreadsheet holds a real picture.
            using (var bmp = new Bitmap(20, 10)) using (var ms = new MemoryStream()) { bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png); png = Convert.ToBase64String(ms.ToArray()); }
            // Each page-break-before starts a new page: two pages here, three in three.html.
            Write("word.html", "<html><head><meta charset=\"utf-8\"></head><body><p>第一页</p><p style=\"page-break-before:always\">two</p></body></html>");
            Write("three.html", "<html><body><p>1</p><p style=\"page-break-before:always\">2</p><p style=\"page-break-before:always\">3</p></body></html>");
            Write("book.fods", "<?xml version=\"1.0\"?><office:document " + Ns + " office:mimetype=\"application/vnd.oasis.opendocument.spreadsheet\"><office:body><office:spreadsheet>"
                + "<table:table table:name=\"Alpha\"><table:table-row><table:table-cell><draw:frame svg:width=\"5.08cm\" svg:height=\"2.54cm\" svg:x=\"0cm\" svg:y=\"0cm\"><draw:image><office:binary-data>" + png + "</office:binary-data></draw:image></draw:frame><text:p>甲一</text:p></table:table-cell></table:table-row></table:table>"
                + "<table:table table:name=\"Beta\"><table:table-row><table:table-cell><text:p>乙</text:p></table:table-cell></table:table-row></table:table></office:spreadsheet></office:body></office:document>");
            Write("slides.fodp", "<?xml version=\"1.0\"?><office:document " + Ns + " office:mimetype=\"application/vnd.oasis.opendocument.presentation\"><office:body><office:presentation>"
                + "<draw:page draw:name=\"a\"><draw:frame svg:x=\"2cm\" svg:y=\"2cm\" svg:width=\"10cm\" svg:height=\"3cm\"><draw:text-box><text:p>One</text:p></draw:text-box></draw:frame></draw:page><draw:page draw:name=\"b\"/></office:presentation></office:body></office:document>");
            // The converted files keep the source base name (word.docx, three.pdf, book.xlsx,
            // slides.pptx), which is what the tests open.
            Soffice("docx:MS Word 2007 XML", "word.html");
            Soffice("pdf", "three.html");
            Soffice("xlsx", "book.fods");
            Soffice("pptx", "slides.fodp");
        }

        void Write(string name, string text) { File.WriteAllText(Path.Combine(Dir, name), text); }

        void Soffice(string format, string file)
        {
            // A private LibreOffice profile under Dir, given as a file URI. The conversions don't
            // share the user's profile, and Dispose removes it with the rest.
            var args = "--headless \"-env:UserInstallation=" + new Uri(Path.Combine(Dir, "profile")).AbsoluteUri + "\" --convert-to \"" + format + "\" --outdir \"" + Dir + "\" \"" + Path.Combine(Dir, file) + "\"";
            // Waits so the files exist before any test runs. The exit code isn't checked, so a
            // failed conversion only shows up as a missing file.
            using (var p = Process.Start(new ProcessStartInfo("soffice", args) { UseShellExecute = false }))
                p.WaitForExit();
        }

        public string In(string name) { return Path.Combine(Dir, name); }

        /// <summary>Runs reader on the file into a new output folder; returns the JSON and the folder.</summary>
        public JObject Read(BaseReader reader, string file, out string output, int pageIndex = 0, int pageSize = 0)
        {
            // A fresh folder per read, so a test sees only the files that read produced.
            output = Path.Combine(Dir, "out-" + Guid.NewGuid().ToString("N"));
            reader.Init(Path.Combine(Dir, file), output);
            return JObject.Parse(reader.ReadPage(pageIndex, pageSize));
        }

        public void Dispose() { Directory.Delete(Dir, true); }
    }

    public class ReaderTests : IClassFixture<OfficeFiles>
    {
        readonly OfficeFiles files;
        public ReaderTests(OfficeFiles files) { this.files = files; }

        static string[] Sheets(JObject json) { return json["Sheets"].Select(s => (string)s).ToArray(); }

        static void AllExist(string dir, params string[] names)
        {
            foreach (var name in names)
                Assert.True(File.Exists(Path.Combine(dir, name)), name);
        }

        [Fact]
        public void WordGivesTheHtmlAndOnePngPerPage()
        {
            string dir;
            var json = files.Read(new WordReader(), "word.docx", out dir);
            Assert.Equal(2, (int)json["TotalPage"]);
            Assert.Equal(new[] { "index" }, Sheets(json));
            Assert.Contains("第一页", (string)json["Content"]);
            Assert.Contains("第一页", File.ReadAllText(Path.Combine(dir, "index.html")));
            AllExist(dir, "001.png", "002.png");
        }

        [Fact]
        public void ExcelGivesOneHtmlPerSheetWithNamesAndPictureSizes()
        {
            string dir;
            var json = files.Read(new ExcelReader(), "book.xlsx", out dir);
            Assert.Equal(2, (int)json["TotalPage"]);
            Assert.Equal(new[] { "Alpha", "Beta" }, Sheets(json));
            // 5.08 × 2.54 cm is 2 × 1 inch; at 96 pixels per inch that gives 192 × 96.
            Assert.Equal("[{\"Width\":192,\"Height\":96}]", json["SheetSizes"].ToString(Newtonsoft.Json.Formatting.None));
            Assert.Contains("甲一", File.ReadAllText(Path.Combine(dir, "0.html")));
            Assert.Contains("<table class=\"table\"", File.ReadAllText(Path.Combine(dir, "1.html")));
            Assert.Contains("乙", File.ReadAllText(Path.Combine(dir, "1.html")));
        }

        [Fact]
        public void PowerPointGivesAThumbnailPerSlide()
        {
            string dir;
            var json = files.Read(new PPTReader(), "slides.pptx", out dir);
            Assert.Equal(2, (int)json["TotalPage"]);
            Assert.Equal(new[] { "001", "002" }, Sheets(json));
            Assert.Equal(160, (int)json["SheetSizes"][1]["Width"]);
            AllExist(dir, "001.png", "002.png");
        }

        [Fact]
        public void PdfGivesAPngPerPageNamedAsInSheets()
        {
            string dir;
            var json = files.Read(new PDFReader(), "three.pdf", out dir);
            Assert.Equal(3, (int)json["TotalPage"]);
            Assert.Equal(new[] { "001", "002", "003" }, Sheets(json));
            AllExist(dir, Sheets(json).Select(s => s + ".png").ToArray());
            // a page of the paging (pages of 2, the second page) renders only what it holds
            files.Read(new PDFReader(), "three.pdf", out dir, 2, 2);
            // Pages of 2 put 001 and 002 on the first page and only 003 on the second, and the new
            // output folder holds nothing else.
            Assert.Equal(new[] { "003.png" }, Directory.GetFiles(dir).Select(Path.GetFileName).ToArray());
        }

        [Fact]
        public void ImageIsScaledToTheConfiguredSize()
        {
            using (var bmp = new Bitmap(2048, 1024))
                bmp.Save(files.In("big.png"), System.Drawing.Imaging.ImageFormat.Png);
            string dir;
            var json = files.Read(new ImageReader(), "big.png", out dir);
            Assert.Equal(new[] { "001" }, Sheets(json));
            // The 2048 × 1024 source is scaled to width 1024 with its 2:1 ratio kept, so 1024 ×
            // 512.
            Assert.Equal(1024, (int)json["SheetSizes"][0]["Width"]);
            using (var preview = Image.FromFile(Path.Combine(dir, "001.png")))
                Assert.Equal(new Size(1024, 512), preview.Size);
        }

        [Fact]
        public void TextGivesTheText()
        {
            File.WriteAllText(files.In("a.txt"), "第一行\nline 2", Encoding.UTF8);
            string dir;
            var json = files.Read(new TextReader(), "a.txt", out dir);
            Assert.Equal(1, (int)json["TotalPage"]);
            Assert.Equal("第一行\nline 2", (string)json["Content"]);
            var reader = new TextReader();
            // A path that climbs out with ".." is accepted by Init but refused when read.
            reader.Init(files.In("../x/a.txt"), dir);
            Assert.Throws<UnauthorizedAccessException>(() => { reader.ReadPage(1, 0); });
        }

        [Fact]
        public void FileTypeKnowsTheKindAndMimeOfAnExtension()
        {
            // Extensions match regardless of case.
            Assert.Equal(FileTypes.Image, FileType.GetType("a.PNG"));
            Assert.Equal(FileTypes.Video, FileType.GetType("a.mkv"));
            Assert.Equal(FileTypes.Compress, FileType.GetType("a.zip"));
            Assert.Equal(FileTypes.Doc, FileType.GetType("a.docx"));
            // GetFileMime takes the extension with its leading dot.
            Assert.Equal("image/png", FileType.GetFileMime(".png"));
        }
    }
}
