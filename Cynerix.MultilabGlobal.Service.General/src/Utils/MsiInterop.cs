/*
 * Binds the Windows Installer C API for reading an MSI database: open the database, open a SQL
 * view on it, execute the view, fetch records one by one, then read string or integer fields.
 * Every database, view and record handle obtained this way must be released with MsiCloseHandle.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
  // https://msdn.microsoft.com/de-de/library/windows/desktop/aa370374(v=vs.85).aspx
  internal static class MsiInterop
  {
    /// <summary>
    /// A persist value of 0 opens the database read-only.
    /// </summary>
    [DllImport("msi.dll", EntryPoint = "MsiOpenDatabaseW", ExactSpelling = true, CharSet = CharSet.Unicode)]
    public static extern UInt32 MsiOpenDatabase(String databasePath, Int32 persist, out IntPtr database);

    [DllImport("msi.dll", EntryPoint = "MsiDatabaseOpenViewW", ExactSpelling = true, CharSet = CharSet.Unicode)]
    public static extern UInt32 MsiDatabaseOpenView(IntPtr database, String query, out IntPtr view);

    /// <summary>
    /// IntPtr.Zero for parameters runs a query that has no ? markers.
    /// </summary>
    [DllImport("msi.dll", EntryPoint = "MsiViewExecute", ExactSpelling = true, CharSet = CharSet.Unicode)]
    public static extern UInt32 MsiViewExecute(IntPtr view, IntPtr parameters);

    /// <summary>
    /// Returns ERROR_NO_MORE_ITEMS after the last record; each record fetched is a handle to close.
    /// </summary>
    [DllImport("msi.dll", EntryPoint = "MsiViewFetch", ExactSpelling = true, CharSet = CharSet.Unicode)]
    public static extern UInt32 MsiViewFetch(IntPtr view, out IntPtr record);

    /// <summary>
    /// bufferSize counts characters; if it is too small the call returns ERROR_MORE_DATA and sets
    /// the length needed, without the null.
    /// </summary>
    [DllImport("msi.dll", EntryPoint = "MsiRecordGetStringW", ExactSpelling = true, CharSet = CharSet.Unicode)]
    public static extern UInt32 MsiRecordGetString(IntPtr record, UInt32 field, StringBuilder value, ref Int32 bufferSize);

    [DllImport("msi.dll", EntryPoint = "MsiRecordGetInteger", ExactSpelling = true, CharSet = CharSet.Unicode)]
    public static extern Int32 MsiRecordGetInteger(IntPtr record, UInt32 field);

    [DllImport("msi.dll", EntryPoint = "MsiCloseHandle", ExactSpelling = true, CharSet = CharSet.Unicode)]
    public static extern UInt32 MsiCloseHandle(IntPtr handle);
  }
}
