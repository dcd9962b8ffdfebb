// Stands in for Microsoft.Web.Administration (IIS's management API): the members the installer calls,
// over the same file as the metabase stand-in (pools are its W3SVC/AppPools nodes).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IIS;

namespace Microsoft.Web.Administration
{
    public enum ManagedPipelineMode { Integrated = 0, Classic = 1 }

    /// <summary>Works on a copy of the file read when it is made; CommitChanges writes it back.</summary>
    public class ServerManager : IDisposable
    {
        readonly XElement doc = Store.Load();

        public ApplicationPoolCollection ApplicationPools => new ApplicationPoolCollection(doc);
        public Configuration GetApplicationHostConfiguration() => new Configuration(doc);
        public void CommitChanges() => Store.Save(doc);
        public void Dispose() { }
    }

    public class ApplicationPoolCollection
    {
        readonly XElement doc;
        internal ApplicationPoolCollection(XElement doc) { this.doc = doc; }

        public ApplicationPool this[string name]
        {
            get
            {
                XElement node = Store.Find(doc, "W3SVC/AppPools/" + name);
                return node == null ? null : new ApplicationPool(node);
            }
        }
    }

    public class ApplicationPool
    {
        readonly XElement node;
        internal ApplicationPool(XElement node) { this.node = node; }

        string Get(string name) => (string)Store.Values(node, name).FirstOrDefault();
        void Put(string name, object value) => Store.Set(node, name, new[] { value });

        public ManagedPipelineMode ManagedPipelineMode
        {
            get { return (ManagedPipelineMode)Enum.Parse(typeof(ManagedPipelineMode), Get("ManagedPipelineMode") ?? "Integrated"); }
            set { Put("ManagedPipelineMode", value); }
        }
        public string ManagedRuntimeVersion { get { return Get("ManagedRuntimeVersion"); } set { Put("ManagedRuntimeVersion", value); } }
        public bool Enable32BitAppOnWin64 { get { return Get("Enable32BitAppOnWin64") == "True"; } set { Put("Enable32BitAppOnWin64", value); } }
    }

    public class Configuration
    {
        readonly XElement doc;
        internal Configuration(XElement doc) { this.doc = doc; }

        public ConfigurationSection GetSection(string sectionPath) => new ConfigurationSection(Store.Section(doc, sectionPath));
    }

    public class ConfigurationSection
    {
        readonly XElement section;
        internal ConfigurationSection(XElement section) { this.section = section; }

        public IEnumerable<ConfigurationElement> GetCollection() => section.Elements("add").Select(e => new ConfigurationElement(e)).ToList();
    }

    public class ConfigurationElement
    {
        readonly XElement element;
        internal ConfigurationElement(XElement element) { this.element = element; }

        public ConfigurationAttributeCollection Attributes => new ConfigurationAttributeCollection(element);
    }

    public class ConfigurationAttributeCollection
    {
        readonly XElement element;
        internal ConfigurationAttributeCollection(XElement element) { this.element = element; }

        public ConfigurationAttribute this[string name] => new ConfigurationAttribute(element, name);
    }

    public class ConfigurationAttribute
    {
        readonly XElement element;
        readonly string name;
        internal ConfigurationAttribute(XElement element, string name) { this.element = element; this.name = name; }

        public object Value
        {
            // Value is always the attribute's text here, so "allowed" reads as a string; the real
            // ConfigurationAttribute.Value gives a value typed by the schema, such as a bool.
            get { return (string)element.Attribute(name); }
            set { element.SetAttributeValue(name, value); }
        }
    }
}
