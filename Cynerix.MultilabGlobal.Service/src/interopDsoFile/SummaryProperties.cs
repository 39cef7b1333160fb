/*
 * Declares a COM interface, matched by its GUID, with one read-only string property fetched
 * through dispatch ID 0x20008 and marshaled as a BSTR.
 */
namespace interopDsoFile
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("58968145-CF02-4341-995F-2EE093F6ABA3"), TypeIdentifier]
    [ComImport]
    public interface SummaryProperties
    {
        [DispId(0x20008)]
        string RevisionNumber { [DispId(0x20008), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
