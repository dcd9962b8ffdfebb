// Stand-in for the Aspose libraries' own rendering: runs LibreOffice (soffice --headless) and poppler (pdfinfo, pdftoppm).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Aspose
{
    internal static class Tools
    {
        static readonly object sync = new object();
        // one LibreOffice profile per application domain, removed with it; its conversions take turns
        static readonly string profile = Path.Combine(Path.GetTempPath(), "lanrotec-lo-" + Process.GetCurrentProcess().Id + "-" + AppDomain.CurrentDomain.Id);

        static Tools()
        {
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Remove(profile);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Remove(profile);
        }

        public static string Run(string file, string args)
        {
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(info))
            {
                var error = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new InvalidOperationException(file + " " + args + ": " + error.Result);
                return output;
            }
        }

        /// <summary>A new working folder for one document.</summary>
        public static string WorkDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "lanrotec-aspose", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Deletes a working folder (from a finalizer: nothing may escape).</summary>
        public static void Remove(string dir)
        {
            try { Directory.Delete(dir, true); } catch (Exception) { }
        }

        /// <summary>Converts source with LibreOffice into dir; format is "pdf", "html", "fods" or "ext:filter".</summary>
        public static string Convert(string source, string format, string dir)
        {
            lock (sync)
                Run("soffice", "--headless --norestore \"-env:UserInstallation=" + new Uri(profile).AbsoluteUri + "\" --convert-to \"" + format + "\" --outdir \"" + dir + "\" \"" + source + "\"");
            var output = Path.Combine(dir, Path.GetFileNameWithoutExtension(source) + "." + format.Split(':')[0]);
            if (!File.Exists(output))
                throw new InvalidOperationException("soffice could not convert " + source);
            return output;
        }

        public static int PageCount(string pdf)
        {
            var line = Run("pdfinfo", "\"" + pdf + "\"").Split('\n').First(l => l.StartsWith("Pages:"));
            return int.Parse(line.Substring(6).Trim());
        }

        /// <summary>Renders one page (1-based) of pdf to root + ".png"; options are pdftoppm's size options.</summary>
        public static string PageToPng(string pdf, int page, string root, string options)
        {
            Run("pdftoppm", "-png -singlefile -f " + page + " -l " + page + " " + options + " \"" + pdf + "\" \"" + root + "\"");
            return root + ".png";
        }
    }
}
