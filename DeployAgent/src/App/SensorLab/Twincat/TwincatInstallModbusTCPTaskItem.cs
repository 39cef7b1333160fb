/*
 * Installs the TwinCAT ModbusTCP server by running a batch file from the TwinCAT installers. The
 * step is skipped on Windows 10 or when IsInstalled reports the server as present. IsInstalled
 * scans installed products for either of two display names and serves both ShouldRun and the check
 * after the run. A verified install ends with RebootAndContinue, passing the ModbusRTU step's name
 * and -1.
 */
using System;
using System.IO;

using DeployAgent.Logging;
using System.ComponentModel;
using DeployAgent.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System.Collections.Generic;
using System.Linq;

namespace DeployAgent.App.SensorLab.Twincat
{
    public class TwincatInstallModbusTCPTaskItem : TwincatTaskItem
    {
        #region Constants
        internal const string NAME = "Twincat ModbusTCP install";
        #endregion
        #region Constructors

        public TwincatInstallModbusTCPTaskItem(TwincatTask task)
            : base(task, NAME, "Installing TwinCAT ModbusTCP")
        {
        }
        #endregion
        #region Overridden methods

        public override bool ShouldRun()
        {
            if (OSHelper.IsWindows10())
            {
                Logger.Instance.Log("Skipping step. Should not be executed on Windows10", Priority.High, Severity.Information);
                return false;
            }
            else
                return !IsInstalled();
        }

        public override void Execute()
        {
            // The batch file sits at the top of the TwinCAT installers folder that GetTwincatFile
            // resolves.
            string fileLocation = GetTwincatFile(@"4_TCTcModbusSrvplay.bat");

            if (!File.Exists(fileLocation))
            {
                throw new FileNotFoundException("TwinCAT ModbusTCP is not installed and no installer could be found on location " + fileLocation);
            }

            try
            {
                // The batch file is run with no arguments.
                ProcessHelper.RunProcess(fileLocation, null);
            }
            catch (Exception ex)
            {
                Win32Exception wx = ex as Win32Exception;

                if (wx == null)
                {
                    throw new IOException(string.Format("Failure installing TwinCAT ModbusTCP: {0}", ex.Message), ex);
                }

                throw new Win32Exception(wx.NativeErrorCode, string.Format("Failure installing TwinCAT ModbusTCP: {0}", ex.Message));
            }

            // Finishing the run is not enough on its own; the product list must now show one of
            // the expected names.
            if (!this.IsInstalled())
            {
                throw new InvalidOperationException("TwinCAT ModbusTCP did not get properly installed.");
            }

            // Reached only after a verified install; it names the ModbusRTU item rather than this
            // one.
            Task.Package.RebootAndContinue(TwincatInstallModbusRTUTaskItem.NAME, -1);
        }

        protected bool IsInstalled()
        {
            List<Product> installedProducts = ProductManager.FindProducts();

            // Exact, case-insensitive display-name match; either of the two names counts as
            // installed.
            bool oldModbus = installedProducts.Any(x => string.Equals("TwinCAT Modbus TCP Server", x.DisplayName, StringComparison.OrdinalIgnoreCase));
            bool newModbus = installedProducts.Any(x => string.Equals("Beckhoff TS6250 Modbus TCP Server", x.DisplayName, StringComparison.OrdinalIgnoreCase));

            return oldModbus || newModbus;
        }
        #endregion
    }
}
