/*
 * Base XML node abstraction over System.Xml node types: name, namespace, settable string Value,
 * parent, child and attribute lists, and AppendChild, which returns an IXmlNode.
 */
using System.Collections.Generic;
using System.Xml;

namespace XmlTree
{
    internal interface IXmlNode
	{
        XmlNodeType GetNodeType();

        string GetName();

        IList<IXmlNode> GetChildNodes();

        IList<IXmlNode> GetAttributes();

        IXmlNode GetParent();

        string Value
        {
            get;
            set;
        }

        IXmlNode AppendChild(IXmlNode newChild);

        string GetNamespace();

        /// <summary>
        /// Returns the value untyped, unlike the string Value property.
        /// </summary>
        object GetRawValue();
    }
}
