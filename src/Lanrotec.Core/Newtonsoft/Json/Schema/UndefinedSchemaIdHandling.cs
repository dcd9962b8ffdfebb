/*
 * How a schema with an undefined id gets one: none, the type name, or the assembly-qualified name.
 */
namespace Newtonsoft.Json.Schema
{
    public enum UndefinedSchemaIdHandling
	{
        None,
        UseTypeName,
        UseAssemblyQualifiedName
    }
}
