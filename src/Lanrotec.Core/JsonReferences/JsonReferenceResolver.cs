/*
 * Implements Json.NET's IReferenceResolver with one map, created lazily, from reference strings to
 * objects. GetReference hands out ids from a counter and records them. AddReference and
 * ResolveReference store and look up ids that were read back in. IsReferenced asks the map whether
 * an object already has an id. Lookups walk the map entry by entry and compare values with ==,
 * which for object is reference identity.
 */
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Serialization;

namespace JsonReferences
{
    internal class JsonReferenceResolver : IReferenceResolver
    {

        private int referenceCount;

        private SVlmaNJCvUyji5VS0ys.ReferenceMap<string, Object> mappings;

        /// <summary>
        /// The map is created on first access, so a resolver that is never used allocates none.
        /// </summary>
        SVlmaNJCvUyji5VS0ys.ReferenceMap<string, Object> Mappings {
            get {
                if (mappings == null)
                    mappings = new SVlmaNJCvUyji5VS0ys.ReferenceMap<string, Object>();
                return mappings;
            }
        }

        public object ResolveReference(object context, string reference) {
            foreach (KeyValuePair<string, Object> pair in Mappings) {
                if (pair.Key == reference) {
                    return pair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// The scan first reuses any id already given to this exact instance. Otherwise the
        /// counter's current value becomes the id, so three distinct objects get "0", "1" and "2".
        /// </summary>
        public string GetReference(object context, object value) {
            string reference = default(string);
            foreach (KeyValuePair<string, Object> pair in Mappings) {
                if (pair.Value == value) {
                    reference = pair.Key;
                    break;
                }
            }
            if (reference == null) {
 
                // The postfix increment yields the old count and then advances it, so ids start at
                // "0".
                reference = (referenceCount++).ToString();
                Mappings[reference] = value;

            }
            return reference;
        }
        
        public void AddReference(object context, string reference, object value) {

            Mappings[reference] = value;
        }

        public bool IsReferenced(object context, object value) {

            return Mappings.ContainsValue(value);
        }

        /// <summary>
        /// Matches objects by identity and hashes them with RuntimeHelpers.GetHashCode, so any
        /// Equals or GetHashCode overrides on the values are bypassed.
        /// </summary>
        private class ObjectReferenceComparer : IEqualityComparer<Object> {

            bool IEqualityComparer<Object>.Equals(Object x, Object y) {

                return ReferenceEquals(x, y);
            }

            int IEqualityComparer<Object>.GetHashCode(Object obj) {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
