/*
 * XML node that reads its local name and reads and writes its namespace URI and prefix.
 */
namespace XmlNodeProperties
{
	internal interface IXmlNodeAccessor : XmlTree.IXmlNode
	{
		string GetLocalName();

		string GetNamespaceUri();

		void SetNamespaceUri(string namespaceUri);

		string GetPrefix();

		void SetPrefix(string prefix);
	}
}
