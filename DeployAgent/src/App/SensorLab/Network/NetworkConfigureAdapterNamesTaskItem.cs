/*
 * Renames the machine's two network interfaces to EtherCAT and LAN with netsh. Execute runs
 * ConfigureNetAdapterNames; if it fails, the user is asked to unplug the cables and retry. Cancel
 * aborts with an ApplicationException, and a second failure hands over to
 * Task.Package.RebootAndContinue with this item's Name. ConfigureNetAdapterNames requires exactly
 * two netsh interfaces and pairs them with NetworkManager adapters by name. It picks the EtherCAT
 * adapter by connection state or, failing that, by a link-local address from IsLocalLinkAdapter.
 * If both names are already in place it returns without changes.
 */
using Cynerix.MultilabGlobal.Service.General.Dialogs;
using Cynerix.MultilabGlobal.Service.General.Utils;
using DeployAgent.Logging;
using DeployAgent.Utils;
using DeployAgent.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;


namespace DeployAgent.App.SensorLab.Network
{
    public class NetworkConfigureAdapterNamesTaskItem : NetworkTaskItem
    {
        #region Constructors
        public NetworkConfigureAdapterNamesTaskItem(NetworkTask task)
            : base(task, "NetAdapters rename", "Configuring network adapter names")
        {
        }
        #endregion
        #region Overridden methods
        /// <summary>
        /// Configures adapter names. Renaming is done with netsh.
        /// </summary>
        public override void Execute()
        {
            try
            {
                ConfigureNetAdapterNames();
            }
            catch (Exception ex)
            {
                Logger.Instance.Log("unable to automatically configure the network adapter names in the first attempt", ex,
                                    Priority.Medium, Severity.Warning);
                // The call blocks until the user answers; only Retry and Cancel are offered, so
                // any result other than Cancel leads to the second attempt.
                DialogResult result = Prompt.Popup("Network adapters could not be installed automatically. Make sure the network cables are disconnected. Press Retry after the cables have been unplugged or Cancel to cancel the installation.",
                                                   "Warning",
                                                   MessageBoxButtons.RetryCancel,
                                                   MessageBoxIcon.Exclamation);
                if (result == DialogResult.Cancel)
                {
                    throw new ApplicationException("User has aborted installation.");
                }
                try
                {
                    // Pause before the second attempt so the interfaces can settle after the
                    // cables are unplugged.
                    Thread.Sleep(3000);
                    ConfigureNetAdapterNames();
                }
                catch (Exception e)
                {
                    Logger.Instance.Log("unable to automatically configure the network adapter names in the second attempt", e,
                                       Priority.Medium, Severity.Warning);
                    // No exception escapes after the second failure; the step is handed to
                    // RebootAndContinue with -1.
                    Task.Package.RebootAndContinue(Name, -1);
                }
            }
        }

        /// <summary>
        /// Configures network adapter names.
        /// </summary>
        private void ConfigureNetAdapterNames()
        {
            // Determine the names of the LAN and EtherCAT interfaces
            List<Netsh.NetInterfaceInfo> netInterfaceNames = Netsh.GetNetInterfaces();
            // Requiring exactly two lets indexes 0 and 1 below cover every interface.
            if (netInterfaceNames.Count != 2)
            {
                throw new InvalidOperationException("FAIL: Exactly 2 network interfaces are expected. " + netInterfaceNames.Count + " interfaces found.");
            }
            // Check for already existing LAN interface
            if (netInterfaceNames.Where(x => x.InterfaceName.Equals("EtherCAT")).Count() == 1)
            {
                if (netInterfaceNames.Where(x => x.InterfaceName.Equals("LAN")).Count() == 1)
                {
                    // Both target names are already present, so there is nothing to rename; reruns
                    // after a reboot end here.
                    Logger.Instance.Log("Network adapters are configured", Priority.Medium, Severity.Information);
                    return;
                }
            }

            // Determine the PNPDeviceIds of the adapters corresponding to the LAN and EtherCAT interfaces
            List<NetworkAdapter> networkAdapters = new List<NetworkAdapter>(NetworkManager.GetNetworkAdapters());
            // More adapters than interfaces are allowed; only those whose interface name matches
            // one of the two netsh names are used.
            if (networkAdapters.Count < 2)
            {
                throw new InvalidOperationException("FAIL: At least 2 network adapters are expected. " + networkAdapters.Count + " adapters found.");
            }
            NetworkAdapter networkAdapterA = null;
            NetworkAdapter networkAdapterB = null;
            foreach (var networkAdapter in networkAdapters)
            {
                // The null check keeps the first match if two adapters report the same interface
                // name.
                if (networkAdapterA == null && networkAdapter.NetworkInterface.Name.Equals(netInterfaceNames[0].InterfaceName))
                {
                    networkAdapterA = networkAdapter;
                }
                if (networkAdapterB == null && networkAdapter.NetworkInterface.Name.Equals(netInterfaceNames[1].InterfaceName))
                {
                    networkAdapterB = networkAdapter;
                }
            }
            if (networkAdapterA == null || networkAdapterB == null)
            {
                throw new InvalidOperationException("FAIL: Unable to match the interfaces to network adapters.");
            }

            bool isALocalLinkAdapter = IsLocalLinkAdapter(networkAdapterA);
            bool isBLocalLinkAdapter = IsLocalLinkAdapter(networkAdapterB);
            // State is compared to the literal "Connected", so any other text counts as not
            // connected.
            bool isAConnected = (netInterfaceNames[0].State == "Connected");
            bool isBConnected = (netInterfaceNames[1].State == "Connected");

            NetworkAdapter lanAdapter = null;
            NetworkAdapter etherCatAdapter = null;
            // Connection state decides first, and the link-local test is used only when both or
            // neither are connected. Example: A connected and B not gives EtherCAT = A. Both
            // disconnected with only B on 169.254.x.x gives EtherCAT = B and LAN = A.
            if (isAConnected ^ isBConnected || isALocalLinkAdapter ^ isBLocalLinkAdapter)
            {
                if (isAConnected ^ isBConnected)
                {
                    etherCatAdapter = isAConnected ? networkAdapterA : networkAdapterB;
                }
                else if (isALocalLinkAdapter ^ isBLocalLinkAdapter)
                {
                    etherCatAdapter = isALocalLinkAdapter ? networkAdapterA : networkAdapterB;
                }
                // The other adapter of the pair becomes LAN.
                lanAdapter = (etherCatAdapter == networkAdapterA) ? networkAdapterB : networkAdapterA;

                Logger.Instance.Log("The following adapters are determined:", Priority.Low, Severity.Trace);
                Logger.Instance.Log("\t\tEthercat adapter = " + etherCatAdapter.NetworkInterface.Name, Priority.Low, Severity.Trace);
                Logger.Instance.Log("\t\tLAN adapter = " + lanAdapter.NetworkInterface.Name, Priority.Low, Severity.Trace);

                Logger.Instance.Log("Changing adapter names ..", Priority.Low, Severity.Trace);
                try
                {
                    // EtherCAT is renamed first. If the LAN rename then fails, the EtherCAT rename
                    // stays in effect, and only the message is carried into the new exception.
                    Netsh.ChangeNetInterfaceName(etherCatAdapter.NetworkInterface.Name, "EtherCAT");
                    Netsh.ChangeNetInterfaceName(lanAdapter.NetworkInterface.Name, "LAN");
                    Logger.Instance.Log("Adapter names changed.", Priority.Medium, Severity.Information);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("FAIL: " + ex.Message);
                }
            }
            else
            {
                // Equal state and equal link-local status leave no way to tell the two adapters
                // apart.
                throw new InvalidOperationException("FAIL: Exactly one of the interfaces must have a local link address OR only one of them must be connected.");
            }
        }

        /// <summary>
        /// Returns <c>true</c> if the adapter has a local link address, <c>false</c> otherwise.
        /// </summary>
        /// <param name="adapter"></param>
        /// <returns><c>true</c> if the adapter has a local link address, <c>false</c> otherwise.</returns>
        private static bool IsLocalLinkAdapter(NetworkAdapter adapter)
        {
            // An adapter without a NativeInterface, or without addresses, counts as not
            // link-local.
            if (adapter.NativeInterface != null)
            {
                string[] ipAddresses = adapter.NativeInterface.IPAddress;
                if (ipAddresses == null || ipAddresses.Length < 1)
                {
                    return false;
                }
                foreach (var ipAddress in ipAddresses)
                {
                    if (ipAddress.StartsWith("169.254"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
       

        #endregion
    }
}
