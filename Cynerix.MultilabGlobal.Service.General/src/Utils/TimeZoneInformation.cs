using System;
using System.Runtime.InteropServices;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// The field order mirrors Win32 TIME_ZONE_INFORMATION, which is the dynamic struct without its
    /// last two fields.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct TimeZoneInformation
    {
        /// <summary>
        /// The current bias for local time translation on this computer, in minutes
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 Bias;

        /// <summary>
        /// A description for standard time on this computer;
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string StandardName;

        /// <summary>
        /// A SYSTEMTIME structure that contains a date and local time when the transition from daylight saving time to standard time occurs on this operating system
        /// </summary>
        public SystemTime StandardDate;

        /// <summary>
        /// The bias value to be used during local time translations that occur during standard time
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 StandardBias;

        /// <summary>
        /// A description for daylight saving time on this computer
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DaylightName;

        /// <summary>
        /// A SYSTEMTIME structure that contains a date and local time when the transition from standard time to daylight saving time occurs on this operating system
        /// </summary>
        public SystemTime DaylightDate;

        /// <summary>
        /// The bias value to be used during local time translations that occur during daylight saving time
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 DaylightBias;
    }
}
