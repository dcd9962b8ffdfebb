/*
 * Two-way store between string reference ids and objects: AddReference records a pair,
 * GetReference and ResolveReference look up either side, and IsReferenced tests an object.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;

namespace Newtonsoft.Json.Serialization
{
    public interface IReferenceResolver
	{
        object ResolveReference(string reference);

        string GetReference(object value);

        bool IsReferenced(object value);

        void AddReference(string reference, object value);
    }
}
