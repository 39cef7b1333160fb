// Stands in for Microsoft.Samples.EntityDataReader (the EntityDataReader code sample): exposes a
// list of entities as an IDataReader, one column per public scalar property; with
// FlattenRelatedObjects, a single-valued object property (complex type or related entity) adds
// its scalar properties as columns named Property_SubProperty. FastMember's ObjectReader does
// the reading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using FastMember;

namespace Microsoft.Samples.EntityDataReader
{
    public class EntityDataReaderOptions
    {
        public static EntityDataReaderOptions Default => new EntityDataReaderOptions();

        public bool FlattenRelatedObjects { get; set; }
    }

    public class EntityDataReader<T> : ObjectReader
    {
        public EntityDataReader(IEnumerable<T> items, EntityDataReaderOptions options)
            : base(typeof(ExpandoObject), items.Select(item => Row(item, options)).ToList(), Columns(options).Select(c => c.Name).ToArray())
        {
        }

        private sealed class Column
        {
            public string Name;
            public PropertyInfo Property, SubProperty;
        }

        private static IEnumerable<PropertyInfo> Properties(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0);

        private static bool IsScalar(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                   || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(byte[]);
        }

        private static IEnumerable<Column> Columns(EntityDataReaderOptions options)
        {
            foreach (var property in Properties(typeof(T)))
            {
                if (IsScalar(property.PropertyType))
                    yield return new Column { Name = property.Name, Property = property };
                else if (options.FlattenRelatedObjects && !typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
                    foreach (var sub in Properties(property.PropertyType).Where(s => IsScalar(s.PropertyType)))
                        yield return new Column { Name = property.Name + "_" + sub.Name, Property = property, SubProperty = sub };
            }
        }

        private static ExpandoObject Row(T item, EntityDataReaderOptions options)
        {
            IDictionary<string, object> row = new ExpandoObject();
            foreach (var column in Columns(options))
            {
                var value = column.Property.GetValue(item, null);
                if (column.SubProperty != null && value != null)
                    value = column.SubProperty.GetValue(value, null);
                row[column.Name] = value ?? DBNull.Value;
            }
            return (ExpandoObject)row;
        }
    }

    public static class EntityDataReaderExtensions
    {
        public static EntityDataReader<T> AsDataReader<T>(this IEnumerable<T> items) =>
            new EntityDataReader<T>(items, EntityDataReaderOptions.Default);
    }
}
