using System;
using System.Runtime.Serialization;
using System.Security;

namespace Newtonsoft.Json.Serialization
{
    /// <summary>
    /// Contract details for a <see cref="System.Type"/> used by the <see cref="JsonSerializer"/>.
    /// </summary>
    public class JsonISerializableContract : JsonContract
    {
        /// <summary>
        /// Gets or sets the <see cref="ISerializable"/> object constructor.
        /// </summary>
        /// <value>The <see cref="ISerializable"/> object constructor.</value>
        public ObjectConstructor<object> ISerializableCreator { get; set; }
    }
}
