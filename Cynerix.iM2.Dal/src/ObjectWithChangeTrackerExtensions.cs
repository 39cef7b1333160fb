using System;
using System.IO;
using System.Runtime.Serialization;

namespace Cynerix.iM2.Dal
{
    public static class ObjectWithChangeTrackerExtensions
    {
        public static T MarkAsDeleted<T>(this T trackingItem) where T : IObjectWithChangeTracker
        {
            return MarkAs(trackingItem, ObjectState.Deleted);
        }

        public static T MarkAsAdded<T>(this T trackingItem) where T : IObjectWithChangeTracker
        {
            return MarkAs(trackingItem, ObjectState.Added);
        }

        public static T MarkAsModified<T>(this T trackingItem) where T : IObjectWithChangeTracker
        {
            return MarkAs(trackingItem, ObjectState.Modified);
        }

        public static T MarkAsUnchanged<T>(this T trackingItem) where T : IObjectWithChangeTracker
        {
            return MarkAs(trackingItem, ObjectState.Unchanged);
        }

        /// <summary>Switches tracking on and sets the state.</summary>
        private static T MarkAs<T>(T trackingItem, ObjectState state) where T : IObjectWithChangeTracker
        {
            if (trackingItem == null)
            {
                throw new ArgumentNullException("trackingItem");
            }
            trackingItem.ChangeTracker.ChangeTrackingEnabled = true;
            trackingItem.ChangeTracker.State = state;
            return trackingItem;
        }

        public static void StartTracking(this IObjectWithChangeTracker trackingItem)
        {
            if (trackingItem == null)
            {
                throw new ArgumentNullException("trackingItem");
            }
            trackingItem.ChangeTracker.ChangeTrackingEnabled = true;
        }

        public static void StopTracking(this IObjectWithChangeTracker trackingItem)
        {
            if (trackingItem == null)
            {
                throw new ArgumentNullException("trackingItem");
            }
            trackingItem.ChangeTracker.ChangeTrackingEnabled = false;
        }

        public static void AcceptChanges(this IObjectWithChangeTracker trackingItem)
        {
            if (trackingItem == null)
            {
                throw new ArgumentNullException("trackingItem");
            }
            trackingItem.ChangeTracker.AcceptChanges();
        }

        public static void RejectChanges(this IObjectWithChangeTracker trackingItem)
        {
            if (trackingItem == null)
            {
                throw new ArgumentNullException("trackingItem");
            }
            trackingItem.ChangeTracker.RejectChanges();
        }

        /// <summary>A deep copy of the entity's graph, trackers included, made by the data contract serializer.</summary>
        public static T Clone<T>(this T trackingItem) where T : IObjectWithChangeTracker
        {
            var serializer = new DataContractSerializer(trackingItem.GetType());
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, trackingItem);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
