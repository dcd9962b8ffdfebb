using System.Collections.Generic;

namespace Lanrotec.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// 在锁内添加，供并行循环使用
        /// </summary>
        public static void AddLocked<T>(this List<T> list, T item)
        {
            // Locks on the list itself, so every concurrent writer must use AddLocked; a plain Add
            // or a read alongside it is not guarded.
            lock (list)
                list.Add(item);
        }
    }
}
