using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cynerix.iM2.Dal
{
    /// <summary>
    /// A collection-valued navigation property: Clear raises one removal per item (so each is recorded by the
    /// owning entity) and an item already held is not added twice.
    /// </summary>
    public class TrackableCollection<T> : ObservableCollection<T>
    {
        public TrackableCollection()
        {
        }

        public TrackableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        protected override void ClearItems()
        {
            new List<T>(this).ForEach(t => Remove(t));
        }

        protected override void InsertItem(int index, T item)
        {
            if (!Contains(item))
            {
                base.InsertItem(index, item);
            }
        }
    }
}
