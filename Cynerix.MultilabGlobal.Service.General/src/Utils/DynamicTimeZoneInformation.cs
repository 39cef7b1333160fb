/*
 * Mirrors the Windows DYNAMIC_TIME_ZONE_INFORMATION layout for P/Invoke: sequential Unicode
 * fields, with names held as fixed inline character arrays.
 */
using System.Runtime.InteropServices;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DynamicTimeZoneInformation
    {
        public int Bias;
        /// <summary>
        /// ByValTStr with SizeConst 32 embeds 32 UTF-16 characters inline, terminating null
        /// included; longer strings are truncated.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string StandardName;
        public SystemTime StandardDate;
        public int StandardBias;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DaylightName;
        public SystemTime DaylightDate;
        public int DaylightBias;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string TimeZoneKeyName;
        /// <summary>
        /// U1 marshals the flag as a one-byte BOOLEAN, not the default four-byte BOOL.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool DynamicDaylightTimeDisabled;
    }
}
