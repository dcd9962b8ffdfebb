/*
 * Kinds of JSON tokens, from None at 0 to Bytes at 17; start and end tokens come in matching pairs
 * for objects, arrays and constructors.
 */
using System;

namespace Newtonsoft.Json
{
    public enum JsonToken
	{
        None,
        StartObject,
        StartArray,
        StartConstructor,
        PropertyName,
        Comment,
        Raw,
        Integer,
        Float,
        String,
        Boolean,
        Null,
        Undefined,
        EndObject,
        EndArray,
        EndConstructor,
        Date,
        Bytes
    }
}
