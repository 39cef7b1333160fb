/*
 * Discovers the machine's network cards and picks a primary and a secondary one.
 * GetNetworkAdapters joins three sources by card description: the framework's list of interfaces,
 * one WMI query on Win32_NetworkAdapterConfiguration, and the per-card TCP/IP values stored under
 * the registry's NetworkCards and Services keys. The selection methods call GetNetworkAdapters
 * afresh on each call, so results reflect the state at that moment. Every comparison between
 * sources ignores case and surrounding whitespace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Globalization;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    public class NetworkManager
    {
        /// <summary>
        /// Picks, in order: the first non-loopback adapter that is Up; else the first non-loopback
        /// adapter in any state; else the last loopback adapter seen. It returns null only if there
        /// are no interfaces at all. Example: with [Loopback, Ethernet(Down), Wi-Fi(Up)] the result
        /// is Wi-Fi; if Wi-Fi were also Down it would be Ethernet.
        /// </summary>
        public static NetworkAdapter GetPrimaryNetworkAdapter()
        {
            NetworkAdapter tempNetAdapter = null;
            NetworkAdapter[] availableNetworkAdapters = GetNetworkAdapters();

            if (availableNetworkAdapters.Length == 0) return null;

            List<NetworkAdapter> liActive = new List<NetworkAdapter>();
            foreach (NetworkAdapter item in availableNetworkAdapters)
            {
                if (item.NetworkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    // Remembered as the last-resort result; if several loopback interfaces exist,
                    // the last one in framework order wins.
                    tempNetAdapter = item;
                    continue;
                }

                if (item.NetworkInterface.OperationalStatus == OperationalStatus.Up)
                {
                    liActive.Add(item);
                }
            }

            if (liActive.Count > 0) return liActive[0];

            // Reached only when no non-loopback adapter is Up, so state is no longer considered
            // here.
            foreach (NetworkAdapter item in availableNetworkAdapters)
            {
                if (item.NetworkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    return item;
                }
            }

            return tempNetAdapter;
        }

		/// <summary>
		/// Same ordering as GetPrimaryNetworkAdapter, but any adapter whose description equals the
		/// primary's, ignoring case and trimmed, is skipped. primaryNetworkAdapter must not be
		/// null. The loopback fallback is not compared with the primary, so on a machine with one
		/// physical card the result is the loopback adapter.
		/// </summary>
		public static NetworkAdapter GetSecondaryNetworkAdapter(NetworkAdapter primaryNetworkAdapter)
		{
			NetworkAdapter tempNetAdapter = null;
			NetworkAdapter[] availableNetworkAdapters = GetNetworkAdapters();

			if (availableNetworkAdapters.Length == 0) return null;

			List<NetworkAdapter> liActive = new List<NetworkAdapter>();
			foreach (NetworkAdapter item in availableNetworkAdapters)
			{
				if (item.NetworkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
				{
					tempNetAdapter = item;
					continue;
				}

				// Descriptions are compared rather than object identity, so every adapter sharing
				// the primary's description is excluded, not just the primary itself.
				if (!item.NetworkInterface.Description.ToLower().Trim().Equals(primaryNetworkAdapter.NetworkInterface.Description.ToLower().Trim()) &&
					item.NetworkInterface.OperationalStatus == OperationalStatus.Up)
				{
					liActive.Add(item);
				}
			}

			if (liActive.Count > 0) return liActive[0];

			foreach (NetworkAdapter item in availableNetworkAdapters)
			{
				if (item.NetworkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback && 
					!item.NetworkInterface.Description.ToLower().Trim().Equals(primaryNetworkAdapter.NetworkInterface.Description.ToLower().Trim()))
				{
					return item;
				}
			}

			return tempNetAdapter;
		}

		/// <summary>
		/// Produces one adapter per framework interface, in framework order. Each is paired with
		/// the first WMI entry and the first registry entry whose description matches; unmatched
		/// parts stay null. The WMI query and the registry scan each run once per call, not once
		/// per interface.
		/// </summary>
		public static NetworkAdapter[] GetNetworkAdapters()
        {
            List<NetworkAdapter> liStandardNativeInterface = new List<NetworkAdapter>();
            NetworkInterface[] networkInterface = GetNetworkInterfaces();
            NetworkNativeInterface[] networkNativeInterface = GetNetworkNativeInterfaces();
            NetworkRegistryInterface[] networkRegistryInterface = GetNetworkRegistryInterfaces();

            foreach (NetworkInterface nwInterface in networkInterface)
            {
                NetworkNativeInterface nativeInterface = FindMatch(nwInterface, networkNativeInterface);
                NetworkRegistryInterface regInterface = FindMatch(nwInterface, networkRegistryInterface);

                NetworkAdapter networkAdapter = new NetworkAdapter(nwInterface, regInterface, nativeInterface);
                liStandardNativeInterface.Add(networkAdapter);
            }

            return liStandardNativeInterface.ToArray();
        }

        public static NetworkInterface[] GetNetworkInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces();
        }

        public static NetworkNativeInterface[] GetNetworkNativeInterfaces()
        {
            return GetNetworkNativeInterfaces("");
        }

        /// <summary>
        /// whereClause is appended verbatim after the class name, so it must be a complete WQL
        /// clause including its keyword. With an empty string, TrimEnd removes the trailing space,
        /// leaving the bare SELECT. Each row of the result becomes one NetworkNativeInterface.
        /// </summary>
        public static NetworkNativeInterface[] GetNetworkNativeInterfaces(string whereClause)
        {
            List<NetworkNativeInterface> liStandardNativeInterface = new List<NetworkNativeInterface>();
            ManagementObjectSearcher nics = new ManagementObjectSearcher(String.Format(CultureInfo.InvariantCulture, "SELECT * FROM Win32_NetworkAdapterConfiguration {0}", whereClause).TrimEnd());
            foreach (ManagementObject nic in nics.Get())
            {
                liStandardNativeInterface.Add(new NetworkNativeInterface(nic));
            }

            return liStandardNativeInterface.ToArray();
        }

        /// <summary>
        /// Walks each subkey of NetworkCards, reads its ServiceName and Description, then opens
        /// Services\&lt;ServiceName&gt;\Parameters\Tcpip to get that service's addresses. Cards
        /// whose own subkey or Tcpip key cannot be opened are skipped. Returns an empty array when
        /// the NetworkCards key is absent.
        /// </summary>
        public static NetworkRegistryInterface[] GetNetworkRegistryInterfaces()
        {
            List<NetworkRegistryInterface> liNwCard = new List<NetworkRegistryInterface>();
            RegistryKey hkLocalMachine = Registry.LocalMachine;

            string servicesRegistePath = @"SYSTEM\CurrentControlSet\Services";

            string networkCardRegistePath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\NetworkCards";
            RegistryKey networkCardRegistryKey = hkLocalMachine.OpenSubKey(networkCardRegistePath);
            if (networkCardRegistryKey != null)
            {
                string[] cardsRegistryPath = networkCardRegistryKey.GetSubKeyNames();
                // The subkey names are copied out first, so the parent key can be closed before
                // each per-card key is opened by its full path.
                networkCardRegistryKey.Close();

                foreach (string cardRegistryPath in cardsRegistryPath)
                {
                    String singleCardRegistryPath = networkCardRegistePath + @"\" + cardRegistryPath;
                    RegistryKey singleCardRegistryKey = hkLocalMachine.OpenSubKey(singleCardRegistryPath);
                    if (singleCardRegistryKey != null)
                    {
                        String serviceName = (String)singleCardRegistryKey.GetValue("ServiceName");
                        String cardName = (String)singleCardRegistryKey.GetValue("Description");

                        string serviceRegisterPath = servicesRegistePath + @"\" + serviceName + @"\" + @"Parameters\Tcpip";
                        RegistryKey serviceRegistryKey = hkLocalMachine.OpenSubKey(serviceRegisterPath);
                        if (serviceRegistryKey != null)
                        {
                            NetworkRegistryInterface cardInfo = null;
                            string ipAddress = ReadString(serviceRegistryKey, "IPAddress");
                            string gatewayAddress = ReadString(serviceRegistryKey, "DefaultGateway");
                            string subnetMask = ReadString(serviceRegistryKey, "SubnetMask");
                            bool enableDHCP = ReadBool(serviceRegistryKey, "EnableDHCP");
                            // DHCP-specific values are read only when EnableDHCP converts to true;
                            // otherwise they stay empty strings, matching the seven-argument
                            // constructor's defaults.
                            string dhcpGatewayAddress = enableDHCP ? ReadString(serviceRegistryKey, "DhcpDefaultGateway") : "";
                            string dhcpServer = enableDHCP ? ReadString(serviceRegistryKey, "DhcpServer") : "";
                            string dhcpIpAddress = enableDHCP ? ReadString(serviceRegistryKey, "DhcpIPAddress") : "";
                            string dhcpSubnetMask = enableDHCP ? ReadString(serviceRegistryKey, "DhcpSubnetMask") : "";
                            string dhcpSubnetMaskOpt = enableDHCP ? ReadString(serviceRegistryKey, "DhcpSubnetMaskOpt") : "";

                            if (!enableDHCP)
                                cardInfo = new NetworkRegistryInterface(singleCardRegistryKey.Name, serviceRegistryKey.Name, cardName, serviceName,
                                ipAddress, gatewayAddress, subnetMask);
                            else
                                cardInfo = new NetworkRegistryInterface(singleCardRegistryKey.Name, serviceRegistryKey.Name, cardName, serviceName,
                                ipAddress, gatewayAddress, subnetMask, enableDHCP, dhcpServer, dhcpIpAddress, dhcpGatewayAddress, dhcpSubnetMask,
                                dhcpSubnetMaskOpt);

                            liNwCard.Add(cardInfo);
                            singleCardRegistryKey.Close();
                            serviceRegistryKey.Close();
                        }
                    }
                }
            }

            hkLocalMachine.Close();
            return liNwCard.ToArray();
        }

        /// <summary>
        /// A missing value gives null, which Convert.ToBoolean turns into false. Any value it
        /// cannot convert, such as the string "1", throws and also yields false. Example: a DWORD
        /// of 1 becomes true, and 0 becomes false.
        /// </summary>
        private static bool ReadBool(RegistryKey regKey, string key)
        {

            try
            {
                return Convert.ToBoolean(regKey.GetValue(key));
            }

            catch { return false; }
        }

        private static string ReadString(RegistryKey regKey, string key)
        {
            try
            {
                RegistryValueKind valueKind = regKey.GetValueKind(key);
                if (valueKind == RegistryValueKind.String) return (String)regKey.GetValue(key);
                else if (valueKind == RegistryValueKind.MultiString) return ((String[])regKey.GetValue(key))[0];

                //normally we never care about that bit over here. Just a backup.
                return Convert.ToString(regKey.GetValue(key));
            }


            catch { return ""; }
        }

        /// <summary>
        /// Returns the first native entry whose Description equals the interface's, ignoring case
        /// and surrounding whitespace, or null when none does.
        /// </summary>
        private static NetworkNativeInterface FindMatch(NetworkInterface item, NetworkNativeInterface[] targetCollection)
        {
            foreach (NetworkNativeInterface nativeItem in targetCollection)
            {
                if (nativeItem.Description.ToLower().Trim().Equals(item.Description.ToLower().Trim())) return nativeItem;
            }

            return null;
        }

        /// <summary>
        /// Same rule, compared against NetworkCardName, which holds the registry card's Description
        /// value.
        /// </summary>
        private static NetworkRegistryInterface FindMatch(NetworkInterface item, NetworkRegistryInterface[] targetCollection)
        {
            foreach (NetworkRegistryInterface regItem in targetCollection)
            {
                if (regItem.NetworkCardName.ToLower().Trim().Equals(item.Description.ToLower().Trim())) return regItem;
            }

            return null;
        }
    }
}
