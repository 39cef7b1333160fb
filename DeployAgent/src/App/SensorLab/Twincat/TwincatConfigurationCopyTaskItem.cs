/*
 * Copies the packaged PLC and ATE folders from the package's include folder to C:\MLG, and puts
 * the TSM file that matches the reported TwinCAT version in place as MLG-Wired.tsm. Execute first
 * runs a version check that can clear the persisted TwinCAT flags. It then runs the PLC copy,
 * which is gated on TwincatPlcDirectoryCopied, then the ATE copy, which has no gate, and finally
 * saves the package properties to C:\TwinCAT\System.xml. Copy failures log a warning and call
 * RebootAndContinue with this item's own name, while a missing source folder throws out of Execute
 * instead.
 */
using DeployAgent.Logging;
using DeployAgent.Utils;
using System;
using System.IO;
using System.Reflection;

namespace DeployAgent.App.SensorLab.Twincat
{
    public class TwincatConfigurationCopyTaskItem : TwincatTaskItem
    {
        internal const string NAME = "Twincat configuration copy";

        public TwincatConfigurationCopyTaskItem(TwincatTask task) : base(task, NAME, "Configuring TwinCAT") { }

        public override bool ShouldRun()
        {
            return true;
        }

        public override void Execute()
        {
            // Must come before CopyPlcFiles, because it can reset TwincatPlcDirectoryCopied and so
            // force the PLC copy to run again.
            BackwardCompatibilityCheck();

            CopyPlcFiles();

            CopyATEFiles();

            Task.Package.Properties.Save("C:\\TwinCAT\\System.xml");
        }

        private void BackwardCompatibilityCheck()
        {
            // fix an error when execute an old deployagent on an environment after OS upgrade
            bool isMLGVersionSmaller = FunctionalHelper.ResultOrDefault(() => new Version(Task.Package.Properties.MLGVersion) <= Assembly.GetEntryAssembly().GetName().Version, true);
            if (isMLGVersionSmaller)
            {
                // Clearing these flags makes CopyPlcFiles copy again, and also makes
                // TwincatConfigurationTaskItem.ShouldRun return true.
                Task.Package.Properties.TwincatPlcDirectoryCopied = false;
                Task.Package.Properties.TwincatBootDirectoryCopied = false;
                Task.Package.Properties.TwincatConfigured = false;

                // Saved at once so the reset is on disk even if a later step in Execute throws
                // before the final save.
                Task.Package.Properties.Save("C:\\TwinCAT\\System.xml");
            }
        }

        private void CopyPlcFiles()
        {
            if (!Task.Package.Properties.TwincatPlcDirectoryCopied)
            {
                Logger.Instance.Log("Copying PLC files ..", Priority.Low, Severity.Trace);

                // locate folder
                string location = Path.Combine(Task.Package.IncludeFolder, "PLC");
                string destination = @"C:\MLG\PLC\";
                // A missing source folder throws before the try block, so it bypasses the
                // warning-and-reboot path and propagates out of Execute.
                if (!Directory.Exists(location))
                    throw new FileNotFoundException("Unable to copy PLC files. Folder not found: "+ location);

                // copy files
                try 
                {
                    FolderHelper.CopyFolder(location, destination, true, true);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Log("failure copying files: " + ex.Message, Priority.Medium, Severity.Warning);
                    Task.Package.RebootAndContinue(Name, -1);
                }

                // log success
                Logger.Instance.Log("PLC files copied", Priority.Low, Severity.Debug);

                // select the tsm file matching the installed TwinCAT version
                try
                {
                    string tsm = null;
                    var twincatVersion = TwinCatVersionHelper.GetTwinCatVersion();
                    // Version 2045 selects MLG-Wired_2045.tsm, while 2254 and 2307 both select
                    // MLG-Wired_2254.tsm, and the chosen file overwrites MLG-Wired.tsm. Any other
                    // version throws, which lands in the catch below.
                    if (twincatVersion == TwinCatVersionHelper.TwinCATVersion.Version_2_11_2045)
                    {
                        // move 2045 to current
                        tsm = @"C:\MLG\PLC\Tsm\MLG-Wired_2045.tsm";
                        Logger.Instance.Log("Use TSM file for PNV board. Copy '" + tsm + "' to 'C:\\MLG\\PLC\\Tsm\\MLG-Wired.tsm'", Priority.Low, Severity.Trace);
                        System.IO.File.Copy(tsm, @"C:\MLG\PLC\Tsm\MLG-Wired.tsm", true);
                    }
                    else if (twincatVersion == TwinCatVersionHelper.TwinCATVersion.Version_2_11_2254 ||
                            twincatVersion == TwinCatVersionHelper.TwinCATVersion.Version_2_11_2307)
                    {
                        // move 2254 to current
                        tsm = @"C:\MLG\PLC\Tsm\MLG-Wired_2254.tsm";
                        Logger.Instance.Log("Use TSM file for BYT board. Copy '" + tsm + "' to 'C:\\MLG\\PLC\\Tsm\\MLG-Wired.tsm'", Priority.Low, Severity.Trace);
                        System.IO.File.Copy(tsm, @"C:\MLG\PLC\Tsm\MLG-Wired.tsm", true);
                    }
                    else
                    {
                        throw new InvalidOperationException("TwinCAT version not supported");
                    }

                    // Both versioned TSM files are removed once one has been copied over;
                    // File.Delete does not throw when a file is already absent.
                    Logger.Instance.Log(@"Deleting 'C:\MLG\PLC\Tsm\MLG-Wired_2045.tsm'", Priority.Low, Severity.Trace);
                    System.IO.File.Delete(@"C:\MLG\PLC\Tsm\MLG-Wired_2045.tsm");
                    Logger.Instance.Log(@"Deleting 'C:\MLG\PLC\Tsm\MLG-Wired_2254.tsm'", Priority.Low, Severity.Trace);
                    System.IO.File.Delete(@"C:\MLG\PLC\Tsm\MLG-Wired_2254.tsm");
                }
                catch (Exception ex)
                {
                    // Reached for an unsupported version, a missing versioned TSM file or an IO
                    // error, and handled the same way as a failed folder copy.
                    Logger.Instance.Log("failure renaming tsm: " + ex.Message, Priority.Medium, Severity.Warning);
                    Task.Package.RebootAndContinue(Name, -1);
                }
            }
        }

        /// <summary>
        /// Unlike CopyPlcFiles this has no persisted flag, so the ATE folder is copied on every
        /// Execute.
        /// </summary>
        private void CopyATEFiles()
        {
            Logger.Instance.Log("Copying ATE files ..", Priority.Low, Severity.Trace);

            // locate folder
            string location = Path.Combine(Task.Package.IncludeFolder, "ATE");
            string destination = @"C:\MLG\ATE\";
            if (!Directory.Exists(location))
                throw new FileNotFoundException("Unable to copy ATE files. Folder not found: " + location);

            // copy files
            try
            {
                FolderHelper.CopyFolder(location, destination, true, true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log("failure copying files: " + ex.Message, Priority.Medium, Severity.Warning);
                Task.Package.RebootAndContinue(Name, -1);
            }

            // log success
            Logger.Instance.Log("ATE files copied", Priority.Low, Severity.Debug);
        }
    }
}
