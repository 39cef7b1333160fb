/*
 * Reads and changes the host's two network adapters, one serving the ordinary LAN and one the
 * realtime (EtherCAT) link. Which Windows adapter name plays which role comes from
 * LanIsAvailableThroughEtherCATAdapter, which inspects the latest hardware test results; when it
 * returns true the two names swap. GetLANSettings looks both adapters up through LanManager, turns
 * their addresses into 64-bit numbers and stores the result on the Instrument singleton.
 * SetLANSettings reconfigures both adapters through ConfigureLANSettings and then rereads them.
 * Both public entry points lock on the class type, and every role lookup rereads the test results
 * after at least a one-second pause.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using Cynerix.iM2.Utils;
using Cynerix.MultilabGlobal.Service.General;
using HardwareTestResults = Cynerix.MultilabGlobal.Service.General.DataEntities.HardwareTestResults;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using Cynerix.MultilabGlobal.Service.General.LAN;
using Cynerix.MultilabGlobal.Service.Instrument.Instrument;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    /// <summary>
    /// This class can be used to change the network settings of the Windows host system.
    /// </summary>
    public static class LanNetworkAdapterManager
    {
        
        /// <summary>
        /// Returns the name of the adapter representing LAN.
        /// </summary>
        /// <returns></returns>
        internal static string GetLanAdapterName()
        {
            // When the check is true, the LAN role is served by the adapter named "EtherCAT".
            if (LanIsAvailableThroughEtherCATAdapter())
            {
                return "EtherCAT";
            }

            return "LAN";
        }

        /// <summary>
        /// Returns the name of the adapter representing the EtherCAT connection
        /// </summary>
        /// <returns></returns>
        internal static string GetRealtimeAdapterName()
        {
            // Mirror of GetLanAdapterName, but it runs the check again on its own, so each name
            // lookup pays the check's delay separately.
            if (LanIsAvailableThroughEtherCATAdapter())
            {
                return "LAN";
            }

            return "EtherCAT";
        }

        /// <summary>
        /// Returns true when the latest test results list an installed EthercatAdapter component
        /// or, failing that, an installed LanAdapter component. It returns false when the results
        /// or their component list are null. One call takes at least one second, and about seven if
        /// the first read throws.
        /// </summary>
        internal static bool LanIsAvailableThroughEtherCATAdapter()
        {
            bool retVal = false;
            HardwareTestResults testResult = null;
            try
            {
                // This fixed pause runs before every read, so each call here, and each name
                // lookup, costs at least a second.
                Thread.Sleep(1000);

                testResult = HardwareTestResults.GetLatestTestResults();
            }
            catch(Exception)
            {
                MlgLogger.Instance.WriteLogEntryAssync(" ** -GetLatestTestResults- ** ", CategorySource.Instrument, TraceEventType.Error, PriorityFilter.Error);

                // The first failure is logged, then the read is retried once after six seconds; an
                // exception from the retry is not caught and reaches the caller.
                Thread.Sleep(6000);

                testResult = HardwareTestResults.GetLatestTestResults();
            }

            if (testResult != null && testResult.Components != null)
            {
                //Since the component with LanAdapter type is not introduced when this code is merged,
                //for this moment if the component with the following Celox v2 component type (EtherCAT) is
                //installed, then the component should be used.
                HardwareComponent item = testResult.Components.FirstOrDefault(element => element.HardwareComponentType == HardwareComponentType.EthercatAdapter);
                if (item != null)
                {
                    // A component that is listed but not Installed leaves retVal false, so the
                    // LanAdapter lookup below still runs.
                    retVal = item.InstallState == InstallState.Installed;
                }

                if (!retVal)
                {
                    // Reached only when no EthercatAdapter component is installed; an installed
                    // LanAdapter component gives the same true result.
                    item = testResult.Components.FirstOrDefault(element => element.HardwareComponentType == HardwareComponentType.LanAdapter);
                    if (item != null)
                    {
                        retVal = item.InstallState == InstallState.Installed;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Runs ipconfig with the given command line argument.
        /// The responses of ipconfig are written to the log.
        /// </summary>
        /// <param name="argument">The command line argument</param>
        internal static void IpConfig(string argument)
        {
            // Output is redirected and no window is created, so the only trace of the run is what
            // this method logs.
            System.Diagnostics.Process pProcess = new System.Diagnostics.Process();
            pProcess.StartInfo = new System.Diagnostics.ProcessStartInfo("ipconfig");
            pProcess.StartInfo.Arguments = argument;
            pProcess.StartInfo.UseShellExecute = false;
            pProcess.StartInfo.CreateNoWindow = true;
            pProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            pProcess.StartInfo.RedirectStandardError = true;
            pProcess.StartInfo.RedirectStandardOutput = true;
            pProcess.StartInfo.Verb = "runas";
            pProcess.Start();

            string strOutput = null;

            // Standard output is read line by line until the process closes it, and each line is
            // logged as it arrives.
            while ((strOutput = pProcess.StandardOutput.ReadLine()) != null)
            {
                MlgLogger.Instance.WriteLogEntryAssync("Setting IP response: " + strOutput, CategorySource.SocketClient, TraceEventType.Information, PriorityFilter.Status);
            }

            // Standard error is read only after standard output has ended, then the method waits
            // for the process to exit.
            string strError = pProcess.StandardError.ReadToEnd();
            pProcess.WaitForExit();
            int exitCode = pProcess.ExitCode;
            // A nonzero exit code is raised as a Win32Exception that carries the error text as its
            // message.
            if (exitCode != 0)
            {
                throw new Win32Exception(exitCode, strError);
            }
        }

        /// <summary>
        /// Gets the LAN settings
        /// </summary>
        /// <returns>LanSettings object</returns>
        public static LANSettings GetLANSettings()
        {
            LANSettings settings = new LANSettings();
            // SetLANSettings takes the same lock and calls this method while holding it; C# locks
            // are reentrant, so that nested call does not block.
            lock (typeof(LanNetworkAdapterManager))
            {
                try
                {
                    string lanAdapterName = GetLanAdapterName();
                    string realTimeAdapterName = GetRealtimeAdapterName();

                    List<AdapterInfo> adapterList = LanManager.GetAdapters();

                    AdapterInfo adapterInfo = adapterList.FirstOrDefault(item => item.Name == lanAdapterName);
                    AdapterInfo adapterInfoRealTime = adapterList.FirstOrDefault(item => item.Name == realTimeAdapterName);

                    // Each of the four checks below throws into the catch further down, so a
                    // missing adapter or an unknown DHCP state makes the whole result null.
                    if (adapterInfo == null)
                    {
                        throw new InvalidOperationException("Network adapter could not be found: " + lanAdapterName);
                    }
                    if (adapterInfoRealTime == null)
                    {
                        throw new InvalidOperationException("Network adapter could not be found: " + realTimeAdapterName);
                    }
                    if (!adapterInfo.DhcpEnabled.HasValue)
                    {
                        throw new InvalidOperationException("Unable to determine DHCP enabled: " + lanAdapterName);
                    }
                    if (!adapterInfoRealTime.DhcpEnabled.HasValue)
                    {
                        throw new InvalidOperationException("Unable to determine DHCP enabled: " + realTimeAdapterName);
                    }

                    settings.LanAdapterName = lanAdapterName;
                    settings.UseDHCP = adapterInfo.DhcpEnabled.Value;
                    // Empty address strings are stored as 0, so an adapter with no address reports
                    // IPAddress 0 rather than failing.
                    settings.IPAddress = GetIpAsInt64(adapterInfo.IpAddress);
                    settings.Gateway = GetIpAsInt64(adapterInfo.DefaultGateway);
                    settings.Subnet = GetIpAsInt64(adapterInfo.SubnetMask);

                    settings.RealtimeAdapterName = realTimeAdapterName;
                    settings.RealtimeUseDHCP = adapterInfoRealTime.DhcpEnabled.Value;
                    settings.RealtimeIPAddress = GetIpAsInt64(adapterInfoRealTime.IpAddress);
                    settings.RealtimeGateway = GetIpAsInt64(adapterInfoRealTime.DefaultGateway);
                    settings.RealtimeSubnet = GetIpAsInt64(adapterInfoRealTime.SubnetMask);
                    // This runs the adapter check a third time, adding at least one more second to
                    // the call.
                    settings.LanIsAvailableThroughEtherCATAdapter = LanIsAvailableThroughEtherCATAdapter();
                }
                catch (Exception exc)
                {
                    // The failure is logged only while connected to the DAQ and with no debugger
                    // attached; otherwise it is swallowed silently.
                    if (Cynerix.MultilabGlobal.Service.Instrument.Instrument.Instrument.Instance.IsConnectedToDAQ && !Debugger.IsAttached)
                        MlgLogger.Instance.WriteLogEntryAssync(exc, "GetLANSettings() failed: " + exc.Message + Environment.NewLine + exc.StackTrace, TraceEventType.Error, PriorityFilter.Error);
                    settings = null;
                }
                // The Instrument's LANSettings is overwritten even when settings is null after a
                // failure.
                Cynerix.MultilabGlobal.Service.Instrument.Instrument.Instrument.Instance.LANSettings = settings;
            }
            return settings;
        }
        
       

        /// <summary>
        /// Null or empty text gives 0. Any other text goes through IPAddress.Parse, which throws
        /// FormatException on malformed input; in GetLANSettings that lands in its catch.
        /// </summary>
        private static long GetIpAsInt64(string addressS)
        {
            if (string.IsNullOrEmpty(addressS))
            {
                return 0;
            }
            return GetIpAsInt64(IPAddress.Parse(addressS));
        }

        private static long GetIpAsInt64(IPAddress address)
        {
            try
            {
                return address.Address;
            }
            catch
            {
                return BitConverter.ToInt64(address.GetAddressBytes(), 0);
            }
        }

        /// <summary>
        /// Sets the LAN settings
        /// </summary>
        /// <param name="settings">The LAN settings to set.</param>
        /// <returns>True, if successful</returns>
        public static bool SetLANSettings(LANSettings settings)
        {
            // The return value reflects only ConfigureLANSettings; a failed reread below does not
            // change it.
            bool retVal = false;
            lock (typeof(LanNetworkAdapterManager))
            {
                retVal = ConfigureLANSettings(settings);

                // GetLANSettings already stores its result on the Instrument, so this assignment
                // writes the same value a second time.
                Cynerix.MultilabGlobal.Service.Instrument.Instrument.Instrument.Instance.LANSettings = GetLANSettings();
            }
            return retVal;
        }

        /// <summary>
        /// Takes no lock of its own. Any exception makes it return false, and by then both adapters
        /// may already have been switched to DHCP.
        /// </summary>
        internal static bool ConfigureLANSettings(LANSettings settings)
        {
            try
            {
                string lanAdapterName = GetLanAdapterName();
                string realTimeAdapterName = GetRealtimeAdapterName();
                List<AdapterInfo> adapterList = LanManager.GetAdapters();

                AdapterInfo adapterInfo = adapterList.FirstOrDefault(item => item.Name == lanAdapterName);
                AdapterInfo adapterInfoRealTime = adapterList.FirstOrDefault(item => item.Name == realTimeAdapterName);

                if (adapterInfo == null)
                {
                    throw new InvalidOperationException("Network adapter could not be found: " + lanAdapterName);
                }
                if (adapterInfoRealTime == null)
                {
                    throw new InvalidOperationException("Network adapter could not be found: " + realTimeAdapterName);
                }

                // first configure the DHCP LAN settings 
                MlgLogger.Instance.WriteLogEntryAssync("Configuring LAN as DHCP", CategorySource.SocketClient, TraceEventType.Information, PriorityFilter.Status);
                // Both adapters are always reset to DHCP first, whatever the settings ask; static
                // addresses are applied afterwards only where DHCP is off.
                LanManager.ConfigureDHCP(adapterInfo);
                MlgLogger.Instance.WriteLogEntryAssync("Configuring RT LAN as DHCP", CategorySource.SocketClient, TraceEventType.Information, PriorityFilter.Status);
                LanManager.ConfigureDHCP(adapterInfoRealTime);
                // second adjust the specific LAN settings, if needed
                if (!settings.UseDHCP)
                {
                    MlgLogger.Instance.WriteLogEntryAssync("Get current RT LAN IP to compare", CategorySource.SocketClient, TraceEventType.Information, PriorityFilter.Status);
                    // The value comes from the AdapterInfo fetched before the DHCP reset, and it
                    // is compared so that the LAN never gets the realtime adapter's address.
                    string currentIp = adapterInfoRealTime.IpAddress;
                    if(!String.IsNullOrEmpty(currentIp))
                    {
                        IPAddress requestedLanIpAddress = new IPAddress(new byte[] { settings.FirstAddressBlock, settings.SecondAddressBlock, settings.ThirdAddressBlock, settings.LastAddressBlock });
                        if(requestedLanIpAddress.ToString() == currentIp)
                        {
                            throw new InvalidOperationException("Current RT LAN IP is the same as requested LAN IP => not possible");
                        }
                    }
                    MlgLogger.Instance.WriteLogEntryAssync("Configuring static LAN", CategorySource.SocketClient, TraceEventType.Information, PriorityFilter.Status);
                    // A LAN gateway is built only when settings.Gateway is not null, and then all
                    // four LAN gateway blocks must hold values, since reading Value from an empty
                    // nullable throws.
                    LanManager.ConfigureFixedIP(adapterInfo, new IPAddress(new byte[] { settings.FirstAddressBlock, settings.SecondAddressBlock, settings.ThirdAddressBlock, settings.LastAddressBlock }), settings.Gateway == null ? null : new IPAddress(new byte[] { settings.FirstGatewayBlock.Value, settings.SecondGatewayBlock.Value, settings.ThirdGatewayBlock.Value, settings.LastGatewayBlock.Value }), new IPAddress(new byte[] { settings.FirstSubnetBlock, settings.SecondSubnetBlock, settings.ThirdSubnetBlock, settings.LastSubnetBlock }), false);
                }
                // Same order as for the LAN: the requested realtime address is compared with the
                // LAN adapter's address before any static setting is applied.
                if (!settings.RealtimeUseDHCP)
                {
                    MlgLogger.Instance.WriteLogEntryAssync("Get current LAN IP to compare", CategorySource.SocketClient, TraceEventType.Information, PriorityFilter.Status);
                    string currentIp = adapterInfo.IpAddress;
                    if (!String.IsNullOrEmpty(currentIp))
                    {
                        IPAddress requestedRtLanIpAddress = new IPAddress(new byte[] { settings.RealtimeFirstAddressBlock, settings.RealtimeSecondAddressBlock, settings.RealtimeThirdAddressBlock, settings.RealtimeLastAddressBlock });
                        if (requestedRtLanIpAddress.ToString() == currentIp)
                        {
                            throw new InvalidOperationException("Current LAN IP is the same as requested RT LAN IP => not possible");
                        }
                    }
                    MlgLogger.Instance.WriteLogEntryAssync("Configuring static RT LAN", CategorySource.SocketClient, TraceEventType.Information, PriorityFilter.Status);
                    IPAddress ipAddress = null;
                    // The realtime gateway is passed only when all four blocks are set; otherwise
                    // null goes to ConfigureFixedIP.
                    if (settings.RealtimeFirstGatewayBlock != null && settings.RealtimeSecondGatewayBlock != null && settings.RealtimeThirdGatewayBlock != null && settings.RealtimeLastGatewayBlock != null)
                    {
                        ipAddress = new IPAddress(new byte[] { settings.RealtimeFirstGatewayBlock.Value, settings.RealtimeSecondGatewayBlock.Value, settings.RealtimeThirdGatewayBlock.Value, settings.RealtimeLastGatewayBlock.Value });
                    }
                    LanManager.ConfigureFixedIP(adapterInfoRealTime, new IPAddress(new byte[] { settings.RealtimeFirstAddressBlock, settings.RealtimeSecondAddressBlock, settings.RealtimeThirdAddressBlock, settings.RealtimeLastAddressBlock }), ipAddress, new IPAddress(new byte[] { settings.RealtimeFirstSubnetBlock, settings.RealtimeSecondSubnetBlock, settings.RealtimeThirdSubnetBlock, settings.RealtimeLastSubnetBlock }), false);
                }

                // Was successful
                Thread.Sleep(2000);
            }
            catch (Exception exc)
            {
                // Failures are logged at Information level under SocketClient, not as errors.
                MlgLogger.Instance.WriteLogEntryAssync("Failure configuring lan: " + exc.Message + Environment.NewLine + exc.StackTrace, CategorySource.SocketClient, TraceEventType.Information, PriorityFilter.Status);
                return false;
            }            
            // Reached only after both adapters are configured and the two-second pause has
            // elapsed.
            return true;
        }
    }
}
