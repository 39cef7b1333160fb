using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.iM2.General.Utils;
using Timeout = Cynerix.MultilabGlobal.Service.General.Utils.Timeout;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    #region Namespace WlSteelDriverManager

    /// <summary>
    /// Wireless  Level 1 drv management for all different running modes
    /// not only tc proxy start/stop with ads comm check
    /// </summary>
    public static class WlSteelDriverManager
    {

        /// <summary>
        /// Internal stop server with given portNo
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="portNumber"></param>
        public static void CMD_ShutDownWireless(MlgOperationArgumentAdsState arg, int portNumber)
        {
            AdsManager.WriteControl(portNumber, (short)arg.AdsState, arg.DeviceState);
        }

        /// <summary>
        /// Reads the current wireless state
        /// </summary>
        /// <param name="portNumber"></param>
        /// <returns></returns>
        public static StateInfo CMD_ReadState(int portNumber)
        {
            return AdsManager.ReadState(portNumber);
        }

        public static bool DriverOK(int portNumber)
        {
            try
            {
                var stateInfo = CMD_ReadState(portNumber);
                // Both conditions must hold: the driver is only counted as running when its device
                // state is 1 and the ADS state is Run.
                if ((stateInfo.deviceState == 1) && (stateInfo.adsState == AdsState.Run))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {

                MlgLogger.Instance.WriteLogEntryAssync(ex, " DriverOK() ", TraceEventType.Error, PriorityFilter.DriverMgmt);
            }
            
            return false;
        }

        /// <summary>
        /// Method for switching power on cradle slot
        /// </summary>
        /// <param name="arg"></param>
        public static void SetPowerWirelessBox(MlgOperationArgumentEnableSerialPower arg)
        {
            //see if customer is using software - enable power (using ADS command) and that we are connected to PLC
            bool connectedToSys = ConfigurationFile.readBool("ConnectDAQ", false);
            // Power is only switched when ConnectDAQ is set in the configuration; otherwise the
            // call does nothing.
            if (connectedToSys)
            {
                try
                {
                    // Ports other than 1 and 2 are ignored without a log entry.
                    if (arg.Port == 1)
                        AdsManager.WriteAny((int)AdsPort.TCProcessImage, "Internal Automation.Outputs.SerialPower1", arg.State); //port 1 @ location1
                    else if (arg.Port == 2)
                        AdsManager.WriteAny((int)AdsPort.TCProcessImage, "Internal Automation.Outputs.SerialPower2", arg.State);
                }
                catch (Exception ex)
                {
                    MlgLogger.Instance.WriteLogEntryAssync(ex, "Could not switch receiver box power", System.Diagnostics.TraceEventType.Error, PriorityFilter.DriverMgmt);
                }

            }
        }
        /// <summary>
        /// Starts the wireless steel server on a given port number
        /// </summary>
        /// <param name="runningMode"></param>
        /// <param name="portNumber"></param>
        public static void StartServer(RunMode runningMode, int portNumber)
        {
            try
            {
                // start wlsteeldrv with output redirection
                var startInfo = new ProcessStartInfo();
                // parameter portNumber to select the server port number for connection
                startInfo.Arguments = "-p:" + portNumber.ToString();
                //runningmode to select special server (simulator or driver)

                if (runningMode== RunMode.RunningMode)
                {
                    startInfo.CreateNoWindow = true;
                    startInfo.ErrorDialog = false;
                    startInfo.RedirectStandardError = true;
                    startInfo.RedirectStandardInput = true;
                    startInfo.RedirectStandardOutput = true;
                    startInfo.UseShellExecute = false;
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    startInfo.FileName = @"C:\MLG\SERVICE\WIRELESSSTEELDRIVER\wlsteeldrv.exe";
                }
                else if (runningMode == RunMode.SimulatorMode)
                {
                    // In simulation the other start options keep their defaults, so the simulator
                    // is started with a visible window and without redirected streams.
                    startInfo.FileName = @"C:\MLG\SERVICE\WIRELESSSIMULATOR\wsteeltcl.exe";
                }

                var process = new Process
                {
                    StartInfo = startInfo
                };
                // start driver
                process.Start();
                if (startInfo.RedirectStandardOutput)
                {
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                }
                // wait for valid driver communication over ADS
                var timeout = new Timeout(30);
                int waitingCounter = 0;

                // DriverOK swallows read failures and reports false, so a driver whose ADS port is
                // not up yet simply keeps this loop polling until the 30 second timeout throws.
                while (!DriverOK(portNumber))
                {
                    MlgLogger.Instance.WriteLogEntryAssync($"Checking driver state try {waitingCounter.ToString()}", CategorySource.General, TraceEventType.Information, PriorityFilter.DriverMgmt);
                    waitingCounter += 1;

                    if (timeout.Elapsed)
                    {
                        throw new IOException("wlsteeldrv still not running after 30 seconds of wait");
                    }
                    // if not try to wait until valid
                    Thread.Sleep(50);
                }

                // create needed persistent client object if driver is running
                AdsManager.CreateBeckhoffClientChannel(portNumber);
            }
            catch (Exception ex)
            {
                // The failure is logged and rethrown, so the caller still sees why the start
                // failed; the client channel is never created in that case.
                MlgLogger.Instance.WriteLogEntryAssync(ex, "wlsteeldrv cannot be started:", TraceEventType.Information, PriorityFilter.DriverMgmt);
                throw;
            }
        }

        /// <summary>
        /// Stops the wireless steel server on a given port number
        /// </summary>
        /// <param name="portNumber"></param>
        public static void StopServer(int portNumber)
        {
            try
            {
                // issue shutdown command through ADS first
                CMD_ShutDownWireless(new MlgOperationArgumentAdsState() {AdsState=AdsState.Reset, DeviceState=1}, portNumber);

            }
            catch (Exception ex)
            {
                // dont care if not running
                MlgLogger.Instance.WriteLogEntryAssync(ex, "Wireless client failure stopping server, no wireless module running:", TraceEventType.Information, PriorityFilter.DriverMgmt);

            }
            // check state again if adsdll has been shutdown correctly
            int waitingCounter = 0;
            var timeout = new Timeout(10);
            // The loop also waits for the wlsteeldrv process itself to disappear, because the ADS
            // state can drop before the process has exited.
            while (DriverOK(portNumber) || Process.GetProcessesByName("wlsteeldrv").Length != 0)
            {
                //wait >> until state changed when ADS shutdown was successfull
                MlgLogger.Instance.WriteLogEntryAssync($"Checking driver state try {waitingCounter.ToString()}", CategorySource.General, TraceEventType.Information, PriorityFilter.DriverMgmt);
                waitingCounter += 1;

                if (timeout.Elapsed == true)
                {
                    MlgLogger.Instance.WriteLogEntryAssync("wlsteeldrv still running after 10 seconds of wait, not expected", CategorySource.Wireless, TraceEventType.Information, PriorityFilter.WirelessTerminal);
                    // After 10 seconds the stop goes on anyway, so a driver that refuses to exit
                    // does not block StopServer.
                    break;
                }
                Thread.Sleep(500);
            }
            // close persistent ADS Client
            AdsManager.CloseClientConnection(portNumber);
        }
    }
    #endregion
}
