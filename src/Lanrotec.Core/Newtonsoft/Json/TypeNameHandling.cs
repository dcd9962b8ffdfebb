/*
 * Flag set for writing type names; All is 3, Objects 1 plus Arrays 2, so it does not include Auto
 * 4.
 */
using System;
using Newtonsoft.Json.Serialization;

namespace Newtonsoft.Json
{
    [Flags]
    public enum TypeNameHandling
	{
        None = 0,
        Objects = 1,
        Arrays = 2,
        Auto = 4,
        All = 3
    }
}
