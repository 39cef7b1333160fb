/*
 * Base types for mementos. The non-generic MementoBase holds the tracked object by reference and
 * offers a parameterless RollbackChanges, so mixed mementos can be rolled back the same way.
 * MementoBase<T, TMemento> takes its snapshot in the constructor through the abstract
 * StartTracking and keeps it in ItemMemento. RollbackChanges passes the tracked item and that
 * snapshot to the typed overload.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Cynerix.iM2.Level2.WPF.Common.Memento
{

    public abstract class MementoBase : NotificationObject
    {
        public MementoBase(Object itemToTrack)
        {
            this.ItemToTrackRef = itemToTrack;
        }

        public abstract void RollbackChanges();

        public Object ItemToTrackRef { get; private set; }

        /// <summary>
        /// Creates an instance of target's runtime type. Without parameters it needs a public
        /// parameterless constructor; otherwise it needs one matching the given arguments.
        /// </summary>
        protected virtual Object ConstructNew(Object target, Object[] parameters = null)
        {
            Type constructType = target.GetType();
            object[] knownTypeAttributes = constructType.GetCustomAttributes(typeof(KnownTypeAttribute), true);
            if (knownTypeAttributes != null && knownTypeAttributes.Any(i=> ((KnownTypeAttribute)i).Type.Equals(constructType)))
            {
                constructType = ((KnownTypeAttribute)knownTypeAttributes.First(i => ((KnownTypeAttribute)i).Type.Equals(constructType))).Type;
            }

            if (parameters == null)
            {
                return Activator.CreateInstance(constructType);
            }
            else
            {
                return Activator.CreateInstance(constructType, parameters);
            }
        }
    }

    public abstract class MementoBase<T, TMemento> : MementoBase
    {
        /// <summary>
        /// StartTracking runs from this constructor, before any derived constructor body, so
        /// derived classes must set up whatever it needs inside StartTracking itself.
        /// </summary>
        public MementoBase(T itemToTrack):
            base(itemToTrack)
        {
            ItemToTrack = itemToTrack;
            ItemMemento = StartTracking(itemToTrack);
        }

        protected abstract TMemento StartTracking(T itemToTrack);
        protected abstract void RollbackChanges(T itemToTrack, TMemento memento);

        private T itemToTrack;
        public T ItemToTrack
        {
            get { return itemToTrack; }
            private set
            {
                // Notification fires only for a different reference, not for an equal object.
                if (!ReferenceEquals(itemToTrack, value))
                {
                    itemToTrack = value;
                    OnPropertyChanged("ItemToTrack");
                }
            }
        }

        private TMemento itemMemento;
        internal TMemento ItemMemento
        {
            get { return itemMemento; }
            private set
            {
                if (!ReferenceEquals(itemMemento, value))
                {
                    itemMemento = value;
                    OnPropertyChanged("ItemMemento");
                }
            }
        }

        /// <summary>
        /// Clears the tracked reference and disposes the snapshot if it is disposable, so a memento
        /// holds nothing after disposal.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                ItemToTrack = default(T);

                if (ItemMemento is IDisposable)
                {
                    ((IDisposable) ItemMemento).Dispose();
                }

                ItemMemento = default(TMemento);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Passes the current fields; after Dispose both hold default values.
        /// </summary>
        public override void RollbackChanges()
        {
            RollbackChanges(this.itemToTrack, this.itemMemento);
        }
    }
}
