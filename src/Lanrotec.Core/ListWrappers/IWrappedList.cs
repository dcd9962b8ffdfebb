/*
 * Marks a non-generic list that wraps another list and returns the wrapped object untyped through
 * UnderlyingList.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using CollectionWrappers;

namespace ListWrappers
{
	internal interface IWrappedList : IList, ICollection, IEnumerable
	{
		object UnderlyingList
		{
			get;
		}
	}
}
