using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// Enables a privilege (e.g. "SeTimeZonePrivilege") in the token of the current process.
    /// </summary>
    public static class PermissionManager
    {
        private const uint TOKEN_ADJUST_PRIVILEGES = 0x20;
        private const uint TOKEN_QUERY = 0x8;
        private const uint SE_PRIVILEGE_ENABLED = 0x2;

        /// <summary>
        /// Pack 4 puts Luid at offset 4, as in TOKEN_PRIVILEGES with one LUID_AND_ATTRIBUTES, for
        /// 16 bytes in all. With default packing the long would move to offset 8.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TokenPrivileges
        {
            public uint PrivilegeCount;
            public long Luid;
            public uint Attributes;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LookupPrivilegeValue(string systemName, string name, out long luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TokenPrivileges newState,
                                                         int bufferLength, IntPtr previousState, IntPtr returnLength);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        public static bool SetPermission(string privilege)
        {
            IntPtr token;
            if (!OpenProcessToken(Process.GetCurrentProcess().Handle, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out token))
                return false;

            try
            {
                TokenPrivileges privileges = new TokenPrivileges { PrivilegeCount = 1, Attributes = SE_PRIVILEGE_ENABLED };
                // AdjustTokenPrivileges also returns true when the token does not hold the
                // privilege. It then sets ERROR_NOT_ALL_ASSIGNED, so the last error must be 0 as
                // well. A zero buffer length with null pointers asks for no previous state.
                return LookupPrivilegeValue(null, privilege, out privileges.Luid)
                       && AdjustTokenPrivileges(token, false, ref privileges, 0, IntPtr.Zero, IntPtr.Zero)
                       && Marshal.GetLastWin32Error() == 0;
            }
            finally
            {
                // Once opened, the token is closed on every path, whether the call succeeded or
                // failed.
                CloseHandle(token);
            }
        }
    }
}
