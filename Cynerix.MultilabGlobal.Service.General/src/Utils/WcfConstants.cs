using System;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// Timeouts of the long running service operations; ordinary calls keep the binding's default
    /// of one minute. Deleting settings also bounds its SQL command to this time less 10 seconds.
    /// </summary>
    public static class WcfConstants
    {
        public static readonly TimeSpan OperationExport = TimeSpan.FromMinutes(10);
        public static readonly TimeSpan OperationDeleteSettings = TimeSpan.FromMinutes(10);
        public static readonly TimeSpan OperationTimeoutDownloadLogFiles = TimeSpan.FromMinutes(10);
        public static readonly TimeSpan OperationTimeoutDownloadMsi = TimeSpan.FromMinutes(10);
        public static readonly TimeSpan OperationWirelessFirmwareUpdate = TimeSpan.FromMinutes(10);
        public static readonly TimeSpan OperationHardwareTest = TimeSpan.FromMinutes(5);
        public static readonly TimeSpan OperationAdvancedLanceCheck = TimeSpan.FromMinutes(5);
        public static readonly TimeSpan OperationActivateSet = TimeSpan.FromMinutes(5);
    }
}
