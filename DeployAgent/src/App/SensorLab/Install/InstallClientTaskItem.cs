/*
 * Installs the client MSI from the package's include folder with msiexec, then checks the
 * installed-products list for it. The setup file must exist before anything runs. A Win32Exception
 * from the process run is tolerated when its native code is 1641 or 3010; other codes and other
 * exceptions are rethrown with the product name added. Whatever the run reports, the step succeeds
 * only when a product with display name MLGClient is found afterwards.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Reflection;

using DeployAgent.Logging;
using DeployAgent.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace DeployAgent.App.SensorLab.Install
{
    public class InstallClientTaskItem : InstallTaskItem
    {
        #region Constructors
        public InstallClientTaskItem(InstallTask task)
            : base(task, "Client installation", "Installing the client")
        {
        }
        #endregion
        #region Overridden methods

        public override void Execute()
        {
            const string productName = "MLGClient";
            const string setupName = "Cynerix.MultilabGlobal.Wpf.Client.Setup.msi";
            string setupSource = Path.Combine(Task.Package.IncludeFolder, setupName);

            if (!File.Exists(setupSource))
            {
                throw new FileNotFoundException(string.Format("The setup for {0} cannot be found", productName), setupSource);
            }

            try
            {
                // The logged version is this agent assembly's version, not the version of the MSI
                // being installed.
                Logger.Instance.LogFormat("installing {0} Version = {1}", Priority.Medium, Severity.Information, productName, Assembly.GetAssembly(typeof(Program)).GetName().Version.ToString());
                // /i installs the package and /qb shows only basic progress UI; the path is quoted
                // so a folder with spaces still works.
                ProcessHelper.RunProcess("msiexec.exe", string.Format("/i \"{0}\" /qb", setupSource));
            }
            catch (Exception ex)
            {
                Win32Exception wx = ex as Win32Exception;

                if (wx == null)
                {
                    throw new IOException(string.Format("Failure installing {0}: {1}", productName, ex.Message), ex);
                }

                // These two codes fall through to the display-name check below instead of failing
                // the step.
                if (wx.NativeErrorCode != 1641 && wx.NativeErrorCode != 3010)
                {
                    throw new Win32Exception(wx.NativeErrorCode, string.Format("Failure installing {0}: exit code = {1}: {2}", productName, wx.NativeErrorCode, ex.Message));
                }
            }

            // check if the client really is installed
            if (ProductManager.FindProductsByDisplayName(productName).Count == 0)
            {
                throw new InvalidOperationException(string.Format("{0} did not get installed correctly", productName));
            }
        }        
        #endregion
    }
}
