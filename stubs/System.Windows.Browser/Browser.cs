// Stands in for Silverlight's System.Windows.Browser (the page bridge of the browser plug-in host), with only the members Lanrotec.Box.UploaderLite calls.
using System.Collections.Generic;

namespace System.Windows.Browser
{
    /// <summary>
    /// Marks a type that page script may use.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ScriptableTypeAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a member that page script may call.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Event)]
    public sealed class ScriptableMemberAttribute : Attribute
    {
    }

    /// <summary>
    /// An object of the page's script: a function (InvokeSelf calls it) or an object with properties
    /// (GetProperty reads one). The host makes them from delegates and values.
    /// </summary>
    public class ScriptObject
    {
        readonly Func<object[], object> function;
        readonly IDictionary<string, object> properties;

        public ScriptObject(Func<object[], object> function)
        {
            this.function = function;
        }

        public ScriptObject(IDictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public Dispatcher Dispatcher { get; } = new Dispatcher();

        public object InvokeSelf(params object[] args)
        {
            return function(args);
        }

        public object GetProperty(string name)
        {
            object value;
            return properties != null && properties.TryGetValue(name, out value) ? value : null;
        }
    }

    /// <summary>
    /// The page's thread. A host without a UI thread runs the work at once on the calling thread.
    /// </summary>
    public class Dispatcher
    {
        public void BeginInvoke(Action action)
        {
            action();
        }
    }

    /// <summary>
    /// The page that holds the plug-in.
    /// </summary>
    public static class HtmlPage
    {
        public static HtmlDocument Document { get; } = new HtmlDocument();
    }

    public class HtmlDocument
    {
        /// <summary>
        /// The page's address; the host sets it (in a browser it is the address the page came from).
        /// </summary>
        public Uri DocumentUri { get; set; }
    }
}
