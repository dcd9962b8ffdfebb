// Stands in for the IIS metabase that the installer reaches through DirectoryEntry "IIS://localhost/...":
// its nodes (sites, virtual directories, application pools) and their properties are kept in one XML file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace IIS
{
    /// <summary>The file: $IIS_METABASE, else ~/.iis-metabase.xml.</summary>
    static class Store
    {
        public static string FilePath => Environment.GetEnvironmentVariable("IIS_METABASE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".iis-metabase.xml");

        public static XElement Load() => File.Exists(FilePath) ? XElement.Load(FilePath)
            : new XElement("metabase", Node("W3SVC", "IIsWebService"), Node("W3SVC/AppPools", "IIsApplicationPools"));

        public static void Save(XElement doc) => doc.Save(FilePath);

        public static XElement Node(string key, string cls) => new XElement("node", new XAttribute("path", key), new XAttribute("class", cls));

        public static XElement Find(XElement doc, string key) =>
            doc.Elements("node").FirstOrDefault(n => string.Equals((string)n.Attribute("path"), key, StringComparison.OrdinalIgnoreCase));

        public static XElement Section(XElement doc, string path)
        {
            XElement section = doc.Elements("section").FirstOrDefault(s => (string)s.Attribute("path") == path);
            if (section == null)
                doc.Add(section = new XElement("section", new XAttribute("path", path)));
            return section;
        }

        public static bool Under(XElement node, string key) =>
            ((string)node.Attribute("path")).StartsWith(key + "/", StringComparison.OrdinalIgnoreCase);

        public static List<object> Values(XElement node, string name) =>
            node == null ? new List<object>() : node.Elements("p").Where(p => (string)p.Attribute("name") == name).Select(p => (object)p.Value).ToList();

        public static void Set(XElement node, string name, IEnumerable values)
        {
            node.Elements("p").Where(p => (string)p.Attribute("name") == name).Remove();
            foreach (object v in values)
                node.Add(new XElement("p", new XAttribute("name", name), Convert.ToString(v)));
        }
    }

    /// <summary>Takes the place of System.DirectoryServices.DirectoryEntry for IIS:// paths.</summary>
    public class MetabaseEntry : IDisposable
    {
        readonly string key;
        readonly string cls;
        bool added;
        readonly Dictionary<string, PropertyValues> props = new Dictionary<string, PropertyValues>(StringComparer.OrdinalIgnoreCase);

        public MetabaseEntry(string path)
        {
            if (!path.StartsWith("IIS://", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("not an IIS:// path: " + path);
            int i = path.IndexOf('/', 6);
            key = i < 0 ? "" : path.Substring(i + 1).TrimEnd('/');
        }

        internal MetabaseEntry(string key, string cls, bool added)
        {
            this.key = key;
            this.cls = cls;
            this.added = added;
        }

        public string Name => key.Substring(key.LastIndexOf('/') + 1);
        public string Path => "IIS://localhost/" + key;
        /// <summary>
        /// A path with no node gives null here; the real DirectoryEntry throws a COMException when
        /// it cannot bind to the object.
        /// </summary>
        public string SchemaClassName => cls ?? (string)Store.Find(Store.Load(), key)?.Attribute("class");
        public Entries Children => new Entries(this);
        public PropertyCollection Properties => new PropertyCollection(this);

        public void CommitChanges()
        {
            XElement doc = Store.Load();
            XElement node = Store.Find(doc, key);
            if (node != null && added)
                throw new InvalidOperationException(Path + " already exists");
            added = false;
            if (node == null)
                doc.Add(node = Store.Node(key, cls ?? throw new InvalidOperationException(Path + " does not exist")));
            foreach (var p in props.Where(p => p.Value.Changed))
            {
                Store.Set(node, p.Key, p.Value.List);
                p.Value.Changed = false;
            }
            Store.Save(doc);
        }

        /// <summary>Start / Stop a site (ServerState 2 / 4), AppCreate marks a virtual directory as an application.</summary>
        public object Invoke(string methodName, params object[] args)
        {
            XElement doc = Store.Load();
            XElement node = Store.Find(doc, key) ?? throw new InvalidOperationException(Path + " does not exist");
            string nodeClass = (string)node.Attribute("class");
            if (methodName == "AppCreate" && nodeClass == "IIsWebVirtualDir")
                Store.Set(node, "AppRoot", new[] { "/LM/" + key });
            else if (methodName == "Stop" && nodeClass == "IIsWebServer")
                Store.Set(node, "ServerState", new[] { "4" });
            else if (methodName == "Start" && nodeClass == "IIsWebServer")
            {
                List<object> mine = Store.Values(node, "ServerBindings");
                if (doc.Elements("node").Any(n => n != node && Store.Values(n, "ServerState").Contains("2") && Store.Values(n, "ServerBindings").Intersect(mine).Any()))
                    throw new InvalidOperationException("another started site holds the binding of " + Path);
                Store.Set(node, "ServerState", new[] { "2" });
            }
            else
                throw new NotSupportedException(methodName + " on " + nodeClass);
            Store.Save(doc);
            return null;
        }

        public void DeleteTree()
        {
            XElement doc = Store.Load();
            doc.Elements("node").Where(n => Store.Under(n, key) || n == Store.Find(doc, key)).Remove();
            Store.Save(doc);
        }

        public void Close() { }
        public void Dispose() { }

        public class Entries : IEnumerable
        {
            readonly MetabaseEntry parent;
            internal Entries(MetabaseEntry parent) { this.parent = parent; }

            public IEnumerator GetEnumerator() => Store.Load().Elements("node")
                .Where(n => Store.Under(n, parent.key) && ((string)n.Attribute("path")).IndexOf('/', parent.key.Length + 1) < 0)
                .Select(n => new MetabaseEntry((string)n.Attribute("path"), (string)n.Attribute("class"), false)).ToList().GetEnumerator();

            public MetabaseEntry Add(string name, string schemaClassName) => new MetabaseEntry(parent.key + "/" + name, schemaClassName, true);

            public void Remove(MetabaseEntry entry) => entry.DeleteTree();
        }

        public class PropertyCollection
        {
            readonly MetabaseEntry entry;
            internal PropertyCollection(MetabaseEntry entry) { this.entry = entry; }

            public PropertyValues this[string name]
            {
                get
                {
                    if (!entry.props.TryGetValue(name, out PropertyValues v))
                        entry.props[name] = v = new PropertyValues(Store.Values(Store.Find(Store.Load(), entry.key), name));
                    return v;
                }
            }
        }
    }

    /// <summary>The values of one property: Value is null, the one value, or object[] for several.</summary>
    public class PropertyValues : IEnumerable
    {
        internal readonly List<object> List;
        internal bool Changed;
        internal PropertyValues(List<object> list) { List = list; }

        public object Value
        {
            get { return List.Count == 0 ? null : List.Count == 1 ? List[0] : List.ToArray(); }
            set
            {
                List.Clear();
                if (value is object[] many) List.AddRange(many);
                else if (value != null) List.Add(value);
                Changed = true;
            }
        }

        public object this[int index]
        {
            get { return List[index]; }
            set
            {
                if (index == List.Count) List.Add(value);
                else List[index] = value;
                Changed = true;
            }
        }

        /// <summary>
        /// Matches only values held as strings; the real PropertyValueCollection compares the
        /// stored objects as they are.
        /// </summary>
        public bool Contains(object value) => List.Contains(Convert.ToString(value));
        public IEnumerator GetEnumerator() => List.GetEnumerator();
    }
}
