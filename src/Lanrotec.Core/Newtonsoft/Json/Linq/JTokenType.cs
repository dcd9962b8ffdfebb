/*
 * Kinds of JToken, from None at 0 through Bytes at 14.
 */
using System;

namespace Newtonsoft.Json.Linq
{
	public enum JTokenType
	{
		None,
		Object,
		Array,
		Constructor,
		Property,
		Comment,
		Integer,
		Float,
		String,
		Boolean,
		Null,
		Undefined,
		Date,
		Raw,
		Bytes
	}
}
