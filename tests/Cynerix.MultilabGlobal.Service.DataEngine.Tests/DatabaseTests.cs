using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Xunit;

// DataManager keeps its connection settings in statics, so test classes pointing it at different
// servers must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cynerix.MultilabGlobal.Service.DataEngine.Tests
{
    /// <summary>
    /// Runs stubs/SqlServer on a free loopback port and creates MLGDB there from the embedded
    /// scripts, as the installer does (CreateDatabaseAndUser, CreateTable, InitialData,
    /// InitialDataTelegrams); DataManager then points at it.
    /// </summary>
    public sealed class ScriptedDatabase : IDisposable
    {
        private readonly Process _server;
        /// <summary>
        /// A fresh directory means MLGDB cannot exist before the scripts run, which
        /// ScriptsCreateTheDatabaseAtTheEngineVersion relies on.
        /// </summary>
        private readonly string _data = Path.Combine(Path.GetTempPath(), "mlgdb-" + Guid.NewGuid().ToString("N"));
        public readonly string Host;
        public readonly bool ExistedBefore;

        public ScriptedDatabase()
        {
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/SqlServer/sqlserver.py"));
            _server = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" --port 0 --data \"" + _data + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the server prints the line holding its chosen port.
            Host = "127.0.0.1," + _server.StandardOutput.ReadLine().Split(' ')[1];
            DataManager.InitializeFromArguments(new string[0]);
            DataManager.DataSourceLocation = Host;

            // Checked against master before the scripts run, as MLGDB does not yet exist.
            ExistedBefore = EngineHelper.DatabaseExists("MLGDB", MasterConnectionString);
            // Unlike SimulationConfiguration, this also loads InitialDataTelegrams.
            foreach (string name in new[] { "CreateDatabaseAndUser.sql", "CreateTable.sql", "InitialData.sql", "InitialDataTelegrams.sql" })
                RunScript(name);
        }

        /// <summary>
        /// Same server and credentials as DataManager, but on master, where database existence and
        /// restore are checked.
        /// </summary>
        public string MasterConnectionString => new System.Data.SqlClient.SqlConnectionStringBuilder(DataManager.GetConnectionString()) { InitialCatalog = "master" }.ConnectionString;

        /// <summary>
        /// Public so tests can run further embedded scripts, such as the backup.
        /// </summary>
        public void RunScript(string name)
        {
            string file = EngineHelper.CreateTempScript(name);
            EngineHelper.RunScriptsExt(Host, message => { }, File.ReadAllText(file));
            File.Delete(file);
        }

        public void Dispose()
        {
            _server.Kill();
            _server.WaitForExit();
            Directory.Delete(_data, true);
        }
    }

    public class DatabaseTests : IClassFixture<ScriptedDatabase>
    {
        private readonly ScriptedDatabase _db;

        public DatabaseTests(ScriptedDatabase db)
        {
            _db = db;
            // DataManager's static host may still point at another class's server.
            DataManager.DataSourceLocation = db.Host;
        }

        [Fact]
        public void ScriptsCreateTheDatabaseAtTheEngineVersion()
        {
            Assert.False(_db.ExistedBefore);
            Assert.True(EngineHelper.DatabaseExists("MLGDB", _db.MasterConnectionString));
            Assert.Equal(EngineHelper.GetEngineVersion(), EngineHelper.GetDbVersion(DataManager.GetConnectionString()));
        }

        [Fact]
        public void ConfigurationCacheLoadsTheInitialSettings()
        {
            SystemConfigurator configurator = new SystemConfigurator(true);

            Assert.Equal(0.1, configurator.GetParameterValue<double>(Places.Place1, ParameterName.SampleInterval));
            Assert.Equal("Celox", configurator.GetParameterValue<string>(Places.Place2, ParameterName.CeloxApplicationDisplayName));
            Assert.NotEmpty(configurator.DateFormats);
        }

        [Fact]
        public void SavedMeasurementIsListedExportedAndRemoved()
        {
            Measurement measurement = new Measurement
            {
                Timestamp = DateTime.Now, HeatNumber = "H4711", ProbeType = Cynerix.MultilabGlobal.Service.General.Probe.ProbeType.Celox,
                UsedParamSetId = 1, UsedPlaceConfigSetId = 1, ApplicationDisplayName = "Celox", MeasurementPlace = Places.Place1,
                TempMode = TemperatureMode.GetById(1), CjcTemp = 25.5m
            };
            measurement.SaveMeasurement();

            Assert.Equal("H4711", Measurement.GetFullMeasurementById(measurement.MeasurementId).HeatNumber);
            // Only this measurement may match: Celox at Place1, search text "4711", within a day
            // either side of now.
            List<MeasurementInfoView> listed = MeasurementInfoView.SelectFiltered(100, int.MaxValue, false, true, false, new List<string> { "Celox" },
                DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), "4711", new List<Places> { Places.Place1 });
            Assert.Equal(measurement.MeasurementId, listed.Single().MeasurementId);
            // Item1 holds a zip archive whose output.csv is semicolon-separated, so the heat
            // number appears between semicolons.
            using (var zip = Ionic.Zip.ZipFile.Read(new MemoryStream(MeasurementInfoView.SelectAllBCPSelection(
                new List<string> { measurement.MeasurementId.ToString() }, new List<string>(), false, "yyyy-MM-dd", false, false, false, false).Item1)))
            using (var csv = new StreamReader(zip["output.csv"].OpenReader()))
                Assert.Contains(";H4711;", csv.ReadToEnd());

            // Flags the measurements of settings version 1, which the cleanup then removes (one
            // here).
            SettingsVersion.MarkMeasurementsForRemoval(new List<int> { 1 });
            Assert.Equal(1, Measurement.CleanupFlaggedMeasurements(100));
            Assert.Null(Measurement.GetFullMeasurementById(measurement.MeasurementId));
        }

        [Fact]
        public void BackupIsRestored()
        {
            // The backup script writes MLGDB.bak into this directory beside the assembly, so it
            // must exist first.
            Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(typeof(EngineHelper).Assembly.Location), "Backup"));
            _db.RunScript("BackupDatabase.sql");
            // Changed after the backup, so a successful restore brings the heat number back to
            // null.
            InstrumentEntity.UpdateHeatNumber("changed", Places.Place1);

            BakFileMetadata metadata = EngineHelper.GetBakFileMetadata(DataManager.GetConnectionString(),
                Path.Combine(Path.GetDirectoryName(typeof(EngineHelper).Assembly.Location), "Backup", "MLGDB.bak"));
            EngineHelper.RestoreDatabase(DataManager.GetConnectionString(), _db.Host, "MLGDB", metadata);

            Assert.Equal(new[] { "MLGDB", "MLGDB_log" }, new[] { metadata.DbDataFileLogicalName, metadata.DbLogFileLogicalName });
            Assert.Null(InstrumentEntity.GetCurrentInstrument().CurrentHeatNumberPlace1);
        }
    }
}
