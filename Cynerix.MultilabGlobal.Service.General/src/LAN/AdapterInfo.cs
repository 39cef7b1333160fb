/*
 * Merges five per-source views of one network adapter into a single record: .NET interface info,
 * netsh output, registry network-card and service entries, and WMI data. Most properties try the
 * sources in a fixed priority order and fall back to the next when a source is null or its lookup
 * throws, using Get to turn exceptions into a default. FindAll gathers each source's list, calling
 * that source's own FindAll when no list is passed. It pairs entries first for every non-loopback
 * .NET interface, then adds netsh interfaces that matched none of those.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Cynerix.MultilabGlobal.Service.General.LAN
{
    public class AdapterInfo
    {
        /// <summary>
        /// Any of these sources may be null, so every property checks each one before use.
        /// </summary>
        private AdapterInfoNetInfo netInfo;
        private AdapterInfoNetsh netshInfo;
        private AdapterInfoRegNetworkCard netCardInfo;
        private AdapterInfoRegService serviceInfo;
        private AdapterInfoWMI wmiInfo;

        public String Name
        {
            get
            {
                // Netsh's interface name wins, then the .NET interface name, and an empty string
                // is returned when both sources are missing.
                return netshInfo != null ? netshInfo.InterfaceName :
                    netInfo == null ? "" : netInfo.NetworkInterface.Name;
            }
        }
        public string Description
        {
            get
            {
                // Priority is .NET description, then WMI, then the registry card, then an empty
                // string.
                return netInfo != null ? netInfo.NetworkInterface.Description :
                    wmiInfo != null ? wmiInfo.Description :
                    netCardInfo == null ? "" : netCardInfo.Description;
            }
        }

        public bool? Enabled
        {
            get
            {
                // Only netsh is consulted; the comparison is exact and case-sensitive, so any
                // AdminState other than "Disabled" or "Enabled", or no netsh entry, gives null.
                return netshInfo != null && netshInfo.AdminState == "Disabled" ? false :
                    netshInfo != null && netshInfo.AdminState == "Enabled" ? true :
                        (bool?)null;
            }
        }

        public bool? Connected
        {
            get
            {
                // A recognised netsh state wins; otherwise the .NET status decides, so with netsh
                // state "Unknown" and interface status Down the result is false, and with neither
                // source it is null.
                return netshInfo != null && netshInfo.State == "Disconnected" ? false :
                    netshInfo != null && netshInfo.State == "Connected" ? true :
                    netInfo != null && netInfo.NetworkInterface.OperationalStatus == OperationalStatus.Up ? true :
                    netInfo != null ? (bool?)false :
                    (bool?)null;
            }
        }

        public string Status
        {
            get
            {
                // A disabled admin state takes precedence over a disconnected one; in all other
                // cases the WMI DNS domain text becomes the status.
                string ret = (netshInfo != null && netshInfo.AdminState == "Disabled") ? "Disabled" :
                    (netshInfo != null && netshInfo.State == "Disconnected") ? "Not connected" :
                    wmiInfo == null ? null :
                    Get(() => wmiInfo.DNSDomain, null);

                // No WMI entry, a throwing DNSDomain or an empty domain all end up here.
                if (string.IsNullOrEmpty(ret))
                    ret = "Unidentified network";

                return ret;
            }
        }

        public bool? DhcpEnabled
        {
            get
            {
                // Each step runs only while ret is still null, so the first source that yields a
                // value wins: WMI's DHCP flag, then the registry service flag.
                bool? ret = null;
                if (ret == null && wmiInfo != null)
                    ret = Get(() => (bool?)wmiInfo.DHCPEnabled, null);
                if (ret == null && serviceInfo != null)
                    ret = Get(() => (bool?)serviceInfo.IsEnabledDhcp, null);
                return ret;
            }
        }

        public string IpAddress
        {
            get
            {
                string ret = null;
                // Only an interface that is Up and has at least one IPv4 unicast address
                // qualifies; the first IPv4 address in the list is returned and any IPv6 addresses
                // are ignored.
                if (ret == null && netInfo != null && netInfo.NetworkInterface.OperationalStatus == OperationalStatus.Up && netInfo.NetworkInterface.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork))
                    ret = netInfo.NetworkInterface.GetIPProperties().UnicastAddresses.First(a => a.Address.AddressFamily == AddressFamily.InterNetwork).Address.ToString();
                // The registry service's unicast address is preferred over its plain IPAddress
                // value.
                if (ret == null && serviceInfo != null)
                    ret = Get(() => serviceInfo.UnicastIPAddress, null);
                if (ret == null && serviceInfo != null)
                    ret = Get(() => serviceInfo.IPAddress, null);
                // An empty or null IPAddress array throws inside Get and yields null.
                if (ret == null && wmiInfo != null)
                    ret = Get(() => wmiInfo.IPAddress[0], null);
                return ret;
            }
        }
        public string DefaultGateway
        {
            get
            {
                string ret = null;
                // The null check skips a missing gateway array; an empty array still throws inside
                // Get and falls through to the registry service value.
                if (ret == null && wmiInfo != null && wmiInfo.DefaultIPGateway != null)
                    ret = Get(() => wmiInfo.DefaultIPGateway[0], null);
                if (ret == null && serviceInfo != null)
                    ret = Get(() => serviceInfo.GatewayAddress, null);
                return ret;
            }
        }

        public string SubnetMask
        {
            get
            {
                string ret = null;
                // Same fallback as the gateway: the first WMI subnet, then the registry service
                // mask.
                if (ret == null && wmiInfo != null && wmiInfo.IPSubnet != null)
                    ret = Get(() => wmiInfo.IPSubnet[0], null);
                if (ret == null && serviceInfo != null)
                    ret = Get(() => serviceInfo.SubnetMask, null);
                return ret;
            }
        }

        /// <summary>
        /// Any argument may be null; the properties then fall back to the remaining sources.
        /// </summary>
        public AdapterInfo(AdapterInfoNetInfo netInfo, AdapterInfoNetsh netshInfo, AdapterInfoRegNetworkCard netCardInfo, AdapterInfoRegService serviceInfo, AdapterInfoWMI wmiInfo)
        {
            this.netInfo = netInfo;
            this.netshInfo = netshInfo;
            this.netCardInfo = netCardInfo;
            this.serviceInfo = serviceInfo;
            this.wmiInfo = wmiInfo;
        }

        /// <summary>
        /// A null list triggers a fresh lookup from that source, so callers can pass lists they
        /// already hold to avoid querying it twice.
        /// </summary>
        public static List<AdapterInfo> FindAll(List<AdapterInfoNetInfo> netInfoAdapters = null, List<AdapterInfoNetsh> netshAdapters = null, List<AdapterInfoRegNetworkCard> netCardAdapters = null, List<AdapterInfoRegService> serviceAdapters = null, List<AdapterInfoWMI> wmiAdapters = null)
        {
            List<AdapterInfo> ret = new List<AdapterInfo>();

            netInfoAdapters = netInfoAdapters ?? AdapterInfoNetInfo.FindAll();
            netshAdapters = netshAdapters ?? AdapterInfoNetsh.FindAll();
            netCardAdapters = netCardAdapters ?? AdapterInfoRegNetworkCard.FindAll();
            serviceAdapters = serviceAdapters ?? AdapterInfoRegService.FindAll();
            wmiAdapters = wmiAdapters ?? AdapterInfoWMI.FindAll();

            foreach (var netInfoAdapter in netInfoAdapters)
            {
                // Loopback interfaces are skipped and never appear in the result.
                if (netInfoAdapter.NetworkInterface.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Loopback)
                    continue;
                // Netsh entries match on the interface name, card and WMI entries on the interface
                // description, and service entries on the interface Id; the first match is used
                // and no match leaves that source null.
                AdapterInfoNetsh netshAdapter = netshAdapters.FirstOrDefault(item => item.InterfaceName.Equals(netInfoAdapter.Name));
                AdapterInfoRegNetworkCard netCardAdapter = netCardAdapters.FirstOrDefault(item => item.Description.Equals(netInfoAdapter.NetworkInterface.Description));
                AdapterInfoRegService serviceAdapter = serviceAdapters.FirstOrDefault(item => item.AdapterId.Equals(netInfoAdapter.NetworkInterface.Id));
                AdapterInfoWMI wmiAdapter = wmiAdapters.FirstOrDefault(item => item.Description.Equals(netInfoAdapter.NetworkInterface.Description));

                AdapterInfo newAdapter = new AdapterInfo(netInfoAdapter, netshAdapter, netCardAdapter, serviceAdapter, wmiAdapter);

                ret.Add(newAdapter);
            }

            foreach (var netshAdapter in netshAdapters)
            {
                // Name prefers the netsh name, so a netsh entry already paired in the first loop
                // is skipped here; entries added by this loop also count, so repeated netsh names
                // yield one adapter.
                if (ret.Where(item => item.Name.Equals(netshAdapter.InterfaceName)).Count() > 0)
                    continue;
                // Without a registry service entry found by name, the card and WMI sources stay
                // null because both are matched through the service's AdapterId.
                AdapterInfoRegService serviceAdapter = AdapterInfoRegService.FindByName(serviceAdapters, netshAdapter.InterfaceName);
                AdapterInfoRegNetworkCard netCardAdapter = serviceAdapter == null ? null : netCardAdapters.FirstOrDefault(item => item.ServiceName.Equals(serviceAdapter.AdapterId));
                AdapterInfoWMI wmiAdapter = serviceAdapter == null ? null : wmiAdapters.FirstOrDefault(item => item.SettingID.Equals(serviceAdapter.AdapterId));

                AdapterInfo newAdapter = new AdapterInfo(null, netshAdapter, netCardAdapter, serviceAdapter, wmiAdapter);

                ret.Add(newAdapter);
            }

            return ret;
        }

        /// <summary>
        /// Any exception from the function is swallowed and the default value is returned instead.
        /// </summary>
        private static T Get<T>(Func<T> function, T defaultValue)
        {
            try
            {
                return function();
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
