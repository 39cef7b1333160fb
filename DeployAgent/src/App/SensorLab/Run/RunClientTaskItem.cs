/*
 * Launches the desktop client for every installed product whose display name matches MLGClient,
 * without waiting for any of them to exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using DeployAgent.Logging;
using DeployAgent.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace DeployAgent.App.SensorLab.Run
{
    public class RunClientTaskItem : RunTaskItem
    {
        public RunClientTaskItem(RunTask task) : base(task, "Client run", "Running the client") { }

        public override void Execute()

        {

            string rootpath = @"C:\MLG\CLIENT\";
            var productName = "MLGClient";
            var assemblyName = "Cynerix.MultilabGlobal.Wpf.Client.exe";

            foreach (var product in ProductManager.FindProductsByDisplayName(productName))
            {
                var exe = product.InstallLocation;
                // A blank InstallLocation falls back to C:\MLG\CLIENT\; a folder then gets the exe
                // name appended, and anything else is taken as the exe path itself.
                if (exe.Trim().Length == 0)
                {
                    exe = rootpath;
                }

                if (Directory.Exists(exe))
                {
                    exe = Path.Combine(exe, assemblyName);
                }

                // A missing exe throws and ends the loop, so products later in the list are not
                // started.
                if (!File.Exists(exe))
                {
                    throw new FileNotFoundException(string.Format(@"Cannot find executable of {0}", product.DisplayName), exe);
                }

                try
                {
                    Process.Start(exe);
                }
                catch (Exception exception)
                {
                    // Start failures are rewrapped with the product's display name so the log
                    // shows which install failed.
                    throw new IOException(string.Format("Failure starting {0}", product.DisplayName), exception);
                }
            }
        }

    }
}
