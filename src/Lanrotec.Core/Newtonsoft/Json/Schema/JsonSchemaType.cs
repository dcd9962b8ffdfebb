/*
 * Flag set of schema types; Any is 127, the sum of all seven single flags from 1 through 64.
 */
using System;

namespace Newtonsoft.Json.Schema
{
    [Flags]
    public enum JsonSchemaType
	{
        None = 0,
        String = 1,
        Float = 2,
        Integer = 4,
        Boolean = 8,
        Object = 16,
        Array = 32,
        Null = 64,
        Any = 127
    }
}
