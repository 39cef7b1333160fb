/*
 * Wraps each interface reported by NetworkInterface.GetAllNetworkInterfaces in an
 * AdapterInfoNetInfo, so callers get one entry per interface with its name exposed directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Cynerix.MultilabGlobal.Service.General.LAN
{
    public class AdapterInfoNetInfo
    {
        public NetworkInterface NetworkInterface { get; set; }
        public string Name { get { return this.NetworkInterface.Name; } }

        public static List<AdapterInfoNetInfo> FindAll()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Select(item => new AdapterInfoNetInfo() { NetworkInterface = item}).ToList();
        }
    }
}
