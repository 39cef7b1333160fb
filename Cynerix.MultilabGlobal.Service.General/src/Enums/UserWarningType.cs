/*
 * Lists the kinds of warning shown to the user, numbered implicitly in declaration order from
 * LowBattery 0.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    /// <summary>
    /// Implicit values run from LowBattery 0 to LicenseInvalid 14. Inserting a member shifts every
    /// later number.
    /// </summary>
    [Serializable]
    public enum UserWarningType
    {
        LowBattery = 0,
        CJFailure,
        InvalidProbe,
        WirelessFirmwareOutdated,
        ProbeRecognitionFailed,
        WirelessFirmwareNotSupported,
        ModuleDoesNotSupportDDL,
        ModuleDoesNotSupportBathLevel,
        ModuleDoesNotSupportBathLevelEmf,
        ModuleFirmwareDoesNotSupportBathLevelEmf,
        DatabaseMaintenanceRequired,
        SleepTimeoutWarning,
        UnpairedModuleConnected,
        LicenseStatusWarning,
        LicenseInvalid,
        /// <summary>
        /// LanceWrnLoss comes after LicenseInvalid, so it is 15, and the three lance warnings are
        /// 15 to 17.
        /// </summary>
        LanceWrnLoss,
        LanceWrnWLanRSSI,
        LanceWrnOrangeAgeing,
        LogError,
        AdsRuntimeError,
        ApplicationStartFailure,
        DdlPluginIpConflict,
        NoProbe,
        ProbeReleased,
        ProbeTypeChanged,
        /// <summary>
        /// The last member, LanceInsulationTooHigh, is 25.
        /// </summary>
        LanceInsulationTooHigh
    }
}
