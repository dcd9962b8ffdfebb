/*
 * XML node that can take a child node through AddChild.
 */
using NodeBuilders;
using XmlTree;
using NodeEditing;

namespace NodeEditing
{
    internal interface IXmlParentNode : IXmlNode
	{
        void AddChild(IXmlNode child);
	}
}
