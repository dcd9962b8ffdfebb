using System;
using Newtonsoft.Json.Serialization;

namespace Newtonsoft.Json.Serialization
{
    /// <summary>
    /// Contract details for a <see cref="System.Type"/> used by the <see cref="JsonSerializer"/>.
    /// </summary>
    public class JsonDictionaryContract : JsonContract
    {
        private readonly Type _genericCollectionDefinitionType;

        private Type _genericWrapperType;
        private KeyValueStore<object, object> _keyValueStore;

        private Type _keyType;
        private Type _valueType;

        /// <summary>
        /// Key and value types can only be set inside this class. They stay null until assigned.
        /// </summary>
        internal Type GetKeyType()
        {
            return _keyType;
        }

        private void SetKeyType(Type value)
        {
            _keyType = value;
        }

        internal Type GetValueType()
        {
            return _valueType;
        }

        private void SetValueType(Type value)
        {
            _valueType = value;
        }
    }
}
