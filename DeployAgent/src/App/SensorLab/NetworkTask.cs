/*
 * Defines the network step, which holds one item that configures adapter names, plus the EtherCAT
 * and LAN labels used within the assembly.
 */
using DeployAgent.App.SensorLab.Network;

namespace DeployAgent.App.SensorLab
{
    public class NetworkTask : SensorLabTask
    {
        internal const string ETHERCAT = "EtherCAT";
        internal const string LAN = "LAN";

        public NetworkTask(SensorLabPackage package)
            : base(package, "Network", "Network")
        {
            TaskItems.Add(new NetworkConfigureAdapterNamesTaskItem(this));
        }
    }
}
