/*
 * Declares COM interop interfaces for a system manager type library. ITcSysManager opens a
 * configuration and looks up tree items by a string path. ITcSmTreeItem exposes an item's name,
 * type codes and XML text, and enumerates its children. TypeIdentifier with ComImport makes these
 * types equivalent to the library's own interfaces, matched by Guid, so only the members used are
 * declared. Every call is dispatched to the COM object.
 */
namespace TCatSysManagerTypeLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// This Guid must equal the interface ID in the type library, or the type-equivalence match
    /// fails.
    /// </summary>
    [Guid("25FC8633-1B78-4F0D-A4F8-A96DACCC110E")]
    [ComImport]
    [TypeIdentifier]
    public interface ITcSysManager
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OpenConfiguration([In, MarshalAs(UnmanagedType.BStr)] string bstrFile = "");
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ITcSmTreeItem LookupTreeItem([In, MarshalAs(UnmanagedType.BStr)] string bstrItem);
    }

    [Guid("A935C4B0-668C-42C9-9815-0441FCB623C6")]
    [TypeIdentifier]
    [ComImport]
    public interface ITcSmTreeItem : System.Collections.IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard new-enumerator ID. The custom marshaler turns the returned
        /// IEnumVARIANT into an IEnumerator, so foreach can walk the child items.
        /// </summary>
        [DispId(-4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
        /// <summary>
        /// Strings cross the COM boundary as BSTR in both directions.
        /// </summary>
        [DispId(1)]
        string Name
        {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(2)]
        int ItemType
        {
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        [DispId(3)]
        int ItemSubType
        {
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            // ItemSubType is writable, while ItemType is read-only.
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }
        [DispId(4)]
        string ItemSubTypeName
        {
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        /// <summary>
        /// When bRecursive is omitted, true is passed, and the result comes back as a BSTR string.
        /// </summary>
        [DispId(0x11)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string ProduceXml([In] bool bRecursive = true);
    }
}
