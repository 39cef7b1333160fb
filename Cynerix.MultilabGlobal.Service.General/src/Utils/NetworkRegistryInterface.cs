/*
 * Holds one network card's TCP/IP settings as read from the registry, and cannot be changed after
 * construction. It stores the key names the settings came from, the card description and service
 * name, the static address values and, when DHCP is enabled, the DHCP-assigned ones. Its
 * constructors are internal; NetworkManager.GetNetworkRegistryInterfaces builds the instances.
 * UnicastIPAddress picks the static or DHCP address according to the DHCP flag.
 */
using Microsoft.Win32;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    public class NetworkRegistryInterface
    {
        #region Attributes

        /// <summary>
        /// Full name of the card's NetworkCards subkey as given by RegistryKey.Name, so it begins
        /// with the HKEY_LOCAL_MACHINE root.
        /// </summary>
        private string networkCardRegistryKey;
        private string networkCardServiceRegistryKey;
        /// <summary>
        /// Taken from the card's Description value; NetworkManager matches adapters by comparing it
        /// with the framework interface description.
        /// </summary>
        private string networkCardName;
        private string networkCardServiceName;
        /// <summary>
        /// For a multi-string registry value this holds only the first entry; it is empty when the
        /// value was missing.
        /// </summary>
        private string ipAddress;
        private string gatewayAddress;
        private string subnetMask;
        private bool isEnabledDhcp;
        private string dhcpServer;
        private string dhcpIpAddress;
        private string dhcpGatewayAddress;
        private string dhcpSubnetMask;
        private string dhcpSubnetMaskOpt;

        #endregion

        #region Properties

        /// <summary>
        /// With DHCP on, returns DhcpIPAddress even when a static IPAddress is also present; with
        /// DHCP off, returns IPAddress. Either may be an empty string when the registry value was
        /// missing. NetworkAdapter.ResolveIPAddress uses this as its fallback.
        /// </summary>
        public string UnicastIPAddress
        {
            get
            {
                if (!IsEnabledDhcp) return IPAddress;
                else return DhcpIPAddress;
            }
        }

        public string NetworkCardRegistryKey
        {
            get { return networkCardRegistryKey; }
        }

        public string NetworkCardServiceRegistryKey
        {
            get { return networkCardServiceRegistryKey; }
        }

        public string NetworkCardName
        {
            get { return networkCardName; }
        }

        public string NetworkCardServiceName
        {
            get { return networkCardServiceName; }
        }

        public string IPAddress
        {
            get { return ipAddress; }
        }

        public string GatewayAddress
        {
            get { return gatewayAddress; }
        }

        public string SubnetMask
        {
            get { return subnetMask; }
        }

        public bool IsEnabledDhcp
        {
            get { return isEnabledDhcp; }
        }

        public string DhcpServer
        {
            get { return dhcpServer; }
        }

        public string DhcpIPAddress
        {
            get { return dhcpIpAddress; }
        }

        public string DhcpGatewayAddress
        {
            get { return dhcpGatewayAddress; }
        }

        public string DhcpSubnetMask
        {
            get { return dhcpSubnetMask; }
        }

        public string DhcpSubnetMaskOpt
        {
            get { return dhcpSubnetMaskOpt; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Static-configuration form: DHCP is off, and every DHCP field is set to an empty string
        /// rather than null.
        /// </summary>
        internal NetworkRegistryInterface(string networkCardRegistryKey, string networkCardServiceRegistryKey, string networkCardName, string networkCardServiceName,
            string ipAddress, string gatewayAddress, string subnetMask) : this(networkCardRegistryKey, networkCardServiceRegistryKey, networkCardName, networkCardServiceName, ipAddress, gatewayAddress, subnetMask,
            false, "", "", "", "", "")
        {
        }

        internal NetworkRegistryInterface(string networkCardRegistryKey, string networkCardServiceRegistryKey, string networkCardName, string networkCardServiceName,
            string ipAddress, string gatewayAddress, string subnetMask, bool isEnabledDhcp, string dhcpServer, string dhcpIpAddress,
            string dhcpGatewayAddress, string dhcpSubnetMask, string dhcpSubnetMaskOpt)
        {
            this.networkCardRegistryKey = networkCardRegistryKey;
            this.networkCardServiceRegistryKey = networkCardServiceRegistryKey;
            this.networkCardName = networkCardName;
            this.networkCardServiceName = networkCardServiceName;
            this.ipAddress = ipAddress;
            this.gatewayAddress = gatewayAddress;
            this.subnetMask = subnetMask;
            this.isEnabledDhcp = isEnabledDhcp;
            this.dhcpServer = dhcpServer;
            this.dhcpIpAddress = dhcpIpAddress;
            this.dhcpGatewayAddress = dhcpGatewayAddress;
            this.dhcpSubnetMask = dhcpSubnetMask;
            this.dhcpSubnetMaskOpt = dhcpSubnetMaskOpt;
        }

        #endregion
    }
}
