/*
 * Thread-safe map from MAC address to Module, shared between the scan and communication threads.
 * Reading the indexer creates and registers a plain Module for an unknown MAC. Writing only
 * replaces an existing entry, which lets the driver swap in a more specific module type. Disposal
 * disposes every contained module once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Driver.Modules;

namespace Cynerix.iM2.Wireless.Driver
{
    internal class ModuleCollection : IDisposable
    {        
        // note: the modules might be added and removed from the outside scans thread and the communication thread, thus 
        // we have do lock them
        private Dictionary<uint, Module> _modules;
        private WirelessDriver _driver;
        private object _lockObject;

        private bool _disposed;

        public Module this[uint mac]
        {
            get
            {
                lock (_lockObject)
                {
                    // Lookups never return null: the first access for a MAC registers a new Module
                    // bound to the driver.
                    if (!_modules.ContainsKey(mac))
                    {
                        Module newModule = new Module(mac, _driver);
                        _modules.Add(mac, newModule);
                    }

                    return _modules[mac];
                }
            }
            set
            {
                lock (_lockObject)
                {
                    // An unknown MAC is ignored, so the entry must first exist through the getter.
                    if (_modules.ContainsKey(mac))
                    {
                        _modules[mac] = value;
                    }
                }
            }
        }

        public List<Module> Modules
        {
            get
            {
                lock (_lockObject)
                {
                    // A copy is taken under the lock, so callers can iterate it without holding
                    // the lock.
                    return _modules.Values.ToList();
                }
            }
        }

        public ModuleCollection(WirelessDriver driver)
        {
            _modules = new Dictionary<uint, Module>();
            _driver = driver;
            _lockObject = new object();
            _disposed = false;
        }

        public void Dispose()
        {
            CleanUp(true);
        }

        ~ModuleCollection()
        {
            CleanUp(false);
        }

        /// <summary>
        /// The _disposed flag lets Dispose and the finalizer run the cleanup only once.
        /// SuppressFinalize is called only on the explicit Dispose path.
        /// </summary>
        private void CleanUp(bool dispose)
        {
            if (!_disposed)
            {
                foreach (var module in _modules)
                {
                    module.Value.Dispose();
                }

                if (dispose)
                {
                    GC.SuppressFinalize(this);
                }

                _disposed = true;
                WirelessLogger.LogMessage(String.Format("ModuleCollection disposed by {0}", dispose ? "user" : "GC"));
            }
        }
    }
}
