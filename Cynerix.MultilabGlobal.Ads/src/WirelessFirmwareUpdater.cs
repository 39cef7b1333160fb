/*
 * Runs wireless firmware updates and recoveries through FirmwareUpdateLib, using LatestVersion.efw
 * under the executing assembly's directory. Each run creates an updater on an ADS port, subscribes
 * updater_Status and starts the operation. It then blocks the caller by polling _isFinished, which
 * the status callback sets once a non-busy status arrives. The callback also records a result key
 * and appends every status message to _logger; both are logged when the run ends, and the key is
 * returned. Runs on one instance share these fields, so they must not overlap.
 */
using Cynerix.iM2.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using static FirmwareUpdateLib.FirmwareUpdater;

namespace Cynerix.MultilabGlobal.Ads
{
    public class WirelessFirmwareUpdater
    {
        private const string _latestFirmwareLocation = @"\Firmware\Wireless\LatestVersion.efw";
        private StringBuilder _logger = new StringBuilder();

        private string _returnKey = string.Empty;

        /// <summary>
        /// Volatile, so the polling loops see the write made by updater_Status rather than a cached
        /// false.
        /// </summary>
        private volatile bool _isFinished;

        public string UpdateModule(int AdsPort, int indexGroup)
        {
            // Reset so a reused instance does not return at once after an earlier run.
            _isFinished = false;
            FirmwareUpdateLib.FirmwareUpdater updater = new FirmwareUpdateLib.FirmwareUpdater(AdsPort, true);
            updater.MinBatteryLevel = 20;
            updater.MinRSSI = 20;
            updater.NrOfRetriesOnNacks = 2;
            updater.ProgressStepPct = 5;
            updater.Status += new status(updater_Status);
            // The path is the assembly directory with the backslash-prefixed relative path
            // appended; indexGroup is passed straight to the library.
            updater.updateModule(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).ToString() + _latestFirmwareLocation, indexGroup);

            // Waits in 100 ms steps with no time limit and continues only after updater_Status
            // reports a non-busy status.
            while (!_isFinished)
            {
                Thread.Sleep(100);
            }
            MlgLogger.Instance.WriteLogEntryAssync($"Wireless firmware update ended with state {_returnKey}{Environment.NewLine} LOG: {Environment.NewLine}{_logger.ToString()}", CategorySource.Device, TraceEventType.Information, PriorityFilter.HighestPriority);
            updater.Dispose();
            return _returnKey;
        }

        public string RecoverModule()
        {
            // Tries port 27000 first and uses 27001 only when the first run did not end with the
            // success key; the second run's result reaches the caller through _returnKey.
            if (!RecoverModule(27000))
                RecoverModule(27001); // Backup port

            MlgLogger.Instance.WriteLogEntryAssync($"Wireless firmware recover ended with state {_returnKey}{Environment.NewLine} LOG: {Environment.NewLine}{_logger.ToString()}", CategorySource.Device, TraceEventType.Information, PriorityFilter.HighestPriority);
            return _returnKey;
        }

        private bool RecoverModule(int adsPort)
        {
            _isFinished = false;
            FirmwareUpdateLib.FirmwareUpdater updater = new FirmwareUpdateLib.FirmwareUpdater(adsPort, true);
            updater.MinBatteryLevel = 20;
            updater.MinRSSI = 20;
            // Recovery allows five retries on NACKs, against two for an update.
            updater.NrOfRetriesOnNacks = 5;
            updater.ProgressStepPct = 5;
            updater.Status += new status(updater_Status);

            updater.recoverModule(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).ToString() + _latestFirmwareLocation);
            while (!_isFinished)
            {
                Thread.Sleep(100);
            }
            updater.Dispose();

            // After each recovery attempt, eight zero bytes are written to index group 0x4, offset
            // 0, on the same port.
            byte[] bytes = BitConverter.GetBytes((ulong)0);
            AdsManager.WriteAny(adsPort, 0x4, 0, bytes);

            // Success depends on this exact string matching the one set in updater_Status.
            return _returnKey == "WirelessUpdateSucces";
        }

        private void updater_Status(StatusInfo statusInfo)
        {
            // Any status other than BUZY ends the wait: the listed codes set the error key, END_OK
            // sets the success key, and any other code leaves _returnKey as an earlier run set it.
            if (statusInfo.result != StatusCode.BUZY)
            {
                switch (statusInfo.result)
                {
                    case StatusCode.SETUP_CHANNEL_SUCCESS:
                    case StatusCode.END_NOK_TIMEOUT:
                    case StatusCode.END_NOK_NON_UNIQUE:
                    case StatusCode.END_NOK_ERROR:
                    case StatusCode.END_NOK_CANCELED:
                    case StatusCode.END_NOK_INVALID_DEVICE:
                    case StatusCode.END_NOK_INVALID_STATE:
                        _returnKey = "WirelessUpdateError";
                        break;
                    case StatusCode.END_OK:
                        _returnKey = "WirelessUpdateSucces";
                        break;
                }
                _isFinished = true;
            }
            // Every message, busy ones included, is appended to the log text.
            _logger.AppendLine(statusInfo.message);
        }
    }
}
