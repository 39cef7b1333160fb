/*
 * Reads a 6-byte net ID and a port from ADS port 301, uses them to read a slave state, and starts
 * a firmware update only when that state is below 303. The update is driven through variables on
 * ADS port 801: the path of a firmware file next to the running assembly, the net ID as dotted
 * text, then a start flag. The thread then polls until the update reports finished. Any exception
 * is logged and swallowed, and the start flag is cleared on every exit.
 */
using Cynerix.MultilabGlobal.Ads;
using Cynerix.iM2.Logging;
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    public class WiredFirmwareUpdater
    {
        private const string _latestFirmwareLocation = "\\Firmware\\Wired\\ECATFW__app.efw";

        public void UpdateFirmware()
        {
            try
            {
                // The net ID and the port come from the same index group, at offsets 0 and 6, and
                // are then used as the address for the state read.
                var netId = (byte[])AdsManager.ReadAny(301, 61472L, 0L, typeof(byte[]), 6);
                var port = (ushort)AdsManager.ReadAny(301, 61472L, 6L, typeof(ushort));
                var slaveState = (ushort)AdsManager.ReadAny(netId, port, 62210L, 536870914L, typeof(ushort));

                if (slaveState < 303)
                {
                    var firmwareLocation =
                        $"{Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)}{_latestFirmwareLocation}";

                    AdsManager.WriteAny(801, ".IN_FIRMWARE_FILE", firmwareLocation, 500);

                    var netIdToWrite = string.Empty;
                    // This loop needs netId to hold at least 6 bytes. For bytes {5,1,2,3,1,1} it
                    // builds "5.1.2.3.1.1.", and the Substring below drops the trailing dot.
                    for (var i = 0; i < 6; i++)
                    {
                        netIdToWrite = netIdToWrite + netId[i] + ".";
                    }
                    netIdToWrite = netIdToWrite.Substring(0, netIdToWrite.Length - 1);

                    AdsManager.WriteAny(801, ".IN_AMS_NET_ID", netIdToWrite, 23);

                    AdsManager.WriteAny(801, ".IN_START_UPDATE", true);

                    // Blocks the calling thread, checking every 100 ms until the flag reads false.
                    while ((bool)AdsManager.ReadAny(801, ".OUT_IS_UPDATING", typeof(bool)))
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            catch (Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, "Update wired firmware");
            }
            finally
            {
                // Runs whether the update was skipped, completed or threw, so the start flag never
                // stays set.
                AdsManager.WriteAny(801, ".IN_START_UPDATE", false);
            }
        }
    }
}
