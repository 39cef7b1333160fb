/*
 * Replaces a named instance field or property on an object, found by reflection, with a new
 * NonThreadedConsumer. Any IConsumer the member held before is disposed first.
 */
using System;
using System.Reflection;
using Cynerix.Core.Extensions.CLR;

namespace Cynerix.Core.Threading.Testing
{
    public static class ConsumerStub
    {
        public static void InjectIntoField(object target, string fieldName)
        {
            // Public and non-public instance fields of the object's runtime type are searched;
            // static fields are not.
            FieldInfo fieldInfo = target.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (fieldInfo == null)
                throw new ArgumentException($"The field '{fieldName}' doesn't exists on '{target.GetType().Name}'.");

            (fieldInfo.GetValue(target) as IConsumer)?.Dispose();
            // SetValue throws if the member's declared type cannot hold a NonThreadedConsumer.
            fieldInfo.SetValue(target, new NonThreadedConsumer());
        }


        public static void InjectIntoProperty(object target, string propertyName)
        {
            PropertyInfo propertyInfo = target.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (propertyInfo == null)
                throw new ArgumentException($"The property '{propertyName}' doesn't exists on '{target.GetType().Name}'.");
            
            (propertyInfo.GetValue(target) as IConsumer)?.Dispose();
            propertyInfo.SetValue(target, new NonThreadedConsumer());
        }
    }
}
