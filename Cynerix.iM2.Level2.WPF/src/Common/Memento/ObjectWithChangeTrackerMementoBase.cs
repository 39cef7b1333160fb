/*
 * Memento for change-tracked entities. The snapshot is a new instance of the entity's runtime
 * type, filled by OnApplyChanges, and rollback copies it back onto the tracked entity.
 * ApplyChanges brackets each copy so the target's tracker ends with the source's state and the
 * caller's tracking flag. A ChangeTrackerContext collects child mementos while the snapshot is
 * taken. Rollback restores the entity, then the children, and then disposes and drops the context.
 */
using System;
using System.Collections.Generic;
using Cynerix.iM2.Dal;

namespace Cynerix.iM2.Level2.WPF.Common.Memento
{
    public abstract class ObjectWithChangeTrackerMementoBase<T> : MementoBase<T, T>
        where T : IObjectWithChangeTracker
    {
        /// <summary>
        /// Maps property names to child mementos. Rollback restores those that are mementos;
        /// Dispose disposes the disposable values and empties the map.
        /// </summary>
        public sealed class ChangeTrackerContext : Dictionary<String, Object>, IDisposable
        {
            public void Rollback()
            {
                foreach (var key in this.Keys)
                {
                    if (this[key] is MementoBase)
                    {
                        ((MementoBase)this[key]).RollbackChanges();
                    }
                }
            }

            public void Dispose()
            {
                foreach (var key in this.Keys)
                {
                    if (this[key] is IDisposable)
                    {
                        ((IDisposable)this[key]).Dispose();
                    }
                }
                this.Clear();
            }
        }


        ChangeTrackerContext context;
        protected abstract void OnApplyChanges(T source, T target);

        public ObjectWithChangeTrackerMementoBase(T itemToTrack) : base(itemToTrack)
        {

        }

        protected void ApplyChanges(T source, T target)
        {
            // Example: source Modified and target Unchanged with tracking off. The target ends
            // Modified, and tracking is off again. Tracking stays disabled while OnApplyChanges
            // copies the properties.
            var changeTrackingEnabled = target.ChangeTracker.ChangeTrackingEnabled;
            target.ChangeTracker.ChangeTrackingEnabled = true;
            target.ChangeTracker.State = ObjectState.Added;
            target.ChangeTracker.ChangeTrackingEnabled = false;
            OnApplyChanges(source, target);
            target.ChangeTracker.ChangeTrackingEnabled = true;
            target.ChangeTracker.State = source.ChangeTracker.State;
            target.ChangeTracker.ChangeTrackingEnabled = changeTrackingEnabled;
        }

        protected override T StartTracking(T itemToTrack)
        {
            // Created here, not in a constructor, because StartTracking runs from the base
            // constructor before this class's constructor body.
            context = new ChangeTrackerContext();
            // Needs a public parameterless constructor on the entity's runtime type.
            var memento = (T)ConstructNew(itemToTrack);
            ApplyChanges(itemToTrack, memento);
            return memento;
        }

        protected override void RollbackChanges(T itemToTrack, T memento)
        {
            // Entity values are restored before child mementos, then the context is disposed and
            // set to null.
            ApplyChanges(memento, itemToTrack);
            context.Rollback();
            context.Dispose();
            context = null;
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && context != null)
            {
                context.Dispose();
                context = null;
            }

            base.Dispose(disposing);
        }

        protected ChangeTrackerContext Context
        {
            get { return context; }
        }
    }
}
