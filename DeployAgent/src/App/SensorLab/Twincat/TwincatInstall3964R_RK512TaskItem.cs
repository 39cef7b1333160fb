/*
 * Installs three TwinCAT PLC library files for 3964R and RK512 communication into
 * C:\TwinCAT\Plc\Lib, and skips this on Windows 10. Execute resolves the sources through
 * GetTwincatFile and checks that all three exist before copying any of them. It then replaces each
 * target in turn through Copy3964RLib, which clears read-only, deletes the old file, copies the
 * new one and wraps any failure with the library description.
 */
using System;
using System.IO;

using DeployAgent.Logging;
using System.ComponentModel;
using DeployAgent.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace DeployAgent.App.SensorLab.Twincat
{
    public class TwincatInstall3964R_RK512TaskItem : TwincatTaskItem
    {
        #region Constants
        internal const string NAME = "Twincat 3964R_RK512 install";
        internal const string TARGETLIB_3964R = @"C:\TwinCAT\Plc\Lib\COMlib3964R_V2.lib";
        internal const string TARGETLIB_RK512 = @"C:\TwinCAT\Plc\Lib\COMlibRK512_V2.lib";
        internal const string TARGETLIB_COMlib = @"C:\TwinCAT\Plc\Lib\COMlibV2.lib";
        #endregion

        #region Constructors

        public TwincatInstall3964R_RK512TaskItem(TwincatTask task)
            : base(task, NAME, "Installing TwinCAT 3964R_RK512")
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
                return true;
        }

        public override void Execute()
        {
            // All three sources live in the 3964R_RK512 subfolder of the folder that
            // GetTwincatFile resolves.
            string fileLocation3964R = GetTwincatFile(@"3964R_RK512\COMlib3964R_V2.lib");
            string fileLocationRK512 = GetTwincatFile(@"3964R_RK512\COMlibRK512_V2.lib");
            string fileLocationCOMlib = GetTwincatFile(@"3964R_RK512\COMlibV2.lib");
            string target3964R = TARGETLIB_3964R;
            string targetRK512 = TARGETLIB_RK512;
            string targetCOMlib = TARGETLIB_COMlib;

            // Checking all three up front means a missing source leaves the existing libraries
            // untouched.
            if (!File.Exists(fileLocation3964R))
            {
                throw new FileNotFoundException("TwinCAT 3964R Lib could not be found on location " + fileLocation3964R);
            }


            if (!File.Exists(fileLocationRK512))
            {
                throw new FileNotFoundException("TwinCAT RK512 Lib could not be found on location " + fileLocationRK512);
            }

            if (!File.Exists(fileLocationCOMlib))
            {
                throw new FileNotFoundException("TwinCAT 3964R_RK512 COMlib Lib could not be found on location " + fileLocationCOMlib);
            }
            // copy 3964R file
            Copy3964RLib(fileLocation3964R, target3964R, "3964R");
            // copy RK512 file
            Copy3964RLib(fileLocationRK512, targetRK512, "RK512");
            // copy COMlib
            Copy3964RLib(fileLocationCOMlib, targetCOMlib, "COMlib");
        }

        /// <summary>
        /// Replaces the target by deleting and then copying rather than overwriting; a failure
        /// between the two steps leaves no file at the target.
        /// </summary>
        private void Copy3964RLib(string sourceLocation, string targetLocation, string description)
        {
            try
            {
                FileInfo file = new FileInfo(targetLocation);
                // Remove file if already exists
                if (file.Exists)
                {
                    // FileInfo.Delete fails on read-only files, so the flag is cleared first.
                    if (file.IsReadOnly)
                    {
                        file.IsReadOnly = false;
                    }
                    file.Delete();
                }
                // copy file
                File.Copy(sourceLocation, targetLocation);
            }
            catch (Exception ex)
            {
                // A Win32Exception keeps its native code but not the original exception; any other
                // failure becomes an IOException that wraps it.
                Win32Exception wx = ex as Win32Exception;

                if (wx == null)
                {
                    // The format arguments are in reverse order: {1} is the description and {0}
                    // the message, which gives for example "Failure copying TwinCAT RK512 lib:
                    // ...".
                    throw new IOException(string.Format("Failure copying TwinCAT {1} lib: {0}", ex.Message, description), ex);
                }

                throw new Win32Exception(wx.NativeErrorCode, string.Format("Failure copying TwinCAT {1} lib: {0}", ex.Message, description));
            }
        }

        #endregion
    }
}
