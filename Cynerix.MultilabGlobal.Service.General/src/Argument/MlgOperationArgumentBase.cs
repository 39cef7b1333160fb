using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Base of the messages that travel through IMeasurementContract.Execute and the client
    /// callback. The contracts name only this type, so it publishes every concrete subclass of the
    /// loaded assemblies to the WCF serializer.
    /// </summary>
    [Serializable]
    [KnownType("GetKnownTypes")]
    public abstract class MlgOperationArgumentBase
    {
        protected MlgOperationArgumentBase()
        {
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(GetLoadableTypes)
                .Where(t => t.IsSubclassOf(typeof(MlgOperationArgumentBase)) && !t.IsAbstract && !t.ContainsGenericParameters)
                .ToArray();
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
