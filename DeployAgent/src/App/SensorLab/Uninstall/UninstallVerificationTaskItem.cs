/*
 * Confirms after uninstall that no MLGService product is listed and no MLGService Windows service
 * exists, throwing InvalidOperationException for whichever check fails first.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using DeployAgent.Utils;

namespace DeployAgent.App.SensorLab.Uninstall
{
    public class UninstallVerificationTaskItem : UninstallTaskItem
    {
        /// <summary>
        /// UninstallServiceTaskItem passes this NAME to RebootAndContinue after cleanup that needs
        /// a reboot.
        /// </summary>
        internal const string NAME = "Uninstall verification";

        public UninstallVerificationTaskItem(UninstallTask task) : base(task, NAME, "Verify uninstallated products") { }

        public override void Execute()
        {
            var productName = "MLGService";
            var serviceName = "MLGService";

            if (WinProductBrowser.FindProducts<iM2Product>(productName).Count > 0)
            {
                throw new InvalidOperationException(string.Format(@"Product {0} did not get uninstalled correctly", productName));
            }

            // check service uninstalled
            if (ServiceController.GetServices().Any(s => s.ServiceName == serviceName))
            {
                throw new InvalidOperationException(string.Format(@"Windows service {0} did not get uninstalled correctly", serviceName));
            }
        }
    }
}
