/*
 * Abstraction of an XML node that exposes its type, name, prefix, attributes, children, parent,
 * and string and typed values.
 */
using System.Collections.Generic;

using System.Xml;

namespace XmlNodes
{
    internal interface IXmlNode
    {
        #region Properties
        XmlNodeType GetNodeType();
        string GetName();
        IList<IXmlNode> GetAttributes();
        IList<IXmlNode> GetChildren();
        IXmlNode GetParent();
        /// <summary>
        /// Value is read-only here, so changes go through SetValue.
        /// </summary>
        string Value { get; }
        void SetValue(string value);
        #endregion

        IXmlNode AppendChild(IXmlNode newChild);
        string GetPrefix();
        object GetTypedValue();
    }
}
