/*
 * On systems other than Windows 10 where C:\Twincat\Common32 is missing, copies the Common32 files
 * from the staged installers and moves the COM registration of TcScript.dll to that copy. The copy
 * must run before the registration, because the new registration points into the copied folder.
 */
using System.IO;

using DeployAgent.Logging;
using DeployAgent.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils;


namespace DeployAgent.App.SensorLab.Twincat

{
    public class TwincatConfigureCOMInteractionTaskItem : TwincatTaskItem
    {
        #region Constructors

        public TwincatConfigureCOMInteractionTaskItem(TwincatTask task)
            : base(task, "Twincat COM integration", "Configuring COM integration")
        {
        }

        #endregion
        #region Overridden methods

        public override bool ShouldRun()
        {
            // Windows 10 always skips this step; on other systems, an existing Common32 folder
            // marks the step as already done.
            if (OSHelper.IsWindows10())
            {
                Logger.Instance.Log("Skipping step. Should not be executed on Windows10", Priority.High, Severity.Information);
                return false;
            }
            else
            { return !Directory.Exists(@"C:\Twincat\Common32"); }
        }

        public override void Execute()
        {
            // Copy Files to local hard disk
            CopyCommon32Files();
            RegisterProperAssemblies();
        }

        private void RegisterProperAssemblies()
        {
            //First clear the entry
            ProcessHelper.RunProcess(@"regsvr32", "/s /u C:\\Twincat\\TcScript.dll");
            // The older registration at C:\Twincat\TcScript.dll is removed silently first, then
            // the copy in Common32 is registered.
            ProcessHelper.RunProcess(@"regsvr32", @"/s C:\Twincat\Common32\TcScript.dll");
        }

        private void CopyCommon32Files()
        {
            // This source is filled by the installer staging step under C:\MLG\Installers.
            string sourcePath = @"c:\MLG\Installers\Twincat\Win7\Common32";
            string targetPath = @"C:\Twincat\Common32";

            // Copy content of source to target
            FolderHelper.CopyFolder(sourcePath, targetPath, false, false);
        }

        #endregion
    }
}
