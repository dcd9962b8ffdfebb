/*
 * Marks a non-generic dictionary that wraps another one; UnderlyingDictionary returns the wrapped
 * object untyped, so callers must cast it.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using DictionaryWrappers;

namespace DictionaryWrappers
{
    internal interface IWrappedDictionary : System.Collections.IDictionary, System.Collections.ICollection, System.Collections.IEnumerable
	{
		object UnderlyingDictionary
		{
			get;
		}
	}
}
