using System;
using System.Diagnostics;
using System.IO;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Xunit;

namespace Cynerix.MultilabGlobal.Service.Simulation.Tests
{
    // DataManager and SystemConfigurator are static: every test runs on this one database, one at a time.
    [CollectionDefinition(Name)]
    public class SettingsCollection : ICollectionFixture<SettingsDatabase>
    {
        public const string Name = "settings database";
    }

    /// <summary>
    /// Runs stubs/SqlServer on a free loopback port, creates MLGDB there from the embedded scripts as
    /// the installer does, and writes the settings the simulated measurements run with into the place 1
    /// parameter set of settings version 1. SystemConfigurator then caches that version for
    /// Places.Simulation, as SimulatorDatabaseFeed does.
    /// </summary>
    public sealed class SettingsDatabase : IDisposable
    {
        private readonly Process _server;
        private readonly string _data = Path.Combine(Path.GetTempPath(), "mlgdb-" + Guid.NewGuid().ToString("N"));

        public SettingsDatabase()
        {
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/SqlServer/sqlserver.py"));
            _server = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" --port 0 --data \"" + _data + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            string host = "127.0.0.1," + _server.StandardOutput.ReadLine().Split(' ')[1];
            DataManager.InitializeFromArguments(new string[0]);
            DataManager.DataSourceLocation = host;
            foreach (string name in new[] { "CreateDatabaseAndUser.sql", "CreateTable.sql", "InitialData.sql" })
            {
                string file = EngineHelper.CreateTempScript(name);
                EngineHelper.RunScriptsExt(host, message => { }, File.ReadAllText(file));
                File.Delete(file);
            }
            TestSettings.Write(this);
            SystemConfigurator.Instance = new SystemConfigurator(true);
            SystemConfigurator.Instance.CacheSimulationParameterSet(Places.Place1, 1);
        }

        /// <summary>
        /// Sets a parameter of the place 1 set (1) of version 1, typed as the applications read it; a
        /// name the initial data lacks gets its row.
        /// </summary>
        public void Set(ParameterName name, object value)
        {
            string type = value is bool ? "B" : value is int ? "I" : value is double ? "D" : "A";
            string column = type == "B" ? "ParamValueDefaultBit" : type == "I" ? "ParamValueDefaultInt" : type == "D" ? "ParamValueDefaultDecimal" : "ParamValueDefaultAlphanumeric";
            var p = new SerializableDictionary<string, object> { { "@id", (int)name }, { "@type", type }, { "@value", value } };
            Execute("IF NOT EXISTS (SELECT 1 FROM InstrumentParamNameSet WHERE ParamNameId = @id) " +
                    "INSERT INTO InstrumentParamNameSet (ParamNameId, ApplicationTypeId, ParamValueType, MinimumValue, MaximumValue, IsObsolete) VALUES (@id, 2, @type, -1000000, 1000000, 0)", p);
            Execute("UPDATE InstrumentParamNameSet SET ParamValueType = @type WHERE ParamNameId = @id", p);
            Execute("IF NOT EXISTS (SELECT 1 FROM InstrumentParamUsedValue WHERE ParamSetId = 1 AND ParamNameId = @id) " +
                    "INSERT INTO InstrumentParamUsedValue (ParamSetId, ParamNameId) VALUES (1, @id)", p);
            Execute("UPDATE InstrumentParamUsedValue SET " + column + " = @value WHERE ParamSetId = 1 AND ParamNameId = @id", p);
        }

        public void Execute(string sql, SerializableDictionary<string, object> parameters = null)
        {
            using (var dm = new DataManager())
            {
                dm.ExecuteNonQuery(sql, parameters ?? new SerializableDictionary<string, object>());
            }
        }

        public void Dispose()
        {
            _server.Kill();
            _server.WaitForExit();
            Directory.Delete(_data, true);
        }
    }
}
