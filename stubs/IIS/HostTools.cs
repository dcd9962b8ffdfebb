// Stands in for the Windows host tools the installer runs (cmd /c, Dism, aspnet_regiis, iisreset) and lists
// what the metabase stand-in holds ("IIS.exe list").
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace IIS
{
    static class HostTools
    {
        static int Main(string[] args)
        {
            string self = Assembly.GetEntryAssembly().Location;
            if (Path.GetFileNameWithoutExtension(self) != "IIS")
                return Run(self, args);                          // a copy: %windir%\Microsoft.NET\Framework*\v*\aspnet_regiis.exe
            if (args.Length > 0 && args[0].Equals("/c", StringComparison.OrdinalIgnoreCase))
            {
                // cmd /c: runs "a && b && ..." in turn and stops at the first that fails
                foreach (string part in string.Join(" ", args.Skip(1)).Split(new[] { "&&" }, StringSplitOptions.None))
                {
                    string[] words = part.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    int code = words.Length == 0 ? 0 : Run(words[0], words.Skip(1).ToArray());
                    if (code != 0) return code;
                }
                return 0;
            }
            if (args.Length == 1 && args[0] == "list")
            {
                List();
                return 0;
            }
            Console.Error.WriteLine("usage: IIS.exe list | IIS.exe /c <command>");
            return 1;
        }

        static int Run(string program, string[] args)
        {
            string[] parts = program.Replace('\\', '/').Split('/');
            switch (Path.GetFileNameWithoutExtension(parts.Last()).ToLowerInvariant())
            {
                case "dism":
                    // /Enable-Feature or /Disable-Feature of each /FeatureName:X, kept on W3SVC as "Features"
                    var w3svc = new MetabaseEntry("IIS://localhost/W3SVC");
                    var features = w3svc.Properties["Features"].Cast<object>().Select(Convert.ToString).ToList();
                    // Any feature name is taken here; the real Dism fails on a feature name it
                    // does not know.
                    var named = args.Where(a => a.StartsWith("/FeatureName:", StringComparison.OrdinalIgnoreCase)).Select(a => a.Substring(13));
                    features = args.Contains("/Disable-Feature", StringComparer.OrdinalIgnoreCase) ? features.Except(named).ToList() : features.Union(named).ToList();
                    w3svc.Properties["Features"].Value = features.ToArray<object>();
                    w3svc.CommitChanges();
                    return 0;
                case "aspnet_regiis":
                    return Regiis(parts[parts.Length - 3], parts[parts.Length - 2], args);
                case "iisreset":
                    return 0;                                    // nothing runs behind the stand-in, so nothing to restart
                default:
                    Console.Error.WriteLine("'{0}' is not recognized as an internal or external command", program);
                    // An unknown program exits with 1 here; cmd sets 9009.
                    return 1;
            }
        }

        /// <summary>-ir registers this version's ISAPI (not allowed unless -enable), -s PATH maps PATH to this version.</summary>
        static int Regiis(string framework, string version, string[] args)
        {
            string isapi = string.Format(@"%windir%\Microsoft.NET\{0}\{1}\aspnet_isapi.dll", framework, version);
            int s = Array.IndexOf(args, "-s");
            if (s >= 0)
            {
                var root = new MetabaseEntry("IIS://localhost/" + args[s + 1]);
                if (root.SchemaClassName == null)
                {
                    Console.Error.WriteLine("aspnet_regiis: no such path " + args[s + 1]);
                    return 1;
                }
                // Only an .aspx map is written, on this one node; the real -s maps all ASP.NET
                // extensions and also applies them below the path.
                root.Properties["ScriptMaps"].Value = ".aspx," + isapi;
                root.CommitChanges();
            }
            if (args.Contains("-ir"))
            {
                // on a 64-bit system both the 32-bit and the 64-bit ISAPI are registered
                XElement doc = Store.Load();
                XElement section = Store.Section(doc, "system.webServer/security/isapiCgiRestriction");
                foreach (string path in framework == "Framework64" ? new[] { isapi.Replace("Framework64", "Framework"), isapi } : new[] { isapi })
                    if (!section.Elements("add").Any(e => (string)e.Attribute("path") == path))
                        section.Add(new XElement("add", new XAttribute("path", path), new XAttribute("allowed", args.Contains("-enable"))));
                Store.Save(doc);
            }
            return 0;
        }

        static void List()
        {
            XElement doc = Store.Load();
            Func<XElement, string, string> get = (n, p) => string.Join(" ", Store.Values(n, p));
            foreach (XElement site in doc.Elements("node").Where(n => (string)n.Attribute("class") == "IIsWebServer"))
            {
                XElement root = Store.Find(doc, (string)site.Attribute("path") + "/ROOT");
                Console.WriteLine("site {0} \"{1}\" binding {2} path {3} pool {4} {5}", site.Attribute("path").Value.Substring(6), get(site, "ServerComment"),
                    get(site, "ServerBindings"), get(root, "Path"), get(root, "AppPoolId"), get(site, "ServerState") == "2" ? "started" : "stopped");
            }
            foreach (XElement pool in doc.Elements("node").Where(n => (string)n.Attribute("class") == "IIsApplicationPool"))
                Console.WriteLine("pool \"{0}\" {1} {2}", pool.Attribute("path").Value.Substring(15), get(pool, "ManagedRuntimeVersion"), get(pool, "ManagedPipelineMode"));
            foreach (XElement isapi in doc.Elements("section").Elements("add"))
                Console.WriteLine("isapi {0} allowed={1}", (string)isapi.Attribute("path"), (string)isapi.Attribute("allowed"));
        }
    }
}
