/*
 * Installs the virtual serial COM driver from the packaged 3_TCvirtCOMplay.bat script when the
 * machine is not Windows 10 and the driver is not yet listed. After running the script it
 * re-checks the product list and throws if the driver is still absent. It then calls
 * RebootAndContinue with "Twincat installation end", which equals
 * TwincatInstallEndInstallationTaskItem.NAME.
 */
using DeployAgent.Logging;
using DeployAgent.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace DeployAgent.App.SensorLab.Twincat
{
    public class TwincatInstallVirtualCOMDriverTaskItem : TwincatTaskItem
    {
        internal const string NAME = "Twincat virtual com driver install";
        public TwincatInstallVirtualCOMDriverTaskItem(TwincatTask task) : base(task, NAME, "Installing TwinCAT Virtual Serial COM Driver") { }

        public override bool ShouldRun()
        {
            // this step is skipped on Windows 10
            if (OSHelper.IsWindows10())
            {
                Logger.Instance.Log("Skipping step. Should not be executed on Windows10", Priority.High, Severity.Information);
                return false;
            }

            return !IsInstalled();
        }

        public override void Execute()
        {
            // locate installation file
            string path = GetTwincatFile("3_TCvirtCOMplay.bat");
            // A missing script throws FileNotFoundException before anything is run.
            if (!File.Exists(path))
                throw new FileNotFoundException("TwinCAT Virtual Serial COM Driver is not installed and no installer could be found on location " + path);

            // execute installer
            try
            {
                ProcessHelper.RunProcess(path, null);
            }
            catch (Exception ex)
            {
                // Win32 errors are rethrown with their native error code; anything else becomes an
                // IOException carrying the original exception.
                var win32ex = ex as Win32Exception;
                if (win32ex == null)
                    throw new IOException(string.Format("Failure installing TwinCAT Virtual Serial COM Driver: {0}", ex.Message), ex);

                throw new Win32Exception(win32ex.NativeErrorCode, string.Format("Failure installing TwinCAT Virtual Serial COM Driver: {0}", ex.Message));
            }

            // verify that the install went through properly
            if (!IsInstalled())
            {
                throw new InvalidOperationException("TwinCAT Virtual Serial COM Driver did not get properly installed.");
            }

            Task.Package.RebootAndContinue("Twincat installation end", -1);
        }

        /// <summary>
        /// Accepts either of two display names, compared ignoring case, so the driver counts as
        /// installed under either listing. The product list is fetched once and scanned twice.
        /// </summary>
        protected bool IsInstalled()
        {
            // check if the virtual serial COM driver is already installed
            var products = ProductManager.FindProducts();
            var twinCatNamedDriverInstalled = products.Any(x => string.Equals("TwinCAT Virtual Serial COM Driver", x.DisplayName, System.StringComparison.OrdinalIgnoreCase));
            var beckhoffNamedDriverInstalled = products.Any(x => string.Equals("Beckhoff TS6360 Virtual Serial COM Driver", x.DisplayName, System.StringComparison.OrdinalIgnoreCase));

            return twinCatNamedDriverInstalled || beckhoffNamedDriverInstalled;
        }
    }
}
