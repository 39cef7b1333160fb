/*
 * Sets an entity's change-tracker state to a requested value even when tracking is switched off.
 * It does this by briefly enabling tracking around the assignment and then restoring the caller's
 * tracking setting. Afterwards it tries to raise a change notification for ChangeTracker.
 */
using Cynerix.iM2.Dal;

namespace Cynerix.iM2.Level2.WPF.Common.Helpers
{
    public static class EntityHelper
    {
        public static void MarkEntityAs(this IObjectWithChangeTracker entity, ObjectState objectState)
        {
            // Nothing happens when the state already matches: tracking flags stay untouched and no
            // notification is raised.
            if (entity.ChangeTracker.State != objectState)
            {
                var changeTrackingEnabled = entity.ChangeTracker.ChangeTrackingEnabled;
                entity.ChangeTracker.ChangeTrackingEnabled = true;
                entity.ChangeTracker.State = objectState;
                entity.ChangeTracker.ChangeTrackingEnabled = false;
                // Restores the flag read before the change, so callers keep their own tracking
                // mode.
                entity.ChangeTracker.ChangeTrackingEnabled = changeTrackingEnabled;
                try
                {
                    // RaisePropertyChanged is called by late binding; if the runtime type has no
                    // accessible method of that name, the RuntimeBinderException is swallowed and
                    // the new state stands without a notification.
                    dynamic dynamicEntity = entity;
                    dynamicEntity.RaisePropertyChanged("ChangeTracker");
                }
                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                {
                    //Nothing to do here
                }
            }
        }
    }
}
