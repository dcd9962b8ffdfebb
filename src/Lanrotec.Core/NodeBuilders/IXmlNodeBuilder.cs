/*
 * Factory side of the XML node abstraction: itself an IXmlNode, it creates elements, attributes,
 * text, comments and CDATA as IXmlNode, and parent elements as IXmlParentNode.
 */
using NodeEditing;

namespace NodeBuilders
{
    internal interface IXmlNodeBuilder : XmlTree.IXmlNode
	{
        XmlTree.IXmlNode CreateElement(string elementName);

		XmlTree.IXmlNode CreateAttribute(string name);

        XmlTree.IXmlNode CreateText(string text);

        XmlTree.IXmlNode CreateComment(string text);

        XmlTree.IXmlNode CreateCData(string data);

        XmlTree.IXmlNode CreateElementWithNamespace(string p0, string p1, string p2);

        XmlTree.IXmlNode CreateAttributeWithValue(string name, string value);

        /// <summary>
        /// Returns IXmlParentNode rather than IXmlNode, so children can be attached with AddChild.
        /// </summary>
        IXmlParentNode CreateParentElement(string elementName);

        IXmlParentNode CreateParentElement(string p0, string p1);

        XmlTree.IXmlNode CreateNamedNode(string p0, string p1);

        XmlTree.IXmlNode CreateNamedNode(string p0, string p1, string p2);

        /// <summary>
        /// Returns the root typed as a parent node, ready to receive children.
        /// </summary>
        IXmlParentNode GetRootNode();
	}
}
