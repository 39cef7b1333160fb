using Cynerix.MultilabGlobal.Service.General.Module;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// A wireless module connected to a place, with its firmware versions, as offered for a firmware
    /// update.
    /// </summary>
    public class WirelessModule : DataEntityBase
    {
        /// <summary>
        /// The place number the module is linked to.
        /// </summary>
        public int ID { get; set; }

        public string ModuleID { get; set; }

        public DataSourceType ModuleType { get; set; }

        public string Location { get; set; }

        public int FirmwareVersion { get; set; }

        public int BootLoaderVersion { get; set; }

        public int LatestFirmwareVersion { get; set; }

        public int RequiredFirmwareVersion { get; set; }

        public int AdsPort { get; set; }
    }
}
