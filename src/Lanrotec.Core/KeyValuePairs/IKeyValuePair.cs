/*
 * Mutable pair of a string key and an untyped object value.
 */
namespace KeyValuePairs
{
    internal interface IKeyValuePair
	{
        string Key
        {
            get;
            set;
        }

        object Value
        {
            get;
            set;
        }
    }
}
