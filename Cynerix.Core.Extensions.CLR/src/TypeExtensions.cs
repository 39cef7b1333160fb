/*
 * Turns Type objects into readable C#-style names and maps interface members onto the instance
 * members implementing them. BuildPrintableName splits a closed generic's arguments among its
 * enclosing types, names each part with GetPrintableTypeName and, for level counts of one or more,
 * joins the chain with '+'. The public name methods memoise results per type and level count in a
 * process-wide concurrent cache. The interface helpers rely on GetInterfaceMap, which throws when
 * the instance type does not implement the interface.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;

#nullable enable

namespace Cynerix.Core.Extensions.CLR
{
	public static class TypeExtensions
	{
		/// <summary>
		/// Keyword spellings checked first by GetPrintableTypeName, so Int32 prints as "int" at
		/// every level count; filled only by the static constructor.
		/// </summary>
		private static readonly Dictionary<Type, String> Aliases = new Dictionary<Type, String>();
		/// <summary>
		/// Shared by every caller and thread, keyed by type and level count.
		/// </summary>
		private static readonly ConcurrentDictionary<TypeKey, String> CachedPrintableNames = new ConcurrentDictionary<TypeKey, String>();

		static TypeExtensions()
		{
			Aliases[typeof(byte)] = "byte";
			Aliases[typeof(sbyte)] = "sbyte";
			Aliases[typeof(short)] = "short";
			Aliases[typeof(ushort)] = "ushort";
			Aliases[typeof(int)] = "int";
			Aliases[typeof(uint)] = "uint";
			Aliases[typeof(long)] = "long";
			Aliases[typeof(ulong)] = "ulong";
			Aliases[typeof(char)] = "char";
			Aliases[typeof(float)] = "float";
			Aliases[typeof(double)] = "double";
			Aliases[typeof(decimal)] = "decimal";
			Aliases[typeof(bool)] = "bool";
			Aliases[typeof(object)] = "object";
			Aliases[typeof(string)] = "string";
		}

		/// <summary>
		/// Replaces each interface property by the instance property whose setter implements the
		/// interface setter. A non-interface interfaceType returns the instance type's own runtime
		/// properties instead.
		/// </summary>
		public static PropertyInfo[] GetInterfaceProperties(this Type instanceType, Type interfaceType)
		{
			var instanceProperties = instanceType.GetRuntimeProperties()
												 .ToArray();

			if (!interfaceType.IsInterface)
				return instanceProperties;

			return
				interfaceType.GetRuntimeProperties()
							 .ToArray()
							 .Select((pi) =>
							 		 {
										 var map = instanceType.GetInterfaceMap(interfaceType);

										 for (var index = 0; index < map.InterfaceMethods.Length; index++)
										 {
											 var currentIntfMethod = map.TargetMethods[index];

											 // Only the target of this property's own setter is
											 // matched to an implementing property; get-only
											 // interface properties keep the interface's
											 // PropertyInfo.
											 if (map.InterfaceMethods[index] == pi.SetMethod)
											 {
												 var instanceProperty = instanceProperties.SingleOrDefault(p => p.SetMethod == currentIntfMethod);

												 if (instanceProperty is not null)
													 return instanceProperty;
											 }
										 }

										 return pi;
									 })
							 .ToArray();
		}

		/// <summary>
		/// Maps each interface method to the implementing method at the same index of the interface
		/// map; a method absent from the map is returned unchanged.
		/// </summary>
		public static MethodInfo[] GetInterfaceMethods(this Type instanceType, Type interfaceType)
		{
			var instanceMethods = instanceType.GetRuntimeMethods()
											  .ToArray();

			if (!interfaceType.IsInterface)
				return instanceMethods;

			var interfaceMethods = interfaceType.GetRuntimeMethods()
												.ToArray();

			return
				interfaceMethods.Select((pi) =>
							 			{
											var map = instanceType.GetInterfaceMap(interfaceType);

											for (var index = 0; index < map.InterfaceMethods.Length; index++)
											{
												if (map.InterfaceMethods[index] == pi)
													return map.TargetMethods[index];
											}

											return pi;
										})
								.ToArray();
		}

		/// <summary>
		/// Same mapping as GetInterfaceProperties, limited to interface properties carrying
		/// TAttribute (inherited included); a non-interface interfaceType returns every instance
		/// property unfiltered.
		/// </summary>
		public static PropertyInfo[] GetInterfacePropertiesWith<TAttribute>(this Type instanceType, Type interfaceType)
			where TAttribute : Attribute
		{
			var instanceProperties = instanceType.GetRuntimeProperties()
												 .ToArray();

			if (!interfaceType.IsInterface)
				return instanceProperties;

			return
				interfaceType.GetRuntimeProperties()
							 .Where((pi) => pi.GetCustomAttributes<TAttribute>(true)
											  .Any())
							 .ToArray()
							 .Select((pi) =>
							 		 {
										 var map = instanceType.GetInterfaceMap(interfaceType);

										 for (var index = 0; index < map.InterfaceMethods.Length; index++)
										 {
											 var currentIntfMethod = map.TargetMethods[index];

											 if (map.InterfaceMethods[index] == pi.SetMethod)
											 {
												 var instanceProperty = instanceProperties.SingleOrDefault(p => p.SetMethod == currentIntfMethod);

												 if (instanceProperty is not null)
													 return instanceProperty;
											 }
										 }

										 return pi;
									 })
							 .ToArray();
		}

		private static void InsertGenericTypeIntoCache(TypeKey key)
		{
			var printableName = BuildPrintableName(key.TargetType, key.AmountOfLevels);

			// Another thread may have inserted the same key since the failed lookup; its name is kept.
			CachedPrintableNames.TryAdd(key, printableName);
		}

		/// <summary>
		/// Generic types are named at level 0 and cached; others return Name directly. Example:
		/// Dictionary&lt;string, List&lt;int&gt;&gt; gives "Dictionary&lt;string,
		/// List&lt;int&gt;&gt;".
		/// </summary>
		[DebuggerStepThrough]
		public static String GetPrintableName(this Type target)
		{
			if (target.IsGenericType)
			{
				var key = new TypeKey(target, default);

				if (!CachedPrintableNames.TryGetValue(key, out var cachedName))
				{
					InsertGenericTypeIntoCache(key);

					// Reads back the stored value, so concurrent first callers all get the same
					// string.
					CachedPrintableNames.TryGetValue(key, out cachedName);
				}

				return cachedName;
			}

			return target.Name;
		}

		[DebuggerStepThrough]
		public static String GetPrintableName(this Type target, Byte amountOfLastLevels)
		{
			var key = new TypeKey(target, amountOfLastLevels);

			if (!CachedPrintableNames.TryGetValue(key, out var cachedName))
			{
				InsertGenericTypeIntoCache(key);

				CachedPrintableNames.TryGetValue(key, out cachedName);
			}

			return cachedName;
		}

		[DebuggerStepThrough]
		public static String GetFullPrintableName(this Type target)
		{
			if (target.IsGenericType)
			{
				// Byte.MaxValue keeps the whole namespace: List<int> gives
				// "System.Collections.Generic.List<int>".
				var key = new TypeKey(target, Byte.MaxValue);

				if (!CachedPrintableNames.TryGetValue(key, out var cachedName))
				{
					InsertGenericTypeIntoCache(key);

					CachedPrintableNames.TryGetValue(key, out cachedName);
				}

				return cachedName;
			}

			// FullName is null for generic parameters and for non-generic types built from them,
			// such as T[].
			return target.FullName ?? target.Name; // needed to support generics
		}

		/// <summary>
		/// Case-insensitive prefix test, so nested namespaces also match; a blank argument or a
		/// type without a namespace gives false.
		/// </summary>
		[DebuggerStepThrough]
		public static Boolean InNamespace(this Type typeToCheck, String @namespace)
		{
			if (String.IsNullOrWhiteSpace(@namespace))
				return false;

			return typeToCheck.Namespace?.StartsWith(@namespace, StringComparison.InvariantCultureIgnoreCase) ?? false;
		}

		[DebuggerStepThrough]
		public static Boolean InNamespaceOf<T>(this Type typeToCheck)
		{
			var targetNamespace = typeof(T).Namespace;

			if (String.IsNullOrWhiteSpace(targetNamespace))
				return false;

			return typeToCheck.InNamespace(targetNamespace);
		}

		/// <summary>
		/// Type arguments are named recursively with the same level count. Example:
		/// Ns.Outer&lt;int&gt;.Inner&lt;string&gt; carries [int, string]; Outer takes int, leaving
		/// string, so level 0 gives "Inner&lt;string&gt;" and level 1 gives
		/// "Outer&lt;int&gt;+Inner&lt;string&gt;".
		/// </summary>
		internal static String BuildPrintableName(Type target, Byte amountOfLevels)
		{
			if (target.IsGenericType)
			{
				var scanResult = new Dictionary<Type, List<Type>>();

				var current = target;
				while (current.DeclaringType is not null) // calculating a tree-structured result from the reversed declaring-tree (result will be reversed because order is important)
				{
					scanResult.Add(current.DeclaringType!, new List<Type>());

					current = current.DeclaringType;
				}

				scanResult = scanResult.Reverse() // reverse needed (see above)
									   .ToDictionary((k) => k.Key, (v) => v.Value);

				var genericArguments = target.GenericTypeArguments
											 .ToList();

				var processed = 0;
				foreach (var item in scanResult)
				{
					if (item.Key.IsGenericType)
					{
						// An enclosing generic definition also lists its outer types' parameters,
						// so the count assigned at the previous generic level is subtracted.
						var current_amount = item.Key.GetTypeInfo()
												   .GenericTypeParameters.Length
										   - processed;
						item.Value.AddRange(genericArguments.Take(current_amount));

						// Take copes with a shortfall, but RemoveRange would throw, so it runs
						// only when enough arguments remain.
						if (genericArguments.Count >= current_amount)
							genericArguments.RemoveRange(0, current_amount);

						processed = current_amount;
					}
				}

				var parametersString = String.Join(", ", genericArguments.Select((s) => BuildPrintableName(s, amountOfLevels)));

				String result;
				// With one or more levels the target joins the chain so enclosing types are
				// printed; level 0 uses only the target's bare name.
				if (amountOfLevels >= 1)
				{
					scanResult.Add(target, new List<Type>());

					result = TransformScanResult(scanResult, targetLevels: amountOfLevels);
				}
				else
				{
					result = GetPrintableTypeName(target, amountOfLevels);
				}

				if (!String.IsNullOrWhiteSpace(parametersString))
					return $"{result}<{parametersString}>";

				return result;
			}

			return GetPrintableTypeName(target, amountOfLevels);
		}

		/// <summary>
		/// Example: List&lt;int&gt; at level 2 gives "Generic.List", at level 0 "List".
		/// </summary>
		internal static String GetPrintableTypeName(Type target, byte amountOfLevels)
		{
			String? printableName;

			if (Aliases.TryGetValue(target, out printableName))
				return printableName;

			var current = target;
			if (current.IsGenericType)
				current = target.GetGenericTypeDefinition();

			if (amountOfLevels >= 1)
			{
				printableName = current.FullName ?? current.Name;

				printableName = CreateNameWithMaximumLastLevels(printableName, amountOfLevels);
			}
			else
			{
				printableName = current.Name;
			}

			// Drops the arity suffix, as in "List`1" becoming "List".
			if (current.Name.Contains('`'))
			{
				var idx = printableName.LastIndexOf('`');
				if (idx >= 0)
				{
					printableName = printableName.Substring(0, idx);
				}
			}

			return printableName;
		}

		/// <summary>
		/// Only the first, outermost entry is qualified by targetLevels; later entries use bare
		/// names. Each entry gets its own arguments in angle brackets, and the trailing '+' is
		/// trimmed.
		/// </summary>
		internal static String TransformScanResult(Dictionary<Type, List<Type>> scanResult, Byte targetLevels)
		{
			Int32 level = 0;
			var stringBuilder = new StringBuilder(scanResult.Count);

			foreach (var item in scanResult)
			{
				String itemTypeString;
				itemTypeString = GetPrintableTypeName(item.Key, level == 0
																? targetLevels
																: default);

				var typeArgsString = String.Join(", ", item.Value.ToArray().Select(s => BuildPrintableName(s, targetLevels)));

				if (!String.IsNullOrWhiteSpace(typeArgsString))
					stringBuilder.Append($"{itemTypeString}<{typeArgsString}>");
				else
					stringBuilder.Append(itemTypeString);

				level += 1;
				stringBuilder.Append('+');
			}

			return stringBuilder.ToString()
								.TrimEnd('+');
		}

		/// <summary>
		/// Counts dots backwards from the first '&lt;' or the end and returns the text after the
		/// Nth; fewer dots, or a count of 0, return the whole string. Example:
		/// "System.Text.StringBuilder" with 2 gives "Text.StringBuilder".
		/// </summary>
		internal static String CreateNameWithMaximumLastLevels(String source, Byte amountOfLastLevels)
		{
			var skip = 0;
			var length = source.Length - 1;

			var idxArgsStart = source.IndexOf('<');
			if (idxArgsStart > -1)
				length = idxArgsStart;

			for (var i = length; i >= 0; i--)
			{
				if (source[i] == '.')
				{
					skip++;

					if (skip == amountOfLastLevels)
						return source.Substring(i + 1);
				}
			}

			return source;
		}

		/// <summary>
		/// Cache key comparing both type and level count, so one type cached at several level
		/// counts gets separate entries.
		/// </summary>
		private readonly struct TypeKey : IEquatable<TypeKey>
		{
			public TypeKey(Type targetType, Byte amountOfLevels)
			{
				TargetType = targetType;
				AmountOfLevels = amountOfLevels;
			}

			public Type TargetType { get; }

			public Byte AmountOfLevels { get; }

			/// <summary>
			/// Produces text such as "TypeKey { TargetType = System.String, AmountOfLevels = 0 }".
			/// </summary>
			public override String ToString()
			{
				var builder = new StringBuilder();
				builder.Append("TypeKey");
				builder.Append(" { ");
				if (PrintMembers(builder))
				{
					builder.Append(' ');
				}

				builder.Append('}');
				return builder.ToString();
			}

			private Boolean PrintMembers(StringBuilder builder)
			{
				builder.Append("TargetType = ");
				builder.Append(TargetType);
				builder.Append(", AmountOfLevels = ");
				builder.Append(AmountOfLevels.ToString());
				return true;
			}

			public static Boolean operator !=(TypeKey left, TypeKey right)
			{
				return !(left == right);
			}

			public static Boolean operator ==(TypeKey left, TypeKey right)
			{
				return left.Equals(right);
			}

			public override Int32 GetHashCode()
			{
				// Combines the same two fields Equals compares, so equal keys hash alike.
				return (EqualityComparer<Type>.Default.GetHashCode(TargetType) * -1521134295) + EqualityComparer<Byte>.Default.GetHashCode(AmountOfLevels);
			}

			public override Boolean Equals(Object? obj)
			{
				return obj is TypeKey key && Equals(key);
			}

			public Boolean Equals(TypeKey other)
			{
				return EqualityComparer<Type>.Default.Equals(TargetType, other.TargetType) && EqualityComparer<Byte>.Default.Equals(AmountOfLevels, other.AmountOfLevels);
			}
		}
	}
}
