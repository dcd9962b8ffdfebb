/*
 * Read-only source of a metadata class Type through MetadataClassType.
 */
using System;
using System.Dynamic;

namespace Metadata
{
	internal interface IMetadataClassProvider
	{
		Type MetadataClassType
		{
			get;
		}
	}
}
