/*
 * Keeps one wireless driver per serial port. A driver is created on first request, after powering
 * on the port's receiver box, and reused afterwards. Each driver gets a monitor whose thread,
 * every 10 seconds, rewrites the PAN id and random back-off into it, as long as no modules are
 * connected and hardware is not under external control. One lock guards the driver list.
 * DisposeDrivers stops the monitors, disposes the drivers and empties the list, so the next
 * GetDriver call creates new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Communication;
using Cynerix.iM2.Wireless.Driver;
using Cynerix.MultilabGlobal.Service.General.Argument;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    public class WirelessDriverManager
    {
        internal class WirelessDriverMonitor
        {
            public IWirelessDriver WirelessDriver { get; }
            public string PortName { get; }

            private readonly RandomBackOff _randomBackOff;
            /// <summary>
            /// Cleared by Stop; the thread sees the change only at its next loop check, after the
            /// current sleep.
            /// </summary>
            private bool _monitorPanId = true;

            public WirelessDriverMonitor(IWirelessDriver wirelessDriver, string portName, int panId,
                RandomBackOff randomBackOff)
            {
                _randomBackOff = randomBackOff;
                WirelessDriver = wirelessDriver;
                PortName = portName;
                // The thread is a foreground thread by default, so it keeps running, and keeps the
                // process alive, until Stop ends the loop.
                var t = new Thread(MonitorPanId);
                t.Start(panId);
            }

            public void Stop()
            {
                _monitorPanId = false;
            }

            private void MonitorPanId(object panId)
            {
                while (_monitorPanId)
                {
                    if (!AdsCommandWriter.HardwareInExternalControl && WirelessDriver.NumberOfConnectedModules == 0)
                    {
                        // Failures are ignored, so the settings are simply tried again on the next
                        // cycle.
                        try
                        {
                            // panId arrives boxed as an int, is unboxed, then cast to a byte.
                            WirelessDriver.NonVolatilePanId = (byte) (int) panId;
                            WirelessDriver.RandomBackOff = _randomBackOff;
                        }
                        catch (Exception)
                        {
                        }
                    }

                    Thread.Sleep(10000);
                }
            }
        }

        private readonly List<WirelessDriverMonitor> _drivers;
        private readonly object _lock = new object();

        public WirelessDriverManager()
        {
            _drivers = new List<WirelessDriverMonitor>();
        }

        public IWirelessDriver GetDriver(string portName, int panId)
        {
            lock (_lock)
            {
                // COM5 maps to power port 1; every other port name maps to port 2.
                int port = portName == "COM5" ? 1 : 2;

                // An existing driver is returned unchanged, and the panId argument is then unused,
                // so the PAN id from the first call stays in effect.
                WirelessDriverMonitor driver = _drivers.FirstOrDefault(d => d.PortName == portName);
                if (driver != null)
                {
                    return driver.WirelessDriver;
                }

                //Ensure serial port power is on
                WlSteelDriverManager.SetPowerWirelessBox(new MlgOperationArgumentEnableSerialPower {Port = port, State = true});

                IWirelessDriver wirelessDriver = null;
                try
                {
                    wirelessDriver = WirelessDriverFactory.Instance.GetDriver(new SerialSettings(portName));
                    // Fatal exceptions raised by the driver later are forwarded to the wireless
                    // logger.
                    wirelessDriver.FatalExceptionOccured += (e) => WirelessLogger.LogException(e);

                    // Creating the monitor starts its thread immediately with the PAN id passed
                    // here.
                    _drivers.Add(new WirelessDriverMonitor(wirelessDriver, portName, panId,
                        RandomBackOff.PacketTimes1));

                    return wirelessDriver;
                }
                catch (Exception e)
                {
                    // If creation fails, the box power stays on and nothing is added to the list,
                    // so a later call tries again.
                    WirelessLogger.LogException(e);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Only switches power off; registered drivers and monitors stay in the list until
        /// DisposeDrivers.
        /// </summary>
        public void PowerOffReceiverBox(string portName)
        {
            lock (_lock)
            {
                int port = portName == "COM5" ? 1 : 2;
                WlSteelDriverManager.SetPowerWirelessBox(new MlgOperationArgumentEnableSerialPower { Port = port, State = false });
            }
        }

        public bool HasDriver()
        {
            lock (_lock)
            {
                return _drivers.Any();
            }
        }

        public void DisposeDrivers()
        {
            lock (_lock)
            {
                foreach (WirelessDriverMonitor monitor in _drivers)
                {
                    monitor.Stop();
                    monitor.WirelessDriver.Dispose();
                }

                // Emptying the list lets later GetDriver calls create and power up fresh drivers.
                _drivers.Clear();
            }
        }
    }
}
