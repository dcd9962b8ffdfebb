// Stand-in for Aspose.Cells: Workbook (sheet names, pictures, one sheet as HTML) and the settings the Excel reader sets, done by LibreOffice Calc.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Aspose.Cells
{
    public enum SaveFormat { Html }

    public enum PaperSizeType { PaperUndefined, PaperA4 }

    public enum PageOrientationType { Portrait }

    public class Workbook
    {
        static readonly Regex separator = new Regex(@"<!-- \*+ -->");
        static readonly Regex img = new Regex(@"<img src=""([^""]+)""[^>]*?width=""?(\d+)""?[^>]*?height=""?(\d+)", RegexOptions.IgnoreCase);
        readonly string head;
        readonly Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();

        /// <summary>
        /// Sheet names come from Calc's flat ODF export; each sheet's table and pictures from its HTML
        /// export, which holds one section per sheet, ended by a line of stars.
        /// </summary>
        public Workbook(string file)
        {
            var work = Tools.WorkDir();
            try
            {
                XNamespace office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0", table = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";
                var names = XDocument.Load(Tools.Convert(file, "fods", work)).Descendants(office + "spreadsheet").First()
                    .Elements(table + "table").Select(t => (string)t.Attribute(table + "name")).ToList();
                var html = File.ReadAllText(Tools.Convert(file, "html", work));
                var body = html.IndexOf("<body>", StringComparison.OrdinalIgnoreCase) + "<body>".Length;
                head = html.Substring(0, body);
                var sections = separator.Split(html.Substring(body));
                Worksheets = new WorksheetCollection();
                for (int i = 0; i < names.Count; i++)
                {
                    var section = sections[i];
                    var anchor = section.IndexOf("<A NAME=\"table", StringComparison.OrdinalIgnoreCase);
                    var sheet = new Worksheet { Name = names[i], Html = anchor < 0 ? section : section.Substring(anchor) };
                    // Picture sizes assume 96 pixels per inch, so 96 px gives 2.54 cm.
                    foreach (Match m in img.Matches(sheet.Html))
                        sheet.Pictures.Add(new Picture { WidthInCentimeters = int.Parse(m.Groups[2].Value) / 96.0 * 2.54, HeightInCentimeters = int.Parse(m.Groups[3].Value) / 96.0 * 2.54 });
                    Worksheets.Add(sheet);
                }
                foreach (var f in Directory.GetFiles(work).Where(f => !f.EndsWith(".html") && !f.EndsWith(".fods")))
                    images[Path.GetFileName(f)] = File.ReadAllBytes(f);
            }
            finally
            {
                Tools.Remove(work);
            }
        }

        public WorksheetCollection Worksheets { get; private set; }

        /// <summary>Writes the active sheet as an HTML page.</summary>
        public void Save(string fileName, HtmlSaveOptions options)
        {
            // ShowAllSheets is not read and only the active sheet is written, unlike Aspose.Cells,
            // which writes every sheet when it is set.
            if (options.CreateDirectory)
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            var html = Worksheets[Worksheets.ActiveSheetIndex].Html;
            if (options.TableCssClass != null)
                html = html.Replace("<table ", "<table class=\"" + options.TableCssClass + "\" ");
            foreach (var image in images)
            {
                if (options.ExportImagesAsBase64)
                    html = html.Replace("src=\"" + image.Key + "\"", "src=\"data:image/" + Path.GetExtension(image.Key).TrimStart('.') + ";base64," + Convert.ToBase64String(image.Value) + "\"");
                else
                    File.WriteAllBytes(Path.Combine(Path.GetDirectoryName(fileName), image.Key), image.Value);
            }
            File.WriteAllText(fileName, head + html + "</body>\n</html>\n");
        }
    }

    public class WorksheetCollection : List<Worksheet>
    {
        internal int ActiveSheetIndex;

        public void SetActiveSheet(int index)
        {
            ActiveSheetIndex = index;
        }
    }

    public class Worksheet
    {
        internal string Html;

        public Worksheet()
        {
            PageSetup = new PageSetup();
            Pictures = new List<Picture>();
        }

        public string Name { get; set; }
        public int FirstVisibleColumn { get; set; }
        public int FirstVisibleRow { get; set; }
        public PageSetup PageSetup { get; private set; }
        public List<Picture> Pictures { get; private set; }
    }

    /// <summary>Print settings: kept, an HTML page does not use them.</summary>
    public class PageSetup
    {
        public PaperSizeType PaperSize { get; set; }
        public PageOrientationType Orientation { get; set; }
        public double HeaderMargin { get; set; }
        public double LeftMargin { get; set; }
        public double RightMargin { get; set; }
        public bool PrintHeadings { get; set; }
        public bool PrintGridlines { get; set; }
    }

    public class Picture
    {
        public double WidthInCentimeters { get; set; }
        public double HeightInCentimeters { get; set; }
    }

    public class HtmlSaveOptions
    {
        public HtmlSaveOptions()
        {
        }

        public HtmlSaveOptions(SaveFormat saveFormat)
        {
            SaveFormat = saveFormat;
        }

        public SaveFormat SaveFormat { get; set; }
        public bool ExcludeUnusedStyles { get; set; }
        public bool MergeAreas { get; set; }
        public bool ShowAllSheets { get; set; }
        public bool ExportImagesAsBase64 { get; set; }
        public Rendering.ImageOrPrintOptions ImageOptions { get; set; }
        public string TableCssClass { get; set; }
        public bool CreateDirectory { get; set; }
        public Rendering.HtmlDocumentStyle StyleOptions { get; set; }
    }
}

namespace Aspose.Cells.Rendering
{
    public class ImageOrPrintOptions
    {
        public System.Drawing.Imaging.ImageFormat ImageFormat { get; set; }
        public int HorizontalResolution { get; set; }
        public int VerticalResolution { get; set; }
    }

    [System.Flags]
    public enum HtmlDocumentStyle
    {
        NormalizeCascadingStyles = 1,
        OptimizeCells = 2,
        PrettyFormatPropertyValues = 4
    }
}
