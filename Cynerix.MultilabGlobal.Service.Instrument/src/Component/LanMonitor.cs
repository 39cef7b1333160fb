/*
 * Runs two background loops that each poll every ten seconds. One refreshes the instrument's LAN
 * settings from the adapter manager. The other reads a 16-bit terminal status over ADS from the
 * master device and, when that status changes while DHCP is on, renews or releases the EtherCAT
 * adapter's address. StartMonitoringEthernetSwitches sets the master net id and offset before its
 * loop starts. The terminal loop also depends on the LANSettings that the adapter loop keeps
 * current, and both loops check the shared IsMonitoring flag before each pass.
 */
using System;
using System.Linq;
using System.Threading;

using Cynerix.MultilabGlobal.Ads;
using HardwareTestResults = Cynerix.MultilabGlobal.Service.General.DataEntities.HardwareTestResults;
using Cynerix.MultilabGlobal.Service.General.Hardware;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    public class LanMonitor
    {
        /// <summary>
        /// Single shared instance, created through the nested class the first time this property is
        /// read.
        /// </summary>
        public static LanMonitor Instance
        {
            get { return Nested.factory; }
        }
        /// <summary>
        /// Last status seen. Because it starts at 1, a first reading of 1 does nothing, while a
        /// first reading of 0 triggers a renew.
        /// </summary>
        private ushort _currentStatus = 1;
        private int _offset = -1;
        private byte[] _masterNetId;
        public bool IsMonitoring = true;

        public void StartMonitoringAdapters()
        {
            // Errors other than a thread abort are swallowed, so one failed pass does not end the
            // loop. The sleep in finally runs after every pass, including on the abort break.
            new Thread(() =>
            {
                while (IsMonitoring)
                {
                    try
                    {
                        MonitorAdapters();
                    }
                    catch (Exception exception)
                    {
                        if (exception is ThreadAbortException)
                            break;
                    }
                    finally
                    {
                        Thread.Sleep(10000);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void StartMonitoringEthernetSwitches()
        {
            // read master address from server
            _masterNetId =
               (byte[])AdsManager.ReadAny(301, 0xF050, 16, typeof(byte[]), new[] { 6 });

            // read offset
            if (BitConverter.IsLittleEndian)
            {
                // Each branch hands BitConverter the bytes in the host's order, so both produce
                // the same integer, 0xF1000001.
                _offset = BitConverter.ToInt32(new byte[4] { 0x01, 0x00, 0x00, 0xF1 }, 0);
            }
            else
            {
                _offset = BitConverter.ToInt32(new byte[4] { 0xF1, 0x00, 0x00, 0x01 }, 0);
            }

            new Thread(() =>
            {
                while (IsMonitoring)
                {
                    try
                    {
                        MonitorTerminals();
                    }
                    catch (Exception exception)
                    {
                        if (exception is ThreadAbortException)
                            break;
                    }
                    finally
                    {
                        Thread.Sleep(10000);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        void MonitorAdapters()
        {
            Instrument.Instrument.Instance.LANSettings = LanNetworkAdapterManager.GetLANSettings();
        }

        void MonitorTerminals()
        {
            // Takes the first operational EthercatAdapter or ETHERNET_0 component from the latest
            // hardware test results. Its component type value is also cast to int and passed as
            // the ADS port in the read below.
            HardwareComponent ekTestResult = HardwareTestResults.GetLatestTestResults().Components.FindAll(c => ((c.HardwareComponentType == HardwareComponentType.EthercatAdapter || c.HardwareComponentType == HardwareComponentType.ETHERNET_0)
                                                                                                                   && c.OperationalState == OperationalState.Operational)).FirstOrDefault();

            // With no matching component, no LAN settings or DHCP off, nothing is read and
            // _currentStatus keeps its previous value.
            if (ekTestResult != null && Instrument.Instrument.Instance.LANSettings != null && Instrument.Instrument.Instance.LANSettings.UseDHCP)
            {
                var state = (ushort)AdsManager.ReadAny(_masterNetId, (int)ekTestResult.HardwareComponentType, 0xF302, _offset, typeof(ushort));
                if (_currentStatus != state)
                {
                    TerminalStatusChanged(state);
                }
                _currentStatus = state;
            }
        }

        /// <summary>
        /// Status 0 renews the EtherCAT adapter and status 1 releases it. Any other value does
        /// nothing here, but MonitorTerminals still stores it as the current status.
        /// </summary>
        void TerminalStatusChanged(ushort status)
        {
            
            if (status == 0)
            {
                //call ipconfig /renew
                LanNetworkAdapterManager.IpConfig("/renew EtherCAT");
            }
            else if (status == 1)
            {
                //call ipconfig /release
                LanNetworkAdapterManager.IpConfig("/release EtherCAT");
            }
        }

        public void StopMonitoring()
        {
            // Both loops exit at their next check of the flag, which can be up to ten seconds
            // later because of the sleep.
            IsMonitoring = false;
        }

        class Nested
        {
            internal static readonly LanMonitor factory = new LanMonitor();
        }
    }
}
