/*
 * Observable collection for navigation properties. Clear removes items one at a time, so each
 * removal raises its own Remove event, and adding an item that is already present does nothing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lanrotec.BaseCenter.Data
{
    public class FixupCollection<T> : ObservableCollection<T>
    {
        protected override void ClearItems()
        {
            new List<T>(this).ForEach(t => base.Remove(t));
        }
        protected override void InsertItem(int index, T item)
        {
            if (!Contains(item)) base.InsertItem(index, item);
        }
    }

}
