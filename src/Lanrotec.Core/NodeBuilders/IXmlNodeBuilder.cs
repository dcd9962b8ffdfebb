using NodeEditing;

namespace NodeBuilders
{
    /// <summary>
    /// Node that also builds nodes: each Create method returns a new node made from string
    /// arguments.
    /// </summary>
    internal interface IXmlNodeBuilder : XmlTree.IXmlNode
	{
        XmlTree.IXmlNode CreateElement(string p0);

		XmlTree.IXmlNode CreateAttribute(string p0);

        XmlTree.IXmlNode CreateText(string p0);

        XmlTree.IXmlNode CreateComment(string p0);

        XmlTree.IXmlNode CreateCData(string p0);

        XmlTree.IXmlNode CreateElementWithNamespace(string p0, string p1, string p2);

        XmlTree.IXmlNode CreateAttributeWithValue(string p0, string p1);

        /// <summary>
        /// The parent variants return IXmlParentNode, so AddChild can be called on the result
        /// directly.
        /// </summary>
        IXmlParentNode CreateParentElement(string p0);

        IXmlParentNode CreateParentElement(string p0, string p1);

        XmlTree.IXmlNode CreateNamedNode(string p0, string p1);

        XmlTree.IXmlNode CreateNamedNode(string p0, string p1, string p2);

        IXmlParentNode GetRootNode();
	}
}
