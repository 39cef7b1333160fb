/*
 * Reads per-adapter TCP/IP settings from the registry and links adapters to their connection
 * names. FindAll walks the service keys whose names are braced identifiers and reads each one's
 * Parameters\Tcpip key into an AdapterInfoRegService. It normalizes values through ReadString and
 * ReadBool, so absent or unreadable values become an empty string or false. FindByName takes a
 * list built that way, searches the network control keys for a Connection whose Name matches, and
 * returns the list entry with the same identifier.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Cynerix.MultilabGlobal.Service.General.LAN
{
    public class AdapterInfoRegService
    {
        public string RegKeyPath { get; set; }
        public string AdapterId { get; set; }

        /// <summary>
        /// Chooses the DHCP-assigned address when DHCP is enabled and the configured static address
        /// otherwise; either may be an empty string or a comma-joined list.
        /// </summary>
        public string UnicastIPAddress
        {
            get
            {
                if (this.IsEnabledDhcp)
                    return this.DhcpIPAddress;
                else
                    return this.IPAddress;
            }
        }

        public string IPAddress { get; set; }

        public string GatewayAddress { get; set; }

        public string SubnetMask { get; set; }

        public bool IsEnabledDhcp { get; set; }
        public string DhcpServer { get; set; }
        public string DhcpIPAddress { get; set; }
        public string DhcpGatewayAddress { get; set; }
        public string DhcpSubnetMask { get; set; }
        public string DhcpSubnetMaskOpt { get; set; }


        public static List<AdapterInfoRegService> FindAll()
        {
            var netIntList = new List<AdapterInfoRegService>();
            RegistryKey regRoot = Registry.LocalMachine;
            string regTcpipPath = @"SYSTEM\CurrentControlSet\Services";
            RegistryKey regTcpip = regRoot.OpenSubKey(regTcpipPath);
            if (regTcpip != null)
            {
                var subKeyNames = regTcpip.GetSubKeyNames();
                foreach (var subKeyName in subKeyNames)
                {
                    // Only names made of letters, digits and hyphens inside braces, such as
                    // "{AB12-CD34}", count as adapter identifiers; other service names are
                    // skipped.
                    if (Regex.IsMatch(subKeyName, @"^[{][0-9a-zA-Z\-]+[}]$"))
                    {
                        string regAdapterParametersTcpipPath = regTcpipPath + @"\" + subKeyName + @"\Parameters\Tcpip";
                        RegistryKey regAdapterParametersTcpip = regRoot.OpenSubKey(regAdapterParametersTcpipPath);
                        // Identifiers without a Parameters\Tcpip key produce no entry.
                        if (regAdapterParametersTcpip != null)
                        {
                            var adapterInfo = new AdapterInfoRegService();
                            adapterInfo.RegKeyPath = regAdapterParametersTcpip.Name;
                            // AdapterId keeps the braced name exactly as listed, which FindByName
                            // later compares with case-sensitive equality.
                            adapterInfo.AdapterId = subKeyName;
                            adapterInfo.IPAddress = ReadString(regAdapterParametersTcpip, "IPAddress");
                            adapterInfo.GatewayAddress = ReadString(regAdapterParametersTcpip, "DefaultGateway");
                            adapterInfo.SubnetMask = ReadString(regAdapterParametersTcpip, "SubnetMask");
                            adapterInfo.IsEnabledDhcp = ReadBool(regAdapterParametersTcpip, "EnableDHCP");
                            adapterInfo.DhcpGatewayAddress = ReadString(regAdapterParametersTcpip, "DhcpDefaultGateway");
                            adapterInfo.DhcpServer = ReadString(regAdapterParametersTcpip, "DhcpServer");
                            adapterInfo.DhcpIPAddress = ReadString(regAdapterParametersTcpip, "DhcpIPAddress");
                            adapterInfo.DhcpSubnetMask = ReadString(regAdapterParametersTcpip, "DhcpSubnetMask");
                            adapterInfo.DhcpSubnetMaskOpt = ReadString(regAdapterParametersTcpip, "DhcpSubnetMaskOpt");
                            netIntList.Add(adapterInfo);
                            regAdapterParametersTcpip.Close();
                        }

                    }
                }

            }
            regRoot.Close();
            return netIntList;
        }

        /// <summary>
        /// Searches two levels below Control\Network: braced class keys, then braced adapter keys
        /// beneath each, reading each adapter's Connection\Name. Both loops stop once a match is
        /// found. A name that matches but has no entry in adapters leaves the result null, and the
        /// search goes on. Returns null when nothing matches.
        /// </summary>
        public static AdapterInfoRegService FindByName(List<AdapterInfoRegService> adapters, string adapterName)
        {
            AdapterInfoRegService adapterInfo = null;
            RegistryKey regRoot = Registry.LocalMachine;
            string regNetworkPath = @"SYSTEM\CurrentControlSet\Control\Network";
            RegistryKey regNetwork = regRoot.OpenSubKey(regNetworkPath);
            if (regNetwork != null)
            {
                var networkKeyNames = regNetwork.GetSubKeyNames();
                foreach (var networkKeyName in networkKeyNames)
                {
                    if (adapterInfo != null)
                        break;
                    if (Regex.IsMatch(networkKeyName, @"^[{][0-9a-zA-Z\-]+[}]$"))
                    {
                        string regAdapterPath = regNetworkPath + @"\" + networkKeyName;
                        RegistryKey regAdapters = regRoot.OpenSubKey(regAdapterPath);
                        if (regAdapters != null)
                        {
                            var adapterNames = regAdapters.GetSubKeyNames();
                            foreach (var adapterId in adapterNames)
                            {
                                if (adapterInfo != null)
                                    break;
                                if (Regex.IsMatch(adapterId, @"^[{][0-9a-zA-Z\-]+[}]$"))
                                {
                                    string regAdapterConnectionPath = regNetworkPath + @"\" + networkKeyName + @"\" + adapterId + @"\Connection";
                                    RegistryKey regAdapter = regRoot.OpenSubKey(regAdapterConnectionPath);
                                    if (regAdapter != null)
                                    {
                                        var name = ReadString(regAdapter, "Name");
                                        // ReadString never returns null, so Equals is always
                                        // callable; the comparison is ordinal and case-sensitive,
                                        // so "ethernet" does not match "Ethernet".
                                        if (name.Equals(adapterName))
                                        {
                                            // adapters and the AdapterId of each entry it reaches
                                            // must be non-null.
                                            adapterInfo = adapters.FirstOrDefault(item => item.AdapterId.Equals(adapterId));
                                        }
                                        regAdapter.Close();
                                    }
                                }
                            }
                            regAdapters.Close();
                        }
                    }
                }
            }
            regRoot.Close();
            return adapterInfo;
        }

        /// <summary>
        /// Converts the stored value with Convert.ToBoolean: a DWORD 1 gives true and 0 gives
        /// false, a missing value (null) gives false, and a value that cannot be converted, such as
        /// the string "yes", throws and is reported as false.
        /// </summary>
        private static bool ReadBool(RegistryKey regKey, string key)
        {
            try
            {
                return Convert.ToBoolean(regKey.GetValue(key));
            }
            catch
            {
                return false;
            }
        }

        private static string ReadString(RegistryKey regKey, string key)
        {
            try
            {
                var names = regKey.GetValueNames();
                // The name check comes first because GetValueKind throws for a value that does not
                // exist.
                if (!(names.Any(n => n == key)))
                    return "";

                var valueKind = regKey.GetValueKind(key);
                if (valueKind == RegistryValueKind.String)
                {
                    return (string)(regKey.GetValue(key));
                }
                else if (valueKind == RegistryValueKind.MultiString)
                {
                    return string.Join(",", (string[])(regKey.GetValue(key)));
                }
                else
                {
                    return Convert.ToString(regKey.GetValue(key));
                }
            }
            catch
            {
                return "";
            }
        }

    }
}
