/*
 * Declares COM interfaces, matched to existing COM types by GUID, for reading a system manager
 * configuration. ITcSysManager opens a configuration file and looks up a tree item by its path
 * string. The returned ITcSmTreeItem exposes its name and type, renders itself as an XML string,
 * and can be enumerated.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections;

#pragma warning disable 1591 // disable xml comment warning for this file (auto generated)

namespace TCatSysManagerTypeLib
{
	/// <summary>
	/// ComImport with TypeIdentifier makes this a local interface that the runtime treats as the
	/// COM interface with the same GUID.
	/// </summary>
	[ComImport, Guid("A935C4B0-668C-42C9-9815-0441FCB623C6"), TypeIdentifier]
	public interface ITcSmTreeItem : IEnumerable
	{
		/// <summary>
		/// DispId -4 is the standard COM enumerator member; the custom marshaler wraps the returned
		/// IEnumVARIANT as an IEnumerator, so foreach works on a tree item.
		/// </summary>
		[DispId(-4), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
		
		[DispId(1)]
		string Name
		{
			[DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(2)]
		int ItemType
		{
			[DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(0x11), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string ProduceXml([In] bool bRecursive = true);
	}

	[ComImport, Guid("25FC8633-1B78-4F0D-A4F8-A96DACCC110E"), TypeIdentifier]
	public interface ITcSysManager
	{
		[DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
		void OpenConfiguration([In, MarshalAs(UnmanagedType.BStr)] string bstrFile = "");

		[DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ITcSmTreeItem LookupTreeItem([In, MarshalAs(UnmanagedType.BStr)] string bstrItem);
		
	}
}

#pragma warning restore 1591 // restore warning after this file (auto generated)
