/*
 * Installs TwinCAT when the machine is not Windows 10 and no product named TwinCAT is listed,
 * choosing the installer script from the board architecture stored in the registry. Execute picks
 * the script, checks that it exists, runs it and re-checks the product list. It then calls
 * RebootAndContinue with "Twincat ethernetIP install", which equals
 * TwincatInstallEthernetIPTaskItem.NAME.
 */
using DeployAgent.Logging;
using DeployAgent.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace DeployAgent.App.SensorLab.Twincat
{
    public class TwincatInstallTwincatTaskItem : TwincatTaskItem
    {
        internal const string NAME = "Twincat install";
        public TwincatInstallTwincatTaskItem(TwincatTask task) : base(task, NAME, "Installing TwinCAT") { }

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
            string path;

            try
            {
                Logger.Instance.Log("Detect which version of TwinCAT to install", Priority.Critical, Severity.Information);
                // A missing HEN registry key throws; the catch logs the full exception and
                // rethrows it unchanged, so no installer runs.
                using (var hrcPath = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\HEN", false))
                {
                    if (hrcPath == null)
                    {
                        throw new InvalidOperationException("Registry key not found");
                    }

                    // Only the value BYT, in any case, selects the 2254 script. Anything else,
                    // including an absent value that defaults to an empty string, selects the 2045
                    // script. These are the same numbers TwincatConfigurationCopyTaskItem uses
                    // when picking a TSM file.
                    var value = hrcPath.GetValue("HEN_Architecture", "").ToString();
                    if (value.ToUpper() == "BYT")
                    {
                        Logger.Instance.Log("Detected BYT board", Priority.Critical, Severity.Error);
                        path = GetTwincatFile("1_TCat_2110_2254_norebootplay.bat");
                    }
                    else
                    {
                        Logger.Instance.Log("Detected PNV board", Priority.Critical, Severity.Error);
                        path = GetTwincatFile("1_TCat_2110_2045_norebootplay.bat");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex.ToString(), Priority.Critical, Severity.Error);
                throw;
            }

            // path is always assigned here, because every failure in the try above is rethrown.
            if (!File.Exists(path))
                throw new FileNotFoundException("TwinCAT is not installed and no installer could be found on location " + path);

            // execute installer
            try
            {
                ProcessHelper.RunProcess(path, null);
            }
            catch (Exception ex)
            {
                // Win32 errors keep their native error code; other failures are wrapped in
                // IOException.
                var win32ex = ex as Win32Exception;
                if (win32ex == null)
                    throw new IOException(string.Format("Failure installing TwinCAT: {0}", ex.Message), ex);

                throw new Win32Exception(win32ex.NativeErrorCode, string.Format("Failure installing TwinCAT: {0}", ex.Message));
            }

            // verify that the install went through properly
            if (!IsInstalled())
                throw new InvalidOperationException("TwinCAT did not get properly installed.");

            // reboot here!
            Task.Package.RebootAndContinue("Twincat ethernetIP install", -1);
        }

        /// <summary>
        /// Whole display name, ignoring only case; TwincatConfigurationTaskItem uses the same test
        /// when deciding whether to install the net driver.
        /// </summary>
        protected bool IsInstalled()
        {
            // check if TwinCAT is already installed
            return ProductManager.FindProducts().Where(x => string.Equals("TwinCAT", x.DisplayName, System.StringComparison.OrdinalIgnoreCase)).Count() > 0;
        }
    }
}
