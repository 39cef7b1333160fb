/*
 * Records, once at construction, the type handles of every exported concrete class in this
 * assembly that implements IRvpDeserializableCommand or IRvpSerializableCommand, and answers
 * whether a serializable command's exact runtime type is among them.
 */
using Cynerix.Core.Protocols.Rvp.Commands.V2;
using System;
using System.Linq;
using System.Reflection;
namespace Cynerix.Core.Protocols.Rvp.Commands
{
	internal class NativeCommandsLibrary : INativeCommandsLibrary
	{
		private readonly RuntimeTypeHandle[] _nativeCommandsTypes;

		public NativeCommandsLibrary()
		{
			_nativeCommandsTypes = (from t in (from t in Assembly.GetAssembly(GetType()).GetExportedTypes()
					where t.IsClass && !t.IsAbstract
					select t).Where(delegate(Type t)
				{
					Type[] interfaces = t.GetInterfaces();
					return interfaces.Any((Type i) => i == typeof(IRvpDeserializableCommand) || i == typeof(IRvpSerializableCommand));
				})
				select t.TypeHandle).ToArray();
		}

		public bool IsNative(IRvpSerializableCommand command)
		{
			RuntimeTypeHandle commandType = command.GetType().TypeHandle;
			// Only exact type handles are compared, so a derived type declared outside this
			// assembly is reported as not native.
			return _nativeCommandsTypes.Any((RuntimeTypeHandle nt) => commandType.Equals(nt));
		}
	}
}
