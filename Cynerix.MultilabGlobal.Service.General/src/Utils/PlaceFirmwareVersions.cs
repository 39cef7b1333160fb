using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// The firmware and bootloader versions of the module at each place, as the data sources report
    /// them when a module connects.
    /// </summary>
    public static class PlaceFirmwareVersions
    {
        private static readonly Dictionary<Places, VersionNumber> Versions = new Dictionary<Places, VersionNumber>();

        /// <summary>
        /// Records the versions of the module at the place; source says how it is connected
        /// ("Wired", "Wireless").
        /// </summary>
        public static void setVersion(Places place, VersionNumber version, string source)
        {
            lock (Versions)
            {
                version.Source = source;
                Versions[place] = version;
            }
        }

        public static Dictionary<Places, VersionNumber> VersionNumbers()
        {
            lock (Versions)
            {
                return new Dictionary<Places, VersionNumber>(Versions);
            }
        }

        public class VersionNumber
        {
            public VersionNumber()
            {
            }

            public VersionNumber(Places place, ushort firmwareVersion, ushort bootloaderVersion)
            {
                Place = place;
                FirmwareVersion = firmwareVersion;
                BootloaderVersion = bootloaderVersion;
            }

            public Places Place { get; set; }

            public ushort FirmwareVersion { get; set; }

            public ushort BootloaderVersion { get; set; }

            public string Source { get; set; }
        }
    }
}
