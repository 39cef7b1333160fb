using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel.Configuration;
using System.Windows.Forms;

namespace Cynerix.MultilabGlobal.Service.General.Proxies
{
    /// <summary>
    /// Resolves service addresses from the client config and caches per-target overrides for remote
    /// clients.
    /// </summary>
    public static class ProxyEndpointsConfiguration
    {
        //contains all registered/cached addresses. Key is the service name, Value is the full service address (including host name and endpoint)
        private static readonly Dictionary<ServiceName, String> EndpointAddressesCache = new Dictionary<ServiceName, string>();


        public enum ServiceName
        {
            /// <summary>
            /// Each name maps to the config endpoint "&lt;name&gt;Endpoint", for example
            /// MeasurementServiceEndpoint.
            /// </summary>
            MeasurementService, RevisionService, GeneralService, MultiThreadedService
        }

        //caches retrieved client section from config file (in case of a remote connection, it is the mapped configuration file of the service config file)
        private static ClientSection _cachedClientSection;
        /// <summary>
        /// Set by RegisterAddressesForTarget and passed back on restart so the new process connects
        /// to the same host.
        /// </summary>
        private static string _cachedHostname;

        public static void RestartApplicationWithCurrentConfiguration()
        {
            // Check whether local Multilab or remote client
            var mlgClientType = Utils.Utils.GetMlgClientTypeFromConfiguration();
            // Local and viewer clients restart through the shared helper; remote clients relaunch
            // themselves with the target argument.
            if (mlgClientType == MlgClientType.Local || mlgClientType == MlgClientType.Viewer)
            {
                // relaunch the local service
                General.Utils.Utils.RestartApplication(150);
            }
            else
            {
                // Create the process
                var myProcess = new Process
                {
                    StartInfo =
                    {
                        FileName = System.Windows.Forms.Application.ExecutablePath,
                        Arguments = "--target " + _cachedHostname
                    }
                };

                // Start the process
                myProcess.Start();
                // The new process is started before this one exits with code 150.
                Environment.Exit(150);
            }
        }

        public static bool HasConfigurations
        {
            get
            {
                // True only after RegisterAddressesForTarget has filled the cache.
                return EndpointAddressesCache.Count > 0;
            }
        }

        public static string GetEndpointAddress(ServiceName serviceName)
        {
            lock (typeof(ProxyEndpointsConfiguration))
            {
                // An empty cached address counts as missing and falls through to the config file.
                if (EndpointAddressesCache.ContainsKey(serviceName) && !String.IsNullOrEmpty(EndpointAddressesCache[serviceName]))
                {
                    return EndpointAddressesCache[serviceName];
                }
            }

            // Uncached names are read from config each time and are not added to the cache.
            return GetWcfServiceAddress(serviceName);
        }

        public static void RegisterAddressesForTarget(string target)
        {
            _cachedHostname = target;
            // Cleared first, because Add throws on a key that is already present.
            EndpointAddressesCache.Clear();
            AddServiceToCache(ServiceName.MeasurementService, target);
            AddServiceToCache(ServiceName.MultiThreadedService, target);
            AddServiceToCache(ServiceName.RevisionService, target);
            AddServiceToCache(ServiceName.GeneralService, target);
        }
        
        private static void AddServiceToCache(ServiceName serviceName,string target)
        {
            // The address is lower-cased as a whole, then every "localhost" is replaced by the
            // target host.
            var address = GetWcfServiceAddress(serviceName).ToLower().Replace("localhost", target);
            EndpointAddressesCache.Add(serviceName, address);
        }

        private static string GetWcfServiceAddress(ServiceName serviceName)
        {
            //client endpoints shall be included within the client configuration, not in the main MlgService config
            return GetWcfServiceAddress(System.Windows.Forms.Application.ExecutablePath.Replace("EXE", "exe") + ".config", serviceName);
        }

        private static string GetWcfServiceAddress(string configFile, ServiceName serviceName)
        {
            // The client section is loaded once; later calls reuse it even if configFile differs.
            if (_cachedClientSection == null)
            {
                //client end points might not be in the running configuration but a mapped configuration file
                var fileMap = new ExeConfigurationFileMap();
                fileMap.ExeConfigFilename = configFile;
                _cachedClientSection = ServiceModelSectionGroup.GetSectionGroup(ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None))?.Client;
            }
            if (_cachedClientSection == null)
            {
                throw new InvalidOperationException("Client section not found in configuration file");
            }
            var configKey = $"{serviceName}Endpoint";

            // Endpoint names are matched case-insensitively; the first match wins.
            var endpoint = _cachedClientSection.Endpoints.Cast<ChannelEndpointElement>().FirstOrDefault(p => p.Name.Equals(configKey, StringComparison.InvariantCultureIgnoreCase));

            if (endpoint != null)
            {
                return endpoint.Address.ToString();
            }

            throw new InvalidOperationException($"Unable to read address from endpoint configuration with key '{serviceName}'");
        }
    }
}
