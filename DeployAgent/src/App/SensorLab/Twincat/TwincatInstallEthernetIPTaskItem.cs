/*
 * Installs the TwinCAT EthernetIP component by running the packaged 2_TCethIPplay.bat script. It
 * is skipped on Windows 10 and when the component is already listed as an installed product. After
 * the script the product list is checked again, and a missing entry throws. On success the item
 * calls RebootAndContinue naming "Twincat ModbusTCP install".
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
    public class TwincatInstallEthernetIPTaskItem : TwincatTaskItem
    {
        internal const string NAME = "Twincat ethernetIP install";
        public TwincatInstallEthernetIPTaskItem(TwincatTask task) : base(task, NAME, "Installing TwinCAT EthernetIP") { }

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
            string path = GetTwincatFile("2_TCethIPplay.bat");
            if (!File.Exists(path))
                throw new FileNotFoundException("TwinCAT EthernetIP is not installed and no installer could be found on location " + path);

            // execute installer
            try
            {
                ProcessHelper.RunProcess(path, null);
            }
            catch (Exception ex)
            {
                // Win32 errors keep their native error code; other failures are wrapped in
                // IOException with the original as inner exception.
                var win32ex = ex as Win32Exception;
                if (win32ex == null)
                    throw new IOException(string.Format("Failure installing TwinCAT EthernetIP: {0}", ex.Message), ex);

                throw new Win32Exception(win32ex.NativeErrorCode, string.Format("Failure installing TwinCAT EthernetIP: {0}", ex.Message));
            }

            // verify that the install went through properly
            if (!IsInstalled())
                throw new InvalidOperationException("TwinCAT EthernetIP did not get properly installed.");

            // reboot here!
            Task.Package.RebootAndContinue("Twincat ModbusTCP install", -1);
        }

        /// <summary>
        /// Matches the whole display name, ignoring only case, so a product with a longer or
        /// differently worded name is not counted.
        /// </summary>
        protected bool IsInstalled()
        {
            // check if TwinCAT EthernetIP is already installed
            return ProductManager.FindProducts().Where(x => string.Equals("TwinCAT EthernetIP Slave", x.DisplayName, System.StringComparison.OrdinalIgnoreCase)).Count() > 0;
        }
    }
}
