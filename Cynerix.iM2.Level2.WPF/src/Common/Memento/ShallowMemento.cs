/*
 * Memento for any type with a parameterless constructor. The snapshot is a new T whose public
 * read-write instance properties are copied from the tracked object, and rollback copies them
 * back. Values are copied as they are, so reference-typed properties share objects with the
 * original.
 */
using System.Linq;
using System.Reflection;

namespace Cynerix.iM2.Level2.WPF.Common.Memento
{
    public class ShallowMemento<T> : MementoBase<T, T>
        where T : new()
    {

        public ShallowMemento(T itemToTrack) :
            base(itemToTrack)
        {
        }

        protected override T StartTracking(T itemToTrack)
        {
            var memento = new T();
            ApplyChanges(itemToTrack, memento);
            return memento;
        }

        protected override void RollbackChanges(T itemToTrack, T memento)
        {
            ApplyChanges(memento, itemToTrack);
        }

        private void ApplyChanges(T source, T target)
        {
            // Uses the static type T, so properties declared only on a more derived runtime type
            // are neither saved nor restored.
            var targetType = typeof(T);

            BindingFlags propertyBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy;
            var properties = targetType.GetProperties(propertyBindingFlags).Where(p => p.CanRead && p.CanWrite).ToArray();

            if (properties != null)
            {
                foreach (var prop in properties)
                {
                    prop.SetValue(target, prop.GetValue(source, null), null);
                }
            }
        }
    }
}
