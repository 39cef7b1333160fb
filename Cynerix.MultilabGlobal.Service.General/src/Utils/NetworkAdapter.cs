/*
 * Bundles three views of one network card: the framework's NetworkInterface, the values read from
 * the registry, and the object built from a WMI configuration query. NetworkManager builds these
 * objects and hands them out. ResolveIPAddress prefers the live address and falls back to the
 * registry record.
 */
using System.Net.NetworkInformation;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    public class NetworkAdapter
    {
        #region Attributes

        private NetworkInterface networkInterface;
        private NetworkRegistryInterface registryInterface;
        private NetworkNativeInterface nativeInterface;

        #endregion

        #region Properties

        public NetworkInterface NetworkInterface
        {
            get { return networkInterface; }
        }

        public NetworkRegistryInterface RegistryInterface
        {
            get { return registryInterface; }
        }

        public NetworkNativeInterface NativeInterface
        {
            get { return nativeInterface; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Internal, so instances come from NetworkManager.GetNetworkAdapters. Either the registry
        /// part or the native part is null when no entry with a matching description was found.
        /// </summary>
        internal NetworkAdapter(NetworkInterface networkInterface, NetworkRegistryInterface registryInterface, NetworkNativeInterface nativeInterface)
        {
            this.networkInterface = networkInterface;
            this.registryInterface = registryInterface;
            this.nativeInterface = nativeInterface;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the first unicast address of an interface that is Up and has at least one,
        /// whichever address family comes first in the list. Otherwise it returns the registry's
        /// UnicastIPAddress, or an empty string when no registry record was matched. Example: a
        /// card that is Down, with DHCP off in the registry, yields its registry IPAddress value.
        /// </summary>
        public string ResolveIPAddress()
        {
            string ipAddress = "";
            if (NetworkInterface.OperationalStatus == OperationalStatus.Up && NetworkInterface.GetIPProperties().UnicastAddresses.Count > 0)
            {
                ipAddress = NetworkInterface.GetIPProperties().UnicastAddresses[0].Address.ToString();
            }
            else if (RegistryInterface != null) ipAddress = RegistryInterface.UnicastIPAddress;

            return ipAddress;
        }

        #endregion
    }
}
