// Stand-in for the OSVersionExt library: tells which Windows version runs, from Environment.OSVersion.
// Only the versions its callers (031, 024) compare against have names; the values are the library's
// (10 = Windows 7, 16 = Windows 10).
using System;

namespace OSVersionExtension
{
    public enum OperatingSystem
    {
        Unknown = 0,
        Windows7 = 10,
        Windows10 = 16
    }

    public static class OSVersion
    {
        public static OperatingSystem GetOperatingSystem()
        {
            Version version = Environment.OSVersion.Version;
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return OperatingSystem.Unknown;
            if (version.Major == 6 && version.Minor == 1)
                return OperatingSystem.Windows7;
            if (version.Major == 10)
                return OperatingSystem.Windows10;
            return OperatingSystem.Unknown;
        }
    }
}
