/*
 * Restores the database from a zipped backup, then adapts the restored data to the hardware type
 * recorded in the registry. RestoreDatabase runs a series of checks before anything changes: the
 * system drive must have at least twice the uncompressed size of the MLGDB.bak entry, every zip
 * entry must extract inside a new temp folder, and the backup's metadata version must not be newer
 * than the current database version. Only then does it stop the instrument and compare the
 * backup's total size with free space. It switches to manual control, restores the database, runs
 * the database update step, and applies the hardware conversion in one transaction. Each outcome
 * is returned as an ImportDatabaseResult. Exceptions are logged and reported as Error. The finally
 * block always sets the state back to Normal and deletes the temp folder.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Ionic.Zip;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.ImportExportDatabase;
using Cynerix.MultilabGlobal.Service.General.Instrument.State;
using Cynerix.MultilabGlobal.Service.Instrument.Instrument;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    public class RestoreDatabaseHelper
    {
        public ImportDatabaseResult RestoreDatabase(string filename)
        {
            string tempDirPath = null;

            try
            {
                #region Check Free Disk Space

                // If no drive matches the system root, this is null, and the next line throws into
                // the catch, giving Error. Dividing by 1048576 converts bytes to MiB, so 2 GiB
                // free gives 2048.
                var driveWithSystemDirectory = DriveInfo.GetDrives().SingleOrDefault(d => d.RootDirectory.Name.Equals(Path.GetPathRoot(Environment.SystemDirectory)));
                var availableFreeSpace = driveWithSystemDirectory.AvailableFreeSpace / 1048576d;
                
                // A file name without the .zip extension is rejected before anything is opened or
                // extracted.
                if (!filename.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
                {
                    return new ImportDatabaseResult(ImportDatabaseResultTypes.InvalidBackupFile);
                }

                var guid = Guid.NewGuid().ToString();
                // A GUID folder per call keeps separate restores apart. tempDirPath is set before
                // extraction so the finally block can remove partial output.
                tempDirPath = Path.Combine(@"C:\MLG\Temp\", guid);
                using (ZipFile zip = new ZipFile(filename))
                {
                    // Check the size of the .bak-file, which is unzipped. Ensure free space on system partition is at least twice of bak-file
                    var bakEntry = zip.SelectEntries("MLGDB.bak", "").FirstOrDefault();
                    // A backup without an MLGDB.bak entry is treated as invalid.
                    if (bakEntry == null)
                    {
                        return new ImportDatabaseResult(ImportDatabaseResultTypes.InvalidBackupFile);
                    }
                    // For example, a 500 MiB .bak needs at least 1000 MiB free.
                    var totalFileSizeBak = bakEntry.UncompressedSize / 1048576d;
                    if (availableFreeSpace < 2 * totalFileSizeBak)
                    {
                        return new ImportDatabaseResult(ImportDatabaseResultTypes.InsufficientHardDiskSpace) { AvailableFreeSpace = availableFreeSpace, MinimumRequiredFreeSpace = 2 * totalFileSizeBak };
                    }

                    // Every entry must resolve to a location inside the temp directory
                    var tempDirFullPath = Path.GetFullPath(tempDirPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    // The trailing separator added above means a sibling folder whose name merely
                    // starts with the GUID does not pass. An entry such as "../x" resolves to the
                    // parent folder and is rejected.
                    foreach (var entry in zip.Entries)
                    {
                        // Path.GetFullPath collapses ".." segments, so the prefix test sees the
                        // real target.
                        var entryFullPath = Path.GetFullPath(Path.Combine(tempDirPath, entry.FileName));
                        if (!entryFullPath.StartsWith(tempDirFullPath, StringComparison.OrdinalIgnoreCase))
                        {
                            return new ImportDatabaseResult(ImportDatabaseResultTypes.InvalidBackupFile);
                        }
                    }

                    // All checks passed, proceed with unzipping
                    zip.ExtractAll(tempDirPath);
                }

                // set path to extracted bak-file
                var filepathExtractedBakFile = Path.Combine(tempDirPath, "MLGDB.BAK");
                var filepathExtractedMetadataFile = Path.Combine(tempDirPath, "Metadata.json");
                // After this, filename points to the extracted .bak. If the file is missing,
                // filename stays the zip path.
                if (File.Exists(filepathExtractedBakFile))
                {
                    filename = filepathExtractedBakFile;
                }

                // A missing metadata file or a missing version does not block the restore; only a
                // version newer than the current one does.
                if (File.Exists(filepathExtractedMetadataFile))
                {
                    var deserializerResult = DatabaseExportMetadata.Deserialize(filepathExtractedMetadataFile);
                    var currentDatabaseVersion = DatabaseVersion.GetLatestDatabaseVersion();
                    if (deserializerResult?.DatabaseVersion != null && deserializerResult.DatabaseVersion > currentDatabaseVersion)
                    {
                        // ToString(2) reports major.minor only.
                        return new ImportDatabaseResult(ImportDatabaseResultTypes.DatabaseVersionTooHigh) { CurrentDatabaseVersion = currentDatabaseVersion.ToString(2), BackupDatabaseVersion = deserializerResult.DatabaseVersion.ToString(2) };
                    }
                }

                #endregion

                var serverConnectionString = DataManager.GetConnectionString();

                Instrument.Instrument.Instance.StopInstrument(); // Stop to avoid new database transactions caused by measurements.


                // Get meta data. This is independent if the MLGDB database exists, 
                // because we need to know the sizes to know how large the database will be.
                var metadata = EngineHelper.GetBakFileMetadata(serverConnectionString, filename);
                // Compared with the free space measured before extraction, which is not read
                // again. The instrument is already stopped when this returns.
                if (metadata.TotalSize > availableFreeSpace)
                {
                    return new ImportDatabaseResult(ImportDatabaseResultTypes.InsufficientHardDiskSpace) { AvailableFreeSpace = availableFreeSpace, MinimumRequiredFreeSpace = metadata.TotalSize};
                }

                // For any state other than Normal or Reset, InstrumentStateChange throws
                // InvalidHardwareState unless both places report probe type 'N'; that lands in the
                // catch as Error.
                InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.ManualControl, "ImportingDatabase"); // Prevent measurements from running

                // Do restore
                EngineHelper.RestoreDatabase(serverConnectionString, DataManager.DataSourceLocation, DataManager.DatabaseCatalog, metadata);
                // Runs the update step on the restored catalog with EngineHelper's assembly,
                // passing LogMethod as the progress logger.
                EngineHelper.UpdateDatabaseExt(serverConnectionString, DataManager.DataSourceLocation, Assembly.GetAssembly(typeof(EngineHelper)), LogMethod, DataManager.DatabaseCatalog);

                // SuccessWithSettingSetChanges is returned only when the steel conversion reports
                // modifications.
                return ConvertDatabaseToSpecificHardware() ? new ImportDatabaseResult(ImportDatabaseResultTypes.SuccessWithSettingSetChanges) : new ImportDatabaseResult(ImportDatabaseResultTypes.Success);
            }
            catch (Exception ex)
            {
                // Failures are logged at Information level under the Restore filter.
                MlgLogger.Instance.WriteLogEntryAssync(ex, "Error while restoring database", CategorySource.Framework, System.Diagnostics.TraceEventType.Information, PriorityFilter.Restore);
                return new ImportDatabaseResult(ImportDatabaseResultTypes.Error);
            }
            finally
            {
                // Also runs on early rejections that happen before the instrument was stopped.
                // Normal skips the probe check, so that check cannot throw here.
                InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.Normal);
                // The recursive delete removes every extracted file, including the .bak.
                if (tempDirPath != null && Directory.Exists(tempDirPath))
                {
                    // Delete temp directory
                    Directory.Delete(tempDirPath, true);
                }
            }

            // Local function passed as the logging callback to UpdateDatabaseExt.
            void LogMethod(string message)
            {
                MlgLogger.Instance.WriteLogEntryAssync(message, CategorySource.Default, System.Diagnostics.TraceEventType.Information, PriorityFilter.Restore);
            }
        }

        /// <summary>
        /// Both hardware branches share one ReadCommitted transaction. Commit is reached only when
        /// the chosen branch finishes without an exception.
        /// </summary>
        private bool ConvertDatabaseToSpecificHardware()
        {
            var updateUi = false;

            using (var transactionalExecuter = new TransactionalExecuter(IsolationLevel.ReadCommitted))
            {
                if (IsSensorlabSteelHardware())
                {
                    updateUi = ConvertToSensorlabSteelHardware(transactionalExecuter);
                }
                else
                {
                    ConvertToSensorlabHardware(transactionalExecuter);
                }
                transactionalExecuter.Commit();
            }

            return updateUi;
        }

        /// <summary>
        /// Returns true when modifications, the sum of the counts returned for the first and third
        /// commands, is above zero; for example, two serial settings switched from mode 1 give
        /// true.
        /// </summary>
        private static bool ConvertToSensorlabSteelHardware(TransactionalExecuter transactionalExecuter)
        {
            var modifications = 0;

            // Convert serial settings using mode TTY to USB
            const string command1 = @"UPDATE SerialSetting SET Mode = 2 WHERE Mode = 1";
            // Moves serial settings from mode 1 to mode 2 before mode "TTY" is deleted from
            // SerialMode.
            modifications += transactionalExecuter.ExecuteNonQuery(command1);

            // Remove Mode "TTY" from SerialMode-table
            transactionalExecuter.ExecuteNonQuery(@"DELETE FROM SerialMode WHERE UPPER([Name]) = 'TTY';");

            // Check if new hardware has any enabled serial ports left (should be a warning to user?)
            const string command3 = @"SELECT COUNT (*) 
                FROM DataSource ds 
                INNER JOIN PlaceInputPreset pip ON pip.PlaceInputPresetId = ds.PlaceInputPreset_Id 
                WHERE pip.PortNumber = 6 AND ds.IsEnabled = 1";
            modifications += transactionalExecuter.ExecuteNonQuery(command3);

            // Set serial ports to be unavailable (in case we only have the USB port left)
            const string command4 = @"	UPDATE DataSource
	                        SET AvailableOnSystem = 0
	                        WHERE DataSource_Id IN (SELECT DataSource_Id FROM DataSource ds INNER JOIN PlaceInputPreset pip ON pip.PlaceInputPresetId = ds.PlaceInputPreset_Id WHERE pip.PortNumber = 6)";
            // Marks every data source on port 6 as unavailable, whatever it is enabled for.
            transactionalExecuter.ExecuteNonQuery(command4);

            return modifications > 0;
        }


        /// <summary>
        /// Reverses the steel changes: re-inserts "TTY" with id 1 if it is missing and marks data
        /// sources on port 6 as available. Serial settings already moved to mode 2 stay unchanged.
        /// </summary>
        private static void ConvertToSensorlabHardware(TransactionalExecuter transactionalExecuter)
        {
            const string command = @"IF NOT EXISTS (Select * From SerialMode WHERE UPPER([Name]) = 'TTY')
	INSERT INTO SerialMode (SerialModeId, Name) VALUES (1, 'TTY');


	UPDATE DataSource
	SET AvailableOnSystem = 1
	WHERE DataSource_Id IN (SELECT DataSource_Id FROM DataSource ds INNER JOIN PlaceInputPreset pip ON pip.PlaceInputPresetId = ds.PlaceInputPreset_Id WHERE pip.PortNumber = 6)";
            transactionalExecuter.ExecuteNonQuery(command);
        }

        /// <summary>
        /// A missing key or value counts as not SensorlabSteel.
        /// </summary>
        private bool IsSensorlabSteelHardware()
        {
            // The export function only exports if it's running and the find-hardware function
            // can't be used here to decide the hardware because it's detected with serial ports.

            const string hardwareRegSubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\HEN";
            const string hardwareRegValueKey = "InstrumentHardwareType";
            
            // Picking the 64-bit view on a 64-bit OS makes a 32-bit process read the native key
            // rather than the redirected 32-bit one.
            var regView = Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32;
            var registryValue = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, regView)
                ?.OpenSubKey(hardwareRegSubKey)?.GetValue(hardwareRegValueKey);
            
            if (registryValue != null && Convert.ToInt32(registryValue) == (int)General.Enums.InstrumentType.SensorlabSteel)
            {
                return true;
            }
            return false;
        }
    }
}
