/*
 * Copies DataContract state by reflection. Only public instance read-write properties marked
 * [DataMember] are copied from source to target, and ChangeTracker is excluded. Subclasses can
 * flag reference-typed properties as child state and supply mementos for them. These are stored in
 * the context while the snapshot is taken, so they are rolled back together with the entity.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.Entities;

namespace Cynerix.iM2.Level2.WPF.Common.Memento
{
    public class EntityMemento<T> : ObjectWithChangeTrackerMementoBase<T>
            where T : IObjectWithChangeTracker
    {
        public EntityMemento(T entity)
            : base(entity)
        {

        }

        /// <summary>
        /// An override returning true for any property must also override CreateMemento, because
        /// the base version throws.
        /// </summary>
        protected virtual Boolean IsChildState(PropertyInfo referencedProperty)
        {
            return false;
        }

        protected virtual MementoBase CreateMemento(PropertyInfo property, T target)
        {
            throw new NotImplementedException();
        }

        protected override void OnApplyChanges(T source, T target)
        {
            // Uses the target's runtime type when it is the source's type or derives from it,
            // otherwise the source's; the target must still have every selected property.
            var targetType = source.GetType().IsAssignableFrom(target.GetType())
                                ? target.GetType()
                                : source.GetType();

            BindingFlags propertyBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy;
            var properties = targetType.GetProperties(propertyBindingFlags).Where(p => p.CanRead && p.CanWrite && IsDataMember(p) && !p.Name.Equals("ChangeTracker")).ToArray();

            if (properties != null)
            {
                foreach (var prop in properties)
                {
                    prop.SetValue(target, prop.GetValue(source, null), null);
                    
                    // Child mementos are created only while copying from the tracked item, that is
                    // during the snapshot, and never during rollback; CreateMemento receives the
                    // snapshot copy as target.
                    if (ReferenceEquals(source, this.ItemToTrack) && !prop.PropertyType.IsValueType && IsChildState(prop))
                    {
                        Context.Add(prop.Name, CreateMemento(prop, target));
                    }
                }
            }
        }

        private static Boolean IsDataMember(PropertyInfo prop)
        {
            // True when at least one DataMemberAttribute is applied, inherited ones included.
            var attributes = Attribute.GetCustomAttributes(prop, typeof(DataMemberAttribute));
            if (attributes != null)
            {
                return attributes.Any(e => e is DataMemberAttribute);
            }

            return false;
        }
    }
}
