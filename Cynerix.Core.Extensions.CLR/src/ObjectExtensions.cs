using System;
using System.Diagnostics;

namespace Cynerix.Core.Extensions.CLR
{
	public static class ObjectExtensions
	{
		/// <summary>
		/// gets the qualified printable name of the given type
		/// </summary>
		/// <param name="target">the type you want to have the name of</param>
		/// <returns>the full generic name of the type</returns>
		[DebuggerStepThrough]
		public static String GetFullPrintableName(this Object target)
		{
			// Throws on a null target because GetType is called on it.
			return target.GetType().GetFullPrintableName();
		}

		/// <summary>
		/// gets the amount last printable name parts of the given type
		/// </summary>
		/// <param name="target">the type you want to have the name of</param>
		/// <returns>the full generic name of the type</returns>
		[DebuggerStepThrough]
		public static String GetPrintableName(this Object target)
		{
			return target.GetType().GetPrintableName();
		}

		/// <summary>
		/// gets the amount last printable name parts of the given type
		/// </summary>
		/// <param name="target">the type you want to have the name of</param>
		/// <param name="amountOfLastLevels">0=only named it self, 1=+direct parent, 2=+grand parent, etc.</param>
		/// <returns>the full generic name of the type</returns>
		[DebuggerStepThrough]
		public static String GetPrintableName(this Object target, Byte amountOfLastLevels)
		{
			// 0 keeps only the type's own name; each step adds one more dotted prefix level.
			return target.GetType().GetPrintableName(amountOfLastLevels);
		}
		
		/// <summary>
		/// Only the eight built-in integer types count; char, bool, BigInteger and enums give
		/// false.
		/// </summary>
		[DebuggerStepThrough]
		public static Boolean IsIntegralNumericDataType(this Object source) => source is Byte
																			 || source is SByte
																			 || source is Int16
																			 || source is UInt16
																			 || source is Int32
																			 || source is UInt32
																			 || source is Int64
																			 || source is UInt64;

		/// <summary>
		/// Only float, double and decimal count; a boxed integer gives false here even though it is
		/// numeric.
		/// </summary>
		[DebuggerStepThrough]
		public static Boolean IsFractionalNumericDataType(this Object source) => source is Single || source is Double || source is Decimal;
	}
}
