/*
 * Replaces C:\TwinCAT\Plc\Lib\ModbusRTU.lib with the copy from the ModbusRTU folder of the TwinCAT
 * installers, except on Windows 10. The source must exist before the old library is touched. The
 * target is then unlocked, deleted and copied again, and failures are rethrown with the native
 * code kept for a Win32Exception.
 */
using System;
using System.IO;

using DeployAgent.Logging;
using System.ComponentModel;
using DeployAgent.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace DeployAgent.App.SensorLab.Twincat
{
    public class TwincatInstallModbusRTUTaskItem : TwincatTaskItem
    {
        #region Constants
        internal const string NAME = "Twincat ModbusRTU install";
        /// <summary>
        /// NAME is also passed to RebootAndContinue by the ModbusTCP step.
        /// </summary>
        internal const string TARGETLIB = @"C:\TwinCAT\Plc\Lib\ModbusRTU.lib";
        #endregion
        #region Constructors

        public TwincatInstallModbusRTUTaskItem(TwincatTask task)
            : base(task, NAME, "Installing TwinCAT ModbusRTU")
        {
        }
        #endregion
        #region Overridden methods

        public override bool ShouldRun()
        {
            // There is no installed check, so the step runs on every pass on other systems and
            // replaces whatever file is present.
            if (OSHelper.IsWindows10())
            {
                Logger.Instance.Log("Skipping step. Should not be executed on Windows10", Priority.High, Severity.Information);
                return false;
            }
            else
                return true;
        }

        public override void Execute()
        {
            string fileLocation = GetTwincatFile(@"ModbusRTU\ModbusRTU.lib");
            string target = TARGETLIB;

            if (!File.Exists(fileLocation))
            {
                throw new FileNotFoundException("TwinCAT ModbusRTU Lib could not be found on location " + fileLocation);
            }

            try
            {
                FileInfo file = new FileInfo(target);

                // Remove file if already exists
                if (file.Exists)
                {
                    if (file.IsReadOnly)
                    {
                        // Read-only is cleared first because Delete rejects read-only files.
                        file.IsReadOnly = false;
                    }
                    file.Delete();
                }

                // The copy does not overwrite, so it depends on the delete above having removed
                // the target.
                File.Copy(fileLocation, target);
            }
            catch (Exception ex)
            {
                Win32Exception wx = ex as Win32Exception;

                if (wx == null)
                {
                    throw new IOException(string.Format("Failure copying TwinCAT ModbusRTU lib: {0}", ex.Message), ex);
                }

                throw new Win32Exception(wx.NativeErrorCode, string.Format("Failure copying TwinCAT ModbusRTU lib: {0}", ex.Message));
            }
        }

        #endregion
    }
}
