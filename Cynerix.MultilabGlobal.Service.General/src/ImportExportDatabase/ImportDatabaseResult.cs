namespace Cynerix.MultilabGlobal.Service.General.ImportExportDatabase
{
    /// <summary>
    /// The outcome of restoring a database backup, with the figures the user is shown when it fails
    /// (free disk space in MiB, database versions as "major.minor").
    /// </summary>
    public class ImportDatabaseResult
    {
        public ImportDatabaseResult()
        {
        }

        public ImportDatabaseResult(ImportDatabaseResultTypes result)
        {
            Result = result;
        }

        public ImportDatabaseResultTypes Result { get; set; }

        public double AvailableFreeSpace { get; set; }

        public double MinimumRequiredFreeSpace { get; set; }

        public string BackupDatabaseVersion { get; set; }

        public string CurrentDatabaseVersion { get; set; }
    }
}
