/*
 * Marks a non-generic list that wraps another collection and returns the wrapped object untyped
 * through UnderlyingCollection.
 */
namespace CollectionWrappers
{
    internal interface IWrappedCollection : System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
        object UnderlyingCollection
        {
            get;
        }
    }
}
