/*
 * Contract for a keyed entry whose value is changed only through SetValue.
 */
using System.Security.Cryptography;

namespace KeyValues {
	internal interface IKeyValueItem { void SetValue(object value);
		string Key { get; set; }
		object Value { get; }
	}
}
