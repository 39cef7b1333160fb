using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.LAN;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// The network interfaces as "netsh interface show interface" lists them (read by AdapterInfoNetsh).
    /// </summary>
    public static class Netsh
    {
        public struct NetInterfaceInfo
        {
            public string InterfaceName { get; set; }

            /// <summary>"Enabled" or "Disabled".</summary>
            public string AdminState { get; set; }

            /// <summary>"Connected" or "Disconnected".</summary>
            public string State { get; set; }
        }

        public static IEnumerable<NetInterfaceInfo> GetNetInterfaces()
        {
            return AdapterInfoNetsh.FindAll().Select(a => new NetInterfaceInfo { InterfaceName = a.InterfaceName, AdminState = a.AdminState, State = a.State });
        }
    }
}
