/*
 * Sets the Windows system time zone from a zone's registry entry, and also exposes the current
 * zone through GetTimeZone. SetTimeZone looks up the zone by its exact key name under the Time
 * Zones registry key and reads its Dlt and Std names and its binary TZI value, which
 * RegistryTimeZoneInformation turns into bias and date fields. It then enables SeTimeZonePrivilege
 * and passes these values to the Win32 setter that fits the OS version. If the call fails, the
 * last Win32 error code picks the exception type.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    public static class TimeZoneControl
    {
        private const int ERROR_ACCESS_DENIED = 5;
        private const int CORSEC_E_MISSING_STRONGNAME = -2146233317;

        /// <summary>
        /// SetLastError = true lets Marshal.GetLastWin32Error read this call's failure code.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetTimeZoneInformation", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SetTimeZoneInformation(
            [In] ref TimeZoneInformation lpTimeZoneInformation);

        [DllImport("kernel32.dll", EntryPoint = "SetDynamicTimeZoneInformation", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SetDynamicTimeZoneInformation(
            [In] ref DynamicTimeZoneInformation lpTimeZoneInformation);

        [DllImport("kernel32.dll", EntryPoint = "GetTimeZoneInformation", CharSet = CharSet.Auto)]
        private static extern int GetTimeZoneInformation(out TimeZoneInformation lpTimeZoneInformation);

        /// <summary>
        /// Returns the raw result of GetTimeZoneInformation, which Win32 defines as a zone ID code
        /// or TIME_ZONE_ID_INVALID on failure.
        /// </summary>
        public static int GetTimeZone(out TimeZoneInformation tzi)
        {
            return GetTimeZoneInformation(out tzi);
        }

        public static void SetTimeZone(string timeZoneId)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Time Zones");
            // The match is exact and case-sensitive, so an unknown or differently cased name
            // throws here before any privilege or system change.
            string subKey = key.GetSubKeyNames().FirstOrDefault(s => s == timeZoneId);
            if (subKey == null) throw new ArgumentException("The timezone is not recognized: " + timeZoneId);

            string dlt = (string)key.OpenSubKey(subKey).GetValue("Dlt");
            string std = (string)key.OpenSubKey(subKey).GetValue("Std");
            byte[] tzi = (byte[])key.OpenSubKey(subKey).GetValue("TZI");

            RegistryTimeZoneInformation regTZI = new RegistryTimeZoneInformation(tzi);
            // The privilege must be enabled before either set call, or the call is denied.
            if (!PermissionManager.SetPermission("SeTimeZonePrivilege")) throw new UnauthorizedAccessException("SE_TIME_ZONE_NAMETEXT not granted");
            bool success;

            // Before OS major version 6, the older setter is used, and it has no field for the
            // zone key name.
            if (Environment.OSVersion.Version.Major < 6)
            {
                TimeZoneInformation _tzi = new TimeZoneInformation
                {
                    Bias = regTZI.Bias,
                    DaylightBias = regTZI.DaylightBias,
                    StandardBias = regTZI.StandardBias,
                    DaylightDate = regTZI.DaylightDate,
                    StandardDate = regTZI.StandardDate,
                    DaylightName = dlt,
                    StandardName = std
                };

                success = SetTimeZoneInformation(ref _tzi);
            }
            else
            {
                DynamicTimeZoneInformation _tzi = new DynamicTimeZoneInformation()
                {
                    Bias = regTZI.Bias,
                    DaylightBias = regTZI.DaylightBias,
                    StandardBias = regTZI.StandardBias,
                    DaylightDate = regTZI.DaylightDate,
                    StandardDate = regTZI.StandardDate,
                    DaylightName = dlt,
                    StandardName = std,
                    TimeZoneKeyName = subKey,
                    DynamicDaylightTimeDisabled = false
                };

                success = SetDynamicTimeZoneInformation(ref _tzi);
            }

            // The error is read right after the P/Invoke call so that no later call can overwrite
            // it, but it is only checked on failure.
            int rc = Marshal.GetLastWin32Error();
            if (!success)
            {
                if (rc == ERROR_ACCESS_DENIED) throw new UnauthorizedAccessException("Access denied");
                if (rc == CORSEC_E_MISSING_STRONGNAME) throw new SecurityException("Application is not signed");
                throw new InvalidOperationException("Win32Error: " + rc + "\nHRESULT: " + Marshal.GetHRForLastWin32Error());
            }
        }

    }
}
