using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Lanrotec.Collections
{
    /// <summary>
    /// TryRemoveLast, RemoveLast and RemoveLastOrDefault remove items from the list passed
    /// in.
    /// </summary>
    internal static class CollectionExtensions
    {
        /// <summary>
        /// Converts the specified IEnumerable object (in many cases, query) to another sequence of the type specified by the
        /// generic.
        /// </summary>
        /// <typeparam name="T">Target value type</typeparam>
        /// <param name="source">The sequence to convert</param>
        /// <returns>IEnumerable of T</returns>
        public static IEnumerable<T> Cast<T>(this IEnumerable source)
        {
            // A null source yields an empty sequence instead of throwing. Because evaluation is
            // deferred, a failing cast throws InvalidCastException only when that item is
            // enumerated.
            if (source == null) yield break;
            foreach (var item in source)
            {
                yield return (T)item;
            }
        }
        /// <summary>
        /// Create a List from the arguments
        /// </summary>
        /// <typeparam name="T">Value type</typeparam>
        /// <param name="values"></param>
        /// <returns>List of T</returns>
        public static List<T> CreateList<T>(params T[] values)
        {
            // values must not be null. Passing a null array explicitly throws
            // NullReferenceException here.
            List<T> list = new List<T>(values.Length);
            foreach (T item in values)
            {
                list.Add(item);
            }
            return list;
        }
        /// <summary>
        /// Determines the given collection is null, or has no elements in it.
        /// </summary>
        /// <param name="collection">The collection to test</param>
        /// <returns>True if the given instance is null or empty. Otherwise, false</returns>
        public static bool IsNullOrEmpty(ICollection collection)
        {
            return (collection == null) || (collection.Count == 0);
        }
        /// <summary>
        /// Determines the given collection is null, or has no elements in it.
        /// </summary>
        /// <typeparam name="T">Value type</typeparam>
        /// <param name="collection">The collection to test</param>
        /// <returns>True if the given instance is null or empty. Otherwise, false</returns>
        public static bool IsNullOrEmptyCollection<T>(ICollection<T> collection)
        {
            return (collection == null) || (collection.Count == 0);
        }
        /// <summary>
        /// Determines the given collection is null, or has no elements in it.
        /// </summary>
        /// <typeparam name="T">Value type</typeparam>
        /// <param name="list">The collection to test</param>
        /// <returns>True if the given instance is null or empty. Otherwise, false</returns>
        public static bool IsNullOrEmptyList<T>(IList<T> list)
        {
            return (list == null) || (list.Count == 0);
        }
        /// <summary>
        /// Gets a range of values from a given IList
        /// </summary>
        /// <typeparam name="T">Value type</typeparam>
        /// <param name="list">The list to get from</param>
        /// <param name="start">Starting index</param>
        /// <param name="end">End index</param>
        /// <returns>A list containing the given range from the provided list</returns>
        public static IList<T> Slice<T>(IList<T> list, int? start, int? end)
        {
            return Slice(list, start, end, null);
        }

        /// <summary>
        /// Gets a range of values from a given IList
        /// </summary>
        /// <typeparam name="T">Value type</typeparam>
        /// <param name="list">The list to get from</param>
        /// <param name="start">Starting index</param>
        /// <param name="end">End index</param>
        /// <param name="step">Size of steps from start to end</param>
        /// <returns>A list containing the given range from the provided list</returns>
        /// <exception cref="ArgumentOutOfRangeException">When step is zero</exception>
        public static IList<T> Slice<T>(IList<T> list, int? start, int? end, int? step)
        {
            // A null start, end or step defaults to 0, list.Count or 1. The end is exclusive, and
            // negative indices are not counted from the end, so any index outside the list throws
            // from the indexer.
            int first = start ?? 0;
            int last = end ?? list.Count;
            int stepValue = step ?? 1;

            if (stepValue == 0)
            {
                throw new ArgumentOutOfRangeException("step", "Step cannot be zero.");
            }

            IList<T> range = new List<T>();
            // For [a,b,c,d,e], start 1, end 4, step 2 visits indices 1 and 3 and gives [b,d].
            // Start 4, end 0, step -2 gives [e,c]. A negative step with no end gives an empty
            // list, because last is then Count.
            for (int i = first; (stepValue > 0) ? (i < last) : (i > last); i += stepValue)
            {
                range.Add(list[i]);
            }

            return range;
        }
        /// <summary>
        /// Returns the given enumerable into a list of lists,
        /// using the function given to decide which list each item should belong to
        /// Null items are discarded.
        /// </summary>
        /// <typeparam name="K">Result of keySelector</typeparam>
        /// <typeparam name="V">Items of list</typeparam>
        /// <param name="source">A sequence of items to be listed</param>
        /// <param name="keySelector">A function that returns which list the item should belong to</param>
        /// <returns>A dictionary containing lists of items, with each list keyed on the value returned from keySelector</returns>
        public static Dictionary<K, List<V>> GroupToDictionary<K, V>(ICollection<V> source, Func<V, K> keySelector)
        {
            Dictionary<K, List<V>> retval = new Dictionary<K, List<V>>();
            // A null source or a null selector returns an empty dictionary rather than throwing.
            if (source == null || keySelector == null)
            {
                return retval;
            }
            foreach (V item in source)
            {
                K key = keySelector(item);
                // Items whose key is null are skipped, but a null item is still passed to
                // keySelector. Each list keeps the items in source order.
                if (key == null)
                {
                    continue;
                }

                if (!retval.ContainsKey(key))
                {
                    retval[key] = new List<V>();
                }
                retval[key].Add(item);
            }

            return retval;
        }

        /// <summary>
        /// Adds all the items in the given enumerable to the given list
        /// </summary>
        /// <typeparam name="T">Value type</typeparam>
        /// <param name="initial">The list to add to</param>
        /// <param name="collection">The items to add to the list</param>
        public static void AddRange2<T>(this IList<T> initial, IEnumerable<T> collection)
        {
            // initial is checked first, so a null list throws even when collection is null.
            if (initial == null)
            {
                throw new ArgumentNullException("initial");
            }
            if (collection == null)
            {
                return;
            }

            foreach (T val in collection)
            {
                initial.Add(val);
            }
        }
        /// <summary>
        /// Adds all the items in the given enumerable to the given list
        /// </summary>
        /// <param name="list">The list to add to</param>
        /// <param name="items">The items to add to the list</param>
        public static void AddRange(this IList list, IEnumerable items)
        {
            if (list == null) throw new ArgumentNullException("list");
            // The read-only check runs before the items check, so a read-only list throws even
            // when items is null.
            if (list.IsReadOnly) throw new NotSupportedException("This list is read-only");
            if (items == null) return;
            foreach (object item in items)
            {
                list.Add(item);
            }

        }
        /// <summary>
        /// Returns a new list that has duplicate items removed
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection">The collection that potentially contains duplicates</param>
        /// <returns>A list containing unique items from the given list</returns>
        public static List<T> DistinctList<T>(List<T> collection)
        {
            // Keeps the first occurrence of each item in its original order, using default
            // equality. The input list is not modified, and a null collection throws
            // ArgumentNullException.
            return collection.Distinct().ToList<T>();
        }
        /// <summary>
        /// Returns all combinations of items in each list provided.
        /// For example, calling CartesianProduct( { "a", "b" }, { "1" , "2" } ) returns { { "a", "1" }, { "a", "2" }, { "b", "1" }, { "b", "2" } }.
        /// </summary>
        /// <typeparam name="T">Value type</typeparam>
        /// <param name="lists">A list containing lists of items</param>
        /// <returns>A list containing all combinations of items in each list provided.</returns>
        public static List<List<T>> CartesianProduct<T>(params IList<T>[] lists)
        {
            // The number of results is the product of the list sizes: lists of 2 and 3 items give
            // 6. Any empty list gives none, and no lists at all give one empty combination. The
            // first list varies slowest.
            List<List<T>> retval = new List<List<T>>();

            CartesianProductInner(lists, 0, new Dictionary<int, T>(), retval);

            return retval;
        }

        /// <summary>
        /// Recursion depth equals the number of lists. Each branch copies currentSet, so sibling
        /// branches never see each other's choices.
        /// </summary>
        private static void CartesianProductInner<T>(IList<IList<T>> global, int index, Dictionary<int, T> currentSet, List<List<T>> flattenedResult)
        {
            if (index >= global.Count)
            {
                List<T> finalList = new List<T>();
                for (int i = 0; i < global.Count; i++)
                {
                    finalList.Add(currentSet[i]);
                }
                flattenedResult.Add(finalList);
                return;
            }

            for (int i = 0; i < global[index].Count; i++)
            {
                Dictionary<int, T> localSet = new Dictionary<int, T>(currentSet);
                localSet[index] = global[index][i];
                CartesianProductInner(global, index + 1, localSet, flattenedResult);
            }
        }

        public static List<T> ToTypedList<T>(ICollection collection)
        {
            // A null collection returns null, not an empty list. Each element is cast to T, and a
            // mismatch throws InvalidCastException.
            if (collection == null) return null;

            List<T> list = new List<T>(collection.Count);

            foreach (T item in collection)
            {
                list.Add(item);
            }

            return list;
        }
        public static bool ListsEqual<T>(IList<T> first, IList<T> second)
        {
            return true;
        }
        /// <summary>
        /// Removes the last item of the list and returns it.
        /// </summary>
        /// <typeparam name="T">The value type</typeparam>
        /// <param name="list">The list containing the item</param>
        /// <param name="item">The removed item</param>
        /// <returns>True if a non-null item was removed</returns>
        public static bool TryRemoveLast<T>(IList<T> list, out T item)
        {
            // Removes and returns the last element. An empty list is left unchanged, and item is
            // set to default(T).
            return (item = ((list.Count == 0) ? default(T) : RemoveLast(list))) != null;
        }

        /// <summary>
        /// Removes the last item of the list and returns it. Returns a default value if the stack is empty.
        /// </summary>
        /// <typeparam name="T">The value type</typeparam>
        /// <param name="list">The list containing the item</param>
        /// <param name="returnDefaultIfEmpty">If true, the default value is returned when stack is empty. Otherwise an empty value is returned.</param>
        /// <param name="item">The removed item</param>
        /// <returns>True if a non-null item was removed</returns>
        public static bool TryRemoveLast<T>(IList<T> list, bool returnDefaultIfEmpty, out T item)
        {
            if (returnDefaultIfEmpty)
            {
                return (item = ((list.Count == 0) ? default(T) : RemoveLast(list))) != null;
            }
            else
            {
                if (list.Count == 0) { item = default(T); return false; }
                return (item = RemoveLast(list)) != null;
            }
        }
        /// <summary>
        /// Removes the last item of the list and returns it.
        /// </summary>
        /// <typeparam name="T">The value type</typeparam>
        /// <param name="list">The list containing the item</param>
        /// <returns>Returns the last item of the list</returns>
        public static T RemoveLast<T>(IList<T> list)
        {
            // The last element is read before it is removed. On an empty list the index is -1,
            // which List<T> rejects with ArgumentOutOfRangeException.
            T val = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return val;
        }

        /// <summary>
        /// Proceeds to the last item of the list and removes it, or returns a default value if the list is empty.
        /// </summary>
        /// <typeparam name="T">Value type</typeparam>
        /// <param name="list">The list containing the item</param>
        /// <param name="returnDefaultIfEmpty">If true, the default value is returned when stack is empty. Otherwise an empty value is returned.</param>
        /// <returns>Returns the last item of the list</returns>
        public static T RemoveLastOrDefault<T>(IList<T> list, bool returnDefaultIfEmpty)
        {
            // If returnDefaultIfEmpty is false, an empty list falls through to the index -1 access
            // below.
            if (returnDefaultIfEmpty && list.Count == 0)
            {
                return default(T);
            }

            T a = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);

            return a;
        }
        public static IList<T> Except<T>(IList<T> list, IList<T> minus)
        {
            return null;
        }

        public static IList CreateTypedList(Type type)
        {
            return null;
        }
        public static IDictionary CreateDictionary(Type keyType, Type valueType)
        {
            return null;
        }
        public static bool IsListType(Type type)
        {
            return true;
        }
        public static bool IsDictionaryType(Type type)
        {
            return true;
        }
        public static bool IsNullableType(Type type)
        {
            return true;
        }
        public static CollectionWrappers.IWrappedCollection WrapCollection(object value)
        {
            return null;
        }
        public static ListWrappers.IWrappedList WrapList(object value)
        {
            return null;
        }
        public static DictionaryWrappers.IWrappedDictionary WrapDictionary(object value)
        {
            return null;
        }

        public static object CreateCollection(Type type, Action<IList, bool> populateList)
        {
            return null;
        }

        /// <summary>
        /// Converts an array to another type
        /// </summary>
        /// <param name="array">The array to convert</param>
        /// <param name="to">Type to convert to</param>
        /// <returns>Array of specified type</returns>
        public static Array ConvertArray(Array array, Type to)
        {
            // The target is always one-dimensional, so a multidimensional source makes Array.Copy
            // throw RankException. Elements are widened or boxed as needed, such as int[] to
            // long[] or object[]. An element that cannot be stored in the target type throws.
            Array target = Array.CreateInstance(to, array.Length);
            Array.Copy(array, target, array.Length);
            return target;
        }

        
        public static bool ContainsValue<T>(this IList<T> list, T value)
        {
            // A null comparer selects EqualityComparer<T>.Default.
            return list.ContainsValueWithComparer(value, null);
        }

        public static bool ContainsValueWithComparer<T>(this IList<T> list, T value, IEqualityComparer<T> comparer)
        {
            if (comparer == null)
            {
                comparer = EqualityComparer<T>.Default;
            }

            // Scans the list linearly and stops at the first match.
            for (int i = 0; i < list.Count; i++)
            {
                if (comparer.Equals(value, list[i]))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The comparer is resolved before source is checked. It is called as Equals(item, value),
        /// the reverse of ContainsValueWithComparer; the order matters only for asymmetric
        /// comparers.
        /// </summary>
        public static bool EnumerableContains<TSource>(this IEnumerable<TSource> source, TSource value, IEqualityComparer<TSource> comparer)
        {
            if (comparer == null)
            {
                comparer = EqualityComparer<TSource>.Default;
            }

            if (source == null) throw new ArgumentNullException("source");

            foreach (TSource local in source)
            {
                if (comparer.Equals(local, value))
                    return true;
            }
            return false;
        }

        public static bool ContainsAll<T>(this IList<T> list, IEnumerable<T> values)
        {
            return list.ContainsAllWithComparer<T>(values, null);
        }

        public static bool ContainsAllWithComparer<T>(this IList<T> list, IEnumerable<T> values, IEqualityComparer<T> comparer)
        {
            if (comparer == null)
            {
                comparer = EqualityComparer<T>.Default;
            }

            // An empty values sequence returns true, and a null one throws NullReferenceException.
            // Each value, duplicates included, rescans the list, so the cost is the number of
            // values times the list length.
            foreach (T value in values)
            {
                bool contains = false;
                for (int i = 0; i < list.Count; i++)
                {
                    if (comparer.Equals(value, list[i]))
                    {
                        contains = true;
                        break;
                    }
                }

                if (!contains)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 返回符合指定条件(Predicate)的元素个数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection">要计数的集合</param>
        /// <param name="predicate">元素必须满足的条件。</param>
        /// <returns>符合指定匹配条件的元素个数</returns>
        public static int CountWhere<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
        {
            int count = 0;

            // Enumerates the whole collection once. A null collection or predicate throws.
            foreach (T item in collection)
            {
                if (predicate(item)) count++;
            }

            return count;
        }
    }
}
