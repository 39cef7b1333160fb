/*
 * Pointer arithmetic on IntPtr, computed in 64 bits. The typed overloads step by
 * Marshal.SizeOf(T), and ElementAt reads the struct at that offset: for int, index 3 is read at
 * ptr plus 12 bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace Cynerix.iM2.General.Utils
{
	public static class IntPtrExtension
	{
		public static IntPtr Increment(this IntPtr ptr, int cbSize)
		{
			return new IntPtr(ptr.ToInt64() + cbSize);
		}

		public static IntPtr Increment<T>(this IntPtr ptr) where T : struct
		{
			return ptr.Increment(Marshal.SizeOf(typeof(T)));
		}

		public static IntPtr Increment<T>(this IntPtr ptr, int count) where T : struct
		{
			return ptr.Increment(Marshal.SizeOf(typeof(T)) * count);
		}

		public static T ElementAt<T>(this IntPtr ptr, int index) where T : struct
		{
			return (T)Marshal.PtrToStructure(ptr.Increment<T>(index), typeof(T));
		}
	}
}
