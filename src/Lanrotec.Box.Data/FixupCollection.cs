/*
 * An observable collection, used for entity association lists, that skips duplicate inserts and
 * clears item by item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lanrotec.Box.Data
{
    public class FixupCollection<T> : ObservableCollection<T>
    {
        protected override void ClearItems()
        {
            // Removes items from a copy one by one, so each removal raises its own event with
            // OldItems, which a single reset event from the base Clear would not carry.
            new List<T>(this).ForEach(t => Remove(t));
        }

        protected override void InsertItem(int index, T item)
        {
            if (!this.Contains(item))
            {
                base.InsertItem(index, item);
            }
        }
    }
}
