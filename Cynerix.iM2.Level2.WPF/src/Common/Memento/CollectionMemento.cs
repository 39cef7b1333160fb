/*
 * Snapshots collections so their membership can later be restored. CollectionMemento builds a
 * per-item memento for each element, creating TMemento through a constructor that takes the item.
 * On rollback it removes items not in the snapshot, re-adds missing ones, and then rolls back each
 * item's own memento. CollectionShallowMemento only keeps the element references and restores
 * membership, leaving item state untouched. Both classes enumerate copies while changing the
 * tracked collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cynerix.iM2.Level2.WPF.Common.Memento
{
    public class CollectionMemento<T, TCollection, TMemento, TMementoCollection> : MementoBase<TCollection, TMementoCollection>
        where TCollection : ICollection<T>, new()
        where TMemento : MementoBase
        where TMementoCollection : ICollection<TMemento>, new()
    {
        public CollectionMemento(TCollection itemToTrack) : base(itemToTrack)
        {
            
        }

        protected override TMementoCollection StartTracking(TCollection itemToTrack)
        {
            // A null collection stores no snapshot (null for reference collection types), which
            // makes RollbackChanges return immediately.
            if (itemToTrack == null)
            {
                return default(TMementoCollection);
            }

            TMementoCollection result = new TMementoCollection();

            foreach (var item in itemToTrack)
            {
                // Each TMemento needs a public constructor taking one item; otherwise Activator
                // throws MissingMethodException.
                var itemMemento = (TMemento)Activator.CreateInstance(typeof(TMemento), new object[] { item });
                result.Add(itemMemento);
            }

            return result;
        }

        protected override void RollbackChanges(TCollection itemToTrack, TMementoCollection memento)
        {
            if (memento == null)
            {
                return;
            }

            // The loop runs over a copy, because removing from itemToTrack while enumerating it
            // would invalidate the enumerator.
            var tempObjects = new TCollection();
            AddRange(itemToTrack, tempObjects);

            //Rollback items
            foreach (var item in tempObjects)
            {
                // Membership is decided by reference identity against each memento's
                // ItemToTrackRef. Example: snapshot {A,B} and current {A,C} remove C here and
                // re-add B below, giving {A,B}.
                var itemFound = memento.Any(itemMemento => ReferenceEquals(item, itemMemento.ItemToTrackRef));
                if (!itemFound)
                {
                    itemToTrack.Remove(item);
                }
            }

            //Add items
            tempObjects = new TCollection();
            foreach (var item in memento)
            {
                tempObjects.Add((T) item.ItemToTrackRef);
            }

            foreach (var item in tempObjects)
            {
                // Re-adding uses the collection's own Contains equality; re-added items are
                // appended, so the original order is not restored.
                if (!itemToTrack.Contains(item))
                {
                    itemToTrack.Add(item);
                }
            }


            // Item values are restored only after membership, so re-added items also get their
            // snapshotted state back.
            foreach (var item in memento)
            {
                item.RollbackChanges();
            }
        }

        private void AddRange(TCollection source, TCollection target)
        {
            foreach (var item in source)
            {
                target.Add(item);
            }
        }
    }

    public class CollectionShallowMemento<T, TCollection> : MementoBase<TCollection, TCollection>
        where TCollection : ICollection<T>, new()
    {
        public CollectionShallowMemento(TCollection itemToTrack)
            : base(itemToTrack)
        {

        }

        /// <summary>
        /// The snapshot holds the same element references, not copies, so changes made inside the
        /// elements are not undone.
        /// </summary>
        protected override TCollection StartTracking(TCollection itemToTrack)
        {
            TCollection tempCollection = new TCollection();
            AddRange(itemToTrack, tempCollection);
            return tempCollection;
        }

        /// <summary>
        /// The same two passes as CollectionMemento: drop items the snapshot lacks, then append
        /// missing ones. Both passes use the collection's Contains equality.
        /// </summary>
        protected override void RollbackChanges(TCollection itemToTrack, TCollection memento)
        {
            TCollection tempCollection = new TCollection();
            AddRange(itemToTrack, tempCollection); 
            foreach (var item in tempCollection)
            {
                if (!memento.Contains(item))
                {
                    itemToTrack.Remove(item);
                }
            }

            tempCollection = new TCollection();
            AddRange(memento, tempCollection);
            foreach (var item in tempCollection)
            {
                if (!itemToTrack.Contains(item))
                {
                    itemToTrack.Add(item);
                }                
            }
        }

        private void AddRange(TCollection source, TCollection target)
        {
            foreach (var item in source)
            {
                target.Add(item);
            }
        }
    }
}
