using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Communication;
using Cynerix.iM2.Wireless.CommandParser.Command;
using System.Collections.Generic;

namespace Cynerix.iM2.Wireless.Driver
{
    /// <summary>
    /// Single process-wide instance that caches one driver per port name. Instance has no lock, so
    /// the first access should come from one thread.
    /// </summary>
    public sealed class WirelessDriverFactory
    {
        private static WirelessDriverFactory _instance;

        private Dictionary<string, WirelessDriver> _cachedDrivers = new Dictionary<string, WirelessDriver>();

        // This class internally caches instances that target one COM port. invoking 
        // this function will trigger black magic to search the port, so it should be called only once
        // as the driver requires exclusive access to the port anyway.
        //
        // Modification: Changed driver to be usable as a singleton
        public static WirelessDriverFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WirelessDriverFactory();
                }

                return _instance;
            }
        }

        private WirelessDriverFactory()
        {
        }
        
        /// <summary>
        /// Tries each serial port in turn and returns a cached live driver or the first new driver
        /// whose PAN ID read succeeds. Ports that fail are disposed and skipped. Throws when no
        /// port answers.
        /// </summary>
        public IWirelessDriver GetDriver()
        {
            WirelessLogger.LogMessage("Searching for the COM port that is connected to the receiver box.");
            IWirelessDriver driver = null;
            foreach (string port in System.IO.Ports.SerialPort.GetPortNames())
            {
                try
                {
                    // NOTE: Because the driver now is a singleton we only keep instances that
                    // are not disposed
                    if (_cachedDrivers.ContainsKey(port) && !_cachedDrivers[port].IsDisposed)
                    {
                        driver = _cachedDrivers[port];
                    }
                    else
                    {
                        driver = new WirelessDriver(new SerialSettings(port));
                        // This read is the probe: if it fails, control moves to the catch and the
                        // next port is tried.
                        var _ = driver.VolatilePanId;
                        // Remove first so Add does not throw on a disposed entry still in the
                        // cache.
                        _cachedDrivers.Remove(port);
                        _cachedDrivers.Add(port, driver as WirelessDriver);
                    }

                    WirelessLogger.LogMessage(string.Format("Receiver box found on COM port {0}.", port));

                    return driver;
                }
                catch
                {
                    if (driver != null)
                    {
                        driver.Dispose();
                    }
                }
            }

            throw new WirelessDriverException("The wireless driver could not detect a serial port that is connected to a receiver box.");
        }

        /// <summary>
        /// Does not probe the port the way GetDriver() does; it only replaces a missing or disposed
        /// cache entry.
        /// </summary>
        public IWirelessDriver GetDriver(SerialSettings serialSettings)
        {
            // NOTE: Because the driver now is a singleton we only keep instances that
            // are not disposed
            if (!_cachedDrivers.ContainsKey(serialSettings.PortName) || _cachedDrivers[serialSettings.PortName].IsDisposed)
            {
                _cachedDrivers.Remove(serialSettings.PortName);
                _cachedDrivers.Add(serialSettings.PortName, new WirelessDriver(serialSettings));
            }

            return _cachedDrivers[serialSettings.PortName];            
        }
    }
}
