/*
 * Declares managed COM interop views of two TwinCAT System Manager interfaces, so .NET code can
 * open, look up, edit, save and activate a configuration through COM. A caller gets tree items by
 * path from ITcSysManager.LookupTreeItem, then reads or changes them through properties or through
 * XML with ProduceXml and ConsumeXml. The Guid attributes must match the interface IDs registered
 * for the COM types. In a ComImport interface, the order of members sets the vtable slots, so
 * reordering or inserting members misroutes calls.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TCatSysManagerTypeLib
{

    // This interface is marked dual as it is derived from a dual interface in C++
    /// <summary>
    ///    Interface ITcSmTreeItem.
    /// </summary>
    [ComImport()]
    [Guid("A935C4B0-668C-42C9-9815-0441FCB623C6")]
    public interface ITcSmTreeItem : System.Collections.IEnumerable
    {

        /// <summary>
        /// The string is marshalled as a BSTR in both directions, so .NET strings convert to and
        /// from COM strings at the boundary.
        /// </summary>
        [DispId(1)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set; }

        /// <summary>
        ///  Property ItemType.
        /// </summary>
        [DispId(2)]
        int ItemType { [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            get; }

        /// <summary>
        ///  Property ItemSubType.
        /// </summary>
        [DispId(3)]
        int ItemSubType { [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            get; [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            [param: In]
            set; }

        [DispId(4)]
        string ItemSubTypeName { [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; }

        /// <summary>
        /// When a caller leaves out bRecursive, DefaultParameterValue supplies true, so the XML
        /// includes child items unless the caller asks otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(17)]
        string ProduceXml([In, Optional, DefaultParameterValue(true)] bool bRecursive);

        /// <summary>
        /// Takes an XML string in the same form that ProduceXml returns and applies it to this
        /// item.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        void ConsumeXml([MarshalAs(UnmanagedType.BStr), In] string bstrXML);

    }


    // This interface is marked dual as it is derived from a dual interface in C++
    /// <summary>
    ///    Interface ITcSysManager.
    /// </summary>
    [ComImport()]
    [Guid("25FC8633-1B78-4F0D-A4F8-A96DACCC110E")]
    public interface ITcSysManager
    {
        [MethodImpl(MethodImplOptions.InternalCall)]

        [DispId(1)]
        void OpenConfiguration([MarshalAs(UnmanagedType.BStr), In, Optional, DefaultParameterValue("")]
            string bstrFile);

        [MethodImpl(MethodImplOptions.InternalCall)]

        [DispId(2)]
        void SaveConfiguration([MarshalAs(UnmanagedType.BStr), In, Optional, DefaultParameterValue("")]
            string bstrFile);

        /// <summary>
        /// The dispatch IDs here are 1, 2, 5 and 7 and are not contiguous; they come from the type
        /// library and must stay as they are for late-bound calls to reach the right methods.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ActivateConfiguration();

        /// <param name="bstrItem">In, BStr</param>
        [DispId(7)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        ITcSmTreeItem LookupTreeItem([MarshalAs(UnmanagedType.BStr), In] string bstrItem);

    }
}
