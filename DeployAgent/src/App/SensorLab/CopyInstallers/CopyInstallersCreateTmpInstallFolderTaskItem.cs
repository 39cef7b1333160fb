/*
 * Stages installer files on the local disk and swaps the TeamViewer QuickSupport package in the
 * debug tools folder. Execute mirrors the package's install folder into C:\MLG\Installers\ and
 * makes it writable before and after the copy, then calls ReplaceTeamviewer. ReplaceTeamviewer
 * deletes the NL package and copies the EN one from the staged Installers\Debug folder, so it
 * depends on that staging step having placed the file there. The swap runs even when the source
 * folder is missing and staging was skipped. Failures are rethrown with a step-specific message,
 * and a Win32Exception keeps its native error code.
 */
using System;
using System.IO;
using System.ComponentModel;

using DeployAgent.Logging;
using DeployAgent.Utils;

using System.Diagnostics;

namespace DeployAgent.App.SensorLab.CopyInstallers
{
    public class CopyInstallersCreateTmpInstallFolderTaskItem : CopyInstallersTaskItem
    {
        #region Constants
        /// <summary>
        /// File names of the package removed from, and the package placed into, C:\MLG\Debug
        /// Tools\TeamViewer\.
        /// </summary>
        internal const string TEAMVIEWER_NL = "TeamViewerQS_nl.exe";
        internal const string TEAMVIEWER_EN = "TeamViewerQS-ckq.exe";
        #endregion

        #region Constructors

        public CopyInstallersCreateTmpInstallFolderTaskItem(CopyInstallersTask task)
            : base(task, "Installers copy", "Copying the installers to hard disk")
        {
        }

        #endregion
        #region Overridden methods

        public override void Execute()
        {
            // Staging only happens when this folder exists; otherwise Execute goes straight to the
            // TeamViewer swap.
            string sourcePath = Task.Package.InstallFolder;

            // Check source folder exists
            if (Directory.Exists(sourcePath))
            {
                string tmpInstallFolder = @"C:\MLG\Installers\";

                // Create temporary install folder
                FolderHelper.TryCreateFolder(tmpInstallFolder);
                // Clearing read-only before the copy lets the overwriting copy replace files
                // already in the folder; the second call after the copy covers the newly copied
                // files.
                FolderHelper.TryMakeReadWritable(tmpInstallFolder, true);

                // Copy content of source to target
                FolderHelper.CopyFolder(sourcePath, tmpInstallFolder, true, true);

                // Set Files writable 
                FolderHelper.TryMakeReadWritable(tmpInstallFolder, true);
            }
            // replace teamviewer with teamviewer EN
            ReplaceTeamviewer();
        }

        /// <summary>
        /// Removes the Teamviewer NL install package from  MLG\Debug Tools\Teamviewer and
        /// copies the new english package to this location
        /// </summary>
        private void ReplaceTeamviewer()
        {
            // remove old TeamviewerNL package
            try
            {
                string fileLocation = Path.Combine(@"C:\MLG\Debug Tools\TeamViewer\", TEAMVIEWER_NL);
                if (File.Exists(fileLocation))
                {
                    var fileInfo = new FileInfo(fileLocation);
                    // File.Delete rejects read-only files, so the attribute is cleared first.
                    if (fileInfo.IsReadOnly)
                    {
                        fileInfo.IsReadOnly = false;
                    }
                    File.Delete(fileLocation);
                }
            }
            catch (Exception ex)
            {
                // A Win32Exception is rethrown with its NativeErrorCode but without the original
                // as inner exception; any other exception becomes an IOException that keeps the
                // original as inner exception.
                Win32Exception wx = ex as Win32Exception;

                if (wx == null)
                {
                    throw new IOException(string.Format("Failure deleting TeamviewerNL: {0}", ex.Message), ex);
                }
                throw new Win32Exception(wx.NativeErrorCode, string.Format("Failure deleting TeamviewerNL: {0}", ex.Message));
            }

            // copy new EN package
            string source = GetInstallerFile(TEAMVIEWER_EN, "Debug");
            // A missing EN package stops the step even though the NL package may already have been
            // deleted above.
            if (!File.Exists(source))
            {
                throw new FileNotFoundException("Teamviewer EN could not be found on location " + source);
            }
            string target = Path.Combine(@"C:\MLG\Debug Tools\TeamViewer\", TEAMVIEWER_EN);
            try
            {
                // create directories in case they don't exist
                if (!Directory.Exists(@"C:\MLG\"))
                {
                    Directory.CreateDirectory(@"C:\MLG\");
                }
                if (!Directory.Exists(@"C:\MLG\Debug Tools\"))
                {
                    Directory.CreateDirectory(@"C:\MLG\Debug Tools\");
                }
                if (!Directory.Exists(@"C:\MLG\Debug Tools\TeamViewer\"))
                {
                    Directory.CreateDirectory(@"C:\MLG\Debug Tools\TeamViewer\");
                }

                // An existing target is left in place, because File.Copy without overwrite throws
                // when the target exists; a rerun therefore does not fail here.
                if (!File.Exists(target))
                {
                    File.Copy(source, target);
                }
            }
            catch (Exception ex)
            {
                Win32Exception wx = ex as Win32Exception;

                if (wx == null)
                {
                    throw new IOException(string.Format("Failure copying TeamviewerEN: {0}", ex.Message), ex);
                }
                throw new Win32Exception(wx.NativeErrorCode, string.Format("Failure copying TeamviewerEN: {0}", ex.Message));
            }
        }

        internal string GetInstallerFile(string fileName, string targetDir)
        {
            // Builds C:\MLG\Installers\<targetDir>\<fileName>; for example
            // ("TeamViewerQS-ckq.exe", "Debug") gives
            // C:\MLG\Installers\Debug\TeamViewerQS-ckq.exe, which is the staged copy made by
            // Execute.
            return Path.Combine(@"C:\MLG\Installers\", Path.Combine(targetDir, fileName));
        }

        #endregion
    }
}
