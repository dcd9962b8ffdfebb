/*
 * Single-method contract that maps a System.Type to its JsonContract.
 */
using System;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;

namespace Newtonsoft.Json.Serialization
{
	public interface IContractResolver
	{
		JsonContract ResolveContract(System.Type type);
	}
}
