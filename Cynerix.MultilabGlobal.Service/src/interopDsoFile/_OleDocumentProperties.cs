/*
 * Declares a COM interface for a document's properties that opens a file, exposes its
 * SummaryProperties object and Name, and closes it, all through dispatch IDs.
 */
namespace interopDsoFile
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("58968145-CF01-4341-995F-2EE093F6ABA3"), DefaultMember("Name"), TypeIdentifier]
    [ComImport]
    public interface _OleDocumentProperties
    {
        /// <summary>
        /// ReadOnly defaults to true and Options to dsoOptionDefault, so passing only a file name
        /// opens it read-only.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x10001)]
        void Open([In, MarshalAs(UnmanagedType.BStr)] string sFileName, [In] bool ReadOnly = true, [In] dsoFileOpenOptions Options = dsoFileOpenOptions.dsoOptionDefault);
        /// <summary>
        /// SaveBeforeClose defaults to true, so a bare Close() passes true.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x10002)]
        void Close([In] bool SaveBeforeClose = true);
        [DispId(0x10006)]
        SummaryProperties SummaryProperties { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x10006)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Dispatch ID 0 makes this the default property, matching DefaultMember("Name").
        /// </summary>
        [DispId(0)]
        string Name { [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
