/*
 * Configures TwinCAT once its Windows service is running: it activates two PLC projects through
 * TCatPlcCtrl.exe, then the TSM through an AutoIt script. Execute waits up to 20 seconds for the
 * service, registers a custom COM message filter and reads the target AMS NetId from the system
 * manager. It then runs ActivatePlc and ActivateTsm, revokes the filter and pauses two seconds.
 * Scripts come from the package's manifest resources and are written to temp files that are
 * deleted after use. Filter failures are only logged, while failures reading the NetId, loading
 * scripts or running the tools stop the step.
 */
using System;
using System.IO;
using System.Threading;

using DeployAgent.Logging;
using DeployAgent.Utils;

using TCatSysManagerLib;
using System.Windows.Forms;
using MessageFilterHandler;

namespace DeployAgent.App.SensorLab.Twincat
{
    public class TwincatConfigurationStartTaskItem : TwincatTaskItem
    {
        #region Constants
        internal const string NAME = "Configuring PLC / TSM";
        internal const int FLAG_TC_ACTIVATION = 0x00000001;
        #endregion
        #region Constructors
        public TwincatConfigurationStartTaskItem(TwincatTask task)
            : base(task, NAME, "Configuring  TwinCAT PLC / TSM")
        {
        }
        #endregion
        #region Overridden methods

        /// <summary>
        /// Runs on every platform and every pass, with no skip condition.
        /// </summary>
        public override bool ShouldRun()
        {
            return true;
        }

        public override void Execute()
        {
            ProcessHelper.WaitForWindowsServiceRunning(SensorLabPackage.TWINCATSERVICENAME, TimeSpan.FromSeconds(20));

            try
            {
                // Registered before the system manager is used below; if registration fails, the
                // failure is logged and the work continues without the filter.
                MessageFilter.Register();
            }
            catch (Exception e)
            {
                Logger.Instance.Log("Custom Message Filter could not be registered: " + e.Message,
                                        Priority.Medium, Severity.Warning);
            }

            string amsNetId = RetrieveAmsNetId();
            // ActivatePlc needs the NetId to build each runtime address.
            ActivatePlc(amsNetId);

            ActivateTsm(@"C:\MLG\PLC\Tsm\MLG-Wired.tsm");

            try
            {
                MessageFilter.Revoke();
            }
            catch (Exception e)
            {
                Logger.Instance.Log("Custom Message Filter could not be revoked: " + e.Message,
                                        Priority.Low, Severity.Information);
            }

            Thread.Sleep(TimeSpan.FromSeconds(2));
            
        }
        #endregion
        #region Implementation

        private string RetrieveAmsNetId()
        {
            Logger.Instance.Log("Reading TwinCAT Ams NetId", Priority.Low, Severity.Trace);

            try
            {
                // Creates the COM system manager and asks it for the target's AMS NetId, which
                // prefixes every runtime address built later.
                ITcSysManager2 manager = (ITcSysManager2)new TcSysManager();
                string amsNetId = manager.GetTargetNetId();
                Logger.Instance.Log("TwinCAT Ams NetId: '" + amsNetId + "'", Priority.Low, Severity.Trace);
                return amsNetId;
            }
            catch (Exception ex)
            {
                // A Win32Exception is rethrown with the same native code; any other exception
                // becomes an IOException that wraps the original.
                System.ComponentModel.Win32Exception wx = ex as System.ComponentModel.Win32Exception;
                if (wx == null)
                {
                    throw new IOException(string.Format("Failure retrieving AMS NET ID from TwinCAT: {0}", ex.Message), ex);
                }
                throw new System.ComponentModel.Win32Exception(wx.NativeErrorCode, string.Format("Failure retrieving AMS NET ID from TwinCAT: {0}", ex.Message));
            }
        }

        private void ActivatePlc(string amsNetId)
        {
            Logger.Instance.Log("Executing script to activate PLC", Priority.Low, Severity.Information);

            const string scriptName = "ActivatePlc.cmd";
            string script;
            try
            {
                // The template is read into memory once, and each PLC project gets its own
                // filled-in copy of it.
                using (Stream stream = Task.Package.GetManifestResource(scriptName))
                using (StreamReader streamReader = new StreamReader(stream))
                {
                    script = streamReader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Failure loading resource " + scriptName + " from the manifest: " + ex.Message, ex);
            }

            const string sensorLabPLCPath = @"C:\MLG\PLC\PLC\MultilabGlobal.pro";
            const string sensorLabRT2PLCPath = @"C:\MLG\PLC\PLC\MultilabGlobal_RT2.pro";

            // The same template serves two projects, each with its own runtime number, temp script
            // and log file.
            ActivatePlcProject(script, amsNetId, sensorLabPLCPath, 801);
            ActivatePlcProject(script, amsNetId, sensorLabRT2PLCPath, 811);
        }

        private void ActivatePlcProject(string originalScriptContent, string amsNetId, string plcProject,
                                        int plcRuntime)
        {
            // Putting the runtime number in the file names keeps the two runs apart; for example
            // 801 gives ActivatePlc_801.cmd and C:\MLG\Deploy\ActivatePlc_801.log.
            string scriptFileName = string.Format("ActivatePlc_{0}.cmd", plcRuntime);
            string logFileName = string.Format("ActivatePlc_{0}.log", plcRuntime);
            string logFile = Path.Combine(@"C:\MLG\", "Deploy", logFileName);
            string tempScript = null;

            Logger.Instance.Log(string.Format("Activating PLC project (AmsNetId={0}|PlcRuntime={1}|PlcProject={2}",
                                              amsNetId, plcRuntime, plcProject), Priority.Low, Severity.Information);

            //delete loginfo file if it exists
            FolderHelper.TryDeleteFile(logFile);
            try
            {
                // Replaces %RUNTIME% with NetId:runtime; for example NetId 5.1.2.3.1.1 with
                // runtime 801 gives 5.1.2.3.1.1:801.
                string script =
                    originalScriptContent.Replace("%RUNTIME%", string.Format("{0}:{1}", amsNetId,
                                                                             plcRuntime));

                //run script on the temp file
                tempScript = Program.GetTempPath(scriptFileName, script);
                // The arguments are the project path, /show hide, /out with the quoted log path
                // and /cmd with the quoted script path; the project path itself is not quoted.
                string args = plcProject + @" /show hide /out """ + logFile
                              + @""" /cmd """ + tempScript + @"""";

                Logger.Instance.Log(@"C:\TwinCAT\Plc\TCatPlcCtrl.exe " + args, Priority.Low, Severity.Information);
                Logger.Instance.Log("Content of script: " + script, Priority.Low, Severity.Information);
                ProcessHelper.RunProcess(@"C:\TwinCAT\Plc\TCatPlcCtrl.exe", args);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // A Win32Exception with native code 1 is swallowed and the step carries on, while
                // other codes are rethrown. Exceptions of other types are not caught here and pass
                // through unchanged.
                if (ex.NativeErrorCode != 1)
                {
                    throw;
                }
            }
            finally
            {
                // Runs even on failure; tempScript is still null if the template replacement or
                // the temp write threw. The delete result is only logged.
                string succeeded = FolderHelper.TryDeleteFile(tempScript) ? "Success" : "Failed";
                Logger.Instance.Log("Deleted file " + tempScript + ": " + succeeded, Priority.Low,
                                    Severity.Information);
            }
        }


        private void ActivateTsm(string tsmFile)
        {
            Logger.Instance.Log("Executing script to activate TSM", Priority.Low, Severity.Information);

            // get script
            const string scriptName = "ActivateTsm.au3";
            string script;
            try
            {
                // GetTempPath is given the resource stream here and returns the path of the temp
                // script that is then passed to AutoIt.
                script = Program.GetTempPath(scriptName, Task.Package.GetManifestResource(scriptName));
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Failure loading resource " + scriptName + " from the manifest: " + ex.Message, ex);
            }

            // run script
            try
            {
                // Only the file name is passed to the script (for example MLG-Wired.tsm), not the
                // full path.
                FileInfo fiTsmFile = new FileInfo(tsmFile);
                ProcessHelper.RunProcess(@"C:\Program Files\AutoIt3\AutoIt3.exe", script + " " + fiTsmFile.Name);
            }
            catch (Exception ex)
            {
                System.ComponentModel.Win32Exception wx = ex as System.ComponentModel.Win32Exception;

                if (wx == null)
                {
                    throw new IOException(string.Format("Failure activating the TSM: {0}", ex.Message), ex);
                }
                throw new System.ComponentModel.Win32Exception(wx.NativeErrorCode, string.Format("Failure activating the TSM : {0}", ex.Message));
            }
            finally
            {
                // The temp script is removed whether or not AutoIt succeeded.
                FolderHelper.TryDeleteFile(script);
            }
        }

        #endregion
    }
}
