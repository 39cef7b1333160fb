/*
 * Declares a COM interface for one Windows Firewall authorized-application entry, bound to the
 * native type through its GUID. Each property's getter and setter share one dispatch id, and the
 * two string properties cross the boundary as BSTRs.
 */
namespace NetFwTypeLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// TypeIdentifier makes this local declaration equivalent to any interop type with the same
    /// GUID, so both are treated as one type.
    /// </summary>
    [Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050"), ComImport, TypeIdentifier]
    public interface INetFwAuthorizedApplication
    {
        /// <summary>
        /// The setter passes the string in only, as a BSTR; the getter's BSTR comes back as a .NET
        /// string.
        /// </summary>
        [DispId(1)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(2)]
        string ProcessImageFileName { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(3)]
        NET_FW_IP_VERSION_ IpVersion { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [param: In] set; }

        [DispId(4)]
        NET_FW_SCOPE_ Scope { [DispId(4), MethodImpl(MethodImplOptions.InternalCall)] get; [DispId(4), MethodImpl(MethodImplOptions.InternalCall)] [param: In] set; }

        /// <summary>
        /// Dispatch ids come from the COM type, not from the order here, so 6 can directly follow
        /// 4.
        /// </summary>
        [DispId(6)]
        bool Enabled { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] [param: In] set; }
    }
}
